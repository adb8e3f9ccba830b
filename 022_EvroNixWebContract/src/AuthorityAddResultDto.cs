/*
 * Result of adding an authority: success flag, message, the modification time and the resulting
 * participant entry.
 */
namespace EvroNix.Web.Contract
{
    using System;

    public class AuthorityAddResultDto
    {
        public bool IsSuccess { get; set; }

        public string Msg { get; set; }

        public DateTime? ModifyTime { get; set; }

        public Participant Participant { get; set; }
    }
}
