/*
 * Result of an authority lookup: success flag, message and the sbyte authority type.
 */
namespace EvroNix.Web.Contract
{
    public class TargetAuthorityResultDto
    {
        public bool IsSuccess { get; set; }

        public string Msg { get; set; }

        public sbyte AuthorityType { get; set; }
    }
}
