namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 形状枚举
    /// </summary>
    public enum BorderTypeEnum
    {

        /// <summary>
        /// 圆角方形
        /// </summary>
        RoundedRec = 0,
        /// <summary>
        /// 方形
        /// </summary>
        Rectangle = 1,
        /// <summary>
        /// 圆形
        /// </summary>
        Circular = 2,
        /// <summary>
        /// 平行四边形
        /// </summary>
        Parallelogram = 3,
        /// <summary>
        /// 椭圆
        /// </summary>
        Ellipse = 4,
        /// <summary>
        /// 菱形
        /// </summary>
        Diamond = 5,
        /// <summary>
        /// 六边形
        /// </summary>
        Hexagon = 6

    }
}
