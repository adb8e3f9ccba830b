namespace EvroNix.Schedules.ReadOnly.Model
{
    /// <summary>
    /// 事项页的视角，值即切换按钮的 CommandParameter
    /// </summary>
    public enum ScheduleSeeEnum
    {
        /// <summary>
        /// 我待办的：我是参与人
        /// </summary>
        ScheduleToDo = 0,
        /// <summary>
        /// 我派发的：我给别人加的参与人
        /// </summary>
        ScheduleDistribute = 1,
        /// <summary>
        /// 按目标
        /// </summary>
        ToTarget = 2,
        /// <summary>
        /// 按类型
        /// </summary>
        ToType = 3
    }

    /// <summary>
    /// 时间筛选，值即 ComboBoxItem 的 Tag；设置里按名称保存
    /// </summary>
    public enum ScheduleTimeFilterEnum
    {
        All = 0,
        Today = 1,
        Three = 2,
        Seven = 3
    }

    /// <summary>
    /// 事项列表的分组；声明顺序即界面上分组的顺序
    /// </summary>
    public enum ScheduleGroupNames
    {
        已延期,
        进行中,
        无时间,
        已完成,
        已中止
    }

    /// <summary>
    /// 日历里的任务状态(ScheduleDto.State 的值)与颜色
    /// </summary>
    public static class TaskStates
    {
        /// <summary>
        /// 进行中(未完成)
        /// </summary>
        public const int TaskRunning = (int)ScheduleStates.Undone;
        /// <summary>
        /// 已完成
        /// </summary>
        public const int TaskFinish = (int)ScheduleStates.Done;
        /// <summary>
        /// 常规(有进度)
        /// </summary>
        public const int TaskRegular = (int)ScheduleStates.Progress;
        /// <summary>
        /// 作废(中止)
        /// </summary>
        public const int TaskObsolete = (int)ScheduleStates.Abort;
        /// <summary>
        /// 计划(待办)
        /// </summary>
        public const int TaskPlanned = (int)ScheduleStates.ToDo;
    }

    /// <summary>
    /// 云端事项日志的操作类型(BrainScheduleLogDto.OperationType)
    /// </summary>
    public enum ScheduleCustomState
    {
        /// <summary>
        /// 修改状态(完成)
        /// </summary>
        ChangeState = 3,
        /// <summary>
        /// 中止
        /// </summary>
        Abort = 24
    }

    /// <summary>
    /// 参与人角色(ScheduleParticipantDto.UserRoleType)
    /// </summary>
    public static class ScheduleParticipantRole
    {
        /// <summary>
        /// 参与人
        /// </summary>
        public const int Partic = 20;
    }
}
