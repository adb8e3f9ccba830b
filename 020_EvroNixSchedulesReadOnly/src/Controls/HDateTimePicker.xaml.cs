/*
 * Edits a schedule item's time as either one all-day date or a begin and end date, each with an
 * optional time of day, plus a set of reminders picked in a multi-select combo. Every value is a
 * dependency property whose change callback refreshes the buttons and labels, switches which
 * calendar column is in use, and clears the chosen reminders through ResetRemind. Setting a begin
 * or end date clears the all-day date, and begin and end labels clamp each other so the range
 * never runs backwards. SelectedDateType decides which property a calendar click writes to.
 * Reminder entries are rebuilt from the current dates and times, and confirmed choices become
 * RemindTimeModel objects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Miverio.IA.Client.Common;
using EvroNix.Schedules.ReadOnly.Interface;
using EvroNix.Schedules.ReadOnly.Model;
using Telerik.Windows.Controls;

namespace EvroNix.Schedules.ReadOnly.Controls
{


    /// <summary>
    /// HDateTimePicker.xaml 的交互逻辑
    /// </summary>
    public partial class HDateTimePicker
    {
        public HDateTimePicker()
        {
            InitializeComponent();
            // The item's values are read when the control is first loaded.
            Loaded += HDateTimePicker_Loaded;
            // A picker that stays shown while its item changes (the chart's 事项 tab) reads the new item.
            DataContextChanged += (s, e) => { if (IsLoaded) HDateTimePicker_Loaded(s, null); };
        }


        /// <summary>
        /// Copies the DataContext item's schedule model into the dependency properties; does
        /// nothing when the DataContext is not an IScheduleTime.
        /// </summary>
        private void HDateTimePicker_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is IScheduleTime item)
            {
                var obj = item.GetScheduleTimeModel();
                OneDate = obj.OneDate;
                // The end is emptied first so the begin values are not clamped against the end
                // left in the control.
                EndDate = GetTimeNull();
                EndTime = null;
                // A non-null BeginDate or EndDate makes its change callback clear OneDate, so a
                // model with both an all-day date and a range ends up showing the range.
                BeginDate = obj.BeginDate;
                EndDate = obj.EndDate;
                // Going through null guarantees a real value change, so BeginTimeChanged rebuilds
                // the label against the dates just loaded even when the model's time equals the
                // one already held; dependency property callbacks only run on a change.
                BeginTime = null;
                BeginTime = obj.BeginTimes;
                EndTime = null;
                EndTime = obj.EndTimes;
                // Reminders are applied only after every date and time, because each of those
                // change callbacks calls ResetRemind, which would empty them, and SetRemindTimes
                // builds its entries from those dates and times.
                if (obj.HasRemindTime)
                {
                    SetRemindTimes(obj.RemindTimeModels);
                    RemindTimeVisibility = Visibility.Visible;
                }
                else
                {
                    RemindTimeVisibility = Visibility.Collapsed;
                }

                // A model with no date, no time and no reminders starts the picker from Init
                // instead, so it opens on today in all-day mode.
                if (OneDate == null &&
                    BeginDate == null &&
                    EndDate == null &&
                    BeginTime == null &&
                    EndTime == null &&
                    (RemindTimes == null || RemindTimes is List<RemindTimeModel> temp && temp.Count == 0))
                {
                    Init();
                    ResetRemind();
                }
            }
        }


        /// <summary>
        /// Chooses which value a calendar click edits: the all-day date, the begin date or the end
        /// date.
        /// </summary>
        public enum InputType { OntDate, BeginDate, EndDate }

        /// <summary>
        /// Defaults to the all-day mode; read by RadCalendar_SelectionChanged to route the
        /// calendar's selected date.
        /// </summary>
        public static readonly DependencyProperty SelectedDateTypeProperty =
            DependencyProperty.Register("SelectedDateType", typeof(InputType),
                typeof(HDateTimePicker), new PropertyMetadata(InputType.OntDate));

        public InputType SelectedDateType
        {
            get => (InputType)GetValue(SelectedDateTypeProperty);
            set => SetValue(SelectedDateTypeProperty, value);
        }

        /// <summary>
        /// Returns the picker to an all-day selection of today with no range and no times.
        /// </summary>
        public void Init()
        {
            // The mode is set before the calendar selection changes, so a resulting selection
            // change is routed to OneDate rather than to a range end.
            SetInputType(InputType.OntDate);
            // DisplayDate is set too so the calendar shows the current month, not only the
            // selected day.
            calendar.SelectedDate = DateTime.Now;
            calendar.DisplayDate = DateTime.Now;
            BeginDate = GetTimeNull();
            EndDate = GetTimeNull();
            BeginTime = null;
            EndTime = null;
        }

        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            Init();
            ResetRemind();
        }

        /// <summary>
        /// Empties the chosen reminders and rebuilds the combo entries for the current dates; it
        /// does nothing until RemindTimes has been set once, so a picker that never had reminders
        /// keeps RemindTimes null.
        /// </summary>
        private void ResetRemind()
        {
            if (RemindTimes != null)
            {
                SetRemindTimes(new List<RemindTimeModel>());
                remindTimeMultiComb.SetShowText();
            }
        }

        /// <summary>
        /// Starts or resumes editing the begin date: an empty begin date is filled with the current
        /// moment and no time, and the calendar jumps to it.
        /// </summary>
        private void BtnAddBeginDate_Click(object sender, RoutedEventArgs e)
        {
            SetInputType(InputType.BeginDate);
            // Leaving all-day mode: OneDate's callback shows the placeholder line in place of the
            // all-day text.
            OneDate = GetTimeNull();
            if (BeginDate == GetTimeNull())
            {
                BeginDate = DateTime.Now;
                BeginTime = null;
            }

            SetCalendarDate(BeginDate.Value);
        }

        /// <summary>
        /// Mirror of BtnAddBeginDate_Click for the end date.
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
        /// Writes the calendar's selected date into OneDate, BeginDate or EndDate according to
        /// SelectedDateType; a cleared selection empties that property.
        /// </summary>
        private void RadCalendar_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is Calendar temp)
            {
                switch (SelectedDateType)
                {
                    case InputType.OntDate:
                        OneDate = temp.SelectedDate ?? GetTimeNull();
                        break;

                    case InputType.BeginDate:
                        BeginDate = temp.SelectedDate ?? GetTimeNull();
                        break;

                    case InputType.EndDate:
                        EndDate = temp.SelectedDate ?? GetTimeNull();
                        break;
                }
            }
        }

        /// <summary>
        /// Stores the mode and resizes the three grid columns so only the part being edited takes
        /// space.
        /// </summary>
        private void SetInputType(InputType type)
        {
            SelectedDateType = type;
            switch (SelectedDateType)
            {
                case InputType.OntDate:
                    // All-day mode: the outer columns share the width as stars and the middle one
                    // sizes to its content.
                    Col1.Width = new GridLength(1, GridUnitType.Star);
                    Col2.Width = new GridLength(1, GridUnitType.Auto);
                    Col3.Width = new GridLength(1, GridUnitType.Star);
                    break;

                // Begin mode shows only the first column and marks the begin button checked.
                case InputType.BeginDate:
                    Col1.Width = new GridLength(1, GridUnitType.Star);
                    Col2.Width = new GridLength(0);
                    Col3.Width = new GridLength(0);
                    btnBeginDateTime.IsChecked = true;
                    break;

                // End mode shows only the third column and marks the end button checked.
                case InputType.EndDate:
                    Col1.Width = new GridLength(0);
                    Col2.Width = new GridLength(0);
                    Col3.Width = new GridLength(1, GridUnitType.Star); ;
                    btnEndDateTime.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Builds the begin button's text, first clamping the begin so it never falls after the
        /// end.
        /// </summary>
        private void SetBeginDateTime()
        {
            string strDatetime = "";
            if (BeginDate != null)
            {
                if (EndDate != null)
                {
                    // Only calendar days are compared: a begin date later than the end date is
                    // pulled back to the end date, which re-enters BeginDateChanged and this
                    // method before the label is built.
                    if (BeginDate.Value.Date > EndDate.Value.Date)
                    {
                        BeginDate = EndDate;
                    }
                }
                // Month and day are zero-padded, so the fifth of March shows as 03月05日.
                strDatetime += BeginDate.Value.ToString("MM月dd日");
                if (BeginTime != null)
                {
                    // Times are compared only when both ends fall on the same day; on different
                    // days any times are allowed.
                    if (EndDate != null && EndTime != null && BeginDate.Value.Date == EndDate.Value.Date)
                    {
                        if (BeginTime > EndTime)
                        {
                            // For example, begin 10:30 and end 09:15 on the same day set the begin
                            // to 09:15; each assignment re-enters BeginTimeChanged, which rebuilds
                            // this label and resets the reminders.
                            BeginTime = default(TimeSpan?);
                            BeginTime = EndTime;
                        }
                    }
                    // Hours are not padded but minutes are, so 9 h 5 min shows as 9:05.
                    strDatetime += $" {BeginTime.Value.Hours}:{BeginTime.Value.Minutes:00}";
                }
            }

            btnBeginDateTime.Content = strDatetime + " 开始";
        }

        /// <summary>
        /// Builds the end button's text, clamping the end so it never falls before the begin; the
        /// mirror of SetBeginDateTime.
        /// </summary>
        private void SetEndDateTime()
        {
            string strDatetime = "";
            if (EndDate != null)
            {
                if (BeginDate != null)
                {
                    // An end day earlier than the begin day is moved forward to the begin day.
                    if (EndDate.Value.Date < BeginDate.Value.Date)
                    {
                        EndDate = BeginDate;
                    }
                }
                strDatetime += EndDate.Value.ToString("MM月dd日");
                if (EndTime != null)
                {
                    if (BeginDate != null && BeginTime != null && BeginDate.Value.Date == EndDate.Value.Date)
                    {
                        if (EndTime < BeginTime)
                        {
                            // On the same day an end time before the begin time is raised to the
                            // begin time.
                            EndTime = default(TimeSpan?);
                            EndTime = BeginTime;
                        }
                    }
                    strDatetime += $" {EndTime.Value.Hours}:{EndTime.Value.Minutes:00}";

                }
            }

            btnEndDateTime.Content = strDatetime + " 截止";
        }

        /// <summary>
        /// Selecting a date here also raises the calendar's selection change, which writes it back
        /// into the property for the current mode.
        /// </summary>
        private void SetCalendarDate(DateTime dt)
        {
            calendar.SelectedDate = dt;
        }

        private void VTextButton_Click(object sender, RoutedEventArgs e)
        {
            ClosePopup();
        }

        /// <summary>
        /// Closes the nearest Popup found by ParentOfType among the control's ancestors; when the
        /// control is not inside a popup nothing happens.
        /// </summary>
        private void ClosePopup()
        {
            if (this.ParentOfType<Popup>() is Popup temp)
            {
                temp.IsOpen = false;
            }
        }

        /// <summary>
        /// Returns a null DateTime?, so each comparison with it is a plain null check.
        /// </summary>
        private DateTime? GetTimeNull()
        {
            return default(DateTime?);
        }


        public static readonly DependencyProperty OneDateProperty =
            DependencyProperty.Register("OneDate", typeof(DateTime?),
                typeof(HDateTimePicker), new PropertyMetadata(OneDateDateChanged));

        public DateTime? OneDate
        {
            get => (DateTime?)GetValue(OneDateProperty);
            set => SetValue(OneDateProperty, value);
        }

        /// <summary>
        /// Shows the all-day text or the placeholder line, selects the matching mode and clears the
        /// reminders.
        /// </summary>
        private static void OneDateDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is HDateTimePicker ctrl)
            {
                // With no all-day date the picker falls back to begin-date mode.
                if (ctrl.OneDate == ctrl.GetTimeNull())
                {
                    ctrl.tbOneDay.Text = null;
                    ctrl.tbOneDay.Visibility = Visibility.Collapsed;
                    ctrl.lineOneDay.Visibility = Visibility.Visible;
                    ctrl.SetInputType(InputType.BeginDate);
                }
                else
                {
                    // Besides month and day, the text carries the 全天 suffix.
                    ctrl.tbOneDay.Text = ctrl.OneDate.Value.ToString("MM月dd日 全天");
                    ctrl.tbOneDay.Visibility = Visibility.Visible;
                    ctrl.lineOneDay.Visibility = Visibility.Collapsed;
                    ctrl.SetInputType(InputType.OntDate);
                    ctrl.SetCalendarDate(ctrl.OneDate.Value);
                }

                ctrl.ResetRemind();
            }
        }

        public static readonly DependencyProperty BeginDateProperty =
            DependencyProperty.Register("BeginDate", typeof(DateTime?),
                typeof(HDateTimePicker), new PropertyMetadata(BeginDateChanged));

        public DateTime? BeginDate
        {
            get => (DateTime?)GetValue(BeginDateProperty);
            set => SetValue(BeginDateProperty, value);
        }

        /// <summary>
        /// A null begin date shows the add button; a set one shows the begin button, selects it on
        /// the calendar, rebuilds its label and leaves all-day mode.
        /// </summary>
        private static void BeginDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is HDateTimePicker ctrl)
            {
                if (ctrl.BeginDate == ctrl.GetTimeNull())
                {
                    ctrl.btnAddBeginDate.Visibility = Visibility.Visible;
                    ctrl.btnBeginDateTime.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ctrl.btnAddBeginDate.Visibility = Visibility.Collapsed;
                    ctrl.btnBeginDateTime.Visibility = Visibility.Visible;
                    ctrl.SetInputType(InputType.BeginDate);
                    ctrl.SetCalendarDate(ctrl.BeginDate.Value);
                    ctrl.SetBeginDateTime();
                    // Clearing OneDate runs its callback, which switches the mode to begin-date
                    // editing.
                    ctrl.OneDate = ctrl.GetTimeNull();
                }

                // Any change of the begin date discards the chosen reminders.
                ctrl.ResetRemind();
            }
        }


        /// <summary>
        /// Held as object but read everywhere as a List of RemindTimeModel; it has no change
        /// callback, so setting it directly does not rebuild the combo entries.
        /// </summary>
        public static readonly DependencyProperty RemindTimesProperty =
            DependencyProperty.Register("RemindTimes", typeof(Object),
                typeof(HDateTimePicker), new PropertyMetadata());

        public Object RemindTimes
        {
            get => GetValue(RemindTimesProperty);
            set => SetValue(RemindTimesProperty, value);
        }

        public static readonly DependencyProperty EndDateProperty =
            DependencyProperty.Register("EndDate", typeof(DateTime?),
                typeof(HDateTimePicker), new PropertyMetadata(EndDateChanged));

        public DateTime? EndDate
        {
            get => (DateTime?)GetValue(EndDateProperty);
            set => SetValue(EndDateProperty, value);
        }

        /// <summary>
        /// Mirror of BeginDateChanged for the end date; as with BeginDateChanged, clearing OneDate
        /// runs OneDateDateChanged, which sets the mode to begin-date editing whenever OneDate was
        /// set.
        /// </summary>
        private static void EndDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is HDateTimePicker ctrl)
            {
                if (ctrl.EndDate == ctrl.GetTimeNull())
                {
                    ctrl.btnAddEndDate.Visibility = Visibility.Visible;
                    ctrl.btnEndDateTime.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ctrl.btnAddEndDate.Visibility = Visibility.Collapsed;
                    ctrl.btnEndDateTime.Visibility = Visibility.Visible;
                    ctrl.SetInputType(InputType.EndDate);
                    ctrl.SetCalendarDate(ctrl.EndDate.Value);
                    ctrl.SetEndDateTime();
                    ctrl.OneDate = ctrl.GetTimeNull();
                }

                ctrl.ResetRemind();
            }
        }

        public static readonly DependencyProperty BeginTimeProperty =
            DependencyProperty.Register("BeginTime", typeof(TimeSpan?),
                typeof(HDateTimePicker), new PropertyMetadata(BeginTimeChanged));

        public TimeSpan? BeginTime
        {
            get => (TimeSpan?)GetValue(BeginTimeProperty);
            set => SetValue(BeginTimeProperty, value);
        }

        /// <summary>
        /// A new begin time rebuilds the begin label, which may clamp it to the end time, and
        /// clears the chosen reminders.
        /// </summary>
        private static void BeginTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is HDateTimePicker ctrl)
            {
                ctrl.SetBeginDateTime();
                ctrl.ResetRemind();
            }
        }

        public static readonly DependencyProperty EndTimeProperty =
            DependencyProperty.Register("EndTime", typeof(TimeSpan?),
                typeof(HDateTimePicker), new PropertyMetadata(EndTimeChanged));

        public TimeSpan? EndTime
        {
            get => (TimeSpan?)GetValue(EndTimeProperty);
            set => SetValue(EndTimeProperty, value);
        }

        /// <summary>
        /// A new end time rebuilds the end label, which may raise it to the begin time, and clears
        /// the chosen reminders.
        /// </summary>
        private static void EndTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is HDateTimePicker ctrl)
            {
                ctrl.SetEndDateTime();
                ctrl.ResetRemind();
            }
        }

        public static readonly DependencyProperty OkCommandProperty = DependencyProperty.Register(
            "OkCommand", typeof(ICommand), typeof(HDateTimePicker), new PropertyMetadata(default(ICommand)));

        public ICommand OkCommand
        {
            get => (ICommand)GetValue(OkCommandProperty);
            set => SetValue(OkCommandProperty, value);
        }

        public static readonly DependencyProperty CancelCommandProperty = DependencyProperty.Register(
            "CancelCommand", typeof(ICommand), typeof(HDateTimePicker), new PropertyMetadata(default(ICommand)));

        public ICommand CancelCommand
        {
            get => (ICommand)GetValue(CancelCommandProperty);
            set => SetValue(CancelCommandProperty, value);
        }

        /// <summary>
        /// Defaults to hidden; the Loaded handler shows it only when the loaded model reports
        /// reminder times.
        /// </summary>
        public static readonly DependencyProperty RemindTimeVisibilityProperty = DependencyProperty.Register(
            "RemindTimeVisibility", typeof(Visibility), typeof(HDateTimePicker),
            new PropertyMetadata(Visibility.Collapsed));

        public Visibility RemindTimeVisibility
        {
            get => (Visibility)GetValue(RemindTimeVisibilityProperty);
            set => SetValue(RemindTimeVisibilityProperty, value);
        }

        /// <summary>
        /// Releases the mouse capture that the calendar's item can keep after a click, so later
        /// clicks are not held by the calendar.
        /// </summary>
        private void calendar_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (Mouse.Captured is System.Windows.Controls.Primitives.CalendarItem)
            {
                //防止双击年月跳转的同时关闭日历控件  
                Mouse.Capture(null);
            }
        }

        /// <summary>
        /// Marking the release handled here stops the rest of its route, including the bubbling
        /// MouseLeftButtonUp, for handlers that do not ask for handled events.
        /// </summary>
        private void userControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Applies the combo's confirmed choices: unchecked entries that carry an existing reminder
        /// remove it, and checked entries without one add a new RemindTimeModel with a computed
        /// remind time.
        /// </summary>
        private void remindTimeMultiComb_MultiOk(object sender, RoutedEventArgs e)
        {
            if (RemindTimes == null)
            {
                RemindTimes = new List<RemindTimeModel>();
            }

            // The list is edited in place and then passed to SetRemindTimes, which copies it and
            // rebuilds the entries.
            List<RemindTimeModel> remindTimeModels = RemindTimes as List<RemindTimeModel>;
            var data = new ObservableCollection<MultiCbxBaseData>();
            if (sender != null)
            {
               
                data = ((sender as MultiComboBox).ItemsSource) as ObservableCollection<MultiCbxBaseData>;
            }

            // Entries holding a reminder in DtoData are existing ones; unchecking them deletes
            // that reminder.
            var selects = (data!.Where(t => (t.IsCheck == false && t.DtoData != null))).ToList();
            foreach (var item in selects)
            {
                remindTimeModels.Remove(item.DtoData as RemindTimeModel);
            }
            // Checked entries without DtoData are new choices; entries already backed by a
            // reminder are skipped so it is not added twice.
            selects = (data!.Where(t => (t.IsCheck == true && t.DtoData == null))).ToList();
            foreach (var item in selects)
            {
                // The empty entry adds nothing.
                if (!item.IsEmpty)
                {
                    DateTime remindTime = DateTime.Now;
                    // IntervalTick is the entry's offset in ticks; every result is taken from the
                    // all-day date when it is set, otherwise from the range date named by the
                    // case.
                    switch (item.ActionStatus)
                    {
                        // Action 1 is offered only when a begin time exists: begin 09:00 with a
                        // 15-minute interval gives 08:45 on that day.
                        case 1:
                            if (OneDate != null)
                                remindTime = OneDate.Value.Date.Add((TimeSpan)BeginTime) - TimeSpan.FromTicks(item.IntervalTick);
                            else
                                remindTime = BeginDate.Value.Date.Add((TimeSpan)BeginTime) - TimeSpan.FromTicks(item.IntervalTick);
                            break;
                        // Action 2 counts back the same way from the end time.
                        case 2:
                            if (OneDate != null)
                                remindTime = OneDate.Value.Date.Add((TimeSpan)EndTime) - TimeSpan.FromTicks(item.IntervalTick);
                            else
                                remindTime = EndDate.Value.Date.Add((TimeSpan)EndTime) - TimeSpan.FromTicks(item.IntervalTick);
                            break;
                        // Action 3 counts forward from midnight of the begin day: a 9-hour
                        // interval gives 09:00.
                        case 3:
                            if (OneDate != null)
                                remindTime = OneDate.Value.Date + TimeSpan.FromTicks(item.IntervalTick);
                            else
                                remindTime = BeginDate.Value.Date + TimeSpan.FromTicks(item.IntervalTick);
                            break;
                        // Action 4 counts forward from midnight of the end day.
                        case 4:
                            if (OneDate != null)
                                remindTime = OneDate.Value.Date + TimeSpan.FromTicks(item.IntervalTick);
                            else
                                remindTime = EndDate.Value.Date + TimeSpan.FromTicks(item.IntervalTick);
                            break;
                        // Action 5 exists only for an all-day date without times, so it always
                        // reads OneDate.
                        case 5:
                            remindTime = OneDate.Value.Date + TimeSpan.FromTicks(item.IntervalTick);
                            break;
                    }

                    // Each new reminder gets fresh GUID strings for both Id and LocalRemindId, and
                    // keeps the interval as DelayTime so SetRemindTimes can match it again.
                    remindTimeModels.Add(new RemindTimeModel()
                    {
                        Id = Guid.NewGuid().ToString(),
                        ActionStatus = item.ActionStatus,
                        DelayTime = item.IntervalTick,
                        LocalRemindId = Guid.NewGuid().ToString(),
                        RemindTime = remindTime
                    });
                }
            }

            SetRemindTimes(remindTimeModels);
            // Publishes a tracking message for the added reminder on the shared message bus.
            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint,null,new MessageEventArgs{
                Argument = new HCommandTracking{
                    ModuleType = "事项",
                    EventOpera = "事项提醒",
                    OperaType= "添加提醒"                   
                }
            });
        }

        /// <summary>
        /// Stores the reminders and rebuilds the combo's entries for the current dates and times,
        /// marking an entry checked when a stored reminder has the same action and delay.
        /// </summary>
        private void SetRemindTimes(IEnumerable<RemindTimeModel> remindTimeModels)
        {
            // The copy becomes the new RemindTimes, so later edits in remindTimeMultiComb_MultiOk
            // work on it rather than on the caller's collection.
            var selects = remindTimeModels.ToList();
            RemindTimes = selects;
            var data = new ObservableCollection<MultiCbxBaseData>();
            // A leading entry with action 0 always comes first; its second argument is true only
            // when there are no reminders.
            if (selects.Count == 0)
            {
                data.Add(new MultiCbxBaseData("", true, 0, true, 0));
            }
            else
            {
                data.Add(new MultiCbxBaseData("", false, 0, true, 0));
            }

            var isHasBegin = false;
            var isHasEnd = false;
            // An all-day date with no times offers hour offsets from midnight as action 5; times
            // on an all-day date instead enable the minute lists below.
            if (OneDate != null)
            {
                if (BeginTime == null && EndTime == null)
                {
                    foreach (var item in remindTimeMultiComb.HourTimeList)
                    {
                        var ticks = TimeSpan.FromHours(item).Ticks;
                        // Matching is by exact tick count: a 2-hour item looks for a DelayTime of
                        // 72,000,000,000 ticks with action 5.
                        var select = selects.FirstOrDefault(t => (t.DelayTime == ticks && t.ActionStatus == 5));
                        if (select != null)
                        {

                            var temp = new MultiCbxBaseData(select.Id, true, 5, false, ticks, select);
                            data.Add(temp);
                        }
                        else
                        {
                            var temp = new MultiCbxBaseData("", false, 5, false, ticks);
                            data.Add(temp);
                        }
                    }
                }
                if (BeginTime != null)
                {
                    isHasBegin = true;
                }
                if (EndTime != null)
                {
                    isHasEnd = true;
                }

            }

            // A begin date with a time enables minute offsets before that time; a begin date
            // without one offers hour offsets from its midnight as action 3.
            if (BeginDate != null && BeginTime != null)
            {
                isHasBegin = true;
            }
            else if (BeginDate != null)
            {
                foreach (var item in remindTimeMultiComb.HourTimeList)
                {
                    var ticks = TimeSpan.FromHours(item).Ticks;
                    var select = selects.FirstOrDefault(t => (t.DelayTime == ticks && t.ActionStatus == 3));
                    if (select != null)
                    {

                        var temp = new MultiCbxBaseData(select.Id, true, 3, false, ticks, select);
                        data.Add(temp);
                    }
                    else
                    {
                        var temp = new MultiCbxBaseData("", false, 3, false, ticks);
                        data.Add(temp);
                    }
                }
            }

            // The same choice for the end date, with action 4 for the hour offsets.
            if (EndDate != null && EndTime != null)
            {
                isHasEnd = true;
            }
            else if (EndDate != null)
            {
                foreach (var item in remindTimeMultiComb.HourTimeList)
                {
                    var ticks = TimeSpan.FromHours(item).Ticks;
                    var select = selects.FirstOrDefault(t => (t.DelayTime == ticks && t.ActionStatus == 4));
                    if (select != null)
                    {

                        var temp = new MultiCbxBaseData(select.Id, true, 4, false, ticks, select);
                        data.Add(temp);
                    }
                    else
                    {
                        var temp = new MultiCbxBaseData("", false, 4, false, ticks);
                        data.Add(temp);
                    }
                }
            }

            // Minute offsets before the begin time become action 1 entries; 15 minutes is
            // 9,000,000,000 ticks.
            if (isHasBegin)
            {
                foreach (var item in remindTimeMultiComb.StartMinTimeList)
                {
                    var ticks = TimeSpan.FromMinutes(item).Ticks;
                    var select = selects.FirstOrDefault(t => (t.DelayTime == ticks && t.ActionStatus == 1));
                    if (select != null)
                    {

                        var temp = new MultiCbxBaseData(select.Id, true, 1, false, ticks, select);
                        data.Add(temp);
                    }
                    else
                    {
                        var temp = new MultiCbxBaseData("", false, 1, false, ticks);
                        data.Add(temp);
                    }
                }
            }
            // Minute offsets before the end time become action 2 entries.
            if (isHasEnd)
            {
                foreach (var item in remindTimeMultiComb.EndMinTimeList)
                {
                    var ticks = TimeSpan.FromMinutes(item).Ticks;
                    var select = selects.FirstOrDefault(t => (t.DelayTime == ticks && t.ActionStatus == 2));
                    if (select != null)
                    {

                        var temp = new MultiCbxBaseData(select.Id, true, 2, false, ticks, select);
                        data.Add(temp);
                    }
                    else
                    {
                        var temp = new MultiCbxBaseData("", false, 2, false, ticks);
                        data.Add(temp);
                    }
                }
            }
            // A stored reminder whose action and delay match no offered entry gets no entry but
            // stays in RemindTimes.
            remindTimeMultiComb.ItemsSource = data;


        }

        /// <summary>
        /// Empties every date, time, reminder and the calendar selection.
        /// </summary>
        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            // Clearing OneDate first switches the mode to begin-date editing through its callback.
            OneDate = GetTimeNull();
            BeginDate = GetTimeNull();
            EndDate = GetTimeNull();
            BeginTime = default(TimeSpan?);
            BeginTime = default(TimeSpan?);
            EndTime = default(TimeSpan?);
            EndTime = default(TimeSpan?);
            // Assigned directly, so the combo keeps the entries built by the resets the date
            // changes above triggered.
            RemindTimes = new List<RemindTimeModel>();
            // A cleared selection makes the selection handler write null into the property for the
            // current mode.
            calendar.SelectedDate = null;
        }
    }
}
