namespace EvroNix.Schedules.ReadOnly
{
    /// <summary>
    /// 提醒方式(RemindTimeDto.ActionStatus)：1、2 为开始/截止前若干分钟，3、4、5 为开始日/截止日/当天的某个钟点
    /// </summary>
    public enum ScheduleActionStatus : sbyte
    {
        /// <summary>
        /// These numbers are what ActionStatus stores, so do not renumber them.
        /// </summary>
        BeginBefore = 1,
        FinishBefore = 2,
        BeginHour = 3,
        FinishHour = 4,
        AllHour = 5
    }
}
