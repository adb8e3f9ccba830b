/*
 * Pages through a list of alert items one at a time inside a Telerik desktop alert. ShowDates
 * holds the items and CurrentShowData holds the one on screen. CurrentIndex and CountIndex give
 * its 1-based position and the total, and ButtonEnableControl turns them into the previous/next
 * button states and the next button's label. Each navigation step finds the current item with
 * IndexOf on ShowDates instead of keeping a stored position. The alert only raises its public
 * Action callbacks; the owner decides what closing, agreeing, refusing or viewing means, and calls
 * ReleaseData after appending items or NextExecute after acting on one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Miverio.IA.Client.Common;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Miverio.IA.Client.Navigation;
using EvroNix.Quartz;
using System.IO.Pipes;
using EvroNix.Schedules;
using EvroNix.DataSynchronization;

namespace EvroNix.Messages
{
    /// <summary>
    /// HDesktopAlert.xaml 的交互逻辑
    /// </summary>
    public partial class HDesktopAlert : RadDesktopAlert
    {
        public HDesktopAlert()
        {
            InitializeComponent();
        }

        #region 依赖属性
        /// <summary>
        /// Registered under the name "ShowDates" with a null default, so the list must be assigned
        /// before the alert loads or no item is selected.
        /// </summary>
        public static readonly DependencyProperty ShowDateProperty = DependencyProperty.Register(
            "ShowDates", typeof (List<object>), typeof (HDesktopAlert), new PropertyMetadata(default(List<object>)));

        public List<object> ShowDates
        {
            get { return (List<object>) GetValue(ShowDateProperty); }
            set { SetValue(ShowDateProperty, value); }
        }

        public static readonly DependencyProperty CurrentShowDataProperty = DependencyProperty.Register(
            "CurrentShowData", typeof (object), typeof (HDesktopAlert), new PropertyMetadata(default(object)));

        public object CurrentShowData
        {
            get { return (object) GetValue(CurrentShowDataProperty); }
            private set { SetValue(CurrentShowDataProperty, value); }
        }

        /// <summary>
        /// 1-based position of CurrentShowData; it stays 0 until Loaded finds at least one item.
        /// </summary>
        public static readonly DependencyProperty CurrentIndexProperty = DependencyProperty.Register(
            "CurrentIndex", typeof (int), typeof (HDesktopAlert), new PropertyMetadata(default(int)));

        public int CurrentIndex
        {
            get { return (int) GetValue(CurrentIndexProperty); }
            private set { SetValue(CurrentIndexProperty, value); }
        }

        public static readonly DependencyProperty CountIndexProperty = DependencyProperty.Register(
            "CountIndex", typeof (int), typeof (HDesktopAlert), new PropertyMetadata(default(int)));

        public int CountIndex
        {
            get { return (int) GetValue(CountIndexProperty); }
            private set { SetValue(CountIndexProperty, value); }
        }
        public static readonly DependencyProperty LastItemEnableProperty = DependencyProperty.Register(
            "LastItemEnable", typeof (bool), typeof (HDesktopAlert), new PropertyMetadata(default(bool)));

        public bool LastItemEnable
        {
            get { return (bool)GetValue(LastItemEnableProperty); }
            private set { SetValue(LastItemEnableProperty, value); }
        }
        public static readonly DependencyProperty NextItemEnableProperty = DependencyProperty.Register(
           "NextItemEnable", typeof(bool), typeof(HDesktopAlert), new PropertyMetadata(default(bool)));

        public bool NextItemEnable
        {
            get { return (bool)GetValue(NextItemEnableProperty); }
            private set { SetValue(NextItemEnableProperty, value); }
        }

        /// <summary>
        /// Default label used until ButtonEnableControl first runs; on the last item it is replaced
        /// by the close label.
        /// </summary>
        public static readonly DependencyProperty NextContentNameProperty = DependencyProperty.Register(
            "NextContentName", typeof (string), typeof (HDesktopAlert), new PropertyMetadata("下一条"));

        public string NextContentName
        {
            get { return (string)GetValue(NextContentNameProperty); }
            private set { SetValue(NextContentNameProperty, value); }
        }
        #endregion

        public Action HDesktopAlertClosed;
        public Action HDesktopAlertViewDetial;
        public Action HDesktopAlertAgree;
        public Action HDesktopAlertRefuse;
        public Action HDesktopAlertIknow;

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            HDesktopAlertClosed?.Invoke();
        }

        private void RadDesktopAlert_Loaded(object sender, RoutedEventArgs e)
        {
            // With a null or empty list, the alert shows no item and the counters and button flags
            // keep their defaults.
            if (ShowDates != null && ShowDates.Count > 0)
            {
                CurrentShowData = ShowDates.First();
                CurrentIndex = ShowDates.IndexOf(CurrentShowData) + 1;
                CountIndex = ShowDates.Count;
                ButtonEnableControl();
            }
        }

        /// <summary>
        /// Called after items are appended to ShowDates, so the total and button states cover them;
        /// the current item does not move, and ShowDates must not be null. Example: on item 2 of 2,
        /// appending 3 more gives 2 of 5 with next enabled again.
        /// </summary>
        public void ReleaseData()
        {
            CurrentIndex = ShowDates.IndexOf(CurrentShowData) + 1;
            CountIndex = ShowDates.Count;
            ButtonEnableControl();
        }

        /// <summary>
        /// Marking mouse-up as handled keeps clicks inside this panel from bubbling up to the alert
        /// itself.
        /// </summary>
        private void DockPanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void btnView_Click(object sender, RoutedEventArgs e)
        {
            HDesktopAlertViewDetial?.Invoke();
        }

        private void Last_Button_Click(object sender, RoutedEventArgs e)
        {
            // The step back happens only past the first item; the button states are refreshed
            // either way.
            if (CurrentIndex > 1)
            {
                int index = ShowDates.IndexOf(CurrentShowData);
                CurrentShowData = ShowDates[index - 1];
                CurrentIndex = ShowDates.IndexOf(CurrentShowData) + 1;
            }
            ButtonEnableControl();
            e.Handled = true;
        }

        private void Next_Button_Click(object sender, RoutedEventArgs e)
        {
            // On the last item, this same button works as close and raises HDesktopAlertClosed
            // instead of moving.
            if (CurrentIndex < CountIndex)
            {
                int index = ShowDates.IndexOf(CurrentShowData);
                CurrentShowData = ShowDates[index + 1];
                CurrentIndex = ShowDates.IndexOf(CurrentShowData) + 1;
                ButtonEnableControl();
                e.Handled = true;
            }
            else
            {
                HDesktopAlertClosed?.Invoke();
            }
        }

        /// <summary>
        /// Advances one item and raises HDesktopAlertClosed as soon as the current item is the last
        /// one. Example with 3 items: from item 1 it moves to 2 and stays open; from item 2 it
        /// moves to 3 and raises closed; from item 3 it stays on 3 and raises closed.
        /// </summary>
        public void NextExecute()
        {
            if (CurrentIndex < CountIndex)
            {
                int index = ShowDates.IndexOf(CurrentShowData);
                CurrentShowData = ShowDates[index + 1];
                CurrentIndex = ShowDates.IndexOf(CurrentShowData) + 1;
            }
            if (CurrentIndex == ShowDates.Count)
            {
                HDesktopAlertClosed?.Invoke();
            }
            ButtonEnableControl();
        }
        /// <summary>
        /// Example: at 1 of 3, previous is off, next is on and shows the next label; at 3 of 3,
        /// previous is on, next is off and the label switches to the close text.
        /// </summary>
        private void ButtonEnableControl()
        {
            LastItemEnable = false;
            NextItemEnable = true;
            if (CurrentIndex > 1)
            {
                LastItemEnable = true;
            }
            if (CurrentIndex >= CountIndex)
            {
                NextItemEnable = false;
                NextContentName = "关闭";
            }
            else
            {
                NextContentName = "下一条";
            }
        }

        private void RadDesktopAlert_Closed(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            // Clearing the current item first means callbacks that inspect CurrentShowData see
            // null once the alert has closed.
            CurrentShowData = null;
            HDesktopAlertClosed?.Invoke();
        }

        private void btnAgree_Click(object sender, RoutedEventArgs e)
        {
            HDesktopAlertAgree?.Invoke();
        }

        private void btnRefuse_Click(object sender, RoutedEventArgs e)
        {
            HDesktopAlertRefuse?.Invoke();
        }

        private void btnIKnow_Click(object sender, RoutedEventArgs e)
        {
            HDesktopAlertIknow?.Invoke();
        }
    }
}
