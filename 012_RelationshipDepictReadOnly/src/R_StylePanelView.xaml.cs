/*
 * Code-behind for the style panel; the load-more click forwards to TextStyleListLoadMore only when
 * the DataContext is an R_StylePanelViewModel, otherwise it does nothing.
 */
using System.Windows.Controls;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 样式栏（R_StylePanelViewModel 的视图）
    /// </summary>
    public partial class R_StylePanelView : UserControl
    {
        public R_StylePanelView()
        {
            InitializeComponent();
        }

        private void TextLoadMore_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            (DataContext as R_StylePanelViewModel)?.TextStyleListLoadMore();
        }
    }
}
