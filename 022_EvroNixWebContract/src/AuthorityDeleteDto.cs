/*
 * Request to remove an account's authority on a target.
 */
namespace EvroNix.Web.Contract
{
    public class AuthorityDeleteDto
    {
        public string TargetId { get; set; }

        public string AccountId { get; set; }
    }
}
