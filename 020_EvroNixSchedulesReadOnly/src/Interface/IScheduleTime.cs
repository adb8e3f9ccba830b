using EvroNix.Schedules.ReadOnly.Model;

namespace EvroNix.Schedules.ReadOnly.Interface
{
    /// <summary>
    /// 可设置时间的事项：时间选择器(HDateTimePicker)加载时从 DataContext 读取当前的日期、时间和提醒
    /// </summary>
    public interface IScheduleTime
    {
        /// <summary>
        /// 当前时间数据的副本，选择器的修改不会直接写回事项
        /// </summary>
        ScheduleTimeModel GetScheduleTimeModel();
    }
}
