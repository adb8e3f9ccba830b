/*
 * Represents one entry in the style list. Name, IsDefault, IsNameReadOnly and Image raise
 * PropertyChanged, while the other properties are plain data. IsDefault and Image can only change
 * through SetDefault and CreateImage. CreateImage draws from the Fonts and Appearance in Styles,
 * so those must be filled before it is called.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 风格列表项：风格数据、预览样式（一级节点的样式）、默认标记与编辑命令
    /// </summary>
    public class ThinkingMapStyleModel : ViewModelBase
    {
        private string _Name;
        private bool _IsDefault;
        /// <summary>
        /// This starts true, so names stay read-only until something sets it to false for renaming.
        /// </summary>
        private bool _IsNameReadOnly = true;
        private ImageSource _Image;

        public string Id { get; set; }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; OnPropertyChanged("Name"); }
        }

        /// <summary>
        /// 封面图标
        /// </summary>
        public byte[] Ico { get; set; }

        public int Sort { get; set; }

        public DataEnum StyleType { get; set; }

        public bool IsSystemPreinstall { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime? ModifyTime { get; set; }

        public DateTime? ApplyTime { get; set; }

        /// <summary>
        /// 预览用的节点样式（Font、Appearance 等）
        /// </summary>
        public ObservableDictionary<string, object> Styles { get; } = new ObservableDictionary<string, object>();

        /// <summary>
        /// 预览用的节点内容
        /// </summary>
        public object ObjectSource { get; set; }

        /// <summary>
        /// 是否当前默认风格
        /// </summary>
        public bool IsDefault
        {
            get { return _IsDefault; }
            private set { _IsDefault = value; OnPropertyChanged("IsDefault"); }
        }

        /// <summary>
        /// 名称是否只读（重命名时为 false）
        /// </summary>
        public bool IsNameReadOnly
        {
            get { return _IsNameReadOnly; }
            set { _IsNameReadOnly = value; OnPropertyChanged("IsNameReadOnly"); }
        }

        /// <summary>
        /// 预览图
        /// </summary>
        public ImageSource Image
        {
            get { return _Image; }
            private set { _Image = value; OnPropertyChanged("Image"); }
        }

        public ICommand SetDefaultStyleCommand { get; set; }
        public ICommand DeleteStyleCommand { get; set; }
        public ICommand ModifyNameCommand { get; set; }

        /// <summary>
        /// This is the only way IsDefault changes. It raises PropertyChanged on every call, even
        /// when the value is the same.
        /// </summary>
        public void SetDefault(bool isDefault)
        {
            IsDefault = isDefault;
        }

        /// <summary>
        /// 由预览样式生成预览图：节点底色、边框与文字颜色画成的圆角框。
        /// 图已冻结，可在后台线程生成后交给界面。
        /// </summary>
        public void CreateImage()
        {
            Appearance appearance = Styles[Constant.AppearanceKey] as Appearance;
            Font font = Styles[Constant.FontKey] as Font;
            // Colors only count when HasColor is true. An uncolored background becomes white, a
            // missing or uncolored border takes the fill color so no edge shows, and text falls
            // back to black.
            Color fill = appearance?.HIconBackground?.HasColor == true ? appearance.HIconBackground.Color : Colors.White;
            Color stroke = appearance?.HIconStroke?.HasColor == true ? appearance.HIconStroke.Color : fill;
            Color text = font?.HForeground?.HasColor == true ? font.HForeground.Color : Colors.Black;

            DrawingGroup group = new DrawingGroup();
            // The border is at least 1 wide: an IconThickness of 0 and a missing Appearance both
            // give 1.
            Pen pen = new Pen(new SolidColorBrush(stroke), appearance == null ? 1 : Math.Max(appearance.IconThickness, 1));
            group.Children.Add(new GeometryDrawing(new SolidColorBrush(fill), pen, new RectangleGeometry(new Rect(0, 0, 80, 32), 6, 6)));
            // The 40 by 4 bar stands in for the text line and sits centered in the 80 by 32 box,
            // with 20 to spare on each side and 14 above and below.
            group.Children.Add(new GeometryDrawing(new SolidColorBrush(text), null, new RectangleGeometry(new Rect(20, 14, 40, 4))));
            DrawingImage image = new DrawingImage(group);
            // Freezing also makes the brushes and pen read-only, so a style change needs a new
            // CreateImage call to build a fresh image.
            image.Freeze();
            Image = image;
        }
    }
}
