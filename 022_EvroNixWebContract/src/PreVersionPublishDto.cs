namespace EvroNix.Web.Contract
{
    /// <summary>
    /// Sent before a publish so the server can check whether a newer version exists first.
    /// </summary>
    public class PreVersionPublishDto
    {
        /// <summary>
        /// 父版本
        /// </summary>
        public string ParentVersionId { get; set; }

        /// <summary>
        /// 发布ID
        /// </summary>
        public string ReleaseId { get; set; }

        /// <summary>
        /// 当前版本
        /// </summary>
        public string VersionId { get; set; }

        /// <summary>
        /// 目标Id
        /// </summary>
        public string TargetId { get; set; }

        /// <summary>
        /// 版本操作类型
        /// </summary>
        public string VersionOperation { get; set; }

        /// <summary>
        /// 是否需要预判断新版本
        /// </summary>
        public bool IsCheckNewVersion { get; set; }
    }
}
