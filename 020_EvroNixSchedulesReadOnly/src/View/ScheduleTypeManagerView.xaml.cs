/*
 * Code-behind that creates the category manager view model, loads its data, and then binds it as
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using EvroNix.Schedules.ReadOnly.ViewModel;

namespace EvroNix.Schedules.ReadOnly.View
{
    /// <summary>
    /// ScheduleTypeManagerView.xaml 的交互逻辑
    /// </summary>
    public partial class ScheduleTypeManagerView : UserControl
    {
        public ScheduleTypeManagerView()
        {
            // Initialized runs before InitializeComponent, so the list is already filled when the
            // DataContext is assigned below.
            var viewModel = new ScheduleTypeManagerViewModel();
            viewModel.Initialized();
            this.InitializeComponent();
            this.DataContext = viewModel;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // The cast yields null if DataContext holds another type; the handler does nothing
            // further.
            var viewModel = this.DataContext as ScheduleTypeManagerViewModel;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as ScheduleTypeManagerViewModel;
        }
    }
}
