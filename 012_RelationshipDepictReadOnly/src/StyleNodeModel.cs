using System.Collections.Generic;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 节点样式
    /// </summary>
    public class StyleNodeModel
    {
        /// <summary>
        /// 节点级别
        /// </summary>
        public NodeLevelEnum Level { get; set; }
        /// <summary>
        /// 节点样式
        /// </summary>
        public Dictionary<string, object> NodeStyles = new Dictionary<string, object>();
        /// <summary>
        /// 线样式
        /// </summary>
        public Dictionary<string, object> LinkStyles = new Dictionary<string, object>();
    }
}
