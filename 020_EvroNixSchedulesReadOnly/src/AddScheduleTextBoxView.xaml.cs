/*
 * Code-behind for a WPF control that swaps a placeholder border (bdTip) for an input border
 * (bdContent) according to the IsEditing dependency property. Clicking the placeholder focuses
 * tbName, Enter in tbName runs the data context's CreateScheduleCommand, and the clear button
 * empties tbName and then sets IsEditing to false so the placeholder can return.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvroNix.Schedules.ReadOnly
{
    /// <summary>
    /// AddScheduleTextBoxView.xaml 的交互逻辑
    /// </summary>
    public partial class AddScheduleTextBoxView : UserControl
    {
        public AddScheduleTextBoxView() => this.InitializeComponent();

        #region UI事件

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            popupPriority.IsOpen = false;
        }

        private void bdTip_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.tbName.Focus();
        }
        #endregion

        #region 依赖属性
        public bool IsEditing
        {
            get => (bool)GetValue(IsEditingProperty);
            set => SetValue(IsEditingProperty, value);
        }
        public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register("IsEditing", typeof(bool), typeof(AddScheduleTextBoxView),
            new PropertyMetadata(false, IsEditingChanged));
        #endregion

        #region 依赖属性回调事件
        private static void IsEditingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is AddScheduleTextBoxView uc)
            {
                if ((bool)e.NewValue)
                {
                    uc.bdTip.Visibility = Visibility.Collapsed;
                    uc.bdContent.Visibility = Visibility.Visible;
                }
                else
                {
                    // Leaving edit mode brings the placeholder back only when tbName is empty; if
                    // it holds text, both borders keep their current visibility.
                    if (string.IsNullOrEmpty(uc.tbName.Text)) { 
                        uc.bdTip.Visibility = Visibility.Visible;
                        uc.bdContent.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }
        #endregion

        private void tbName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // The control itself is the command parameter; nothing runs if the data context is
                // another type or the command is null.
                if (base.DataContext is AddScheduleTextBoxViewModel viewModel)
                {
                    viewModel.CreateScheduleCommand?.Execute(this);
                }
            }
           
        }

        private void btnClearName_Click(object sender, RoutedEventArgs e)
        {
            // Text is cleared before IsEditing changes because IsEditingChanged checks tbName for
            // emptiness.
            tbName.Text = "";
            this.IsEditing = false;
        }
    }
}
