/*
 * Request to rename a target to the given name.
 */
namespace EvroNix.Web.Contract
{
    public class TargetChangeNameDto
    {
        public string TargetId { get; set; }

        public string Name { get; set; }
    }
}
