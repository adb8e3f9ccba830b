/*
 * Links a file to a node, with its cloud file id, the client's local file id, creator and creation
 * time.
 */
namespace EvroNix.Web.Contract
{
    using System;

    public class NodeFileDto
    {
        public string NodeId { get; set; }
        public string CloudFileId { get; set; }
        public string ClientLocalFileId { get; set; }
        public string Creator { get; set; }
        public DateTime CreateTime { get; set; }
    }
}
