/*
 * Converts a path or extension into its shell icon as a WPF ImageSource without any caching. Each
 * GetIcon call asks SHGetFileInfo for the default-size icon by file attributes, converts the
 * handle into a BitmapSource, and destroys the native handle in a finally block. A zero result
 * from the shell or any exception gives null.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Miverio.IA.Client.Windows
{
    /// <summary>
    /// 获取系统图标
    /// </summary>
    public static class ShellIconHelper2
    {
        [DllImport("shell32", EntryPoint = "SHGetFileInfo", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr SHGetFileInfo(
           string pszPath,
           uint dwFileAttributes,
           ref SHFILEINFO sfi,
           uint cbFileInfo,
           uint uFlags);

        [DllImport("user32", SetLastError = true)]
        private static extern bool DestroyIcon(IntPtr hIcon);

        public static ImageSource GetDefaultIcon(string path)
        {
            return GetIcon(path);
        }

      

        public static ImageSource GetIcon(string path)
        {
            try
            {
                SHFILEINFO shinfo = new SHFILEINFO();
                // Flags are ICON | USEFILEATTRIBUTES = 0x100 | 0x010 = 0x110 with no size bit, so
                // the default large size is returned; attributes are 0 and the real struct size is
                // passed.
                if (SHGetFileInfo(path, 0,ref shinfo, (uint)Marshal.SizeOf(shinfo),(uint)( SHGFI.SHGFI_ICON |SHGFI.SHGFI_USEFILEATTRIBUTES)).Equals(IntPtr.Zero))
                    return null;
                Icon icon = Icon.FromHandle(shinfo.hIcon);
                try
                {
                    return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    // Runs whether the conversion succeeds or throws, releasing the handle the
                    // shell returned.
                    DestroyIcon(shinfo.hIcon);
                }
            }
            catch (Exception ex)
            {
                return null;
            }
          

        }

        public enum SHGFI
        {
            SHGFI_ICON = 0x000000100,   

            /// <summary>
            /// Value 0, so OR-ing it has no effect.
            /// </summary>
            SHGFI_LARGEICON = 0x000000000,


            SHGFI_USEFILEATTRIBUTES = 0x000000010,
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;

            public IntPtr iIcon;

            public uint dwAttributes;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        };
    }
}
