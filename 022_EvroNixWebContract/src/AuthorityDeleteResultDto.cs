/*
 * Result of removing an authority; besides success, message, modification time and participant, it
 * flags whether the removed authority was the caller's own.
 */
namespace EvroNix.Web.Contract
{
    using System;

    public class AuthorityDeleteResultDto
    {
        public bool IsSuccess { get; set; }

        public string Msg { get; set; }

        public bool IsSelfAuthorityDelete { get; set; }

        public DateTime? ModifyTime { get; set; }

        public Participant Participant { get; set; }
    }
}
