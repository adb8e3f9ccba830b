/*
 * A success flag with a message and an optional modification time.
 */
namespace EvroNix.Web.Contract
{
    using System;

    public class JudgeResultDto
    {
        public bool IsSuccess { get; set; }

        public string Msg { get; set; }

        public DateTime? ModifyTime { get; set; }
    }
}
