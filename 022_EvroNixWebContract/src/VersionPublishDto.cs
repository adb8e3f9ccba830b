namespace EvroNix.Web.Contract
{
    using System.Collections.Generic;

    /// <summary>
    /// Full publish request; the server stores the file details and the new participants.
    /// </summary>
    public class VersionPublishDto
    {
        /// <summary>
        /// 父版本
        /// </summary>
        public string ParentVersionId { get; set; }

        /// <summary>
        /// 当前版本
        /// </summary>
        public string VersionId { get; set; }

        /// <summary>
        /// 发布ID
        /// </summary>
        public string ReleaseId { get; set; }

        /// <summary>
        /// 目标Id
        /// </summary>
        public string TargetId { get; set; }

        /// <summary>
        /// 目标名称
        /// </summary>
        public string TargetName { get; set; }

        /// <summary>
        /// 当前版本的文件MD5，客户端是二进制
        /// </summary>
        public string FileMD5 { get; set; }

        /// <summary>
        /// 当前版本的存储地址，客户端是二进制
        /// </summary>
        public string OssPath { get; set; }

        /// <summary>
        /// 当前版本的存储版本ETag，客户端是字符
        /// </summary>
        public string OssETag { get; set; }

        /// <summary>
        /// 版本操作类型
        /// </summary>
        public string VersionOperation { get; set; }

        /// <summary>
        /// 目标创建者
        /// </summary>
        public string TargetCreator { get; set; }

        /// <summary>
        /// 目标修改后的角色数据
        /// </summary>
        public List<Participant> Participants { get; set; }

        /// <summary>
        /// 是否已完成当前目标
        /// </summary>
        public bool IsEnd { get; set; }

        /// <summary>
        /// v备注信息
        /// </summary>
        public string VersionRemark { get; set; }

        /// <summary>
        /// 是否需要判断新版本
        /// </summary>
        public bool IsCheckNewVersion { get; set; }

        /// <summary>
        /// 参考的节点信息
        /// </summary>
        public List<NodeFileDto> NodeFileDtos { get; set; }
    }
}
