/*
 * Function authorities of one target for a client: the sbyte authority type and the ClientAuthDto
 * entries, whose list starts empty.
 */
namespace EvroNix.Web.Contract
{
    using System.Collections.Generic;

    public class TargetFuncAuthDto
    {
        public TargetFuncAuthDto()
        {
            ClientAuths = new List<ClientAuthDto>();
        }

        public string targetId { get; set; }

        public List<ClientAuthDto> ClientAuths { get; set; }

        public sbyte AuthorityType { get; set; }
    }
}
