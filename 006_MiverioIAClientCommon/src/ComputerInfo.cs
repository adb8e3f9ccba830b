using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Xml.Serialization;
using ThinkingTools.Admin.Security;
using Microsoft.Win32;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// 计算机信息
    /// </summary>
    public class ComputerInfo
    {
        /// <summary>
        /// A single shared instance, so cached values are computed once per process.
        /// </summary>
        public static ComputerInfo Computer = new ComputerInfo();

        private string computerName;
        /// <summary>
        /// Read lazily and cached after the first non-empty read.
        /// </summary>
        public string ComputerName
        {
            get
            {
                if (string.IsNullOrEmpty(computerName))
                    computerName = Environment.MachineName;

                return computerName;
            }
        }

        private IPAddress InternalIP { get; set; }

        public string OsCp
        {
            get
            {
                // Not cached; every read calls SecurityHelper again.
                return SecurityHelper.GetOsCp();
            }
        }

        /// <summary>
        /// Returns a non-loopback IPv4 address, or null if no interface has one. A null result is not cached,
        /// so each such call rescans. Break leaves only the inner loop, so a later interface with
        /// an IPv4 address replaces an earlier one.
        /// </summary>
        public IPAddress GetInternalIP()
        {
            if (InternalIP != null)
            {
                return InternalIP;
            }
            foreach (var item in NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (var ip in item.GetIPProperties().UnicastAddresses)
                {
                    if (ip.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(ip.Address))
                    {
                        InternalIP = ip.Address;
                        break;
                    }
                }
            }

            return InternalIP;
        }

        private string windowVersion;

        /// <summary>
        /// 获取操作系统的详细版本号
        /// </summary>
        /// <returns></returns>
        public string GetWindowVersion()
        {

            if (!string.IsNullOrEmpty(windowVersion))
                return windowVersion;

            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
            {
                windowVersion = (string)rk.GetValue("ProductName");
            }

            return windowVersion;
        }
    }
}
