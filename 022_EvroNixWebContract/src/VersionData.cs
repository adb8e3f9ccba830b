/*
 * One version of a target: its source version and release version ids, sbyte kind, name, version
 * codes, file MD5 and storage ETag, remark, creation and change data, and flags for download,
 * receipt and own creation. NodeFileDtos has no initializer and is null until set.
 */
namespace EvroNix.Web.Contract
{
    using System;
    using System.Collections.Generic;

    public class VersionData
    {
        public string VersionId { get; set; }
        public string FromVersionID { get; set; }

        public string FromReleaseVersionID { get; set; }

        public sbyte VersionEnum { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Version codes are doubles, so comparing close values follows floating-point rules rather
        /// than exact decimal ones.
        /// </summary>
        public double VersionCode { get; set; }

        public double ModifyVersionCode { get; set; }

        public string FileMD5 { get; set; }

        public string VersionRemark { get; set; }

        public string OSSETag { get; set; }

        public DateTime CreateTime { get; set; }

        public string Creator { get; set; }

        public DateTime ModifyTime { get; set; }

        public string Modifier { get; set; }

        /// <summary>
        /// 是否已经下载过，客户端一直赋值true
        /// </summary>
        public bool alreadyDownload { get; set; }
        ///// <summary>
        ///// 通知是否已经收到了
        ///// </summary>
        public bool alreadyReceive { get; set; }
        ///// <summary>
        ///// 如果参与到由本地版本基础上修改的新版本上了，则判断为本地版本，否则为false
        ///// </summary>
        public bool IsCreateBySelf { get; set; }

        /// <summary>
        /// 参考的节点信息
        /// </summary>
        public List<NodeFileDto> NodeFileDtos { get; set; }
    }
}
