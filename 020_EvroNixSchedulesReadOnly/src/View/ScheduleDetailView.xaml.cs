/*
 * Code-behind for the schedule detail panel, whose view model is passed in and used as
 * DataContext. It exposes OkCommand and CancelCommand for the host to bind. It swallows typed text
 * on a combo box and mouse presses on a border. It also publishes a tracking message when the
 * priority changes and forwards user-made progress changes to the view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Miverio.IA.Client.Common;

namespace EvroNix.Schedules.ReadOnly.View
{
    /// <summary>
    /// ScheduleDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class ScheduleDetailView : UserControl
    {
		public ScheduleDetailView(ScheduleDetailViewModel vm)
		{
			InitializeComponent();
			// Assigning the given view model here lets every binding in the XAML resolve against
			// it.
			this.DataContext = vm;
		}
		#region Command
		/// <summary>
		/// Both commands default to null until the hosting code assigns them.
		/// </summary>
		public static readonly DependencyProperty OkCommandProperty = DependencyProperty.Register("OkCommand", typeof(ICommand), typeof(ScheduleDetailView), new PropertyMetadata(null));

		public ICommand OkCommand
		{
			get { return (ICommand)GetValue(OkCommandProperty); }
			set { SetValue(OkCommandProperty, value); }
		}
		public static readonly DependencyProperty CancelCommandProperty = DependencyProperty.Register("CancelCommand", typeof(ICommand), typeof(ScheduleDetailView), new PropertyMetadata(null));

		public ICommand CancelCommand
		{
			get { return (ICommand)GetValue(CancelCommandProperty); }
			set { SetValue(CancelCommandProperty, value); }
		}
		#endregion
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
			// Marking the input handled stops typed characters from reaching the combo box.
			e.Handled = true;
		}

		private void Border_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// Handling the tunnelling preview event keeps the press from reaching elements inside
			// the border.
			e.Handled = true;
		}
		private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The first selection, with nothing removed, is skipped, so only a change away from an
			// existing priority is tracked.
			if (e.RemovedItems.Count > 0)
			{
				//埋点
				MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
				{
					Argument = new HCommandTracking()
					{
						ModuleType = "事项",
						EventOpera = "事项详情",
						OperaType = "选择优先级"

					}
				});
			}
		}

		/// <summary>
		/// 用户在下拉里选了进度（随状态切换带过来的不算）：交给 SchedulePercentageChangedCommand
		/// </summary>
		private void Percentage_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The combo box itself is the command parameter. Nothing runs if DataContext is
			// another type or the command is null.
			if (((Control)sender).IsKeyboardFocusWithin)
			{
				(DataContext as ScheduleDetailViewModel)?.SchedulePercentageChangedCommand?.Execute(sender);
			}
		}
	}
}
