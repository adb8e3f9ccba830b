/*
 * Builds JPEG byte arrays in two ways: by resizing a GDI+ image into a thumbnail, and by rendering
 * a WPF element at a chosen scale. The byte-array overload turns its input into a Bitmap and hands
 * it to the Image overload. That overload resolves Auto into W or H, works out the output size and
 * the source rectangle for the mode, draws onto a white canvas, encodes to JPEG, and then disposes
 * the image it was given. The size-based GetJpgImage works out one scale factor and hands it to
 * the scale-based overload, which renders and encodes the element.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace EvroNix.Controls
{
    public static class ImageThumbnail
    {
        /// <summary>
        /// 生成缩略图（图片原比例生成）
        /// </summary>
        /// <param name="originalImageData">原始图片数据</param>
        /// <param name="width">缩略图宽度</param>
        /// <param name="height">缩略图高度</param>
        /// <param name="mode">缩略图生成模式：
        /// HW:指定高宽缩放(可能变形)，W:宽度为准按原图比例缩放，H:以高度为准，Auto:以最大边为准按原图比例缩放，Cut:局中区域裁切到指定宽高，CutA:按指定宽高，跳过最大边，按剩余相关比例缩放</param>
        public static byte[] MakeThumbnail(byte[] originalImageData, int width, int height, string mode = "W")
        {
            // A null array comes back as null; otherwise the Bitmap built from it is disposed by
            // the overload it is passed to.
            if (originalImageData == null) return originalImageData;
            return MakeThumbnail(originalImageData.BytesToBitmap(), width, height, mode);
        }

        /// <summary>
        /// 生成缩略图（图片原比例生成）
        /// </summary>
        /// <param name="originalImage">原始图片Image</param>
        /// <param name="width">缩略图宽度</param>
        /// <param name="height">缩略图高度</param>
        /// <param name="mode">缩略图生成模式：
        /// HW:指定高宽缩放(可能变形)，W:宽度为准按原图比例缩放，H:以高度为准，Auto:以最大边为准按原图比例缩放，Cut:局中区域裁切到指定宽高，CutA:按指定宽高，跳过最大边，按剩余相关比例缩放</param>
        public static byte[] MakeThumbnail(System.Drawing.Image originalImage, int width, int height, string mode = "W")
        {
            byte[] resultdata = null;
            int towidth = width;//要写入缩略图的宽和高
            int toheight = height;
            // The offsets xinit and yinit, together with ow and oh, describe the source rectangle
            // read from the original, while towidth and toheight set the output size.
            int xinit = 0;//原图
            int yinit = 0;
            int ow = originalImage.Width;//原图的宽和高
            int oh = originalImage.Height;
            // Auto turns into W or H by comparing the ratios of source size to target
            // size. With a 1000x500 source and a 100x100 target, 10 > 5, so the width rules.
            if (mode == "Auto")
            { //自动决定模式
                // Equal ratios fall through to H.
                if ((double)originalImage.Width / width > (double)originalImage.Height / height)
                {
                    mode = "W"; //按宽度优先
                }
                else
                {
                    mode = "H";  //按高度优先
                }
            }
            switch (mode)
            {
                case "HW"://指定高宽缩放（可能变形）                
                    ow = originalImage.Width;
                    oh = originalImage.Height;
                    break;
                case "W"://指定宽，高按比例   
                    // For example, a 1000x500 source at width 100 gives 500*100/1000 = 50 rows,
                    // and integer division truncates.
                    toheight = originalImage.Height * width / originalImage.Width;
                    break;
                case "H"://指定高，宽按比例
                    // The same 1000x500 source at height 100 gives 1000*100/500 = 200 columns.
                    towidth = originalImage.Width * height / originalImage.Height;
                    break;
                case "Cut":  //指定高宽裁减（不变形）
                             //根据原图生成按照指定宽度等比缩小无边缘多余区域的完整缩略图（高度会超出），之后截取指定高度（根据指定高宽比例在中心裁减截取的到时自动进行等比缩放），如果大于指定高度裁剪掉的部分是底层区域
                    if ((double)originalImage.Width / (double)originalImage.Height > (double)towidth / (double)toheight)
                    {
                        // When the source is wider than the target ratio, this keeps the full
                        // height and takes a centered strip in the target's proportion; 1000x500
                        // into 100x100 reads a 500x500 region starting at x = 250.
                        oh = originalImage.Height;
                        ow = originalImage.Height * towidth / toheight;
                        yinit = 0;
                        xinit = (originalImage.Width - ow) / 2;  //本高缩放后宽度+截取宽度=原宽
                    }
                    else
                    { //根据原图生成按照指定高度等比缩小无边缘多余区域的完整缩略图（裁剪掉多余的边缘区域），之后截取指定宽度（根据指定高宽比例在中心裁减截取的到时自动进行等比缩放），如果大于指定高度裁剪掉的部分是底层区域
                        // A taller source keeps its full width instead; 500x1000 into 100x100
                        // reads a 500x500 region starting at y = 250.
                        ow = originalImage.Width;
                        oh = originalImage.Width * height / towidth;
                        xinit = 0;
                        yinit = (originalImage.Height - oh) / 2;  // 本高缩放后宽度+截取宽度=原高
                    }
                    break;
                case "CutA":  //缩略图过大时按最大边补成正方形，否则居中放入指定高宽（不变形）
                    if (ow > towidth || oh > toheight)
                    {
                        // An oversized image gets a square source region on its long side,
                        // centered by a negative offset; a 300x200 image reads the region (0, -50,
                        // 300, 300).
                        if (ow > oh)//横图时
                        {
                            xinit = 0;
                            yinit = -(ow - oh) / 2;
                            oh = ow;
                        }
                        else//竖图时
                        {
                            yinit = 0;
                            xinit = -(oh - ow) / 2;
                            ow = oh;
                        }
                    }
                    else
                    {
                        // A smaller image reads a region the size of the target, so it is drawn
                        // unscaled and centered; 50x40 into 100x100 reads from (-25, -30).
                        xinit = -(towidth - ow) / 2;
                        yinit = -(toheight - oh) / 2;
                        ow = towidth;
                        oh = toheight;
                    }
                    break;
                // Unknown modes, like HW, keep the requested size and the whole image.
                default:
                    break;
            }
            //新建一个bmp图片
#pragma warning disable CA1416
            Bitmap bitmap = new Bitmap(towidth, toheight);
            //新建一个画板
            Graphics g = Graphics.FromImage(bitmap);
            //设置高质量插值法
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            //设置高质量,低速度呈现平滑程度
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // JPEG has no alpha, so white is laid down first as the base under whatever the draw
            // leaves uncovered.
            g.Clear(System.Drawing.Color.White);
            g.DrawImage(originalImage, new Rectangle(0, 0, towidth, toheight),
             new Rectangle(xinit, yinit, ow, oh), GraphicsUnit.Pixel);   //抓取指定高宽
            try
            {
                var outformat = bitmap.RawFormat;
                resultdata = bitmap.BitmapToBytes(System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                // The caller's image is disposed here along with the drawing objects, even when
                // encoding throws, so it cannot be used after this call.
                originalImage.Dispose();
                bitmap.Dispose();
                g.Dispose();
            }
#pragma warning restore CA1416
            return resultdata;
        }
        /// <summary>
        /// 获得图片
        /// </summary>
        public static byte[] GetJpgImage(UIElement source, System.Windows.Media.Brush background, Rect rect, double dstWidth, double dstHeight, int quality = 100)
        {
            double scaleX = dstWidth / source.RenderSize.Width;
            double scaleY = dstHeight / source.RenderSize.Height;
            // The larger factor makes the output meet both requested sizes; a 200x100 element
            // asked for at 100x100 gets scale 1 and comes out at 200x100.
            double scale = scaleY > scaleX ? scaleY : scaleX;
            return GetJpgImage(source, background, rect, scale, quality);
        }
        /// <summary>
        /// 获得图片
        /// </summary>
        public static byte[] GetJpgImage(UIElement source, System.Windows.Media.Brush background, Rect rect, double scale, int quality)
        {
            var height = source.RenderSize.Height;
            var width = source.RenderSize.Width;

            var dstHeight = height * scale;
            // At 96 DPI one device-independent unit is one pixel, and the pixel size is the scaled
            // size truncated to int.
            RenderTargetBitmap entityImg = new RenderTargetBitmap((int)(width * scale), (int)dstHeight, 96, 96, PixelFormats.Pbgra32);

            VisualBrush brush = new VisualBrush(source);
            var visual = new DrawingVisual();
            DrawingContext drawingcontext = visual.RenderOpen();
            // The background is painted before the element's VisualBrush, both under one scale
            // transform, and closing the context ends the drawing before Render runs.
            using (drawingcontext)
            {
                drawingcontext.PushTransform(new ScaleTransform(scale, scale));
                drawingcontext.DrawRectangle(background, null, new Rect(new System.Windows.Point(0, 0), new System.Windows.Point(width, height)));
                drawingcontext.DrawRectangle(brush, null, new Rect(new System.Windows.Point(0, 0), new System.Windows.Point(width, height)));
            }
            entityImg.Render(visual);
            JpegBitmapEncoder jpgbitmapencoder = new JpegBitmapEncoder();
            // QualityLevel accepts values from 1 to 100 and throws outside that range.
            jpgbitmapencoder.QualityLevel = quality;
            jpgbitmapencoder.Frames.Add(BitmapFrame.Create(entityImg));
            byte[] datas;
            using (MemoryStream ms = new MemoryStream())
            {
                jpgbitmapencoder.Save(ms);
                datas = ms.ToArray();
            }
            return datas;
        }
    }
}
