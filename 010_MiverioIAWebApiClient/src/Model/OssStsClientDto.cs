using System;

namespace Miverio.IA.WebApiClient
{
    /// <summary>
    /// Temporary (STS) credentials for object storage that the server hands out (QueryOSSInfo).
    /// </summary>
    public class OssStsClientDto
    {
        public string AccessKeyId { get; set; }
        public string AccessKeySecret { get; set; }
        public string SecurityToken { get; set; }
        public string EndPoint { get; set; }
        public string BucketName { get; set; }
        public DateTime DeadlineTime { get; set; }
    }
}
