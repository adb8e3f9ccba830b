/*
 * Hosts a schedule view and its view model, with the view model created in the constructor and set
 * as DataContext. The two dependency properties hand their values to that view model whenever they
 * change. Mouse, button and toggle handlers send commands or reload requests to the view model.
 * Most paths that reload or act on an appointment then clear the schedule view's selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace EvroNix.Schedules.ReadOnly.View
{
    /// <summary>
    /// CalendarCenterView.xaml 的交互逻辑
    /// </summary>
    public partial class CalendarCenterView : UserControl
    {
        #region 依赖属性
        /// <summary>
        /// 当前选中时间(由外部赋值)
        /// </summary>
        public static readonly DependencyProperty SelectedTimeProperty = DependencyProperty.Register("SelectedDate", typeof(DateTime?), typeof(CalendarCenterView), new PropertyMetadata(null, OnSelectedTimeChanged));

        /// <summary>
        /// CLR 包装器，供我们使用
        /// </summary>
        public DateTime? SelectedDate
        {
            get
            {
                return (DateTime?)GetValue(SelectedTimeProperty);
            }
            set
            {
                SetValue(SelectedTimeProperty, value);
            }
        }

        /// <summary>
        /// Pushes a new date into the view model's CurrentDate. A null date, or a DataContext that
        /// is not a CalendarCenterViewModel, leaves the view model unchanged.
        /// </summary>
        private static void OnSelectedTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var centerView = d as CalendarCenterView;
            if (centerView != null)
            {
                var centerViewModel = centerView.DataContext as CalendarCenterViewModel;
                if (centerViewModel != null && centerView.SelectedDate.HasValue)
                {
                    centerViewModel.CurrentDate = centerView.SelectedDate.Value;
                }
            }
        }

        /// <summary>
        /// 是否隐藏已完成的依赖属性
        /// </summary>
        public static readonly DependencyProperty IsHideFinishProperty = DependencyProperty.Register("IsHideFinish", typeof(bool?), typeof(CalendarCenterView), new PropertyMetadata(null, OnIsHideFinishChanged));

        public bool? IsHideFinish
        {
            get
            {
                return (bool?)GetValue(IsHideFinishProperty);
            }
            set
            {
                SetValue(IsHideFinishProperty, value);
            }
        }

        /// <summary>
        /// Copies a non-null value into the view model in the same way as the date callback; null
        /// is ignored, so the view model keeps its last value.
        /// </summary>
        private static void OnIsHideFinishChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as CalendarCenterView;
            if (view != null)
            {
                CalendarCenterViewModel viewModel = view.DataContext as CalendarCenterViewModel;
                if (viewModel != null && view.IsHideFinish.HasValue)
                {
                    viewModel.IsHideFinish = view.IsHideFinish.Value;
                }
            }
        }
        #endregion

        #region 初始化
        /// <summary>
        /// Set once in the constructor and also used as DataContext, so the property callbacks and
        /// these handlers reach the same instance while DataContext is not replaced.
        /// </summary>
        CalendarCenterViewModel ViewModel;
        public CalendarCenterView()
        {
            this.InitializeComponent();
            ViewModel = new CalendarCenterViewModel();
            this.DataContext = ViewModel;
        }
        #endregion

        /// <summary>
        /// A double-click on an appointment opens its detail; a double-click on empty space creates
        /// a schedule for the slot under the mouse. An appointment that is not a CustomAppointment
        /// is passed to the command as null.
        /// </summary>
        private void ScheduleView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var appintment = this.ScheduleView.SelectedAppointment;
            CustomAppointment scheduleOccurrence = null;
            if (appintment != null)
            {
                scheduleOccurrence = appintment as CustomAppointment;
                this.ViewModel.OpenScheduleDetailCommand?.Execute(scheduleOccurrence);
            }
            else
            {
                var slot = this.ScheduleView.MouseOverSlot;
                this.ViewModel.CreateDetailScheduleCommand?.Execute(slot);
            }
            // Marks the event handled and clears the selection, so the next double-click on empty
            // space is not taken as a click on the old appointment.
            e.Handled = true;
            this.ScheduleView.SelectedAppointment = null;

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.ScheduleView.SelectedAppointment = null;
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Unlike a double-click, this uses the selected slot, not the slot under the mouse.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            var appintment = this.ScheduleView.SelectedAppointment;
            var slot = this.ScheduleView.SelectedSlot;
            this.ViewModel.CreateDetailScheduleCommand?.Execute(slot);
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is a boxed bool, so ToString gives "True" or "False", which TryParse reads;
            // only a change to visible reloads data.
            if (e.NewValue != null)
            {
                bool isVisibleChanged = false;
                bool.TryParse(e.NewValue.ToString(), out isVisibleChanged);
                if (isVisibleChanged)
                {
                    this.ViewModel.InitData();
                    this.ScheduleView.SelectedAppointment = null;
                }
            }
        }

        private void ScheduleView_Drop(object sender, DragEventArgs e)
        {
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Passes only edited CustomAppointment instances to the view model; other appointment
        /// types are ignored.
        /// </summary>
        private void ScheduleView_AppointmentEdited(object sender, Telerik.Windows.Controls.AppointmentEditedEventArgs e)
        {
            if (e.Appointment != null)
            {
                CustomAppointment customAppointment = e.Appointment as CustomAppointment;
                if (customAppointment != null)
                {
                    this.ViewModel.UpdateAppointment(customAppointment);
                }
            }
        }

        private void ScheduleView_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Needs SelectedDate to have a value, or .Value throws. The change reaches the view model
        /// through OnSelectedTimeChanged. AddMonths clamps the day, so 31 January minus one month
        /// gives 31 December and 31 March gives the last day of February.
        /// </summary>
        private void prvYear_Click(object sender, RoutedEventArgs e)
        {
            this.SelectedDate = this.SelectedDate.Value.AddMonths(-1);
        }

        private void nextYear_Click(object sender, RoutedEventArgs e)
        {
            this.SelectedDate = this.SelectedDate.Value.AddMonths(1);
        }

        /// <summary>
        /// The button's Tag must convert to an int, for example the string "2" gives 2. The
        /// Contains check keeps the filter list free of duplicates and avoids a reload when nothing
        /// changed.
        /// </summary>
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            ToggleButton btn = sender as ToggleButton;
            if (btn != null)
            {
                if (btn.Tag != null)
                {
                    int state = Convert.ToInt32(btn.Tag);
                    if (ViewModel != null)
                    {
                        if (!ViewModel.FilterStates.Contains(state))
                        {
                            ViewModel.FilterStates.Add(state);
                            ViewModel.InitData();
                            this.ScheduleView.SelectedAppointment = null;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Mirrors the checked handler: the state is removed only if it is present, and only then
        /// is data reloaded and the selection cleared.
        /// </summary>
        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            ToggleButton btn = sender as ToggleButton;
            if (btn != null)
            {
                if (btn.Tag != null)
                {
                    int state = Convert.ToInt32(btn.Tag);
                    if (ViewModel != null)
                    {
                        if (ViewModel.FilterStates.Contains(state))
                        {
                            ViewModel.FilterStates.Remove(state);
                            ViewModel.InitData();
                            this.ScheduleView.SelectedAppointment = null;
                        }
                    }
                }
            }
        }
    }
}
