namespace EvroNix.Schedules.ReadOnly
{
    /// <summary>
    /// 事项状态，值即 ScheduleDto.State。与 RelationshipDepict.ReadOnly.ScheduleStates 取值相同，
    /// 那一份在引用本程序集的 012 里，这里看不到，所以事项模块用这一份；多了待办(ToDo)。
    /// </summary>
    public enum ScheduleStates
    {
        /// <summary>
        /// 未设置
        /// </summary>
        None = 0,
        /// <summary>
        /// 未完成
        /// </summary>
        Undone = 1,
        /// <summary>
        /// 完成
        /// </summary>
        Done = 2,
        /// <summary>
        /// 进行中
        /// </summary>
        Progress = 3,
        /// <summary>
        /// 终止
        /// </summary>
        Abort = 4,
        /// <summary>
        /// 待办：日历里规划的事项，还未开始，不进事项列表（ScheduleDto.StateOptions.ToDo）
        /// </summary>
        ToDo = 5,
        /// <summary>
        /// 未开始，019 对待办的叫法
        /// </summary>
        NotStart = ToDo
    }
}
