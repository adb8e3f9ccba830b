/*
 * Produces a detached DrawingVisual copy of the first DrawingVisual found in this presenter's
 * rendered template, moved so its content starts at the origin. SvgConverterManager serializes the
 * copy's drawing to XAML. A result comes back only once the template has produced visual children.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Miverio.IA.Client.IconResource.SvgConverters
{
    public class SVGContentPresenter : ContentPresenter
    {
        public DrawingVisual GetCloneVisualChild()
        {
            // With no visual child yet, for example before the template is applied, this falls
            // through and returns null.
            if (this.VisualChildrenCount > 0)
            {
                DrawingVisual dv = SvgConverterManager.FindVisualChildren<DrawingVisual>(this.GetVisualChild(0)).FirstOrDefault();
                if (dv != null)
                {
                    //获取dv原始偏移位置
                    double ox = dv.ContentBounds.X;
                    double oy = dv.ContentBounds.Y;

                    ///得到的DrawingVisual是以0,0开始 所以获取到原先的偏移位置(ox,oy)
                    //绘制DrawingGroup并且平移原先偏移大小
                    var originalDrawingGroup = VisualTreeHelper.GetDrawing(dv);
                    DrawingVisual drawingCopy = new DrawingVisual();
                    var drawingContext = drawingCopy.RenderOpen();

                    if (originalDrawingGroup.Transform != null)
                    {
                        // An existing transform is kept and the shift is composed after it, so any
                        // scale or rotation still applies first. For bounds at (12, 5), the shift
                        // is (-12, -5). The transform is set on the drawing taken from the source
                        // visual.
                        originalDrawingGroup.Transform = new TransformGroup { Children = new TransformCollection { originalDrawingGroup.Transform, new TranslateTransform(-ox, -oy) } };
                    }
                    else
                    {
                        originalDrawingGroup.Transform = new TranslateTransform(-ox, -oy);
                    }

                    drawingContext.DrawDrawing(originalDrawingGroup);
                    // Closing the context commits the drawing; until then the copy holds no
                    // content.
                    drawingContext.Close();
                    return drawingCopy;
                }
            }
            return null;
        }
    }
}
