using System.Windows.Controls;

namespace EvroNix.Controls
{
    /// <summary>
    /// 同步人员头像
    /// </summary>
    public class SyncUserImage : ContentControl
    {
    }
}
