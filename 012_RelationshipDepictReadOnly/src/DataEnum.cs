namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 数据类型
    /// </summary>
    public enum DataEnum
    {
        /// <summary>
        /// 无
        /// </summary>
        无 = 0,

        /// <summary>
        /// 主题
        /// </summary>
        主题,

        /// <summary>
        /// 人员
        /// </summary>
        人员,

        /// <summary>
        /// 企业
        /// </summary>
        企业
    }
}
