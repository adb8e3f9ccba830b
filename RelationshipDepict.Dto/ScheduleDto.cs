/*
 * Schedule items with their participants, attached files and reminders, plus the queue entries and
 * operation codes used when syncing them with the cloud. The three list properties start empty, so
 * callers can add to them without a null check. Reminders carry a DelayTime in ticks relative to
 * the item. SynchRemindTimes reports what it did to each reminder through RemindTimeOperationEnum.
 */
using System;
using System.Collections.Generic;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 事项
    /// </summary>
    public class ScheduleDto
    {
        public string Id { get; set; }
        public string CloudScheduleId { get; set; }
        public string MasterDiagramId { get; set; }
        public string DiagramId { get; set; }
        public string NodeId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Position { get; set; }
        /// <summary>
        /// All the dates and times here are nullable, so any of them may be absent on an item.
        /// </summary>
        public DateTime? OneDate { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public TimeSpan? StartTime { get; set; }
        public TimeSpan? EndTime { get; set; }
        public int State { get; set; }
        public int LastState { get; set; }
        public int Percentage { get; set; }
        public DateTime StateChangeTime { get; set; }
        public string IconsData { get; set; }
        public string TargetQuote { get; set; }
        public bool IsDelay { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// A byte here, while RemindTimeDto.IsSynced is a bool, so the two cannot be assigned to
        /// each other directly.
        /// </summary>
        public byte IsSynced { get; set; }
        public string Creator { get; set; }
        public DateTime CreateTime { get; set; }
        public string Modifier { get; set; }
        public DateTime? ModifyTime { get; set; }
        /// <summary>
        /// Unlike ModifyTime this is not nullable, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime LocalModifyTime { get; set; }
        public bool IsOfflineOperation { get; set; }
        public bool IsRevertFromDeleted { get; set; }
        public bool IsChangedByOther { get; set; }
        /// <summary>
        /// Initialised to empty lists so a new item can be filled at once.
        /// </summary>
        public List<ScheduleParticipantDto> Participants { get; set; } = new List<ScheduleParticipantDto>();
        public List<FileInfoDTO> ScheduleFiles { get; set; } = new List<FileInfoDTO>();
        public List<RemindTimeDto> RemindTimeDtos { get; set; } = new List<RemindTimeDto>();

        /// <summary>
        /// State 的取值（同 EvroNix.Schedules.ReadOnly.ScheduleStates）
        /// </summary>
        public static class StateOptions
        {
            /// <summary>待办：日历里规划、尚未开始的事项</summary>
            public const int ToDo = 5;
        }
    }

    public class ScheduleParticipantDto
    {
        public string Id { get; set; }
        public string UserId { get; set; }
        public int UserRoleType { get; set; }
        public string Creator { get; set; }
        public DateTime CreateTime { get; set; }
    }

    /// <summary>
    /// 待上传云端的事项操作（ScheduleJson 为序列化的队列项）
    /// </summary>
    public class ScheduleOperationQueueDto
    {
        public string Id { get; set; }
        public string UserId { get; set; }
        /// <summary>
        /// The queued operation as JSON text. GetScheduleQueues returns these per user and
        /// RemoveScheduleQueue drops them by Id.
        /// </summary>
        public string ScheduleJson { get; set; }
        public DateTime ModifyTime { get; set; }
    }

    /// <summary>
    /// SynchRemindTimes 对每条提醒做了什么
    /// </summary>
    public enum RemindTimeOperateEnum : sbyte
    {
        默认 = 0,
        新增 = 1,
        修改 = 2,
        删除 = 3
    }

    /// <summary>
    /// 提醒时间：到 RemindTime 时提醒；DelayTime 为提醒时间到事项时间的间隔（Ticks）
    /// </summary>
    public class RemindTimeDto
    {
        public string Id { get; set; }
        public string CloudRemindId { get; set; }
        public string LocalRemindId { get; set; }
        public bool IsSynced { get; set; }
        public string MasterDiagramId { get; set; }
        public string DiagramId { get; set; }
        /// <summary>提醒对象（ObjectType 2 为事项）</summary>
        public string ObjectId { get; set; }
        public sbyte ObjectType { get; set; }
        public sbyte ActionStatus { get; set; }
        public DateTime RemindTime { get; set; }
        /// <summary>
        /// Ticks are 100-nanosecond units, so a reminder 15 minutes ahead has DelayTime 15 ×
        /// 600,000,000 = 9,000,000,000.
        /// </summary>
        public long DelayTime { get; set; }
        public DateTime? CloudModifyTime { get; set; }
        public string Creator { get; set; }
        public DateTime CreateTime { get; set; }
        public string Modifier { get; set; }
        public DateTime ModifyTime { get; set; }
        public string UserId { get; set; }
        /// <summary>RemindTimeOperateEnum 的值</summary>
        public sbyte RemindTimeOperationEnum { get; set; }
        public bool AlreadyReminded { get; set; }
    }
}
