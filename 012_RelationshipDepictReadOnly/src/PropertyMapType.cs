namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 属性映射类型
    /// </summary>
    public enum PropertyMapType
    {
        /// <summary>
        /// Zero is the default for an unset field, so a missing map type reads as NotSet.
        /// </summary>
        NotSet = 0,

        /// <summary>
        /// 单列
        /// </summary>
        SingleColumn = 1,

        /// <summary>
        /// 多列
        /// </summary>
        MultiColumn = 2,

        /// <summary>
        /// 固定值
        /// </summary>
        Fixed = 3,

        /// <summary>
        /// Values are fixed explicitly, so stored numbers keep their meaning if members are
        /// reordered.
        /// </summary>
        Dynamic = 4,

        /// <summary>
        /// 关系备注
        /// </summary>
        LinkRemark = 5,

        /// <summary>
        /// 关系方向
        /// </summary>
        LinkDirection = 6,

        //// ================================================================
        //// 保留属性 Reserved
        //// ================================================================
        Reserved2 = 7,
        /// <summary>
        /// Reserved members hold numbers 7 to 10 so later kinds can take them without shifting
        /// stored values.
        /// </summary>
        Reserved3 = 8,
        Reserved4 = 9,
        Reserved5 = 10,
    }
}
