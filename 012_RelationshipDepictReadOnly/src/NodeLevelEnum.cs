namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 节点优先级
    /// </summary>
    public enum NodeLevelEnum
    {
        /// <summary>
        /// 根节点
        /// </summary>
        Root,

        /// <summary>
        /// 一级节点
        /// </summary>
        First,

        /// <summary>
        /// 普通节点
        /// </summary>
        Normal,

        /// <summary>
        /// 自由节点
        /// </summary>
        Freedom,

        /// <summary>
        /// 虚拟节点
        /// </summary>
        Virtual,

        /// <summary>
        /// 大纲图节点
        /// </summary>
        Outline
    }
}
