using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using ThinkingTools.Admin.Security.Model;

namespace ThinkingTools.Admin.Security
{
    /// <summary>
    /// Machine identity for the client: OS caption, hardware ids and the machine code built from them.
    /// Activation codes and super passwords belong to the maker's licence service: here they are
    /// always refused (null), so no licence, trial or expiry check can be passed.
    /// </summary>
    public static class SecurityHelper
    {
        public static string GetOsCp()
        {
            return RuntimeInformation.OSDescription;
        }

        public static string GetBIOSId()
        {
            return ReadHardwareId(@"HARDWARE\DESCRIPTION\System\BIOS", "SystemProductName", "/sys/class/dmi/id/product_name");
        }

        public static string GetDiskId()
        {
            return ReadHardwareId(@"HARDWARE\DEVICEMAP\Scsi\Scsi Port 0\Scsi Bus 0\Target Id 0\Logical Unit Id 0", "Identifier", "/etc/machine-id");
        }

        /// <summary>
        /// A stable code for this machine: SHA-1 of machine name, BIOS id and disk id, as hex.
        /// </summary>
        public static string GetMachineCode()
        {
            using (var sha = SHA1.Create())
            {
                var bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + GetBIOSId() + "|" + GetDiskId()));
                return string.Concat(bytes.Select(b => b.ToString("X2")));
            }
        }

        /// <summary>
        /// Refused: the activation format is the licence service's, not this client's.
        /// </summary>
        public static ActivateInfoDto DecryptActivityCode(string code)
        {
            return null;
        }

        /// <summary>
        /// Refused: no super password is made on the client.
        /// </summary>
        public static string CreateSuperPassword(string machineCode)
        {
            return null;
        }

        private static string ReadHardwareId(string registryKey, string registryValue, string unixFile)
        {
            if (OperatingSystem.IsWindows())
            {
                using (var key = Registry.LocalMachine.OpenSubKey(registryKey))
                {
                    return key?.GetValue(registryValue)?.ToString() ?? string.Empty;
                }
            }
            return File.Exists(unixFile) ? File.ReadAllText(unixFile).Trim() : string.Empty;
        }
    }
}
