/*
 * Holds the display settings of a diagram node's icon and lines, with change notification from the
 * Telerik ViewModelBase for a few of its properties. CreateCommon builds one instance from a group
 * by taking values from the group's first element. GetDeepCopyData gives a copy whose two
 * StyleColorModel members are duplicated. IconThickness is tied to HIconStroke: setting it to zero
 * switches the stroke colour off, so the order in which these two are assigned matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// Appearance
    /// </summary>
    public class Appearance : ViewModelBase, ICopyModel
    {
        public double MaxWidth { get; set; } = double.PositiveInfinity;

        /// <summary>
        /// 最大宽度类型   0为无限宽 1为自定义宽度 2为适应
        /// </summary>
        public int MaxWidthType { get; set; }

        /// <summary>
        /// Backing field for IconWidth; the setter raises a notification on every assignment, even
        /// when the value is unchanged.
        /// </summary>
        private double _IconWidth;
        public double IconWidth
        {
            get
            {
                return _IconWidth;
            }
            set
            {
                _IconWidth = value;
                OnPropertyChanged("IconWidth");
            }
        }
        public Color IconBackground { get; set; } = Color.FromArgb(128, 0, 0, 0);
        public StyleColorModel HIconBackground { get; set; } = new StyleColorModel((Color)ColorConverter.ConvertFromString("#e24545"));
        /// <summary>
        /// 图标外框宽度
        /// </summary>
        private int iconThickness = 2;
        public int IconThickness
        {
            get
            {
                return iconThickness;
            }
            set
            {
                iconThickness = value;
                // A zero thickness clears HasColor on the current HIconStroke object. A later
                // non-zero value does not set it back, and a HIconStroke assigned afterwards is
                // not touched.
                if (value == 0)
                {
                    HIconStroke.HasColor = false;
                }
                OnPropertyChanged("IconThickness");
            }
        }
        /// <summary>
        /// 图标外框类型
        /// </summary>
        public StyleColorModel HIconStroke { get; set; } = new StyleColorModel((Color)ColorConverter.ConvertFromString("#e24545"), false);
        public Color IconStroke { get; set; } = Color.FromArgb(128, 0, 0, 0);

        /// <summary>
        /// Exposes the enum field as an int. The setter casts any int to BorderTypeEnum without a
        /// range check, so values outside the enum are stored as they are.
        /// </summary>
        public int IconBorderType
        {
            get { return (int)iconBorderType; }
            set
            {
                iconBorderType = (BorderTypeEnum)value;
                OnPropertyChanged("IconBorderType");
            }
        }

        private BorderTypeEnum iconBorderType;

        /// <summary>
        /// 占比
        /// </summary>
        public double Rate { get; set; } = 100;
        /// <summary>
        /// 是否默认图标
        /// </summary>
        public bool IsDefaultIcon { get; set; } = true;
        /// <summary>
        /// 定义缩放值 图片缩放是否
        /// </summary>
        public bool IsSizeChangeStop = false;
        public bool IsShowAllShap { get; set; } = true;
        /// <summary>
        /// 线的样式
        /// </summary>
        private int _StrokeDashType;

        /// <summary>
        /// 线的样式
        /// </summary>
        public int StrokeDashType
        {
            get { return _StrokeDashType; }
            set
            {
                _StrokeDashType = value;
                RaisePropertyChanged("StrokeDashType");
            }
        }

        public bool IsHighLight { get; set; }

        /// <summary>
        /// 创建共同格式实例
        /// </summary>
        /// <param name="appearances"></param>
        /// <returns></returns>
        public static Appearance CreateCommon(IEnumerable<Appearance> appearances)
        {
            // The result is created before the empty check, and an empty sequence returns null
            // instead. The sequence is enumerated again by every Count, Distinct and First call
            // below, so a lazy query is re-run each time.
            Appearance b = new Appearance();
            if (appearances.Count() == 0)
            {
                return null;
            }

            // For any non-empty input the distinct count is at least one, so each of these
            // conditions holds and the property takes the first element's value. For example,
            // MaxWidth values 100 and 200 give 100.
            if (appearances.Select(T => T.MaxWidth).Distinct().Count() >= 1)
            {
                b.MaxWidth = appearances.First().MaxWidth;
            }
            if (appearances.Select(T => T.MaxWidthType).Distinct().Count() >= 1)
            {
                b.MaxWidthType = appearances.First().MaxWidthType;
            }
            if (appearances.Select(T => T.IconWidth).Distinct().Count() >= 1)
            {
                b.IconWidth = appearances.First().IconWidth;
            }
            if (appearances.Select(T => T.Rate).Distinct().Count() >= 1)
            {
                b.Rate = appearances.First().Rate;
            }
            if (appearances.Select(T => T.IsDefaultIcon).Distinct().Count() >= 1)
            {
                b.IsDefaultIcon = appearances.First().IsDefaultIcon;
            }
            if (appearances.Select(T => T.IsHighLight).Distinct().Count() >= 1)
            {
                b.IsHighLight = appearances.First().IsHighLight;
            }

            // The StyleColorModel is assigned by reference, so the result shares this object with
            // the first element.
            if (appearances.Select(T => T.HIconBackground).Distinct().Count() >= 1)
            {
                b.HIconBackground = appearances.First().HIconBackground;
            }

            if (appearances.Select(T => T.IconBorderType).Distinct().Count() >= 1)
            {
                b.IconBorderType = appearances.First().IconBorderType;
            }
            if (appearances.Select(T => T.HIconStroke).Distinct().Count() >= 1)
            {
                b.HIconStroke = appearances.First().HIconStroke;
            }
            // This is assigned after HIconStroke. When the first element's thickness is 0, the
            // setter clears HasColor on that shared stroke object, which also belongs to the first
            // element.
            if (appearances.Select(T => T.IconThickness).Distinct().Count() >= 1)
            {
                b.IconThickness = appearances.First().IconThickness;
            }

            if (appearances.Select(T => T.IsShowAllShap).Distinct().Count() >= 1)
            {
                b.IsShowAllShap = appearances.First().IsShowAllShap;
            }
            if (appearances.Select(T => T.StrokeDashType).Distinct().Count() >= 1)
            {
                b.StrokeDashType = appearances.First().StrokeDashType;
            }
            // IconBackground, IconStroke and IsSizeChangeStop are not carried over and keep their
            // defaults.
            return b;
        }

        /// <summary>
        /// 深拷贝
        /// </summary>
        /// <returns></returns>
        public ICopyModel GetDeepCopyData()
        {
            // HIconBackground and HIconStroke are copied, so the copy shares neither with the source.
            Appearance copy = (Appearance)this.MemberwiseClone();
            // The null-conditional call keeps a null member null in the copy instead of throwing.
            copy.HIconBackground = HIconBackground?.Copy();
            copy.HIconStroke = HIconStroke?.Copy();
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
