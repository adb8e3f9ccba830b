namespace EvroNix.AttachFileManage
{
    /// <summary>
    /// 附件传输状态
    /// </summary>
    public enum FileLoadStates
    {
        /// <summary>
        /// 未在传输
        /// </summary>
        None,
        Uploading,
        Downloading,
        UploadSuccess,
        UploadFail,
        DownloadFail,
        /// <summary>
        /// 本地文件打不开（下载不完整等）
        /// </summary>
        OpenFail,
    }
}
