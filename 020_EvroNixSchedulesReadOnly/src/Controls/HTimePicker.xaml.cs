/*
 * A time-of-day picker that keeps a nullable SelectedTime dependency property and mirrors it into
 * separate Hour and Minute properties. The constructor fills two list boxes with the hours 0–23
 * and the minutes in 5-minute steps. Picking an entry sets that part directly, then rebuilds
 * SelectedTime from it and the current other part; the change callback copies hours and minutes
 * back out. The quick-set and clear buttons assign SelectedTime only and rely on that callback to
 * update Hour and Minute. After each pick the list selection is cleared so the same value can be
 * chosen again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using DataTemplate = System.Windows.DataTemplate;
using Grid = System.Windows.Controls.Grid;
using ListBox = System.Windows.Controls.ListBox;
using ListView = System.Windows.Controls.ListView;
using RadioButton = System.Windows.Controls.RadioButton;
using TextBox = System.Windows.Controls.TextBox;
using TimeSpan = System.TimeSpan;
using ToolTip = System.Windows.Controls.ToolTip;

namespace EvroNix.Schedules.ReadOnly.Controls
{
    /// <summary>
    /// HTimePicker.xaml 的交互逻辑
    /// </summary>
    public partial class HTimePicker
    {
        /// <summary>
        /// Both collections are replaced in the constructor, so anything that captured these
        /// initial empty instances keeps an empty list.
        /// </summary>
        public ObservableCollection<int> HourList = new ObservableCollection<int>();
        public ObservableCollection<int> MinuteList = new ObservableCollection<int>();

        public HTimePicker()
        {
           InitializeComponent();
           var hourLst = new List<int>();

           for (int hour = 0; hour < 24; hour++)
           {
               hourLst.Add(hour);
           }

           var MinuteLst = new List<int>();

           // Minutes step by 5, giving 12 entries: 0, 5, …, 55.
           for (int Minute = 0; Minute < 60; Minute+=5)
           {
               MinuteLst.Add(Minute);
           }
           HourList = new ObservableCollection<int>(hourLst);
           MinuteList = new ObservableCollection<int>(MinuteLst);

            // Item sources are set here in code behind, after InitializeComponent has created the
            // named list boxes.
            this.lbHour.ItemsSource = HourList;
            this.lbMinute.ItemsSource = MinuteList;
        }

        /// <summary>
        /// 快捷设置时间
        /// </summary>
        private void BtnAddTime_Click(object sender, RoutedEventArgs e)
        {
            DateTime nowTime = System.DateTime.Now;

            // Rounds the current minute up to the next multiple of 5: at 10:13, 13 % 5 = 3 and min
            // = 2, giving 10:15. At 10:15 the result would be 5, so it is reset to 0 and the time
            // stays 10:15.
            int min = 5 - nowTime.Minute % 5;
            if (min == 5)
            {
                min = 0;
            }
            // TimeSpan carries surplus minutes into hours: at 10:58, min = 2 and (10, 60, 0)
            // becomes 11:00. Seconds are always dropped.
            SelectedTime = new TimeSpan(nowTime.Hour, nowTime.Minute + min, 0);
        }

        private void BtnDelTime_Click(object sender, RoutedEventArgs e)
        {
            // Clearing runs OnSelectedTimeChanged, which resets Hour and Minute to 0.
            SelectedTime = null;
        }
        /// <summary>
        /// 时间选择
        /// </summary>
        public TimeSpan? SelectedTime
        {
            get
            {
                return (TimeSpan?)GetValue(SelectedTimeProperty);
            }
            set
            {
                SetValue(SelectedTimeProperty, value);
            }
        }

        /// <summary>
        /// Default null means no time is chosen; every change runs OnSelectedTimeChanged so Hour
        /// and Minute follow the value.
        /// </summary>
        public static readonly DependencyProperty SelectedTimeProperty = DependencyProperty.Register("SelectedTime", typeof(TimeSpan?), typeof(HTimePicker), new PropertyMetadata(null, OnSelectedTimeChanged));
        /// <summary>
        ///选择时间
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnSelectedTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HTimePicker hTimePicker = d as HTimePicker;
            if (hTimePicker != null)
            {
                // A null time maps to 0:00 so the parts never keep a stale value.
                if (hTimePicker.SelectedTime == null)
                {
                    hTimePicker.Hour = 0;
                    hTimePicker.Minute = 0;
                }
                else
                {
                    hTimePicker.Hour = hTimePicker.SelectedTime.Value.Hours;
                    hTimePicker.Minute = hTimePicker.SelectedTime.Value.Minutes;
                }

            }
        }

        public object WatermarkContent
        {
            get { return (object)GetValue(WatermarkContentProperty); }
            set { SetValue(WatermarkContentProperty, value); }
        }

        public static readonly DependencyProperty WatermarkContentProperty = DependencyProperty.Register("WatermarkContent", typeof(object), typeof(HTimePicker), new PropertyMetadata("添加时间"));

        public int Hour
        {
            get { return (int)GetValue(HourProperty); }
            set { SetValue(HourProperty, value); }
        }

        public static readonly DependencyProperty HourProperty = DependencyProperty.Register("Hour", typeof(int), typeof(HTimePicker), new PropertyMetadata(default(int)));

        public int Minute
        {
            get { return (int)GetValue(MinuteProperty); }
            set { SetValue(MinuteProperty, value); }
        }

        public static readonly DependencyProperty MinuteProperty = DependencyProperty.Register("Minute", typeof(int), typeof(HTimePicker), new PropertyMetadata(default(int)));


        private void lbHour_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs on every selection change. This includes the change raised by clearing the
            // selection at the end, which then stops at the null check below.
            this.tb_hour.IsChecked = false;
            if (sender is System.Windows.Controls.ListBox listBox)
            {
                if (listBox.SelectedItem == null)
                {
                    return;
                }
                // Reads SelectedTime.Value, so a time must already be set before an hour is
                // picked. The new TimeSpan keeps the current minutes and seconds.
                Hour = (int)listBox.SelectedItem;

                var time = SelectedTime.Value;

                SelectedTime = new TimeSpan(Hour, time.Minutes, time.Seconds);

                if (SelectedTime!=null)
                {
                    Hour = SelectedTime.Value.Hours;
                }
            }
            // Clearing the selection raises SelectionChanged again; that call returns early
            // because SelectedItem is null.
            this.lbHour.SelectedItem = null;
        }

        private void lbMinute_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.tb_minute.IsChecked = false;
            if (sender is System.Windows.Controls.ListBox listBox)
            {
                if (listBox.SelectedItem == null)
                {
                    return;
                }

                // Same flow as the hour list: the chosen minute replaces only the minute part and
                // keeps the current hours and seconds.
                Minute = (int)listBox.SelectedItem;

                var time = SelectedTime.Value;

                SelectedTime = new TimeSpan(time.Hours, Minute, time.Seconds);

                if (SelectedTime != null)
                {
                    Minute = SelectedTime.Value.Minutes;
                }
            }
            // Reset so picking the same minute again still raises a selection change.
            this.lbMinute.SelectedItem = null;
        }
    }
}
