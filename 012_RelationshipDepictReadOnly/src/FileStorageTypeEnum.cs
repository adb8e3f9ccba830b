namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 附件存储类型
    /// </summary>
    public enum FileStorageTypeEnum
    {

        /// <summary>
        /// NAS
        /// </summary>
        NAS = 1,
        /// <summary>
        /// OSS
        /// </summary>
        OSS
    }
}
