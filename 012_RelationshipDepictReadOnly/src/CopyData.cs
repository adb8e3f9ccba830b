namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 复制元素，在Windows剪切板中的数据
    /// </summary>
    public class CopyData
    {
        /// <summary>
        /// 节点数据
        /// </summary>
        public string NodeData;
        /// <summary>
        /// 关系数据
        /// </summary>
        public string LinkData;
        /// <summary>
        /// 组合数据
        /// </summary>
        public string GroupData;

        /// <summary>
        /// 构造
        /// </summary>
        public CopyData()
        { 
        }
    }
}
