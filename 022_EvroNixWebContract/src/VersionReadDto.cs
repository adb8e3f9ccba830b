/*
 * Read status for several targets, one BrainTargetReadDto each; the list starts empty.
 */
namespace EvroNix.Web.Contract
{
    using System.Collections.Generic;

    public class VersionReadDto
    {
        public VersionReadDto()
        {
            TargetDtos = new List<BrainTargetReadDto>();
        }

        public List<BrainTargetReadDto> TargetDtos { get; set; }
    }
}
