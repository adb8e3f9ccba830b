using System.Windows.Media;
using Telerik.Windows.Controls.ScheduleView;

namespace EvroNix.Schedules.ReadOnly.View
{
    /// <summary>
    /// 日历(RadScheduleView)里的一个事项
    /// </summary>
    public class CustomAppointment : Appointment
    {
        /// <summary>
        /// 来源事项(ScheduleDto)，拖动修改时间后按它提交
        /// </summary>
        public object OldSource { get; set; }

        /// <summary>
        /// 事项状态(ScheduleDto.State)
        /// </summary>
        public int State { get; set; }

        /// <summary>
        /// 按状态着色，未列出的状态为 null（默认外观）
        /// </summary>
        public Brush BackgroundBrush { get; set; }
    }
}
