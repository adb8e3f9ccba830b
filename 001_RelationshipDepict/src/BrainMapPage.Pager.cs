/*
 * Forwards a pager button click to the view model's ChangePageCommand, passing the button's Tag as
 * the OriginalSource of a new RoutedEventArgs.
 */
using System.Windows;
using System.Windows.Controls;

namespace RelationshipDepict
{
    public partial class BrainMapPage
    {
        /// <summary>
        /// 翻页按钮：ChangePageCommand 读事件参数的 OriginalSource，"Next" 为下一页，其他文字为上一页
        /// </summary>
        private void PageButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as BrainMapPageViewModel;
            vm?.ChangePageCommand.Execute(new RoutedEventArgs(e.RoutedEvent, (sender as Button)?.Tag));
        }
    }
}
