/*
 * Authority data of one target: its id, when its authorities last changed, and the participants
 * with their authority; the participant list starts empty.
 */
namespace EvroNix.Web.Contract
{
    using System;
    using System.Collections.Generic;

    public class TargetAuthData
    {
        public TargetAuthData()
        {
            participants = new List<Participant>();
        }

        public DateTime? AuthorityModifyTime { get; set; }

        public string TargetId { get; set; }

        public List<Participant> participants { get; set; }
    }
}
