/*
 * Code-behind for choosing an import file type. It treats two mouse presses on a border within 300
 * ms as a double click, and on the second press it runs the view model's ConfirmCommand.
 */
using Castle.Core.Internal;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RelationshipDepict.View
{
    /// <summary>
    /// SelectImportFileTypeView.xaml 的交互逻辑
    /// </summary>
    public partial class SelectImportFileTypeView : UserControl
    {
        public SelectImportFileTypeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Number of presses in the current click sequence. Timers and a confirmed double click
        /// reset it to 0.
        /// </summary>
        private int i;

        private void bd_MouseDown(object sender, MouseButtonEventArgs e)
        {
            i++;
            // Each press starts its own 300 ms timer, and its Tick sets the count back to 0.
            System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            timer.Tick += delegate (object s, EventArgs e1)
            {
                timer.IsEnabled = false;
                i = 0;
            };
            timer.IsEnabled = true;

            // For example, a press at 0 ms sets the count to 1 and a press at 200 ms sets it to 2,
            // which is even and confirms. If the second press comes at 400 ms, the first timer has
            // already reset the count, so the count is only 1.
            if (i % 2 == 0)
            {
                timer.IsEnabled = false;
                timer.Stop();
                timer = null;
                i = 0;
                // The command runs only when the DataContext is a SelectImportFileTypeViewModel.
                SelectImportFileTypeViewModel viewModel = this.DataContext as SelectImportFileTypeViewModel;
                if (viewModel != null&&viewModel!=null)
                {
                    viewModel.ConfirmCommand?.Execute(null);
                }
            }
        }

    }
}
