/*
 * Code-behind for the editable chart tab view. It exposes its DataContext as the tab view model,
 * scrolls the style panel into view, and starts partner drags. On Dispose it sets the shared
 * disposing flag, disposes the view model and clears the DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrainMap.DependencyViewModel;
using EvroNix.DataSynchronization;
using EvroNix.Web.Contract;
using RelationshipDepict.ReadOnly;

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

        /// <summary>
        /// 按住拖动伙伴：以“人员”格式拖到图上，落在节点上时加为协作者
        /// </summary>
        private void Partners_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Only a left-button move over an element bound to a sync user starts a drag, and the
            // payload carries that user with the editor role.
            if (e.LeftButton == MouseButtonState.Pressed && (e.OriginalSource as FrameworkElement)?.DataContext is SyncUserModel user)
            {
                DragDrop.DoDragDrop((DependencyObject)sender, DropData.Create(new ParnerModel { SyncUser = user, Role = (int)TargetAuthorityEnum.Editer }, DragFormat.人员), DragDropEffects.Copy);
            }
        }

        public void Dispose()
        {
            DiagramMainViewModel.IsDisposing = true;
            (DataContext as DiagramTabViewModel)?.Dispose();
            DataContext = null;
        }
    }
}
