/*
 * Turns a file path or extension into a shell icon as a WPF ImageSource. GetDefaultIcon asks
 * GetIcon for a small icon chosen from file attributes, so the path does not have to exist on
 * disk. GetIcon looks the path up in a static cache under a lock, calls SHGetFileInfo on a miss,
 * wraps the returned handle in a System.Drawing Icon and stores it, then converts the handle into
 * a BitmapSource; any exception produces null.
 */
using System;
using System.Collections.Generic;
using Miverio.IA.Client.Common;
using System.Drawing;
using Icon = System.Drawing.Icon;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace Miverio.IA.Client.Windows
{
    /// <summary>
    /// 获取系统图标
    /// </summary>
    public static class ShellIconHelper
    {
        [DllImport("shell32", EntryPoint = "SHGetFileInfo", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr SHGetFileInfo(string pszPath, FILE_ATTRIBUTE dwFileAttributes,
                                                   ref SHFILEINFO sfi, int cbFileInfo, SHGFI uFlags);
        /// <summary>
        /// Keyed by the exact path string, so differently cased or differently written paths get
        /// separate entries; nothing in this class ever removes one.
        /// </summary>
        private static Dictionary<string, Icon> IconCache = new Dictionary<string, Icon>();
        private static Object LockImage = new Object();
        public static ImageSource GetDefaultIcon(string path, FILE_ATTRIBUTE dwAttr = FILE_ATTRIBUTE.NORMAL)
        {
            return GetIcon(path, dwAttr, SHGFI.ICON | SHGFI.SMALLICON | SHGFI.USEFILEATTRIBUTES);
        }



        public static ImageSource GetIcon(string path, FILE_ATTRIBUTE dwAttr, SHGFI dwFlag)
        {

            try
            {
                Icon icon = null;
                //加入程序集的缓存中，如果同一类型多次调用，则从程序集缓存中读取
                lock (LockImage)
                {
                    // The check and the later insert take the lock separately, so two threads can
                    // both miss and both call the shell; the ContainsKey recheck before Add keeps
                    // the second insert from throwing.
                    if (IconCache.ContainsKey(path))
                        icon = IconCache[path];
                }
                if (icon == null)
                {
                    SHFILEINFO sfi = new SHFILEINFO();
                    // The icon is taken from sfi.hIcon; the call's return value is not used.
                    IntPtr hImg = SHGetFileInfo(path, dwAttr, ref sfi, 0, dwFlag);
                    icon = Icon.FromHandle(sfi.hIcon);
                    lock (LockImage)
                    {
                        if (!IconCache.ContainsKey(path))
                            IconCache.Add(path, icon);
                    }
                }


                // Only the Icon is cached; a new BitmapSource is built on every call, hit or miss.
                return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            catch (Exception ex)
            {
                // Failures are swallowed and reported only as a null result.
                return null;
            }
          

        }

        /// <summary>
        /// Fields stay in declaration order; the two strings are marshalled as inline fixed-length
        /// buffers of 260 and 80 characters.
        /// </summary>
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

        /// <summary>
        /// Flags enum, so attributes combine with |; GetDefaultIcon passes NORMAL unless told
        /// otherwise.
        /// </summary>
        [Flags]
        public enum FILE_ATTRIBUTE : int
        {
            READONLY = 0x0001,
            HIDDEN = 0x0002,
            SYSTEM = 0x0004,
            DIRECTORY = 0x0010,
            ARCHIVE = 0x0020,
            DEVICE = 0x0040,
            NORMAL = 0x0080,
            TEMPORARY = 0x0100,
            SPARSE_FILE = 0x0200,
            REPARSE_POINT = 0x0400,
            COMPRESSED = 0x0800,
            OFFLINE = 0x1000,
            NOT_CONTENT_INDEXED = 0x2000,
            ENCRYPTED = 0x4000,
        }

        /// <summary>
        /// Request bits for the shell call. LARGEICON is 0, so OR-ing it changes nothing and it
        /// applies whenever SMALLICON is absent; GetDefaultIcon's ICON | SMALLICON |
        /// USEFILEATTRIBUTES is 0x100 | 0x001 | 0x010 = 0x111.
        /// </summary>
        [Flags]
        public enum SHGFI : uint
        {
            ADDOVERLAYS = 0x000000020,
            ATTR_SPECIFIED= 0x000020000,
            ATTRIBUTES=      0x000000800, 
            DISPLAYNAME=     0x000000200, 
            EXETYPE=         0x000002000, 
            ICON=            0x000000100, 
            ICONLOCATION=    0x000001000, 
            LARGEICON =      0x000000000,   
            LINKOVERLAY=     0x000008000, 
            OPENICON=        0x000000002,
            OVERLAYINDEX=    0x000000040,
            PIDL=            0x000000008,
            SELECTED=        0x000010000,
            SHELLICONSIZE=   0x000000004, 
            SMALLICON =      0x000000001,  
            SYSICONINDEX=    0x000004000,  
            TYPENAME=        0x000000400,  
            USEFILEATTRIBUTES=0x000000010,
        }

    }



}
