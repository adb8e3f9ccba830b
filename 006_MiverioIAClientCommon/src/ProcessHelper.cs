/*
 * Starts an external program, either through the shell with a visible window or directly with no
 * window. It blocks the caller until the program exits or the timeout elapses.
 */
using System.Diagnostics;

namespace Miverio.IA.Client.Common
{
    public class ProcessHelper
    {
        public static bool RunProcessInNewWindow(string exe, string argments = "", int timeout = -1)
        {
            ProcessStartInfo processStartInfo = new ProcessStartInfo();
            processStartInfo.FileName = exe;
            if (!string.IsNullOrEmpty(argments)) processStartInfo.Arguments = argments;
            processStartInfo.WindowStyle = ProcessWindowStyle.Normal;
            processStartInfo.UseShellExecute = true;            
            processStartInfo.CreateNoWindow = false;

            Process process = Process.Start(processStartInfo);
            // With shell execution Process.Start may return null when no new process is started.
            // That counts as success, with nothing to wait for.
            if (process == null) return true;
            // A positive timeout is in milliseconds, and zero or below waits indefinitely. Expiry
            // isn't reported, because true is returned either way.
            if (timeout > 0)
            {
                process.WaitForExit(timeout);
            }
            else
            {
                process.WaitForExit();
            }
            // Close releases only the handle, so a process still running after the timeout keeps
            // running.
            process.Close();
            return true;
        }
        public static bool RunProcessInNoWindow(string exe, string argments = "", int timeout = -1)
        {
            ProcessStartInfo processStartInfo = new ProcessStartInfo();
            processStartInfo.FileName = exe;
            if (!string.IsNullOrEmpty(argments)) processStartInfo.Arguments = argments;
            processStartInfo.WindowStyle = ProcessWindowStyle.Normal;
            // CreateNoWindow takes effect only when shell execution is off.
            processStartInfo.UseShellExecute = false;
            processStartInfo.CreateNoWindow = true;

            Process process = Process.Start(processStartInfo);
            if (timeout > 0)
            {
                process.WaitForExit(timeout);
            }
            else
            {
                process.WaitForExit();
            }
            process.Close();
            return true;
        }
    }
}
