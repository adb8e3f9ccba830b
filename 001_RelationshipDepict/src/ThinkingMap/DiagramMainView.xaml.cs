using System.Windows.Controls;
using BrainMap.DependencyViewModel;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 可编辑图表选项卡的视图：图编辑器
    /// </summary>
    public partial class DiagramMainView : UserControl, ITabControlV
    {
        public DiagramMainView()
        {
            InitializeComponent();
        }

        public ITabControlVM DataContextVm => DataContext as ITabControlVM;

        /// <summary>
        /// 高亮面板的“更多”：显示下方的全部风格
        /// </summary>
        private void Highlight_MoreClick()
        {
            stylePanel.BringIntoView();
        }

        public void Dispose()
        {
            DiagramMainViewModel.IsDisposing = true;
            (DataContext as DiagramTabViewModel)?.Dispose();
            DataContext = null;
        }
    }
}
