/*
 * Names the kinds of change made to a schedule item in three blocks of values, so an operation can
 * be stored and compared as a plain number.
 */
namespace EvroNix.DataSynchronization
{
    /// <summary>
    /// 事项操作：随事项进入上传队列（PushScheduleToQueue），并作为 LocalScheduleChanged 的 EventType。
    /// Done、Undone、Send、Cancel 也用来比对云端事项日志的 OperationType，故取日志类型的值，其余取值与之不重。
    /// </summary>
    public enum ScheduleOperateEnum
    {
        /// <summary>
        /// The following members count up from 100, so resetscheduler ends at 128, well clear of
        /// the log-type values 8, 10, 30 and 31.
        /// </summary>
        Update = 100,
        Insert,
        Delete,
        Create,
        NewAdd,
        NewCreate1,
        AddSchedule,
        UpdateScheduleName,
        UpdateTime,
        AddTime,
        DeleteTime,
        UpdateReference,
        UpdateNotApperence,
        PriorityAndProgress,
        AddSynUser,
        DeleteSynUser,
        DeleteSelf,
        DeleteBySchedules,
        EditBySchedule,
        Modifying,
        TimeChanging,
        Complete,
        DoNotFinish,
        Revert,
        RevertDelete,
        RevertFromDeleted,
        UnSet,
        Exit,
        resetscheduler,

        /// <summary>日志类型：事项完成（同 OperationTypeEnum.事项完成）</summary>
        Done = 8,
        /// <summary>日志类型：事项取消完成（同 OperationTypeEnum.事项取消完成）</summary>
        Undone = 10,
        /// <summary>日志类型：派发事项</summary>
        Send = 30,
        /// <summary>日志类型：取消派发</summary>
        Cancel = 31,

        /// <summary>
        /// This block counts up from 200, so 新增删除 is 209. The values 129 to 199 belong to no
        /// member.
        /// </summary>
        创建事项 = 200,
        删除事项,
        添加事项,
        添加事项待办,
        添加其他参与人并添加事项,
        标记为已完成,
        标记为未完成,
        移除事项参与人,
        退出事项,
        新增删除,
    }
}
