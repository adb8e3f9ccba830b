/*
 * Read counts and account lists for one version, with the same fields as BrainVersionReadDto but
 * no initializers, so its lists stay null until set.
 */
namespace EvroNix.Web.Contract
{
    using System.Collections.Generic;

    public class VersionDataRead
    {
        public string VersionId { get; set; }
        public int AllCount { get; set; }
        public int UnReadCount { get; set; }
        public List<string> AllAccountIds { get; set; }
        public List<string> UnReadAccountIds { get; set; }
        public List<string> ReadAccountIds { get; set; }
    }
}
