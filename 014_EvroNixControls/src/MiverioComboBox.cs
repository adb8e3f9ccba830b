using System.Windows.Controls;

namespace EvroNix.Controls
{
    /// <summary>
    /// 下拉框（事项详情的优先级、进度百分比）；行为与 ComboBox 相同，选中值从 SelectedValue 读取
    /// </summary>
    public class MiverioComboBox : ComboBox
    {
    }
}
