/*
 * Request to give an account an authority of the given sbyte type on a target.
 */
namespace EvroNix.Web.Contract
{
    public class AuthorityAddDto
    {
        public string TargetId { get; set; }

        public string AccountId { get; set; }

        public sbyte AuthorityType { get; set; }
    }
}
