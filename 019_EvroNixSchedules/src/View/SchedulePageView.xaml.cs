using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EvroNix.Schedules.ReadOnly.Model;

namespace EvroNix.Schedules.View
{
    /// <summary>
    /// 事项页：左侧视角和目标，右侧按分组的事项树、日历和快速新建
    /// </summary>
    public partial class SchedulePageView : UserControl
    {
        public SchedulePageView()
        {
            InitializeComponent();
        }

        private SchedulePageViewModel ViewModel => DataContext as SchedulePageViewModel;

        private void treeView_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel?.TreeViewLoadedCommand.Execute(e);
        }

        private void cbTimeFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel?.TimeFilterChangeCommand.Execute(cbTimeFilter.SelectedItem);
        }

        private void lbTargets_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel?.SeeTagertRelCommand.Execute(lbTargets.SelectedItems.OfType<TargetRelation>().Select(t => t.MasterId).ToList());
        }

        private void treeView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if ((treeView.SelectedItem as ScheduleNode)?.Data is ScheduleViewModel schedule)
            {
                ScheduleManage.OpenDetailView(schedule.Id);
            }
        }
    }
}
