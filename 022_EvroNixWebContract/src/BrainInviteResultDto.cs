/*
 * A brain sharing invite as handed to clients: who created it and when, which version and user it
 * concerns, the role as an int, the invite code and its time window.
 */
namespace EvroNix.Web.Contract
{
    using System;

    /// <summary>
    /// 大脑共享信息
    /// </summary>
    public class BrainInviteResultDto
    {
        public string Id { get; set; }
        public DateTime? CreateTime { get; set; }
        public string Creator { get; set; }

        public string VersionID { get; set; }

        public string UserID { get; set; }

        public int Role { get; set; }

        public string InviteCode { get; set; }

        /// <summary>
        /// Begin and end are both nullable, so either side of the invite window may be absent.
        /// </summary>
        public DateTime? BeginDateTime { get; set; }

        public DateTime? EndDateTime { get; set; }

        public DateTime? DeleteTime { get; set; }
    }
}
