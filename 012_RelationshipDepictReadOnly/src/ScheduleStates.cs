namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 事项状态
    /// </summary>
    public enum ScheduleStates
    {
        /// <summary>
        /// 事项状态 - 未设置
        /// </summary>
        None = 0,

        /// <summary>
        /// 事项状态 - 未完成
        /// </summary>
        Undone = 1,

        /// <summary>
        /// 事项状态 - 完成
        /// </summary>
        Done = 2,
        /// <summary>
        /// 进行中
        /// </summary>
        Progress = 3,
        /// <summary>
        /// 终止
        /// </summary>
        Abort = 4
    }
}
