/*
 * Code-behind for the detailed schedule form, taking its view model through the constructor as
 * DataContext. It blocks typed text in a combo box and stops left mouse presses from bubbling
 * further. Changing the priority selection publishes a tracking message.
 */
using Miverio.IA.Client.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvroNix.Schedules.ReadOnly.View
{
    /// <summary>
    /// AddScheduleDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class AddScheduleDetailView : UserControl
    {
        public AddScheduleDetailView(AddScheduleDetailViewModel vm)
        {
            InitializeComponent();
            this.DataContext = vm;

        }

        private void ScheduleDetailView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vm = this.DataContext;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void BtnState_Abort_Click(object sender, RoutedEventArgs e)
        {
           
        }

        private void MiverioComboBox_TextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking text input handled stops typed characters from reaching the combo box.
            e.Handled = true;
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handled here so the press does not bubble past this control.
            e.Handled = true;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // RemovedItems is non-empty only when an earlier selection was replaced, so the first
            // selection from nothing publishes no tracking message.
            if(e.RemovedItems.Count > 0)
            {
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                {
                    Argument = new HCommandTracking()
                    {
                        ModuleType = "事项面板",
                        EventOpera = "详细创建",
                        OperaType = "选择优先级"
                    },
                });
            }
        }
    }
}
