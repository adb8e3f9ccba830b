using System;

namespace EvroNix.Web.Contract.Dto
{
    /// <summary>
    /// 云盘数据传输对象
    /// </summary>
    public class BrainFileStorageDto
    {
        /// <summary>
        /// 主键
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 文件MD5值
        /// </summary>
        public string MD5 { get; set; }

        /// <summary>
        /// 文件3位特征值
        /// </summary>
        public string Hash { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// 文件名称
        /// </summary>
		public string FileName { get; set; }

        /// <summary>
        /// 文件后缀
        /// </summary>
        public string Extensions { get; set; }
        /// <summary>
        /// 文件存放路径，FilePathType为0时该字段表示相对路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
		/// 文件最高存储路径
		/// </summary> 
		public sbyte FilePathType { get; set; }
        /// <summary>
		/// OSSETag
		/// </summary>
		public string OSSETag { get; set; }
        /// <summary>
        /// OSS下载连接
        /// </summary>
        public string OSSDownloadUrl { get; set; }
        /// <summary>
        /// 客户端真实创建时间
        /// </summary>
        public DateTime ClientCreateTime { get; set; }
    }

}
