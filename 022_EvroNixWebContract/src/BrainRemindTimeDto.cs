namespace EvroNix.Web.Contract
{
    using System;

    /// <summary>
    /// One reminder; ObjectType picks whether it belongs to a version or a schedule.
    /// </summary>
    public class BrainRemindTimeDto
    {
        public string Id { get; set; }
        public string TargetId { get; set; }

        /// <summary>
        /// 版本ID，对于日程提醒，表示日程ID；对于版本提醒，表示版本ID
        /// </summary>
        public string VersionId { get; set; }

        /// <summary>
        /// 对象ID
        /// </summary>
        public string ObjectId { get; set; }

        /// <summary>
        /// 0版本，1日程提醒时间
        /// </summary>
        public sbyte ObjectType { get; set; }

        /// <summary>
        /// 指示日程的状态
        /// </summary>
        public sbyte ActionStatus { get; set; }

        /// <summary>
        /// 要提醒的时间
        /// </summary>
        public DateTime RemindTime { get; set; }

        /// <summary>
        /// 如果要延迟提醒，延迟的时间
        /// </summary>
        public long DelayTime { get; set; }

        /// <summary>
        /// 仅在服务器使用，用于处理客户端发送的时间不准时使用
        /// </summary>
        public string LocalTId { get; set; }

        /// <summary>
        /// 记录该条日程提醒时间是否已经被提醒
        /// </summary>
        public bool IsReminded { get; set; }
    }
}
