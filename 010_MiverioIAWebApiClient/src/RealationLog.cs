/*
 * Sends a usage record to the web API. It fills an AddErrorLogInputDto with client version,
 * product, machine code, install path, an OS description and the Windows user's role, and uploads
 * today's local log file to OSS if one exists. For the upload it asks the web API for STS
 * credentials, builds an OSSManager and ensures the folder realationlog/<client version>/ exists.
 * The file is stored there under a fresh GUID name, and the returned ETag and path go into the
 * record. The request carries an Authorization header only when a logged-in user has an access
 * token.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Infrastructure.Core;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using EvroNix.Web.Contract;

namespace Miverio.IA.WebApiClient
{
    /// <summary>
    /// Holds no state; every member is static.
    /// </summary>
    public class RealationLog
    {
        /// <summary>
        /// 操作记录
        /// </summary>
        /// <param name="tips">操作记录相关信息</param>
        /// <returns></returns>
        public static bool SendInfoLog(string tips= "")
        {
            var data = new AddErrorLogInputDto();
            data.ClientVersion = SystemContext.Product.InstalledVersion.ToString();//客户端版本
            data.VersionType = SystemContext.Product.VersionType;
            data.MachineCode = SystemContext.MachineCode;
            data.ProductCode = SystemContext.Product.ProductId;
            data.APPInstallPath = System.AppDomain.CurrentDomain.BaseDirectory;
            // A new GUID on each call names the uploaded log, so repeated sends use different
            // object keys.
            data.LogName = Guid.NewGuid().ToString();

            //获取系统版本
            try
            {
                // If this lookup throws, Constructor builds the description from Kernel32.dll's
                // version and the registry instead.
                data.SystemVersion = ComputerInfo.Computer.OsCp;
            }
            catch
            {
                data.SystemVersion = Constructor();
            }
            //支持日志
            string date = DateTime.Now.ToString("yyyy\\\\yyyyMM\\\\yyyyMMdd");
            // The escaped backslashes in the date format produce three path levels (year, year and
            // month, then year, month and day), so only the current day's _Log.txt under
            // LocalApplicationDataPath\Log is considered.
            string localpath = Path.Combine(Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Log"), date + "_Log.txt");
            if (File.Exists(localpath))
            {
                var stsInfo = GetOssStsClient();
                // Null credentials from a failed request skip the upload, and the record is sent
                // without LogTag and Logurl; errors thrown by OSSManager itself are not caught
                // here.
                if (stsInfo != null)
                {
                    OSSManager oSSManager = new OSSManager(stsInfo.AccessKeyId, stsInfo.AccessKeySecret, stsInfo.SecurityToken, stsInfo.EndPoint, stsInfo.BucketName, stsInfo.DeadlineTime);
                    FileInfo fileInfo = new FileInfo(localpath);
                    // The key is the folder returned by SetOssFold plus the GUID, e.g.
                    // realationlog/<version>/<guid>.txt.
                    string path = string.Format(SetOssFold(oSSManager, data.ClientVersion) + data.LogName + ".txt");
                    var tuple = oSSManager.StartUpload(fileInfo.FullName, path);
                    // StartUpload may return null, in which case the log fields are left unset.
                    if (tuple != null)
                    {
                        data.LogTag = tuple.Item1;
                        data.Logurl = tuple.Item2;
                    }
                }
            }

            //user权限
            try
            {
                // Inside try so that a failing identity or role query becomes a message in
                // ComputerUserInfo instead of stopping the send.
                WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                if (principal.IsInRole(WindowsBuiltInRole.Administrator))
                {
                    data.ComputerUserInfo = Environment.UserName + "_系统管理员";
                }
                else
                {
                    data.ComputerUserInfo = Environment.UserName + "_非系统管理员";
                }
            }
            catch (Exception ex)
            {
                data.ComputerUserInfo = @"获取失败信息：" + ex.Message;
            }
            Dictionary<string, string> header = new Dictionary<string, string>();
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                header.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken));
            }
            // Returns the server's bool result for the posted record.
            return WebApiClient.Post<bool>(WebApiUrl.AddErrorLog, null, data, header);
        }
        /// <summary>
        /// 创建OSS路径
        /// </summary>
        /// <param name="oSSManager">oSS连接对象</param>
        /// <param name="fild">子目录</param>
        /// <returns></returns>
        private static string SetOssFold(OSSManager oSSManager, string fild)
        {
            // Two levels, "realationlog" then the given subfolder; UpLoadDir creates any that are
            // missing and returns the deepest path with its trailing slash.
            List<string> oss = new List<string>
            {
                "realationlog"
                ,fild
            };

            return oSSManager.UpLoadDir(oss);
        }

        /// <summary>
        /// 获取Osst服务器连接信息
        /// </summary>
        /// <returns></returns>
        private static OssStsClientDto GetOssStsClient()
        {
            //获取OSS服务器连接信息
            Dictionary<string, string> header = new Dictionary<string, string>();
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                header.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken));
            }
            try
            {
                // Any failure of this request is swallowed and reported as null, which SendInfoLog
                // treats as "skip the upload".
                var returnValue = WebApiClient.Request<OssStsClientDto>(WebApiUrl.QueryOSSInfo, new Dictionary<string, object>(), header);
                return returnValue;
            }
            catch (Exception)
            {
            }

            return null;
        }


        /// <summary>
        /// 获取系统版本号
        /// </summary>
        /// <returns></returns>
        private static string Constructor()
        {
            string currentSystemInfo = string.Empty;

            //判断系统版本
            try
            {
                // Kernel32.dll's file version supplies the build number; the 64-bit registry view
                // is opened so that a 32-bit process still reads the 64-bit CurrentVersion key.
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Path.Combine(Environment.SystemDirectory, @"Kernel32.dll"));
                using (RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    using (RegistryKey sk = rk.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion", false))
                    {
                        // Builds with major version 10 and build 22000 or higher are named Windows
                        // 11 plus EditionID; all others use the registry ProductName.
                        if (versionInfo.ProductMajorPart == 10 && versionInfo.ProductBuildPart >= 22000)
                        {
                            currentSystemInfo = "Windows 11";
                            var editionId = sk.GetValue("EditionID");
                            if (editionId is string)
                            {
                                currentSystemInfo += " " + editionId;
                            }
                        }
                        else
                        {
                            currentSystemInfo = (string)sk.GetValue("ProductName");
                        }
                        var releaseId = sk.GetValue("ReleaseId");
                        var displayVersion = sk.GetValue("DisplayVersion");
                        // DisplayVersion is preferred over ReleaseId, and with neither no version
                        // part is added; the result reads like "Windows 11 <edition>, Version
                        // <display>, Build <build>, 64 bit".
                        if (displayVersion is string)
                        {
                            currentSystemInfo += ", Version " + displayVersion;
                        }
                        else if (releaseId is string)
                        {
                            currentSystemInfo += ", Version " + releaseId;
                        }
                        currentSystemInfo += ", Build " + versionInfo.ProductBuildPart;
                        if (Environment.Is64BitOperatingSystem)
                        {
                            currentSystemInfo += ", 64 bit";
                        }
                        else
                        {
                            currentSystemInfo += ", 32 bit";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On any error the exception message itself becomes the system version text.
                currentSystemInfo = ex.Message;
            }

            return currentSystemInfo;
        }

    }

    /// <summary>
    /// 客户端添加错误日志
    /// </summary>
    class AddErrorLogInputDto
    {
        /// <summary>
        /// 客户端版本
        /// </summary>
        public string ClientVersion { get; set; }

        /// <summary>
        /// 系统版本
        /// </summary>
        public string SystemVersion { get; set; }

        /// <summary>
        /// 机器码
        /// </summary>
        public string MachineCode { get; set; }

        ///<summary>
        ///VIP/SVIP
        ///</summary>
        public string VersionType { get; set; }

        /// <summary>
        /// 日志名称
        /// </summary>
        public string LogName { get; set; }

        /// <summary>
        /// 日志地址
        /// </summary>
        public string Logurl { get; set; }

        /// <summary>
        /// Tag
        /// </summary>
        public string LogTag { get; set; }
        /// <summary>
        /// 产品编码
        /// </summary>
        public string ProductCode { get; set; }

        /// <summary>
        /// 软件安装目录
        /// </summary>
        public string APPInstallPath { get; set; }

        /// <summary>
        /// 登录电脑用户信息
        /// </summary>
        public string ComputerUserInfo { get; set; }
    }
}
