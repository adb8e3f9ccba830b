using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using EvroNix.DataSynchronization;
using EvroNix.Schedules.ReadOnly.Model;
using Telerik.Windows.Controls;

namespace EvroNix.Schedules.ReadOnly.Controls
{
    /// <summary>
    /// 选人面板：列出伙伴（同步缓存里的人员），当前参与人已勾选；确定把 ScheduleAppoint 交给 OkCommand
    /// </summary>
    public partial class ScheduleAppointPicker : UserControl
    {
        public ScheduleAppointPicker()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty ParticipantsProperty = DependencyProperty.Register("Participants", typeof(IEnumerable<SyncScheduleParticipant>), typeof(ScheduleAppointPicker), new PropertyMetadata(null));

        /// <summary>
        /// 事项当前的参与人
        /// </summary>
        public IEnumerable<SyncScheduleParticipant> Participants
        {
            get { return (IEnumerable<SyncScheduleParticipant>)GetValue(ParticipantsProperty); }
            set { SetValue(ParticipantsProperty, value); }
        }

        public static readonly DependencyProperty OkCommandProperty = DependencyProperty.Register("OkCommand", typeof(ICommand), typeof(ScheduleAppointPicker), new PropertyMetadata(null));

        public ICommand OkCommand
        {
            get { return (ICommand)GetValue(OkCommandProperty); }
            set { SetValue(OkCommandProperty, value); }
        }

        /// <summary>
        /// 每次弹出都按当前参与人重新列出
        /// </summary>
        private void ScheduleAppointPicker_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded fires on every popup open, so each opening builds a fresh ScheduleAppoint and
            // drops unconfirmed ticks. A null Participants becomes an empty list because the
            // constructor filters it with LINQ, which throws on null.
            spAppoint.DataContext = new ScheduleAppoint(Participants ?? new List<SyncScheduleParticipant>());
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Ok() builds NewParticipants from the current ticks before the command sees it. If
            // OkCommand is unset, nothing is applied, but the popup still closes.
            OkCommand?.Execute(((ScheduleAppoint)spAppoint.DataContext).Ok());
            ClosePopup();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            ClosePopup();
        }

        private void ClosePopup()
        {
            // If no Popup ancestor is found, closing is skipped and the control stays visible.
            var popup = this.ParentOfType<Popup>();
            if (popup != null)
            {
                popup.IsOpen = false;
            }
        }
    }
}
