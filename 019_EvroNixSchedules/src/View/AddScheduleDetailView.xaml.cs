/*
 * Code-behind for the detail editor that the quick-entry box shows in a mask. It takes a
 * ready-built AddScheduleDetailViewModel as its data context and swallows text input on a combo
 * box and left mouse presses on the control. It publishes a tracking message when a combo box
 * selection changes from an earlier value.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.IconResource;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using EvroNix.DataSynchronization;
using EvroNix.Schedules.ReadOnly.View;
using Telerik.Windows.Controls.ScheduleView;

namespace EvroNix.Schedules.View
{
    /// <summary>
    /// AddScheduleDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class AddScheduleDetailView : UserControl
    {
        public AddScheduleDetailView(AddScheduleDetailViewModel vm)
        {
            InitializeComponent();
            // Set after InitializeComponent so the bindings created from the markup pick up this
            // view model.
            this.DataContext = vm;
        }

        private void ScheduleDetailView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BtnState_Abort_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MiverioComboBox_TextInput(object sender, TextCompositionEventArgs e)
        {
            // Marks typed text as handled, so typing does not change the combo box.
            e.Handled = true;
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the press handled stops it bubbling to parent elements.
            e.Handled = true;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only changes away from an existing selection are tracked; a first selection with
            // nothing removed publishes nothing.
            if (e.RemovedItems.Count > 0)
            {
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null,
                    new MessageEventArgs
                    {
                        Argument = new HCommandTracking
                        {
                            ModuleType = "事项面板",
                            EventOpera = "详细创建",
                            OperaType = "选择优先级"
                        }
                    });
            }
        }
    }
}
