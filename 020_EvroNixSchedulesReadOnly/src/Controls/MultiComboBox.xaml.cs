/*
 * A drop-down multi-select of schedule reminders, together with the item model it lists. On
 * template apply and on popup open, the control finds PART_ListBox and restores its selection from
 * each item's IsCheck. On every selection change it keeps "no reminder" items and real reminder
 * items mutually exclusive. When nothing is checked it falls back to an empty item, then refreshes
 * ShowText. IsSelected holds the committed state: Cancel and popup close revert IsCheck to it,
 * while Confirm only raises the bubbling MultiOk event and closes. The item model builds its
 * display text from ActionStatus and IntervalTick.
 */
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvroNix.Schedules.ReadOnly.Controls
{
    /// <summary>
    /// MultiComboBox.xaml 的交互逻辑
    /// </summary>
    public partial class MultiComboBox
    {
        private ListBox _ListBoxV;
        //默认开始时间提醒
        public List<int> StartMinTimeList = new List<int>() { 5, 10, 30, 60 };
        //默认截至时间
        public List<int> EndMinTimeList = new List<int>() { 5, 30, 0 };
        public List<int> HourTimeList = new List<int>() { -15, 9, 18 };
        public static readonly DependencyProperty ShowTextProperty;

        public static readonly DependencyProperty BeginDateProperty;

        public static readonly DependencyProperty EndDateProperty;

        //返回的结束时间时间
        public static readonly DependencyProperty EndTimeProperty;

        //返回的开始时间
        public static readonly DependencyProperty BeginTimeProperty;

        public static readonly DependencyProperty OkCommandProperty;

        public static readonly RoutedEvent MultiOkEvent;

        /// <summary>
        /// Registers the control's dependency properties and the MultiOk routed event. It also
        /// points the default style key at this type.
        /// </summary>
        static MultiComboBox()
        {
            MultiComboBox.ShowTextProperty = DependencyProperty.Register("ShowText", typeof(string), typeof(MultiComboBox), new PropertyMetadata("ces"));
            MultiComboBox.BeginDateProperty = DependencyProperty.Register("BeginDate", typeof(DateTime?), typeof(MultiComboBox), new PropertyMetadata(null));
            MultiComboBox.EndDateProperty = DependencyProperty.Register("EndDate", typeof(DateTime?), typeof(MultiComboBox), new PropertyMetadata(null));
            MultiComboBox.EndTimeProperty = DependencyProperty.Register("EndTime", typeof(TimeSpan?), typeof(MultiComboBox), new PropertyMetadata(null));
            MultiComboBox.BeginTimeProperty = DependencyProperty.Register("BeginTime", typeof(TimeSpan?), typeof(MultiComboBox), new PropertyMetadata(null));
            MultiComboBox.OkCommandProperty = DependencyProperty.Register("OkCommand", typeof(ICommand), typeof(MultiComboBox), new PropertyMetadata(null));
            MultiComboBox.MultiOkEvent = EventManager.RegisterRoutedEvent("MultiOk", RoutingStrategy.Bubble, typeof(EventHandler<RoutedEventArgs>), typeof(MultiComboBox));
            MultiComboBox.DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiComboBox), new FrameworkPropertyMetadata(typeof(MultiComboBox)));
        }

        public MultiComboBox()
        {
            this.InitializeComponent();
            base.Loaded += this.MultiComboBox_Loaded;
        }

        private void MultiComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            this.SetShowText();
        }

        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.SetValue(e.Property, e.NewValue);
        }

        public string ShowText
        {
            get => (string)this.GetValue(ShowTextProperty);
            set => this.SetValue(ShowTextProperty, value);
        }

        public DateTime? BeginDate
        {
            get => (DateTime?)this.GetValue(BeginDateProperty);
            set => this.SetValue(BeginDateProperty, value);
        }

        public DateTime? EndDate
        {
            get => (DateTime?)this.GetValue(EndDateProperty);
            set => this.SetValue(EndDateProperty, value);
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        public TimeSpan? EndTime
        {
            get => (TimeSpan?)this.GetValue(EndTimeProperty);
            set => this.SetValue(EndTimeProperty, value);
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        public TimeSpan? BeginTime
        {
            get => (TimeSpan?)this.GetValue(BeginTimeProperty);
            set => this.SetValue(BeginTimeProperty, value);
        }

        public ICommand OkCommand
        {
            get => (ICommand)this.GetValue(OkCommandProperty);
            set => this.SetValue(OkCommandProperty, value);
        }

        public event RoutedEventHandler MultiOk
        {
            add => this.AddHandler(MultiOkEvent, value);
            remove => this.RemoveHandler(MultiOkEvent, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must contain a ListBox named PART_ListBox; the cast yields null
            // otherwise and the next line would then fail.
            this._ListBoxV = base.Template.FindName("PART_ListBox", this) as ListBox;
            this._ListBoxV.SelectionChanged += this._ListBoxV_SelectionChanged;

            this.ListInit();
        }

        /// <summary>
        /// Copies the checked state into the inner list. Each checked item is marked IsSelected
        /// (committed) and added to the selection. Every item in ItemsSource must be a
        /// MultiCbxBaseData. Adding to SelectedItems raises _ListBoxV_SelectionChanged for those
        /// items.
        /// </summary>
        private void ListInit()
        {
            this._ListBoxV.ItemsSource = null;
            if (base.ItemsSource != null)
            {
                foreach (object item in base.ItemsSource)
                {
                    var model = item as MultiCbxBaseData;
                    if (model.IsCheck)
                    {
                        model.IsSelected = true;
                        _ListBoxV.SelectedItems.Add(model);
                    }

                }
            }
        }

        private void _ListBoxV_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // IsCheck mirrors the inner list's selection: added items become checked and removed
            // items unchecked.
            foreach (object item in e.AddedItems)
            {
                (item as MultiCbxBaseData).IsCheck = true;
            }
            foreach (object item in e.RemovedItems)
            {
                (item as MultiCbxBaseData).IsCheck = false;
            }
            var itemsSource = new List<MultiCbxBaseData>();
            foreach (object item in base.Items)
            {
                itemsSource.Add(item as MultiCbxBaseData);
            }
            // The first added item decides the exclusivity. If it is an empty item, every
            // non-empty item is unchecked and deselected; otherwise every empty item is. Example:
            // with "no reminder" checked, picking a 5-minute reminder unchecks and deselects the
            // empty item. Because all added items were just checked, the first one always matches
            // a branch and the loop stops. Each Remove re-enters this handler with that item as
            // removed.
            foreach (object item in e.AddedItems)
            {
                var model = item as MultiCbxBaseData;
                if (model.IsCheck && model.IsEmpty == true)
                {
                    foreach (var item1 in itemsSource)
                    {
                        if (item1.IsEmpty == false)
                        {
                            item1.IsCheck = false;
                            _ListBoxV.SelectedItems.Remove(item1);
                        }
                    }
                    break;
                }
                else if (model.IsCheck && model.IsEmpty == false)
                {
                    foreach (var item1 in itemsSource)
                    {
                        if (item1.IsEmpty == true)
                        {
                            item1.IsCheck = false;
                            _ListBoxV.SelectedItems.Remove(item1);
                        }
                    }
                    break;
                }
            }

            // The fallback must run before the text update so ShowText counts the item it may
            // check.
            this.SetDefualtRemind();
            this.SetShowText();
        }

        /// <summary>
        /// 没有预警选择时，默认选择无提醒
        /// </summary>
        private void SetDefualtRemind()
        {
            var itemsSource = new List<MultiCbxBaseData>();
            foreach (object item in base.Items)
            {
                itemsSource.Add(item as MultiCbxBaseData);
            }
            // When nothing is checked, the first empty item is checked and selected. First throws
            // if the items contain no IsEmpty entry, so at least one must be present.
            if (itemsSource.Count(t => t.IsCheck) == 0)
            {
                var model = itemsSource.First(t => t.IsEmpty == true);
                model.IsCheck = true;
                _ListBoxV.SelectedItems.Add(model);
            }
        }

        public void SetShowText()
        {
            var itemsSource = new List<MultiCbxBaseData>();
            foreach (object item in base.Items)
            {
                itemsSource.Add(item as MultiCbxBaseData);
            }

            // Exactly one checked item shows its own ViewName. Zero or several show a count text,
            // for example 3 gives "已设置3个提醒".
            var counts = itemsSource.Count(t => t.IsCheck);

            if (counts == 1)
            {
                var model = itemsSource.First(t => t.IsCheck);
                this.ShowText = model.ViewName;
            }
            else
            {
                this.ShowText = string.Format("已设置{0}个提醒", counts);
            }
        }

        /// <summary>
        /// Discards uncommitted changes by restoring IsCheck from IsSelected. The inner list's
        /// selection is left as is until ListInit runs on the next open.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in _ListBoxV.Items)
            {
                var model = item as MultiCbxBaseData;
                if (model.IsCheck != model.IsSelected)
                {
                    model.IsCheck = model.IsSelected;
                }
            }
            base.IsDropDownOpen = false;
        }

        /// <summary>
        /// IsSelected is not changed here. A MultiOk handler must update it, or the close handler
        /// reverts IsCheck to the previous committed state.
        /// </summary>
        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            var okArgs = new RoutedEventArgs(MultiOkEvent, this);
            this.RaiseEvent(okArgs);
            base.IsDropDownOpen = false;
        }

        /// <summary>
        /// Re-syncs the inner selection each time the popup opens. It then applies the empty-item
        /// fallback and refreshes the text.
        /// </summary>
        private void PART_Popup_Opened(object sender, EventArgs e)
        {
            this.ListInit();
            this.SetDefualtRemind();
            this.SetShowText();
        }

        /// <summary>
        /// Runs after both Cancel and Confirm, since each closes the drop-down. It reverts any
        /// uncommitted checks and then recomputes the fallback and the text.
        /// </summary>
        private void PART_Popup_Closed(object sender, EventArgs e)
        {
            foreach (var item in _ListBoxV.Items)
            {
                var model = item as MultiCbxBaseData;
                if (model.IsCheck != model.IsSelected)
                {
                    model.IsCheck = model.IsSelected;
                }
            }
            this.SetDefualtRemind();
            this.SetShowText();
        }


    }
    /// <summary>
    /// 日程提醒，数据模型
    /// </summary>
    public class MultiCbxBaseData : ViewModelBase
    {
        private string _id;
        private string _viewName;
        private bool _isEmpty;
        private bool _isCheck;
        private bool _isSelected;
        private long _intervalTick;
        private sbyte _actionStatus;
        /// <summary>
        /// IsCheck and IsSelected start from the same flag, so a new item begins with its checked
        /// state committed. SetViewName runs last because it reads IsEmpty, ActionStatus and
        /// IntervalTick.
        /// </summary>
        public MultiCbxBaseData(string id, bool IsSelected, sbyte ActionStatus, bool IsEmpty, long interval, object dtoData)
        {
            ID = id;
            IsCheck = IsSelected;
            this.IsSelected = IsSelected;
            this.ActionStatus = ActionStatus;
            this.IsEmpty = IsEmpty;
            IntervalTick = interval;
            DtoData = dtoData;
            SetViewName();
        }
        /// <summary>
        /// 未关联提醒的选项；只给 id 和选中状态的是"无提醒"项(non)
        /// </summary>
        public MultiCbxBaseData(string id, bool IsSelected, sbyte ActionStatus = 0, bool non = true, long interval = 0)
            : this(id, IsSelected, ActionStatus, non, interval, null)
        {
        }
        /// <summary>
        /// 对应字典表的ID
        /// </summary>
        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// 显示列表值
        /// </summary>
        public string ViewName
        {
            get { return _viewName; }
            set { _viewName = value; }
        }
        /// <summary>
        /// 是否为空项，为空与不为空互斥
        /// </summary>
        public bool IsEmpty
        {
            get { return _isEmpty; }
            set { _isEmpty = value; }
        }
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsCheck
        {
            // Only IsCheck raises change notification. The other properties, ViewName included,
            // change silently after construction.
            get { return _isCheck; }
            set
            {
                _isCheck = value;
                base.OnPropertyChanged("IsCheck");
            }
        }
        /// <summary>
        /// 是否选中，为了.ControlText正常显示所用
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }

        public long IntervalTick
        {
            get { return _intervalTick; }
            set { _intervalTick = value; }
        }

        public sbyte ActionStatus
        {
            get { return _actionStatus; }
            set { _actionStatus = value; }
        }
        public object DtoData { get; set; }

        /// <summary>
        /// Builds the display text from a prefix chosen by ActionStatus plus either an hour of day
        /// or an interval length. Empty items skip all of this. Statuses not listed get an empty
        /// prefix and use the interval branch.
        /// </summary>
        public void SetViewName()
        {
            if (IsEmpty)
            {
                ViewName = "无提醒";
                return;
            }
            string hourTime = "";
            switch (ActionStatus)
            {
                case (sbyte)ScheduleActionStatus.BeginBefore:
                    hourTime = "开始前";
                    break;
                case (sbyte)ScheduleActionStatus.FinishBefore:
                    hourTime = "截止前";
                    break;
                case (sbyte)ScheduleActionStatus.BeginHour:
                    // For the hour-based statuses, a negative tick selects the previous-day prefix
                    // and a non-negative one the same-day prefix.
                    if (IntervalTick < 0)
                    {
                        hourTime = "开始前一天";
                    }
                    else
                    {
                        hourTime = "开始当天";

                    }
                    break;
                case (sbyte)ScheduleActionStatus.FinishHour:
                    if (IntervalTick < 0)
                    {
                        hourTime = "截止前一天";
                    }
                    else
                    {
                        hourTime = "截止当天";
                    }
                    break;
                case (sbyte)ScheduleActionStatus.AllHour:
                    if (IntervalTick < 0)
                    {
                        hourTime = "前一天";
                    }
                    else
                    {
                        hourTime = "当天";
                    }
                    break;
                default:
                    break;
            }
            if (ActionStatus == (sbyte)ScheduleActionStatus.BeginHour || ActionStatus == (sbyte)ScheduleActionStatus.FinishHour || ActionStatus == (sbyte)ScheduleActionStatus.AllHour)
            {
                var dt = DateTime.Now.Date;

                // The hour comes from adding the tick to today's midnight. Example: −15 h lands on
                // yesterday 09:00, giving hour 9 and "开始前一天9点提醒"; 18 h gives 18.
                var hour = dt.Add(TimeSpan.FromTicks(IntervalTick)).Hour;

                ViewName = string.Format("{0}{1}点提醒", hourTime, hour);
            }
            else
            {
                string minTime = "";
                // Total minutes are truncated to int. An interval of 0 replaces any prefix with
                // the deadline text and adds no length. Under 60 minutes, minutes are shown (30 →
                // "30分钟"). Under a day, whole hours are shown (90 → "1小时"). Otherwise whole days
                // are shown (1440 → "1天").
                int tickmin = (int)TimeSpan.FromTicks(IntervalTick).TotalMinutes;
                if (tickmin == 0)
                {
                    minTime = "";
                    hourTime = "截止时间";
                }
                else if (tickmin < 60)
                {
                    minTime = string.Format("{0}分钟", tickmin);
                }
                else if (tickmin < 60 * 24)
                {
                    minTime = string.Format("{0}小时", tickmin / 60);
                }
                else
                {
                    minTime = string.Format("{0}天", tickmin / 60 / 24);
                }
                // The concatenated parts are used as a format string with no arguments.
                ViewName = string.Format(hourTime + minTime + "提醒");
            }

        }

    }
}
