/*
 * Data shapes for attached files and for downloads left unfinished. They carry values between the
 * local data service and its callers and hold no logic.
 */
using System;

namespace RelationshipDepict.Dto
{
    public enum AttachFileSourceEnum
    {
        本地添加 = 0,
        协同版本 = 1
    }

    /// <summary>
    /// 附件
    /// </summary>
    public class FileInfoDTO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// DeleteFileFromFileListManage also removes records that share a name and digest, so these
        /// fields are what identify duplicates.
        /// </summary>
        public string Md5 { get; set; }
        public string SHA1 { get; set; }
        public long Size { get; set; }
        public string FilePath { get; set; }
        public string CloudFileId { get; set; }
        public string MasterDiagramId { get; set; }
        public string DiagramId { get; set; }
        public string NodeId { get; set; }
        public int Source { get; set; }
        public string UploadUserId { get; set; }
        public DateTime Uploadtime { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// 未完成的下载（ObjectKey 为 版本Id_目标Id）
    /// </summary>
    public class DownloadPersistenceDto
    {
        public string Id { get; set; }
        public string ObjectKey { get; set; }
        public int ObjectType { get; set; }
        public string DownloadUrl { get; set; }
        public string UserId { get; set; }
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// GetDeadLineDownloadData selects these records by an ObjectType and a point in time.
        /// </summary>
        public DateTime Deadline { get; set; }
    }
}
