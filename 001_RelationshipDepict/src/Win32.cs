using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace RelationshipDepict
{
    /// <summary>
    /// Windows calls the client makes: natural ("logical") name order and trimming the working set.
    /// </summary>
    public static class Win32
    {
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern int StrCmpLogicalW(string x, string y);

        [DllImport("kernel32.dll")]
        private static extern bool SetProcessWorkingSetSize(IntPtr process, IntPtr minimumSize, IntPtr maximumSize);

        /// <summary>
        /// Collects garbage and hands unused pages of the process back to the system.
        /// </summary>
        public static void Flush()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, (IntPtr)(-1), (IntPtr)(-1));
        }
    }
}
