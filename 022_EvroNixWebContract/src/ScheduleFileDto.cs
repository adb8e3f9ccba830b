/*
 * A file attached to a schedule, with the same fields as NodeFileDto except the node id.
 */
namespace EvroNix.Web.Contract
{
    using System;

    public class ScheduleFileDto
    {
        public string CloudFileId { get; set; }
        public string ClientLocalFileId { get; set; }
        public string Creator { get; set; }
        public DateTime CreateTime { get; set; }
    }
}
