/*
 * Read-only chart tab view: exposes its DataContext as the tab view model. On Dispose it sets the
 * shared disposing flag, disposes the view model and clears the DataContext.
 */
using System.Windows.Controls;
using BrainMap.DependencyViewModel;
using RelationshipDepict.ThinkingMap;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 只读图表选项卡的视图：图编辑器只作显示
    /// </summary>
    public partial class R_DiagramMainView : UserControl, ITabControlV
    {
        public R_DiagramMainView()
        {
            InitializeComponent();
        }

        public ITabControlVM DataContextVm => DataContext as ITabControlVM;

        public void Dispose()
        {
            DiagramMainViewModel.IsDisposing = true;
            (DataContext as DiagramTabViewModel)?.Dispose();
            DataContext = null;
        }
    }
}
