/*
 * A context-menu item that marks itself as a separator by setting IsSeparate when it is
 * constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvroNix.Controls
{
    /// <summary>
    /// 分隔符菜单项
    /// </summary>
    public class SeparateItem : ContextMenuItem
    {
        public SeparateItem()
        {
            IsSeparate = true;
        }
    }
}
