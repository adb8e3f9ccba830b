/*
 * Download info for one version: file MD5, storage ETag and URL.
 */
namespace EvroNix.Web.Contract
{
    public class VersionDownloadDto
    {
        public string versionId { get; set; }
        public string FileMD5 { get; set; }
        public string OSSETag { get; set; }
        public string OSSUrl { get; set; }
    }
}
