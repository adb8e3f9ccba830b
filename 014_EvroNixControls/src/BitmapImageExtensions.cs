/*
 * Converts images between WPF bitmap sources, GDI+ Bitmaps, byte arrays, Base64 strings, files and
 * downloaded URIs, and renders WPF elements to PNG files in the temp folder. Most conversions
 * encode a frame into a MemoryStream, either with a WPF encoder or with GDI+ Save, and then decode
 * those bytes into the target type. Some methods chain others: ByteToControlImage runs
 * Byte2BitmapImage, BitmapFromSource and Bitmap2Image in turn, both ToPictureFile overloads hand
 * their render to BitmapSourceToImageFile, and ImageToBase64String uses GetImageByUri. The class
 * holds no fields, so calls share no state. Stream lifetimes differ: results decoded with OnLoad
 * caching can outlive their stream, while GDI+ Bitmap results keep their MemoryStream open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace EvroNix.Controls
{
    /// <summary>
    /// Static helpers only, so every method can be called from any place without setup, and the
    /// `this` parameters make several of them extension methods.
    /// </summary>
    public static class BitmapImageExtensions
    {
        /// <summary>
        /// Byte[]转为BitmapImage
        /// </summary>
        /// <param name="by"></param>
        /// <returns></returns>
        public static BitmapImage Byte2BitmapImage(byte[] by)
        {
            // Null or empty input gives null instead of an exception, so callers must check the
            // result.
            if (by == null || by.Count() == 0)
            {
                return null;
            }
            BitmapImage bitmapImage = new BitmapImage();
            using (MemoryStream memory = new MemoryStream(by))
            {
                memory.Position = 0;
                bitmapImage.BeginInit();
                bitmapImage.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                // OnLoad decodes the whole image during EndInit, which is why the using block can
                // dispose the stream right afterwards without breaking the image.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = memory;
                bitmapImage.EndInit();
            }
            // Freezing makes the image read-only, so it can be passed to other threads, for
            // example from a worker thread to the UI thread.
            bitmapImage.Freeze();
            return bitmapImage;
        }

        /// <summary>
        /// ImageSource转换为数据
        /// </summary>
        /// <returns></returns>
        public static byte[] BitmapImageToByteArray(BitmapImage bmp)
        {
            // The result stays null when the image has no StreamSource (such as one loaded from a
            // UriSource), when that stream is empty, or when reading throws, because the catch
            // below swallows every exception.
            byte[] bytes = null;
            try
            {
                Stream stream = bmp.StreamSource;
                // A MemoryStream gives its bytes even once closed, as Byte2BitmapImage leaves it.
                if (stream is MemoryStream memory)
                {
                    bytes = memory.ToArray();
                }
                else if (stream != null && stream.Length > 0)
                {
                    //设置当前位置
                    stream.Position = 0;
                    // The reader leaves the image's own stream open.
                    using (BinaryReader br = new BinaryReader(stream, System.Text.Encoding.UTF8, true))
                    {
                        // Reads from position 0 to Length, so a stream longer than int.MaxValue
                        // bytes would overflow this cast.
                        bytes = br.ReadBytes((int)stream.Length);
                    }
                }
            }
            catch
            {
            }
            return bytes;
        }

        #region 获取RenderTargetBitmap方法

        /// <summary>
        /// 将BitmapSource转换为BitmapImage
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static BitmapImage BitmapSourceToBitmapImage(BitmapSource src)
        {
            BitmapImage img = new BitmapImage();

            try
            {
                // Re-encodes the source as JPEG, so transparency and exact pixels are lost; any
                // failure makes the method return null instead of throwing.
                JpegBitmapEncoder decoder = new JpegBitmapEncoder();
                using (MemoryStream m = new MemoryStream())
                {
                    decoder.Frames.Add(BitmapFrame.Create(src));
                    decoder.Save(m);
                    img.BeginInit();
                    // A separate copy of the encoded bytes is given to the image, and that copy is
                    // not disposed, so the image can still read it even though no cache option is
                    // set.
                    img.StreamSource = new MemoryStream(m.ToArray());
                    img.EndInit();
                    m.Close();
                }
            }
            catch (Exception)
            {

                img = null;
            }

            return img;
        }

        /// <summary>
        /// BitmapSource转换为图片文件
        /// </summary>
        /// <param name="src"></param>
        /// <param name="savePath"></param>
        /// <param name="encoder"></param>
        public static void BitmapSourceToImageFile(BitmapSource src, string savePath, BitmapEncoder encoder = null)
        {
            // With no encoder given, the file is written as PNG whatever extension savePath has.
            if (encoder == null)
            {
                encoder = new PngBitmapEncoder();
            }
            // The frame is added to whatever encoder is passed in, so a caller-supplied encoder
            // should be a new one for each call.
            encoder.Frames.Add(BitmapFrame.Create(src));
            // FileMode.Create overwrites any file already at savePath.
            using (var stream = new FileStream(savePath, FileMode.Create, FileAccess.ReadWrite))
            {
                encoder.Save(stream);
            }
        }

        /// <summary>
        /// 控件转换为图片
        /// </summary>
        /// <param name="element"></param>
        /// <param name="zoom"></param>
        /// <returns></returns>
        public static string ToPictureFile(this FrameworkElement element, double zoom = 1)
        {
            //获取图片路径
            string filePath = $@"{Path.GetTempPath()}{Guid.NewGuid().ToString()}.png";

            // Dividing by zoom shrinks the capture area: with ActualWidth 1500 and zoom 2 the
            // width is 750, while ActualWidth 800 with zoom 2 gives 400, which is then raised to
            // the 600 minimum.
            int wid = (int)(element.ActualWidth / zoom);
            int hei = (int)(element.ActualHeight / zoom);

            if (hei < 600)
                hei = 600;

            if (wid < 600)
                wid = 600;

            Rect shotArea = new Rect(0, 0, wid, hei);

            // The bitmap uses 96 DPI, so one pixel equals one device-independent unit and wid ×
            // hei is the element's layout size.
            RenderTargetBitmap render = new RenderTargetBitmap(wid, hei, 96, 96, PixelFormats.Default);

            //FrameworkElement容器 measure
            System.Windows.Size size = new System.Windows.Size(wid, hei);

            // Measure and Arrange force a layout pass at exactly the capture size before
            // rendering; this also resizes the element in its live layout until its parent lays it
            // out again.
            element.Measure(size);

            element.Arrange(new Rect(new System.Windows.Point(0, 0), size));

            render.Render(element);

            BitmapSourceToImageFile(render, filePath);

            return filePath;
        }

        /// <summary>
        /// 控件转换为图片
        /// </summary>
        /// <param name="element"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static string ToPictureFile(this FrameworkElement element, int width, int height)
        {
            //获取图片路径
            string filePath = $@"{Path.GetTempPath()}{Guid.NewGuid().ToString()}.png";

            int wid = width;
            int hei = height;

            // This overload takes the size directly and only enforces a 30-unit minimum on each
            // side, instead of deriving the size from ActualWidth/ActualHeight.
            if (hei < 30)
                hei = 30;

            if (wid < 30)
                wid = 30;

            Rect shotArea = new Rect(0, 0, wid, hei);

            RenderTargetBitmap render = new RenderTargetBitmap(wid, hei, 96, 96, PixelFormats.Default);

            //FrameworkElement容器 measure
            System.Windows.Size size = new System.Windows.Size(wid, hei);

            element.Measure(size);

            element.Arrange(new Rect(new System.Windows.Point(0, 0), size));

            render.Render(element);

            BitmapSourceToImageFile(render, filePath);

            return filePath;
        }

        /// <summary>
        /// Stream转BitmapImage
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static BitmapImage StreamToBitmapImage(Stream stream)
        {
            // Decoding errors are rethrown to the caller; the stream stays owned by the caller and
            // is not closed here.
            BitmapImage image = new BitmapImage();

            try
            {
                image.BeginInit();

                image.StreamSource = stream;

                image.EndInit();
            }
            catch (Exception)
            {

                image = null;
                throw;
            }
            return image;
        }
        #endregion 获取RenderTargetBitmap方法

        #region 转换互相了解一下
        /// <summary>
        ///BitMap转换成byte[]
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="imgFormat"></param>
        /// <returns></returns>
        public static byte[] BitmapToBytes(this Bitmap bitmap, ImageFormat imgFormat = null) //将Bitmap转换为流
        {
            MemoryStream ms = null;
            try
            {
                // JPEG is the default, so an alpha channel is dropped unless a format such as Png
                // is passed.
                if (imgFormat == null)
                {
                    imgFormat = ImageFormat.Jpeg;
                }
                ms = new MemoryStream();
                bitmap.Save(ms, imgFormat);

                byte[] byteImage = new Byte[ms.Length];
                byteImage = ms.ToArray();
                return byteImage;
            }
            catch (ArgumentNullException exc)//丢出异常
            {
                throw exc;
            }
            finally
            {
                // Closing in finally releases the buffer whether Save succeeds or throws.
                ms.Close();
            }
        }

        /// <summary>
        ////byte[]转换成Bitmap
        /// </summary>
        /// <param name="Bytes"></param>
        /// <returns></returns>
        public static Bitmap BytesToBitmap(this byte[] Bytes)  //将流转换为Bitmap
        {
            MemoryStream ms = null;
            try
            {
                // A null array makes this constructor throw ArgumentNullException, which is
                // rethrown; ms is still null then, so the finally block skips Close.
                ms = new System.IO.MemoryStream(Bytes);  //采用流来搞定
                Bitmap result = new Bitmap((System.IO.Stream)ms);
                // The Bitmap keeps reading from ms, so ms stays open for its lifetime.
                ms = null;
                return result;
            }
            catch (ArgumentNullException exc)//丢出异常
            {
                throw exc;
            }
            finally
            {
                // Only reached with a non-null ms when the Bitmap constructor failed, for example
                // on bytes that are not an image.
                if (ms != null)
                    ms.Close();
            }
        }

        /// <summary>
        /// BitmapSource转Bitmap
        /// </summary>
        /// <param name="bs"></param>
        /// <returns></returns>
        public static Bitmap BitmapFromSource(BitmapSource bs)
        {
            Bitmap bitmap;
            // outStream is not disposed here because the Bitmap keeps reading from it.
            MemoryStream outStream = new MemoryStream();
            {
                // BMP encoding keeps the pixels lossless on the way from WPF into GDI+.
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bs));
                enc.Save(outStream);
                bitmap = new Bitmap(outStream);
            }
            return bitmap;
        }

        /// <summary>
        /// Bitmap转Image
        /// </summary>
        /// <param name="bi"></param>
        /// <returns></returns>
        public static System.Windows.Controls.Image Bitmap2Image(Bitmap bi)
        {
            System.Windows.Controls.Image image = new System.Windows.Controls.Image();

            // The PNG bytes are copied into a second MemoryStream for the BitmapImage, and that
            // copy stays undisposed.
            using (MemoryStream ms = new MemoryStream())
            {
                bi.Save(ms, ImageFormat.Png);
                BitmapImage bImg = new BitmapImage();
                bImg.BeginInit();
                bImg.StreamSource = new MemoryStream(ms.ToArray());
                bImg.EndInit();
                ms.Dispose();
                // The Bitmap passed in is disposed here, so the caller must not use it after this
                // call.
                bi.Dispose();
                image.Source = bImg;
            }

            return image;
        }

        /// <summary>
        /// Byte转Image
        /// </summary>
        /// <param name="bt"></param>
        /// <returns></returns>
        public static System.Windows.Controls.Image ByteToControlImage(byte[] bt)
        {
            // The byte array is decoded three times in this chain: as a BitmapImage, as a
            // BMP-backed Bitmap and as a PNG for the control.
            return Bitmap2Image(BitmapFromSource(Byte2BitmapImage(bt)));
        }

        /// <summary>
        /// BitmapImage转字符串
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public static string PngBitmapImageToBase64String(this BitmapSource bitmap)
        {
            string base64String = string.Empty;
            using (MemoryStream ms = new MemoryStream())
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                encoder.Save(ms);
                // Save leaves the position at the end, so it is rewound before reading; a single
                // Read fills the whole buffer because the stream is a MemoryStream.
                ms.Position = 0;
                byte[] bytes = new byte[ms.Length];
                ms.Read(bytes, 0, bytes.Length);
                base64String = Convert.ToBase64String(bytes);
            }
            return base64String;
        }

        /// <summary>
        /// 字符串转BitmapImage
        /// </summary>
        /// <param name="base64String"></param>
        /// <returns></returns>
        public static BitmapSource PngBitmapImageFromBase64String(this string base64String)
        {
            BitmapSource bitmapImage = null;
            // Convert.FromBase64String throws FormatException for text that is not valid Base64.
            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(base64String)))
            {
                // BitmapDecoder.Create detects the format from the bytes, so any supported format
                // decodes, not only PNG; OnLoad lets the stream be disposed, and only the first
                // frame is returned.
                bitmapImage = BitmapDecoder.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames.ElementAt(0);
            }
            return bitmapImage;
        }

        /// <summary>
        /// BitmapImage转字符串
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public static string JpegBitmapImageToBase64String(this BitmapSource bitmap)
        {
            string base64String = string.Empty;
            using (MemoryStream ms = new MemoryStream())
            {
                // Same as the PNG version apart from lossy JPEG encoding, so the decoded image
                // will not match the source pixel for pixel.
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                encoder.Save(ms);
                ms.Position = 0;
                byte[] bytes = new byte[ms.Length];
                ms.Read(bytes, 0, bytes.Length);
                base64String = Convert.ToBase64String(bytes);
            }
            return base64String;
        }

        /// <summary>
        /// 转base64字符串
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static string ImageToBase64String(Uri uri)
        {
            string base64String = string.Empty;
            using (MemoryStream ms = new MemoryStream())
            {
                // The Base64 text is built from the downloaded bytes, so this call blocks on the
                // network.
                var bytes = GetImageByUri(uri);

                ms.Position = 0;

                ms.Read(bytes, 0, bytes.Length);

                base64String = Convert.ToBase64String(bytes);
            }
            return base64String;
        }

        /// <summary>
        /// 字符串转BitmapImage
        /// </summary>
        /// <param name="base64String"></param>
        /// <returns></returns>
        public static BitmapSource JpegBitmapImageFromBase64String(this string base64String)
        {
            BitmapSource bitmapImage = null;
            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(base64String)))
            {
                // Same code as PngBitmapImageFromBase64String, and the format is again detected
                // from the bytes rather than assumed to be JPEG.
                bitmapImage = BitmapDecoder.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames.ElementAt(0);
            }
            return bitmapImage;
        }

        /// <summary>
        /// 根据Uri获得图片
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static byte[] GetImageByUri(Uri uri)
        {
            //下载图片
            using (var s = (HttpWebRequest.Create(uri).GetResponse() as HttpWebResponse).GetResponseStream())
            {
                // Appends each chunk byte by byte until Read returns 0; a 10,000-byte body usually
                // arrives as 4096, 4096 and 1808 bytes, although Read may return fewer bytes per
                // call, which the count-based loop handles.
                List<byte> bytes = new List<byte>();
                byte[] buffer = new byte[4096];
                int count;
                while ((count = s.Read(buffer, 0, 4096)) > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        bytes.Add(buffer[i]);
                    }
                }
                s.Close();
                // The whole response body is returned whatever its content type; HTTP error
                // statuses make GetResponse throw a WebException before the loop is reached.
                return bytes.ToArray();
            }
        }
        #endregion 转换互相了解一下
    }
}
