using Newtonsoft.Json;
using System.Windows.Media;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// Diagram样式
    /// </summary>
    public class StyleDiagramModel
    {
        /// <summary>
        /// 树形布局
        /// </summary>
        public int TreeLayoutTypeEnum { get; set; }
        /// <summary>
        /// 是否显示水印
        /// </summary>
        public bool IsBackgroundSurfaceVisible { get; set; }
        /// <summary>
        /// 画布背景色
        /// </summary>
        public Color BackgroundColor { get; set; }
        /// <summary>
        /// 水印背景色
        /// </summary>
        public StyleColorModel HBackgroundColor { get; set; }
    }
}
