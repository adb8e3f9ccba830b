using System.Collections.Generic;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 样式内容
    /// </summary>
    public class StyleContentModel
    {
        /// <summary>
        /// 图样式
        /// </summary>
        public StyleDiagramModel StyleDiagram;
        /// <summary>
        /// 节点样式
        /// </summary>
        public List<StyleNodeModel> StyleNodes = new List<StyleNodeModel>();
    }
}
