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
                var item = (value == null ? base.SelectedItem : value) as TreeViewItem
                    ?? ItemContainerGenerator.ContainerFromItem(value ?? base.SelectedItem) as TreeViewItem;
                if (item != null)
                    item.IsSelected = value != null;
            }
        }
    }
}
