/*
 * Renders a diagram element onto a white page bitmap: a title band on top, the diagram in the
 * middle, a gray text line below, and a red boxed stamp at the top right for released charts.
 * ExportImage encodes that page by the file extension. ExportPDF encodes it as JPEG and wraps it
 * in a hand-built one-page PDF whose page size in points equals the bitmap size in pixels. Both
 * exports go through the same Render, so a layout change affects images and PDFs alike.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using EvroNix.Controls;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 导出画布：标题在上，画布居中，发布人和发布时间在下；已发布的图右上角加“已发布”印记。
    /// 图片按文件后缀编码（png/bmp/jpg），PDF 为一页，页面大小与图片相同。
    /// </summary>
    public static class ExportFileExtension
    {
        /// <summary>
        /// Page layout in device-independent units. Example: an 800×600 diagram gives an 880×740
        /// page, being 800 + 2·40 wide and 600 + 60 + 40 + 40 high.
        /// </summary>
        private const double Margin = 40;
        private const double HeaderHeight = 60;
        private const double FooterHeight = 40;

        public static void ExportImage(FrameworkElement diagram, bool isRelease, string fileName, string title, string content, string footer)
        {
            BitmapSource image = Render(diagram, isRelease, title, content, footer);
            BitmapEncoder encoder = CreateEncoder(Path.GetExtension(fileName));
            BitmapImageExtensions.BitmapSourceToImageFile(image, fileName, encoder);
        }

        public static void ExportPDF(FrameworkElement diagram, bool isRelease, string fileName, string title, string content, string footer)
        {
            BitmapSource image = Render(diagram, isRelease, title, content, footer);
            // The PDF path uses JPEG at quality 95 whatever the file name says, because CreatePdf
            // declares the image with the DCTDecode filter, which expects JPEG data.
            JpegBitmapEncoder encoder = new JpegBitmapEncoder { QualityLevel = 95 };
            encoder.Frames.Add(BitmapFrame.Create(image));
            byte[] jpeg;
            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Save(stream);
                jpeg = stream.ToArray();
            }
            // The pixel size passed here has to match the JPEG's own size, since CreatePdf writes
            // it into both the MediaBox and the image dictionary.
            File.WriteAllBytes(fileName, CreatePdf(jpeg, image.PixelWidth, image.PixelHeight));
        }

        private static BitmapEncoder CreateEncoder(string extension)
        {
            // A null extension is treated as empty. Matching ignores case, so ".JPG" gets JPEG,
            // while an unknown or missing extension, and ".png" itself, falls to PNG.
            switch ((extension ?? "").ToLowerInvariant())
            {
                case ".bmp":
                    return new BmpBitmapEncoder();
                case ".jpg":
                case ".jpeg":
                    return new JpegBitmapEncoder { QualityLevel = 95 };
                default:
                    return new PngBitmapEncoder();
            }
        }

        private static BitmapSource Render(FrameworkElement diagram, bool isRelease, string title, string content, string footer)
        {
            // Clamped to at least 1 so an unmeasured or collapsed element still yields a 1×1
            // bitmap, because RenderTargetBitmap does not accept a zero size.
            double width = Math.Max(diagram.ActualWidth, 1);
            double height = Math.Max(diagram.ActualHeight, 1);
            // First pass: the live element is snapshotted at 96 DPI, so one pixel equals one
            // device-independent unit, and the snapshot is then drawn as an image on the page.
            RenderTargetBitmap canvas = new RenderTargetBitmap((int)Math.Ceiling(width), (int)Math.Ceiling(height), 96, 96, PixelFormats.Pbgra32);
            canvas.Render(diagram);

            double pageWidth = width + Margin * 2;
            // The page gets one more Margin under the footer band. The diagram itself starts at y
            // = HeaderHeight, not at Margin.
            double pageHeight = height + HeaderHeight + FooterHeight + Margin;
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, pageWidth, pageHeight));
                // The title is drawn half a margin from the top-left (40, 20), inside the 60-unit
                // header band.
                dc.DrawText(Text(title ?? "", 22, Brushes.Black, visual), new Point(Margin, Margin / 2));
                dc.DrawImage(canvas, new Rect(Margin, HeaderHeight, width, height));
                // Content and footer are joined with no separator and drawn a third of the way
                // into the footer band; for a 600-high diagram that is y = 60 + 600 + 13.3.
                dc.DrawText(Text((content ?? "") + (footer ?? ""), 12, Brushes.Gray, visual), new Point(Margin, HeaderHeight + height + FooterHeight / 3));
                if (isRelease)
                {
                    FormattedText stamp = Text("已发布", 16, Brushes.Red, visual);
                    // The stamp box is the text size plus 12 in width and 6 in height,
                    // right-aligned one Margin from the page edge. The text is inset by half that
                    // padding (6, 3), so it sits centered in the box.
                    Rect stampRect = new Rect(pageWidth - Margin - stamp.Width - 12, Margin / 2, stamp.Width + 12, stamp.Height + 6);
                    dc.DrawRectangle(null, new Pen(Brushes.Red, 2), stampRect);
                    dc.DrawText(stamp, new Point(stampRect.X + 6, stampRect.Y + 3));
                }
            }
            // Second pass: the composed page is rasterized. Freeze makes the bitmap immutable, so
            // the encoders can use it from any thread.
            RenderTargetBitmap page = new RenderTargetBitmap((int)Math.Ceiling(pageWidth), (int)Math.Ceiling(pageHeight), 96, 96, PixelFormats.Pbgra32);
            page.Render(visual);
            page.Freeze();
            return page;
        }

        private static FormattedText Text(string text, double size, Brush brush, Visual visual)
        {
            // PixelsPerDip is taken from the visual's DPI, so the text is measured for the current
            // display scaling.
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("微软雅黑"), size, brush,
                VisualTreeHelper.GetDpi(visual).PixelsPerDip);
        }

        /// <summary>
        /// 一页 PDF：页面为图片大小（1 像素 = 1 点），内容为一幅 JPEG 图（DCTDecode）。
        /// </summary>
        internal static byte[] CreatePdf(byte[] jpeg, int width, int height)
        {
            using (MemoryStream pdf = new MemoryStream())
            {
                // Slot 0 is unused. Object numbers run from 1 to 5, and slot i holds the byte
                // offset of object i for the xref table.
                long[] offsets = new long[6];
                // ASCII writer for the PDF syntax; only the JPEG bytes bypass it.
                Action<string> write = s => { byte[] b = Encoding.ASCII.GetBytes(s); pdf.Write(b, 0, b.Length); };
                // Page content: inside a save/restore pair (q … Q), the unit image space is scaled
                // to width×height points at the origin and XObject Im0 is painted.
                string contentStream = string.Format(CultureInfo.InvariantCulture, "q {0} 0 0 {1} 0 0 cm /Im0 Do Q", width, height);

                write("%PDF-1.4\n");
                offsets[1] = pdf.Position;
                write("1 0 obj << /Type /Catalog /Pages 2 0 R >> endobj\n");
                offsets[2] = pdf.Position;
                write("2 0 obj << /Type /Pages /Kids [3 0 R] /Count 1 >> endobj\n");
                offsets[3] = pdf.Position;
                write(string.Format(CultureInfo.InvariantCulture,
                    "3 0 obj << /Type /Page /Parent 2 0 R /MediaBox [0 0 {0} {1}] /Resources << /XObject << /Im0 4 0 R >> >> /Contents 5 0 R >> endobj\n", width, height));
                offsets[4] = pdf.Position;
                write(string.Format(CultureInfo.InvariantCulture,
                    "4 0 obj << /Type /XObject /Subtype /Image /Width {0} /Height {1} /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode /Length {2} >>\nstream\n",
                    width, height, jpeg.Length));
                // The JPEG bytes are written raw, so the /Length written just above has to equal
                // jpeg.Length.
                pdf.Write(jpeg, 0, jpeg.Length);
                write("\nendstream\nendobj\n");
                offsets[5] = pdf.Position;
                // contentStream.Length counts characters. It equals the byte length here because
                // the content is pure ASCII digits and operators.
                write(string.Format(CultureInfo.InvariantCulture, "5 0 obj << /Length {0} >>\nstream\n{1}\nendstream\nendobj\n", contentStream.Length, contentStream));
                // Byte offset of the xref table, written after startxref so readers can locate it
                // from the end of the file.
                long xref = pdf.Position;
                // Each xref entry is a fixed 20-byte line: a 10-digit offset, a 5-digit generation
                // number, a type letter, then a space and a newline. Entry 0 is the head of the
                // free list.
                write("xref\n0 6\n0000000000 65535 f \n");
                for (int i = 1; i <= 5; i++)
                {
                    // D10 zero-pads the offset; for example, offset 9 becomes 0000000009.
                    write(offsets[i].ToString("D10", CultureInfo.InvariantCulture) + " 00000 n \n");
                }
                write("trailer << /Size 6 /Root 1 0 R >>\nstartxref\n" + xref.ToString(CultureInfo.InvariantCulture) + "\n%%EOF\n");
                return pdf.ToArray();
            }
        }
    }
}
