using System.Windows.Controls;

namespace EvroNix.UserManage.Controls
{
    /// <summary>
    /// 登录窗体上的临时提示（内容为提示文字）
    /// </summary>
    public class LoginMessageView : ContentControl
    {
    }
}
