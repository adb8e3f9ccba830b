/*
 * Paints a watermark over an element: the shared text is drawn as a rotated TextBlock inside a
 * VisualBrush, tiled in 300×168 cells, and the brush fills a rectangle the size of the adorner.
 * The text is read from the static WatermarkText on every render, so one value applies to all
 * instances. Colour and opacity are fixed per instance when it is constructed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace EvroNix.Controls
{
    public class WatermarkAdorner : Adorner
    {
        private string _txt { get; set; }
        /// <summary>
        /// Shared by every WatermarkAdorner; a new value appears only when an adorner next renders.
        /// </summary>
        public static string WatermarkText = "";
        SolidColorBrush brushTemp = Brushes.LightGray;
        double? opacityTemp = 0.3;

        /// <summary>
        /// 新建水印图层
        /// </summary>
        /// <param name="adornedElement"></param>
        /// <param name="brush"></param>
        /// <param name="opacity"></param>
        public WatermarkAdorner(UIElement adornedElement, SolidColorBrush brush = null, double? opacity = null)
          : base(adornedElement)
        {
            // Lets mouse input pass through to the adorned element underneath.
            IsHitTestVisible = false;
            if (brush != null)
            {
                brushTemp = brush;
            }
            if (opacity.HasValue)
            {
                opacityTemp = opacity;
            }
        }
        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            _txt = WatermarkText;
            var watermarkWidth = 300;
            // atan2(168, 300) is about 29.25°, so the angle below is about 330.75°, which tilts
            // the text along the tile's diagonal, rising from left to right.
            var watermarkHeight = 168;
            //计算图形的倾斜角度
            double angle = 360 - Math.Atan2(watermarkHeight, watermarkWidth) * 180 / Math.PI;

            //绘制区域的大小，也就是文档图形所在的区域
            Rect adornedElementRect = new Rect(0, 0, this.ActualWidth, this.ActualHeight);
            VisualBrush visualBrush = new VisualBrush();
            // Viewport is relative to the element's size: for a 600×336 element it is 0.5×0.5,
            // which gives a 2×2 grid of tiles.
            visualBrush.TileMode = TileMode.Tile;
            //在 x 方向每 300 像素、y 方向每 168 像素绘制一个文档图形的拷贝
            visualBrush.Viewport = new Rect(0, 0, watermarkWidth / this.ActualWidth, watermarkHeight / this.ActualHeight);
            //拷贝图形大小为文档图形大小
            visualBrush.Stretch = Stretch.None;
            //绘制的文档图形    
            visualBrush.Visual = new TextBlock
            {
                Text = _txt,
                LayoutTransform = new RotateTransform(angle),
                SnapsToDevicePixels = true,
                UseLayoutRounding = true,
                Foreground = brushTemp,
                FontSize = 30,
                Opacity = (double)opacityTemp
            };
            // The TextBlock is not in the visual tree, so the brush has to lay it out itself to
            // give it a size.
            visualBrush.AutoLayoutContent = true;

            //绘制的Drawing对象    
            var drawing = new GeometryDrawing(visualBrush, null,
                new RectangleGeometry(adornedElementRect, 0, 0));
            //刷新绘图上下文，用这个绘图上下文从新绘图    
            drawingContext.DrawDrawing(drawing);
        }
    }
}
