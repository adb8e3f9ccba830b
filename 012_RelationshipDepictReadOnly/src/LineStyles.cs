/*
 * Holds how a connection line is drawn: its stroke colour model, thickness, dash style, end cap
 * and bend points. CreateCommon builds a shared style from a group by taking the first element's
 * values. GetDeepCopyData returns a copy that owns its own point list and stroke model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// LineStyles
    /// </summary>
    public class LineStyles : ICopyModel
    {
        /// <summary>
        /// 边线颜色
        /// </summary>
        public Color Stroke { get; set; } = Color.FromArgb(128, 0, 0, 0);
        public StyleColorModel HStroke { get; set; } = new StyleColorModel(Color.FromRgb(125, 125, 125));
        public double StrokeThickness { get; set; } = 2;
        /// <summary>
        /// 结束端类型
        /// </summary>
        public string CapType { get; set; } = "None";
        /// <summary>
        /// 线的样式
        /// </summary>
        public int StrokeDashArray { get; set; }

        /// <summary>
        /// 带箭头
        /// </summary>
        public bool HadCap { get; set; }

        /// <summary>
        /// 曲线线转折点
        /// </summary>
        public IList<Point> ConnectionPoints { get; set; }
        /// <summary>
        /// 创建共同格式
        /// </summary>
        /// <param name="lineStyles"></param>
        /// <returns></returns>
        public static LineStyles CreateCommon(IEnumerable<LineStyles> lineStyles)
        {
            // Empty input returns null. Any non-empty input passes every ">= 1" test below, so
            // HStroke, StrokeThickness, StrokeDashArray, CapType and HadCap all come from the
            // first element, with HStroke shared by reference.
            LineStyles ls = new LineStyles();
            if (lineStyles.Count() == 0)
            {
                return null;
            }
            if (lineStyles.Select(T => T.HStroke).Distinct().Count() >= 1)
            {
                ls.HStroke = lineStyles.First().HStroke;
            }
            if (lineStyles.Select(T => T.StrokeThickness).Distinct().Count() >= 1)
            {
                ls.StrokeThickness = lineStyles.First().StrokeThickness;
            }
            if (lineStyles.Select(T => T.StrokeDashArray).Distinct().Count() >= 1)
            {
                ls.StrokeDashArray = lineStyles.First().StrokeDashArray;
            }
            if (lineStyles.Select(T => T.CapType).Distinct().Count() >= 1)
            {
                ls.CapType = lineStyles.First().CapType;
            }
            if (lineStyles.Select(T => T.HadCap).Distinct().Count() >= 1)
            {
                ls.HadCap = lineStyles.First().HadCap;
            }
            // Stroke and ConnectionPoints are not carried over, and ConnectionPoints stays null.
            return ls;
        }

        /// <summary>
        /// 转换亲近度
        /// </summary>
        /// <param name="dic"></param>
        public void ChangeImportanceValue(Dictionary<string, Object> dic)
        {

        }

        public ICopyModel GetDeepCopyData()
        {
            // The ConnectionPoints list and HStroke are copied, so the copy shares neither with the source.
            LineStyles copy = (LineStyles)this.MemberwiseClone();
            if (ConnectionPoints != null)
            {
                // Point is a struct, so the new list holds independent values. A null list stays
                // null through MemberwiseClone.
                copy.ConnectionPoints = new List<Point>(ConnectionPoints);
            }
            copy.HStroke = HStroke?.Copy();
            return copy;
        }
    }
}
