using System.Windows.Controls;

namespace RelationshipDepict.Controls
{
    /// <summary>
    /// 首页左侧菜单按钮：同一面板中只选中一个，点击时执行绑定的导航命令，命令参数为页面的 ViewModel 名称
    /// </summary>
    public class HomeMenuButton : RadioButton
    {
    }
}
