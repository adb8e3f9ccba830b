/*
 * Read tracking for one version: how many accounts it concerns and how many have not read it, with
 * the matching account id lists, all three starting empty.
 */
namespace EvroNix.Web.Contract
{
    using System.Collections.Generic;

    public class BrainVersionReadDto
    {
        public BrainVersionReadDto()
        {
            AllAccountIds = new List<string>();
            UnReadAccountIds = new List<string>();
            ReadAccountIds = new List<string>();
        }

        public string VersionId { get; set; }
        /// <summary>
        /// The counts default to 0 and are set apart from the lists; nothing in this class keeps
        /// them equal to the list lengths.
        /// </summary>
        public int AllCount { get; set; } = 0;
        public int UnReadCount { get; set; } = 0;
        public List<string> AllAccountIds { get; set; }
        public List<string> UnReadAccountIds { get; set; }
        public List<string> ReadAccountIds { get; set; }
    }
}
