/*
 * Request listing target ids whose versions are wanted; the list has no initializer.
 */
namespace EvroNix.Web.Contract
{
    using System.Collections.Generic;

    public class GetAllVersionDto
    {
        public List<string> TargetIds { get; set; }
    }
}
