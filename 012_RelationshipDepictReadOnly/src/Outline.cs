/*
 * Holds the stroke settings drawn for a summary's bracket, and deep-copies them for the style
 * panel's undoable edits.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 概要（大纲）框的外形样式
    /// </summary>
    public class Outline : ICopyModel
    {
        /// <summary>
        /// 边线颜色（旧数据）；透明度 128 表示已转入 HStroke
        /// </summary>
        public Color Stroke { get; set; } = Color.FromArgb(128, 0, 0, 0);

        /// <summary>
        /// 边线颜色
        /// </summary>
        public StyleColorModel HStroke { get; set; } = new StyleColorModel(Color.FromRgb(125, 125, 125));

        /// <summary>
        /// 边线宽度
        /// </summary>
        public double StrokeThickness { get; set; } = 2;

        /// <summary>
        /// 线的样式
        /// </summary>
        public int StrokeDashArray { get; set; }

        public ICopyModel GetDeepCopyData()
        {
            // MemberwiseClone would share the HStroke reference, so it is replaced by
            // HStroke.Copy(). The other members (Color, double, int) are values and are copied
            // outright.
            Outline copy = MemberwiseClone() as Outline;
            copy.HStroke = HStroke?.Copy();
            return copy;
        }

        public void ChangeImportanceValue(Dictionary<string, Object> dic)
        {
        }
    }
}
