/*
 * Read status of one target, with one BrainVersionReadDto per version; the version list starts
 * empty.
 */
namespace EvroNix.Web.Contract
{
    using System.Collections.Generic;

    public class BrainTargetReadDto
    {
        public BrainTargetReadDto()
        {
            Versions = new List<BrainVersionReadDto>();
        }

        public string TargetId { get; set; }
        public List<BrainVersionReadDto> Versions { get; set; }
    }
}
