/*
 * Heartbeat answer giving the last version and authority change times, either of which may be
 * null.
 */
namespace EvroNix.Web.Contract
{
    using System;

    public class VersionHeartBeatResultDto
    {
        public DateTime? VersionModifyTime { get; set; }

        public DateTime? AuthorityModifyTime { get; set; }
    }
}
