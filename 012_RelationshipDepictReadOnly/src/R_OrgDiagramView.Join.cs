/*
 * When the view's DataContext changes, the view model's graph source, shortcut list and thumbnail
 * target are handed to the canvas controls.
 */
using System.Windows;

namespace RelationshipDepict.ReadOnly
{
    public partial class R_OrgDiagramView
    {
        /// <summary>
        /// 视图模型（DataContext）给定后：画布显示其图数据源（也是画布的 DataContext）、接上其快捷键，缩略图跟随画布。
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Skipped while the diagram field is still null. A DataContext that is not an
            // R_OrgDiagramViewModel clears the canvas's data context, graph source and shortcuts.
            if (e.Property == DataContextProperty && diagram != null)
            {
                R_OrgDiagramViewModel viewModel = DataContext as R_OrgDiagramViewModel;
                // The editor's command handlers read the graph source from the canvas's DataContext.
                diagram.DataContext = viewModel?.DiagramSource;
                diagram.GraphSource = viewModel?.DiagramSource;
                diagram.InputModels = viewModel?.InputModels;
                diagramThumbnail.Diagram = diagram;
            }
        }
    }
}
