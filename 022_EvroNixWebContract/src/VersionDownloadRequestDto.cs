/*
 * Request for download info of several versions; the id list starts empty.
 */
namespace EvroNix.Web.Contract
{
    using System.Collections.Generic;

    public class VersionDownloadRequestDto
    {
        public VersionDownloadRequestDto()
        {
            VersionIds = new List<string>();
        }

        public List<string> VersionIds { get; set; }
    }
}
