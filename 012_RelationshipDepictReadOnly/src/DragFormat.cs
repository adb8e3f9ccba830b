namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 拖动格式
    /// </summary>
    public enum DragFormat
    {
        /// <summary>
        ///  未知格式
        /// </summary>
        未知 = 0,

        /// <summary>
        ///  节点格式
        /// </summary>
        节点,

        /// <summary>
        /// 人员格式
        /// </summary>
        人员,

        /// <summary>
        /// 图片格式
        /// </summary>
        图标,
    }
}
