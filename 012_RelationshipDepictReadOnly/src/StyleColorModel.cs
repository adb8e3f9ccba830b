using System.Windows.Media;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 样式颜色：颜色值及是否启用（HasColor 为 false 时表示不着色）
    /// </summary>
    public class StyleColorModel
    {
        public StyleColorModel()
        {
        }

        public StyleColorModel(Color color, bool hasColor = true)
        {
            Color = color;
            HasColor = hasColor;
        }

        /// <summary>
        /// 颜色
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// 是否着色
        /// </summary>
        public bool HasColor { get; set; } = true;

        /// <summary>
        /// A copy that shares nothing with this model, for the styles' deep copies.
        /// </summary>
        public StyleColorModel Copy() => new StyleColorModel(Color, HasColor);
    }
}
