/*
 * Code-behind for a date and time picker that edits one schedule entry as either a single all-day
 * date (OneDate) or a begin/end range whose dates may carry times, plus a multi-select of
 * reminders. The date and time dependency properties drive the control: their change callbacks
 * relabel buttons, switch the visible grid columns and the calendar selection, clear the opposite
 * mode, and call ResetRemind. ResetRemind rebuilds the reminder choices through SetRemindTimes,
 * and GetRemindTime turns each choice into an absolute moment. On Loaded the values come from an
 * IScheduleTime DataContext. Reminders are applied after the dates, because every date or time
 * change wipes the reminder list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using EvroNix.Schedules.ReadOnly.Controls;
using EvroNix.Schedules.ReadOnly.Interface;
using EvroNix.Schedules.ReadOnly.Model;
using Telerik.Windows.Controls;

namespace EvroNix.Schedules.Controls
{
    /// <summary>
    /// HDateTimePicker.xaml 的交互逻辑
    /// </summary>
    public partial class HDateTimePicker : UserControl
    {
        /// <summary>
        /// Values are read in the Loaded handler rather than here, because the DataContext is
        /// normally inherited only after the control joins the tree.
        /// </summary>
        public HDateTimePicker()
        {
            InitializeComponent();
            this.Loaded += HDateTimePicker_Loaded;
        }

        private void HDateTimePicker_Loaded(object sender, RoutedEventArgs e)
        {
            // A DataContext that does not implement IScheduleTime leaves the control with its
            // dependency-property defaults and no Init call.
            if (this.DataContext is IScheduleTime)
            {
                var temp = (this.DataContext as IScheduleTime).GetScheduleTimeModel();
                OneDate = temp.OneDate;
                // EndDate and EndTime are cleared before BeginDate is set, so SetBeginDateTime
                // (run from BeginDateChanged) cannot clamp the incoming begin date or time against
                // values from an earlier load.
                EndDate = GetTimeNull();
                EndTime = null;
                BeginDate = temp.BeginDate;
                EndDate = temp.EndDate;
                // Setting null first makes the next assignment a real change even when the loaded
                // value equals the current one, so BeginTimeChanged runs and the begin label is
                // rebuilt.
                BeginTime = null;
                BeginTime = temp.BeginTimes;
                EndTime = null;
                EndTime = temp.EndTimes;
                
                // SetRemindTimes is called only after every date and time is in place. Each of
                // those setters calls ResetRemind, which would otherwise discard the loaded
                // reminders.
                if (temp.HasRemindTime)
                {
                    this.SetRemindTimes(temp.RemindTimeModels);
                    this.RemindTimeVisibility = Visibility.Visible;
                }
                else
                {
                    this.RemindTimeVisibility = Visibility.Collapsed;
                }
                
                // RemindTimes counts as empty only when it is null or a List<RemindTimeModel> with
                // no items; any other object held there prevents the default setup.
                if (!this.OneDate.HasValue && !this.BeginDate.HasValue && !this.EndDate.HasValue &&
                    !this.BeginTime.HasValue && !this.EndTime.HasValue && (this.RemindTimes == null ||
                                                                           this.RemindTimes is List<RemindTimeModel> remindTimeModels &&
                                                                           remindTimeModels.Count == 0))
                {
                    // With nothing loaded, the entry falls back to Init's all-day-today state and
                    // the reminder list is emptied.
                    this.Init();
                    this.ResetRemind();
                }
            }
           
        }
        #region 属性
        /// <summary>
        /// Current entry mode, which decides which date field a calendar selection writes to and
        /// which columns SetInputType shows.
        /// </summary>
        public InputType SelectedDateType
        {
            get { return (InputType)GetValue(SelectedDateTypeProperty); }
            set { SetValue(SelectedDateTypeProperty, value); }
        }

       

        #endregion

        #region 依赖属性
        /// <summary>
        /// Defaults to OntDate, the single all-day date mode.
        /// </summary>
        public static readonly DependencyProperty SelectedDateTypeProperty =
            DependencyProperty.Register("SelectedDateType", typeof(InputType), typeof(HDateTimePicker),
                new PropertyMetadata(InputType.OntDate));
        #endregion
        /// <summary>
        /// Resets to an all-day entry for today with no range and no times.
        /// </summary>
        public void Init()
        {
            SetInputType(InputType.OntDate);
            // While the mode is OntDate, a SelectionChanged routed to RadCalendar_SelectionChanged
            // copies this date, time of day included, into OneDate. OneDateDateChanged then shows
            // the "全天" label.
            calendar.SelectedDate = DateTime.Now;
            calendar.DisplayDate = DateTime.Now;
            BeginDate = GetTimeNull();
            EndDate = GetTimeNull();
            BeginTime = null;
            EndTime = null;
        }
        /// <summary>
        /// Restores Init's state and then drops any chosen reminders.
        /// </summary>
        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            Init();
            this.ResetRemind();
        }
        /// <summary>
        /// Does nothing while RemindTimes is null, that is, before any reminder list has been set.
        /// Otherwise the list is replaced with an empty one, and the options are rebuilt, which may
        /// seed a default 5-minute reminder.
        /// </summary>
        private void ResetRemind()
        {
            if (this.RemindTimes != null)
            {
                this.SetRemindTimes(new List<RemindTimeModel>());
                // The combo's displayed text is refreshed explicitly after its ItemsSource is
                // replaced.
                remindTimeMultiComb.SetShowText();
            }
        }
        /// <summary>
        /// Switches to range-begin mode and leaves the all-day mode. An existing BeginDate is kept;
        /// only a missing one is seeded with now.
        /// </summary>
        private void BtnAddBeginDate_Click(object sender, RoutedEventArgs e)
        {
            SetInputType(InputType.BeginDate);
            OneDate = GetTimeNull();
            // GetTimeNull always returns null, so this is a plain null check on BeginDate.
            if (BeginDate == GetTimeNull())
            {
                BeginDate = DateTime.Now;
                // A freshly added begin date starts without a time of day, so no minute-based
                // reminders are offered for it yet.
                BeginTime = null;
            }
            // BeginDate is non-null here, either kept or just seeded, so .Value cannot throw.
            SetCalendarDate(BeginDate.Value);

        }

        /// <summary>
        /// Mirror of the begin button for the range end: leaves all-day mode and seeds EndDate with
        /// now only when it is unset.
        /// </summary>
        private void BtnAddEndDate_Click(object sender, RoutedEventArgs e)
        {
            SetInputType(InputType.EndDate);
            OneDate = GetTimeNull();
            if (EndDate == GetTimeNull())
            {
                EndDate = DateTime.Now;
                EndTime = null;
            }
            SetCalendarDate(EndDate.Value);
        }
        /// <summary>
        /// Writes the calendar's selection into whichever date SelectedDateType names. A cleared
        /// selection stores null there, which fires that property's change callback.
        /// </summary>
        private void RadCalendar_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is Calendar calendar)
            {
                switch (SelectedDateType)
                {
                    case InputType.OntDate:
                        // When SelectedDate already equals OneDate, SetValue raises no change, so
                        // SetCalendarDate calls made from the change callbacks do not loop.
                        OneDate = calendar.SelectedDate ?? GetTimeNull();
                        break;
                    case InputType.BeginDate:
                        BeginDate = calendar.SelectedDate ?? GetTimeNull();
                        break;
                    case InputType.EndDate:
                        EndDate = calendar.SelectedDate ?? GetTimeNull();
                        break;
                }
            }
        }
        /// <summary>
        /// Stores the mode and lays out the three grid columns: all three in OntDate mode (the
        /// middle one sized to content), only Col1 for the begin, and only Col3 for the end.
        /// </summary>
        private void SetInputType(InputType type)
        {
            SelectedDateType = type;
            switch (SelectedDateType)
            {
                case InputType.OntDate:
                    Col1.Width = new GridLength(1, GridUnitType.Star);
                    Col2.Width = new GridLength(1, GridUnitType.Auto);
                    Col3.Width = new GridLength(1, GridUnitType.Star);
                    break;
                case InputType.BeginDate:
                    Col1.Width = new GridLength(1, GridUnitType.Star);
                    Col2.Width = new GridLength(0);
                    Col3.Width = new GridLength(0);
                    // Marks the begin button checked so the visible state matches the mode;
                    // nothing here unchecks the end button.
                    btnBeginDateTime.IsChecked = true;
                    break;
                case InputType.EndDate:
                    Col1.Width = new GridLength(0);
                    Col2.Width = new GridLength(0);
                    Col3.Width = new GridLength(1, GridUnitType.Star);
                    btnEndDateTime.IsChecked = true;
                    break;
            }
        }
        /// <summary>
        /// Builds the begin button's text and keeps the range ordered. It clamps BeginDate down to
        /// EndDate when it falls on a later day, and on the same day clamps BeginTime down to
        /// EndTime.
        /// </summary>
        private void SetBeginDateTime()
        {
            string strDesc = "";
            if (BeginDate.HasValue)
            {
                if (EndDate.HasValue && BeginDate.Value.Date > EndDate.Value.Date)
                {
                    // Reassigning BeginDate fires BeginDateChanged again, which re-enters this
                    // method. On that pass the dates match, so it does not loop.
                    this.BeginDate = this.EndDate;
                }

                // Example: begin 5 March, end 2 March. BeginDate becomes EndDate, and the label
                // starts "03月02日".
                strDesc += BeginDate.Value.ToString("MM月dd日");

                if (this.BeginTime.HasValue)
                {
                    // Time is compared only when both dates fall on the same day; on different
                    // days any times are allowed.
                    if (EndDate.HasValue && EndTime.HasValue && BeginDate.Value.Date == EndDate.Value.Date && BeginTime.HasValue && EndTime.HasValue && this.BeginTime > this.EndTime)
                    {
                        this.BeginTime = null;
                        this.BeginTime = this.EndTime;
                    }
                    // Hours are not zero-padded but minutes are, so 9:05 becomes " 9:05", giving
                    // "03月02日 9:05 开始".
                    strDesc += $" {BeginTime.Value.Hours}:{BeginTime.Value.Minutes:00}";
                }
            }
            // With no BeginDate the label is just " 开始", though BeginDateChanged hides this button
            // in that case.
            this.btnBeginDateTime.Content = strDesc + " 开始";
        }
        /// <summary>
        /// Same as SetBeginDateTime for the end side: EndDate is raised to BeginDate, same-day
        /// EndTime is raised to BeginTime, and the label ends in " 截止".
        /// </summary>
        private void SetEndDateTime()
        {
            string strDesc = "";
            if (EndDate.HasValue)
            {
                if (BeginDate.HasValue && EndDate.Value.Date < BeginDate.Value.Date)
                {
                    this.EndDate = this.BeginDate;
                }

                strDesc += EndDate.Value.ToString("MM月dd日");

                if (EndTime.HasValue)
                {
                    // Example: both dates 5 March, begin 14:00, end 10:30. EndTime becomes 14:00
                    // and the label reads "03月05日 14:00 截止".
                    if (BeginDate.HasValue && BeginTime.HasValue && BeginDate.Value.Date == EndDate.Value.Date && EndTime.HasValue && BeginTime.HasValue && EndTime < BeginTime)
                    {
                        this.EndTime = null;
                        this.EndTime = this.BeginTime;
                    }
                    strDesc += $" {EndTime.Value.Hours}:{EndTime.Value.Minutes:00}";
                }
            }
            this.btnEndDateTime.Content = strDesc + " 截止";
        }
        /// <summary>
        /// In whatever mode is current, RadCalendar_SelectionChanged may write this date back into
        /// that mode's property; the change callbacks call this after setting the mode.
        /// </summary>
        private void SetCalendarDate(DateTime dt)
        {
            this.calendar.SelectedDate = dt;
        }
        private void VTextButton_Click(object sender, RoutedEventArgs e)
        {
            ClosePopup();
        }
        /// <summary>
        /// Finds the enclosing Popup with Telerik's ParentOfType; when the control is not hosted in
        /// a Popup, nothing happens.
        /// </summary>
        private void ClosePopup()
        {
            var popup = this.ParentOfType<Popup>();
            if (popup != null)
            {
                popup.IsOpen = false;
            }
        }
        /// <summary>
        /// Always returns null; comparisons against it throughout are null checks on DateTime?
        /// values.
        /// </summary>
        private DateTime? GetTimeNull()
        {
            return null;
        }

        #region 依赖属性
        public DateTime? OneDate
        {
            get { return (DateTime?)GetValue(OneDateProperty); }
            set { SetValue(OneDateProperty, value); }
        }
        public static readonly DependencyProperty OneDateProperty =
             DependencyProperty.Register("OneDate", typeof(DateTime?), typeof(HDateTimePicker), new PropertyMetadata(OneDateDateChanged));
        /// <summary>
        /// A null OneDate reveals the placeholder line and hands the layout to begin mode. A set
        /// OneDate shows "MM月dd日 全天", switches to OntDate, and selects that day.
        /// </summary>
        private static void OneDateDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is HDateTimePicker option)
            {
                // Switching to begin mode here means clearing OneDate from BeginDateChanged or
                // EndDateChanged also runs this branch.
                if (option.OneDate == option.GetTimeNull())
                {
                    option.tbOneDay.Text = null;
                    option.tbOneDay.Visibility = Visibility.Collapsed;
                    option.lineOneDay.Visibility = Visibility.Visible;
                    option.SetInputType(InputType.BeginDate);
                }
                else
                {
                    option.tbOneDay.Text = option.OneDate.Value.ToString("MM月dd日 全天");
                    option.tbOneDay.Visibility = Visibility.Visible;
                    option.lineOneDay.Visibility = Visibility.Collapsed;
                    option.SetInputType(InputType.OntDate);
                    // Selecting the same date in OntDate mode writes an equal OneDate back, which
                    // raises no change.
                    option.SetCalendarDate(option.OneDate.Value);
                }

                // Any all-day change discards the chosen reminders.
                option.ResetRemind();
            }
        }
        /// <summary>
        /// Start of the range. Setting it clears OneDate, so the all-day and range modes never both
        /// hold a date after a change.
        /// </summary>
        public DateTime? BeginDate
        {
            get { return (DateTime?)GetValue(BeginDateProperty); }
            set { SetValue(BeginDateProperty, value); }
        }
        public static readonly DependencyProperty BeginDateProperty =
             DependencyProperty.Register("BeginDate", typeof(DateTime?), typeof(HDateTimePicker), new PropertyMetadata(BeginDateChanged));
        /// <summary>
        /// A null BeginDate shows the add button in place of the begin label. A value shows the
        /// label, moves the calendar to begin mode on that date, reorders the range through
        /// SetBeginDateTime, and clears OneDate.
        /// </summary>
        private static void BeginDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is HDateTimePicker option)
            {
                if (option.BeginDate == option.GetTimeNull())
                {
                    option.btnAddBeginDate.Visibility = Visibility.Visible;
                    option.btnBeginDateTime.Visibility = Visibility.Collapsed;
                }
                else
                {
                    option.btnAddBeginDate.Visibility = Visibility.Collapsed;
                    option.btnBeginDateTime.Visibility = Visibility.Visible;
                    option.SetInputType(InputType.BeginDate);
                    option.SetCalendarDate(option.BeginDate.Value);
                    option.SetBeginDateTime();
                    // Clearing OneDate here is what makes the range mode exclusive with the
                    // all-day mode.
                    option.OneDate = option.GetTimeNull();
                }

                option.ResetRemind();
            }
        }
        /// <summary>
        /// Typed as object, yet every reader in this class casts it to List&lt;RemindTimeModel&gt;.
        /// A list of another type reads as null at those casts.
        /// </summary>
        public object RemindTimes
        {
            get { return GetValue(RemindTimesProperty); }
            set { SetValue(RemindTimesProperty, value); }
        }
        public static readonly DependencyProperty RemindTimesProperty =
             DependencyProperty.Register("RemindTimes", typeof(object), typeof(HDateTimePicker), new PropertyMetadata(null));
        public DateTime? EndDate
        {
            get { return (DateTime?)GetValue(EndDateProperty); }
            set { SetValue(EndDateProperty, value); }
        }
        public static readonly DependencyProperty EndDateProperty =
             DependencyProperty.Register("EndDate", typeof(DateTime?), typeof(HDateTimePicker), new PropertyMetadata(EndDateChanged));
        /// <summary>
        /// End-side counterpart of BeginDateChanged: it shows or hides the add and label buttons,
        /// selects the end date in end mode, clamps the range through SetEndDateTime, and clears
        /// OneDate.
        /// </summary>
        private static void EndDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is HDateTimePicker option)
            {
                if (option.EndDate == option.GetTimeNull())
                {
                    option.btnAddEndDate.Visibility = Visibility.Visible;
                    option.btnEndDateTime.Visibility = Visibility.Collapsed;
                }
                else
                {
                    option.btnAddEndDate.Visibility = Visibility.Collapsed;
                    option.btnEndDateTime.Visibility = Visibility.Visible;
                    option.SetInputType(InputType.EndDate);
                    option.SetCalendarDate(option.EndDate.Value);
                    option.SetEndDateTime();
                    option.OneDate = option.GetTimeNull();
                }

                option.ResetRemind();
            }
        }
        /// <summary>
        /// Optional time of day for BeginDate. It only affects the label and reminders when
        /// BeginDate is set, or when OneDate is set.
        /// </summary>
        public TimeSpan? BeginTime
        {
            get { return (TimeSpan?)GetValue(BeginTimeProperty); }
            set { SetValue(BeginTimeProperty, value); }
        }
        public static readonly DependencyProperty BeginTimeProperty =
             DependencyProperty.Register("BeginTime", typeof(TimeSpan?), typeof(HDateTimePicker), new PropertyMetadata(BeginTimeChanged));
        /// <summary>
        /// Rebuilds the begin label, which may clamp the time against EndTime, and resets reminders
        /// so the minute-based options match the new time.
        /// </summary>
        private static void BeginTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is HDateTimePicker option)
            {

                option.SetBeginDateTime();

                option.ResetRemind();
            }
        }
        public TimeSpan? EndTime
        {
            get { return (TimeSpan?)GetValue(EndTimeProperty); }
            set { SetValue(EndTimeProperty, value); }
        }

        public static readonly DependencyProperty EndTimeProperty =
             DependencyProperty.Register("EndTime", typeof(TimeSpan?), typeof(HDateTimePicker), new PropertyMetadata(EndTimeChanged));
        public ICommand OkCommand
        {
            get { return (ICommand)GetValue(OkCommandProperty); }
            set { SetValue(OkCommandProperty, value); }
        }
        public static readonly DependencyProperty OkCommandProperty =
            DependencyProperty.Register("OkCommand", typeof(ICommand), typeof(HDateTimePicker), new PropertyMetadata(null));
        public ICommand CancelCommand
        {
            get { return (ICommand)GetValue(CancelCommandProperty); }
            set { SetValue(CancelCommandProperty, value); }
        }
        public static readonly DependencyProperty CancelCommandProperty =
            DependencyProperty.Register("CancelCommand", typeof(ICommand), typeof(HDateTimePicker), new PropertyMetadata(null));
        /// <summary>
        /// Defaults to Collapsed. The Loaded handler shows it only when the loaded model reports
        /// HasRemindTime.
        /// </summary>
        public Visibility RemindTimeVisibility
        {
            get { return (Visibility)GetValue(RemindTimeVisibilityProperty); }
            set { SetValue(RemindTimeVisibilityProperty, value); }
        }
        public static readonly DependencyProperty RemindTimeVisibilityProperty =
            DependencyProperty.Register("RemindTimeVisibility", typeof(Visibility), typeof(HDateTimePicker),
                new PropertyMetadata(Visibility.Collapsed));
        /// <summary>
        /// End-time counterpart of BeginTimeChanged.
        /// </summary>
        private static void EndTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is HDateTimePicker option)
            {
                option.SetEndDateTime();
                option.ResetRemind();
            }
        }
        #endregion
        #region 类
        /// <summary>
        /// SelectedDateType uses these values to choose the calendar's target date and the grid
        /// layout.
        /// </summary>
        public enum InputType
        {
            /// <summary>
            /// 全天
            /// </summary>
            OntDate,
            /// <summary>
            /// 开始时间
            /// </summary>
            BeginDate,
            /// <summary>
            /// 结束时间
            /// </summary>
            EndDate
        }
        #endregion
        #region 逻辑事件

        /// <summary>
        /// 处理日历控件点击按钮会丢失戳获焦点问题
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void calendar_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only a capture held by the calendar's CalendarItem is released, so captures taken by
            // other elements are left alone.
            if (Mouse.Captured is CalendarItem)
            {
                Mouse.Capture(null);
            }
        }
        /// <summary>
        /// 阻止鼠标按下等事件的继续向下面的对象传播
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void userControl_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Because this is a Preview (tunnelling) handler, marking it handled also stops the
            // paired bubbling MouseLeftButtonUp for handlers not registered for handled events.
            e.Handled = true;
        }

       
        #endregion

        /// <summary>
        /// Applies the user's checked reminder options to RemindTimes. Unchecked options that
        /// carried a model are removed, and new models are created for checked options without one.
        /// SetRemindTimes then rebuilds the option list.
        /// </summary>
        private void remindTimeMultiComb_MultiOk(object sender, RoutedEventArgs e)
        {
            if (this.RemindTimes == null)
            {
                this.RemindTimes = new List<RemindTimeModel>() { };
            }

            // rms is the same list instance stored in RemindTimes, so the removals and additions
            // below edit it in place.
            var rms = this.RemindTimes as List<RemindTimeModel>;
            var multiCBxOptions = new System.Collections.ObjectModel.ObservableCollection<MultiCbxBaseData>();
            if (sender != null)
            {
                // The options come from the sending MultiComboBox's ItemsSource. With a null
                // sender the loops below run over an empty collection.
                multiCBxOptions = (sender as MultiComboBox).ItemsSource as System.Collections.ObjectModel.ObservableCollection<MultiCbxBaseData>;
            }
            // Reference removal: it matches the exact RemindTimeModel instance stored in the
            // option's DtoData.
            foreach (var ao in multiCBxOptions.Where(t=>!t.IsCheck && t.DtoData != null).ToList())
            {
                rms.Remove(ao.DtoData as RemindTimeModel);
            }
            foreach (var ao in multiCBxOptions.Where(t=>t.IsCheck && t.DtoData == null))
            {
                // The empty option is skipped, so ticking it never produces a model.
                if (!ao.IsEmpty)
                {
                    // RemindTime is computed now from the current dates and times through
                    // GetRemindTime. Id and LocalRemindId each get a fresh GUID.
                    rms.Add(new RemindTimeModel { Id = Guid.NewGuid().ToString(), ActionStatus = ao.ActionStatus, DelayTime = ao.IntervalTick, LocalRemindId = Guid.NewGuid().ToString(), RemindTime = this.GetRemindTime(ao.ActionStatus, ao.IntervalTick) });
                }
            }
            this.SetRemindTimes(rms);

            //发布埋点事件
            Miverio.IA.Client.Common.MessageEventBus.Instance.Publish(Miverio.IA.Client.Common.MessageTokens.ByryingPoint, null, new Miverio.IA.Client.Common.MessageEventArgs { Argument = new Miverio.IA.Client.Common.HCommandTracking { ModuleType = "事项", EventOpera = "事项提醒", OperaType = "添加提醒" } });
        }
        /// <summary>
        /// Stores the reminders in RemindTimes and rebuilds the combo's options from the current
        /// dates and times. Existing reminders are matched by ActionStatus and DelayTime ticks.
        /// Status 5 options use hour offsets from OneDate when it has no times; 3 and 4 use hour
        /// offsets from a begin or end date without a time; 1 and 2 use minute lead times before
        /// BeginTime and EndTime.
        /// </summary>
        private void SetRemindTimes(IEnumerable<RemindTimeModel> remindTimeModels)
        {
            // ToList copies the input, and the copy becomes RemindTimes. Any default reminder
            // added below therefore also lands in RemindTimes.
            var rms = remindTimeModels.ToList();
            RemindTimes = rms;
            var isEmptyReamind = false;
            var multiCBxOptions = new System.Collections.ObjectModel.ObservableCollection<MultiCbxBaseData>();
            // The leading option is checked only when there are no reminders.
            if (rms.Count == 0)
            {
                multiCBxOptions.Add(new MultiCbxBaseData("", true));
                isEmptyReamind = true;
            }
            else
            {
                multiCBxOptions.Add(new MultiCbxBaseData("", false));
            }
            var hasBeginTime = false;
            var hasEndTime = false;
            // On an all-day entry with no times only status-5 options appear. Any time present
            // instead enables the minute-based options further down.
            if (OneDate != null)
            {
                if (BeginTime == null && EndTime == null)
                {
                    foreach (var dp in remindTimeMultiComb.HourTimeList)
                    {
                        var tick = TimeSpan.FromHours(dp).Ticks;
                        // If several reminders share a status and delay, the first one found is
                        // linked to the option.
                        var existReminds = rms.FirstOrDefault(t => t.DelayTime == tick && t.ActionStatus == 5);
                        if (existReminds != null)
                        {
                            var mcbo = new MultiCbxBaseData(existReminds.Id, true, 5, false, tick, existReminds);
                            multiCBxOptions.Add(mcbo);
                        }
                        else
                        {
                            var mcbo = new MultiCbxBaseData("", false, 5, non: false, tick);
                            multiCBxOptions.Add(mcbo);
                        }
                    }
                }
                if (BeginTime != null)
                {
                    hasBeginTime = true;
                }
                if (EndTime != null)
                {
                    hasEndTime = true;
                }
            }
            // A begin date with a time gets minute options (status 1); without a time it gets hour
            // offsets from the start of that day (status 3).
            if (BeginDate != null && BeginTime != null)
            {
                hasBeginTime = true;
            }
            else if(BeginDate != null)
            {
                // Example: an HourTimeList entry of 9 gives TimeSpan.FromHours(9).Ticks, which
                // GetRemindTime places at 09:00 on BeginDate.
                foreach (var dp in remindTimeMultiComb.HourTimeList)
                {
                    var tick = TimeSpan.FromHours(dp).Ticks;
                    var existReminds = rms.FirstOrDefault(t => t.DelayTime == tick && t.ActionStatus == 3);
                    if (existReminds != null)
                    {
                        var mcbo = new MultiCbxBaseData(existReminds.Id, true, 3, false, tick, existReminds);
                        multiCBxOptions.Add(mcbo);
                    }
                    else
                    {
                        var mcbo = new MultiCbxBaseData("", false, 3, non: false, tick);
                        multiCBxOptions.Add(mcbo);
                    }
                }
            }
            // Same split for the end date: with a time it gets status-2 minute options, and
            // without a time status-4 hour offsets.
            if (EndDate != null && EndTime != null)
            {
                hasEndTime = true;
            }
            else if (EndDate != null)
            {
                foreach (var dp in remindTimeMultiComb.HourTimeList)
                {
                    var tick = TimeSpan.FromHours(dp).Ticks;
                    var existReminds = rms.FirstOrDefault(t => t.DelayTime == tick && t.ActionStatus == 4);
                    if (existReminds != null)
                    {
                        var mcbo = new MultiCbxBaseData(existReminds.Id, true, 4, false, tick, existReminds);
                        multiCBxOptions.Add(mcbo);
                    }
                    else
                    {
                        var mcbo = new MultiCbxBaseData("", false, 4, non: false, tick);
                        multiCBxOptions.Add(mcbo);
                    }
                }
            }

            // hasBeginTime is set either by a begin date with a time or by an all-day entry with a
            // BeginTime.
            if (hasBeginTime)
            {
                foreach (var dp in remindTimeMultiComb.StartMinTimeList)
                {
                    var tick = TimeSpan.FromMinutes(dp).Ticks;
                    var existReminds = rms.FirstOrDefault(t => t.DelayTime == tick && t.ActionStatus == 1);
                    if (existReminds != null)
                    {
                        var mcbo = new MultiCbxBaseData(existReminds.Id, true, 1, false, tick, existReminds);
                        multiCBxOptions.Add(mcbo);
                    }
                    else
                    {
                        RemindTimeModel rm = null;
                        // A default reminder is seeded only when the incoming list was empty and
                        // this option's lead time is 5 minutes; the empty option is unchecked to
                        // match.
                        var isCheck = isEmptyReamind && dp == 5;
                        if (isCheck)
                        {
                            var emReminds = multiCBxOptions.FirstOrDefault(t => t.IsEmpty);
                            if (emReminds != null)
                            {
                                emReminds.IsSelected = false;
                                emReminds.IsCheck = false;
                            }
                            // Example: BeginDate 5 March with BeginTime 9:00 gives a checked
                            // reminder at 8:55 on 5 March.
                            rm = new RemindTimeModel { Id = Guid.NewGuid().ToString(), ActionStatus = 1, DelayTime = tick, LocalRemindId = Guid.NewGuid().ToString(), RemindTime = this.GetRemindTime(1, tick) };
                            rms.Add(rm);
                        }
                        // Options that are not checked carry no model and an empty id, so
                        // remindTimeMultiComb_MultiOk later creates models only for those the user
                        // ticks.
                        var mcbo = new MultiCbxBaseData(rm == null ? "" : rm.Id, isCheck, 1, false, tick, rm);
                        multiCBxOptions.Add(mcbo);
                    }
                }
            }

            if (hasEndTime)
            {
                foreach (var dp in remindTimeMultiComb.EndMinTimeList)
                {
                    var tick = TimeSpan.FromMinutes(dp).Ticks;
                    var existReminds = rms.FirstOrDefault(t => t.DelayTime == tick && t.ActionStatus == 2);
                    if (existReminds != null)
                    {
                        var mcbo = new MultiCbxBaseData(existReminds.Id, true, 2, false, tick, existReminds);
                        multiCBxOptions.Add(mcbo);
                    }
                    else
                    {
                        RemindTimeModel rm = null;
                        // isEmptyReamind is not reset after a begin-side seed, so when both times
                        // exist both sides can gain a 5-minute default.
                        var isCheck = isEmptyReamind && dp == 5;
                        if (isCheck)
                        {
                            var emReminds = multiCBxOptions.FirstOrDefault(t => t.IsEmpty);
                            if (emReminds != null)
                            {
                                emReminds.IsSelected = false;
                                emReminds.IsCheck = false;
                            }
                            rm = new RemindTimeModel { Id = Guid.NewGuid().ToString(), ActionStatus = 2, DelayTime = tick, LocalRemindId = Guid.NewGuid().ToString(), RemindTime = this.GetRemindTime(2, tick) };
                            rms.Add(rm);
                        }
                        var mcbo = new MultiCbxBaseData(rm == null ? "" : rm.Id, isCheck, 2, false, tick, rm);
                        multiCBxOptions.Add(mcbo);
                    }
                }
            }

            // Replacing ItemsSource rebuilds the combo; callers such as ResetRemind refresh its
            // text afterwards.
            this.remindTimeMultiComb.ItemsSource = multiCBxOptions;
        }

        /// <summary>
        /// Clears every date and time and the reminder list. Each null assignment that is an actual
        /// change runs its callback, which updates labels and layout and resets reminders.
        /// </summary>
        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            OneDate = GetTimeNull();
            BeginDate = GetTimeNull();
            EndDate = GetTimeNull();
            BeginTime = null;
            BeginTime = null;
            EndTime = null;
            EndTime = null;
            // RemindTimes is assigned directly, so the combo's options stay as the last
            // ResetRemind built them.
            RemindTimes = new List<RemindTimeModel>();
            // Clearing the selection writes null into the current mode's date, which is already
            // null here.
            calendar.SelectedDate = null;
        }

        /// <summary>
        /// Turns an ActionStatus and delay in ticks into an absolute time. Statuses 1 and 2
        /// subtract the delay from the date plus BeginTime or EndTime; statuses 3, 4 and 5 add it
        /// to midnight of the relevant date. OneDate is used in place of the range dates whenever
        /// it is set.
        /// </summary>
        private DateTime GetRemindTime(sbyte actionStatus, long intervalTick)
        {
            // Statuses other than 1 to 5 return the current time unchanged.
            DateTime dt = DateTime.Now;
            switch (actionStatus)
            {
                case 1:
                    if (this.OneDate.HasValue)
                    {
                        // Requires BeginTime to be set; .Value on a null TimeSpan? throws
                        // InvalidOperationException. SetRemindTimes creates status-1 options only
                        // when a begin time exists.
                        dt = this.OneDate.Value.Date.Add(this.BeginTime.Value).Subtract(TimeSpan.FromTicks(intervalTick));
                    }
                    else
                    {
                        dt = this.BeginDate.Value.Date.Add(this.BeginTime.Value).Subtract(TimeSpan.FromTicks(intervalTick));
                    }
                    break;
                case 2:
                    if (this.OneDate.HasValue)
                    {
                        dt = this.OneDate.Value.Date.Add(this.EndTime.Value).Subtract(TimeSpan.FromTicks(intervalTick));
                    }
                    else
                    {
                        // Example: EndDate 5 March, EndTime 18:00, delay 30 minutes gives 17:30 on
                        // 5 March.
                        dt = this.EndDate.Value.Date.Add(this.EndTime.Value).Subtract(TimeSpan.FromTicks(intervalTick));
                    }
                    break;
                case 3:
                    if (this.OneDate.HasValue)
                    {
                        dt = this.OneDate.Value.Date.Add(TimeSpan.FromTicks(intervalTick));
                    }
                    else
                    {
                        // Example: BeginDate 5 March with a 9-hour delay gives 09:00 on 5 March;
                        // the date's own time of day is dropped by .Date.
                        dt = this.BeginDate.Value.Date.Add(TimeSpan.FromTicks(intervalTick));
                    }
                    break;
                case 4:
                    if (this.OneDate.HasValue)
                    {
                        dt = this.OneDate.Value.Date.Add(TimeSpan.FromTicks(intervalTick));
                    }
                    else
                    {
                        dt = this.EndDate.Value.Date.Add(TimeSpan.FromTicks(intervalTick));
                    }
                    break;
                // Requires OneDate; SetRemindTimes offers status 5 only when OneDate is set.
                case 5:
                    dt = this.OneDate.Value.Date.Add(TimeSpan.FromTicks(intervalTick));
                    break;
            }
            return dt;
        }
    }
}
