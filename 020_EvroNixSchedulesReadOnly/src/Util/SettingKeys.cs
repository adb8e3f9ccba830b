/*
 * Key strings for the stored settings on hiding finished schedules and time filtering.
 */
namespace EvroNix.Schedules.ReadOnly.Util
{
    public class SettingKeys
    {
        public static readonly string ScheduleHideFinish = "ScheduleHideFinish";
        public static readonly string ScheduleTimeFilter = "ScheduleTimeFilter";
    }
}
