/*
 * Describes text formatting for a diagram element: weight, style, family, size, decorations,
 * alignment and two StyleColorModel colours, of which only the colour models raise change
 * notifications. CreateCommon derives one format from a group, mostly from its first element.
 * GetDeepCopyData returns a clone with its own colour models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// Font
    /// </summary>
    public class Font : ViewModelBase, ICopyModel
    {
        public Font()
        {

        }
        public FontWeight FontWeight { get; set; } = FontWeights.Normal;
        public FontStyle FontStyle { get; set; } = FontStyles.Normal;
        public string FontFamily { get; set; } = "微软雅黑";
        public double FontSize { get; set; } = 12;
        public Color Background { get; set; } = Color.FromArgb(128, 0, 0, 0);
        public Color Foreground { get; set; } = Color.FromArgb(128, 0, 0, 0);
        /// <summary>
        /// 下划线
        /// </summary>
        public bool TextDecoration { get; set; }
        /// <summary>
        /// 删除线
        /// </summary>
        public bool StrikeThroughLine { get; set; }
        private HorizontalAlignment _TextHorizontalAlignment = HorizontalAlignment.Center;
        /// <summary>
        /// 左、中、右对齐
        /// </summary>
        public HorizontalAlignment TextHorizontalAlignment
        {
            get
            {
                return _TextHorizontalAlignment;
            }
            set
            {
                _TextHorizontalAlignment = value;
            }
        }

        /// <summary>
        /// Each instance starts with its own colour model objects, a transparent background and a
        /// black foreground.
        /// </summary>
        private StyleColorModel _HBackground = new StyleColorModel(Colors.Transparent, false);
        public StyleColorModel HBackground
        {
            get
            {
                return _HBackground;
            }
            set
            {
                _HBackground = value;
                RaisePropertyChanged("HBackground");
            }
        }

        private StyleColorModel _HForeground = new StyleColorModel(Colors.Black);
        public StyleColorModel HForeground
        {
            get
            {
                return _HForeground;
            }
            set
            {
                _HForeground = value;
                RaisePropertyChanged("HForeground");
            }
        }



        /// <summary>
        /// 创建共性格式实例
        /// </summary>
        /// <param name="fonts"></param>
        /// <returns></returns>
        public static Font CreateCommon(IEnumerable<Font> fonts)
        {
            // Returns null for an empty sequence. Otherwise the result starts from the defaults
            // and has each property below overwritten.
            Font b = new Font();
            if (fonts.Count() == 0)
            {
                return null;
            }

            // With non-empty input every ">= 1" test holds, so these properties always come from
            // the first font.
            if (fonts.Select(T => T.FontWeight).Distinct().Count() >= 1)
            {
                b.FontWeight = fonts.First().FontWeight;
            }
            if (fonts.Select(T => T.FontStyle).Distinct().Count() >= 1)
            {
                b.FontStyle = fonts.First().FontStyle;
            }
            if (fonts.Select(T => T.FontFamily).Distinct().Count() >= 1)
            {
                b.FontFamily = fonts.First().FontFamily;
                // A null family on the first font falls back to the same default family used by
                // the property initializer.
                if (b.FontFamily == null)
                {
                    b.FontFamily = "微软雅黑";
                }
            }

            // Colour models are shared by reference with the first font, not copied.
            if (fonts.Select(T => T.HBackground).Distinct().Count() >= 1)
            {
                b.HBackground = fonts.First().HBackground;
            }
            if (fonts.Select(T => T.TextDecoration).Distinct().Count() >= 1)
            {
                b.TextDecoration = fonts.First().TextDecoration;
            }
            // Unlike the tests above, this one needs all fonts to agree. For example,
            // strike-through flags true and false give two distinct values, so the result keeps
            // false.
            if (fonts.Select(T => T.StrikeThroughLine).Distinct().Count() == 1)
            {
                b.StrikeThroughLine = fonts.First().StrikeThroughLine;
            }
            // The same rule applies here: alignments Left and Right leave the default Center,
            // while all-Left gives Left.
            if (fonts.Select(T => T.TextHorizontalAlignment).Distinct().Count() == 1)
            {
                b.TextHorizontalAlignment = fonts.First().TextHorizontalAlignment;
            }
            if (fonts.Select(T => T.HForeground).Distinct().Count() >= 1)
            {
                b.HForeground = fonts.First().HForeground;
            }
            if (fonts.Select(T => T.FontSize).Distinct().Count() >= 1)
            {
                b.FontSize = fonts.First().FontSize;
            }
            // The Background and Foreground colours are not copied and keep their defaults.
            return b;
        }


        public ICopyModel GetDeepCopyData()
        {
            // HBackground and HForeground are copied, so the copy shares neither with the source.
            Font copy = (Font)this.MemberwiseClone();
            // The null-conditional copy leaves a null colour model null.
            copy.HBackground = HBackground?.Copy();
            copy.HForeground = HForeground?.Copy();
            return copy;
        }
        /// <summary>
        /// 转换亲近度
        /// </summary>
        /// <param name="dic"></param>
        public void ChangeImportanceValue(Dictionary<string, Object> dic)
        {

        }
    }

}
