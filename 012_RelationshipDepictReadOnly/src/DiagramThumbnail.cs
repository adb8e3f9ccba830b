using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 画布缩略图：等比显示所指画布的当前画面
    /// </summary>
    public class DiagramThumbnail : Border
    {
        public DiagramThumbnail()
        {
            // A small picture in the canvas's lower right corner that lets clicks through to the canvas.
            Width = 200;
            Height = 120;
            Margin = new Thickness(8);
            HorizontalAlignment = HorizontalAlignment.Right;
            VerticalAlignment = VerticalAlignment.Bottom;
            BorderBrush = Brushes.LightGray;
            BorderThickness = new Thickness(1);
            IsHitTestVisible = false;
        }

        /// <summary>
        /// The default of null leaves the thumbnail without a background until a diagram is set.
        /// </summary>
        public static readonly DependencyProperty DiagramProperty =
            DependencyProperty.Register("Diagram", typeof(Visual), typeof(DiagramThumbnail), new PropertyMetadata(null, OnDiagramChanged));

        public Visual Diagram
        {
            get { return (Visual)GetValue(DiagramProperty); }
            set { SetValue(DiagramProperty, value); }
        }

        private static void OnDiagramChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DiagramThumbnail thumbnail = (DiagramThumbnail)d;
            // A VisualBrush repaints as its visual changes, so the thumbnail stays current without
            // re-rendering. Uniform keeps the aspect ratio and leaves the rest empty. A non-Visual
            // value clears it.
            thumbnail.Background = e.NewValue is Visual visual ? new VisualBrush(visual) { Stretch = Stretch.Uniform } : null;
        }
    }
}
