using System.Collections.Generic;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 概要节点数据模型
    /// </summary>
    public class OutlineNodeInfoModel : TextInfoModel
    {
        /// <summary>
        /// 围绕节点方向
        /// </summary>
        public int Direction { get; set; } = 2;


        /// <summary>
        /// 脱离节点的集合
        /// </summary>
        public List<string> OutlineNodes { get; set; } = new List<string>();
    }
}
