/*
 * Schedule data a client sends for a new, changed, deleted or restored schedule, with
 * participants, files and remind times. The constructor creates all three lists empty.
 */
namespace EvroNix.Web.Contract
{
    using System;
    using System.Collections.Generic;

    public class ScheduleRequestDto
    {
        public ScheduleRequestDto()
        {
            scheduleParticipants = new List<ScheduleParticipantsDto>();
            ScheduleFiles = new List<ScheduleFileDto>();
            RemindTimeDatas = new List<BrainRemindTimeDto>();
        }

        public string ScheduleId { get; set; }
        public string TargetId { get; set; }
        public string NodeId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// States are sbyte here while BrainScheduleResultDto uses int, so only values from -128 to
        /// 127 survive a copy into this class.
        /// </summary>
        public sbyte ScheduleState { get; set; }
        public sbyte LastState { get; set; }
        public double? Percentage { get; set; }
        public bool IsNewSchedule { get; set; }
        public DateTime? StartDate { get; set; }
        /// <summary>
        /// Start and end times travel as strings beside DateTime dates; their format is not checked
        /// in this class.
        /// </summary>
        public string StartTime { get; set; }
        public DateTime? EndDate { get; set; }
        public string EndTime { get; set; }
        public DateTime? OneDate { get; set; }
        /// <summary>
        /// A single local id, which BrainScheduleResultDto holds as a list.
        /// </summary>
        public string LocalSId { get; set; }
        public string TargetQuote { get; set; }
        public bool IsDelay { get; set; }
        public string DetailAddress { get; set; }
        public string Describe { get; set; }
        public bool IsOfflineOperation { get; set; }
        public bool IsDeleted { get; set; }
        public string IconsData { get; set; }
        public DateTime LastClientModifyTime { get; set; }
        public bool IsRevertFromDeleted { get; set; }

        /// <summary>
        /// A public field rather than a property, unlike the other lists, so code that reflects
        /// over properties only will not see it.
        /// </summary>
        public List<ScheduleParticipantsDto> scheduleParticipants;

        public List<ScheduleFileDto> ScheduleFiles { get; set; }


        public List<BrainRemindTimeDto> RemindTimeDatas { get; set; }

        /// <summary>
        /// 指示日程被标记为已完成或暂停的时间；如果LastStateready 
        /// </summary>
        public DateTime? StateChangeTime { get; set; }
    }
}
