/*
 * Full view of a schedule as returned to clients: its place within a target and node, state and
 * progress, date and time bounds, creator and modification data, and the attached participants,
 * files and remind times. The constructor creates all five list properties empty, so readers can
 * enumerate them without null checks.
 */
namespace EvroNix.Web.Contract
{
    using System;
    using System.Collections.Generic;

    public class BrainScheduleResultDto
    {
        public BrainScheduleResultDto()
        {
            ScheduleParticipants = new List<ScheduleParticipantsDto>();
            VisibleAccountIds = new List<string>();
            LocalSIds = new List<string>();
            ScheduleFileDtos = new List<ScheduleFileDto>();
            RemindTimeDtos = new List<BrainRemindTimeDto>();
        }

        public string Id { get; set; }
        public string NodeId { get; set; }
        public string TargetId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Held as int here, while ScheduleRequestDto carries ScheduleState and LastState as sbyte.
        /// </summary>
        public int ScheduleState { get; set; }

        public int LastState { get; set; }

        public double? Percentage { get; set; }
        /// <summary>
        /// Dates and times are separate nullable DateTime fields here, whereas ScheduleRequestDto
        /// sends StartTime and EndTime as strings.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndDate { get; set; }
        public DateTime? EndTime { get; set; }
        public DateTime? OneDate { get; set; }
        public string LastModifier { get; set; }
        public DateTime LastClientModifyTime { get; set; }
        public bool IsChangedByOther { get; set; }
        public string Creator { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime? DeleteTime { get; set; }
        public List<ScheduleParticipantsDto> ScheduleParticipants { get; set; }

        /// <summary>
        /// A list of local ids, while ScheduleRequestDto sends a single LocalSId.
        /// </summary>
        public List<string> LocalSIds { get; set; }

        public string TargetQuote { get; set; }
        public bool IsDelay { get; set; }
        public string DetailAddress { get; set; }
        public string Describe { get; set; }
        public List<string> VisibleAccountIds { get; set; }

        public bool IsOfflineOperation { get; set; }

        public DateTime OperationTime { get; set; }

        public bool IsDeleted { get; set; }
        public string IconsData { get; set; }

        public List<ScheduleFileDto> ScheduleFileDtos { get; set; }

        public List<BrainRemindTimeDto> RemindTimeDtos { get; set; }

        /// <summary>
        /// 指示日程被标记为已完成或暂停的时间；如果LastStateready 
        /// </summary>
        public DateTime? StateChangeTime { get; set; }
    }
}
