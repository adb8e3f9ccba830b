/*
 * An account taking part in a schedule, with its sbyte role type, creator and creation time.
 */
namespace EvroNix.Web.Contract
{
    using System;

    public class ScheduleParticipantsDto
    {
        public string AccountId { get; set; }
        public sbyte ScheduleRoleType { get; set; }
        public string Creator { get; set; }
        public DateTime CreateTime { get; set; }
    }
}
