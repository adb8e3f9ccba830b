/*
 * Sets the shared watermark text and makes sure the element's adorner layer holds a
 * WatermarkAdorner. The first time, it adds one with the default colour and opacity; after that,
 * it asks the layer to update.
 */
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace EvroNix.Controls
{
    public static class WatermarkAdornerExtension
    {
        public static void UpdateWatermark(this UIElement v, string text)
        {
            WatermarkAdorner.WatermarkText = text;
            var myAdornerLayer = AdornerLayer.GetAdornerLayer(v);
            // If the element has no adorner layer, only the shared text changes.
            if (myAdornerLayer != null)
            {
                var myAnnotation = myAdornerLayer.GetAdorners(v);
                if (myAnnotation == null || !myAnnotation.Any(T => T is WatermarkAdorner))
                {
                    //添加水印
                    myAdornerLayer.Add(new WatermarkAdorner(v));
                }
                else
                {
                    //刷新
                    myAdornerLayer.Update();
                }
            }
        }
    }
}
