// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): plain controls derived from their nearest WPF control.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadProgressBar : ProgressBar
    {
    }

    /// <summary>A TreeView whose SelectedItem can be set (a top-level item, or null to clear the selection).</summary>
    public class RadTreeView : TreeView
    {
        public new object SelectedItem
        {
            get { return base.SelectedItem; }
            set
            {
                var target = value ?? base.SelectedItem;
                if (target == null)
                    return;
                var container = target as TreeViewItem ?? ItemContainerGenerator.ContainerFromItem(target) as TreeViewItem;
                if (container != null)
                    container.IsSelected = value != null;
            }
        }
    }
}
