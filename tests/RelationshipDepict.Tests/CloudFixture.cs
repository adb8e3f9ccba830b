using System;
using System.IO;
using System.Threading;
using CloudService;
using EvroNix.DataSynchronization;
using EvroNix.UserManage;
using EvroNix.UserManage.View;
using EvroNix.Web.Contract;
using Miverio.IA.Client.Common;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.WebApiClient;
using Miverio.IA.WebApiClient.Model;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// The cloud stand-in (stubs/CloudService) in-process on one port for the whole run, where
    /// WebApiClient looks (it reads the addresses once per run), the object-storage folder, and the
    /// temporary BrainMap.db.
    /// </summary>
    public sealed class Cloud : IDisposable
    {
        private static readonly int port = CloudServer.FreePort();
        public static readonly string OssFolder = Path.Combine(Path.GetTempPath(), "oss-" + Guid.NewGuid().ToString("N"));
        public readonly CloudServer Server = new CloudServer(port);

        public Cloud()
        {
            AppContext.SetData("mainwebsite", Server.MainWebSite);
            AppContext.SetData("brainwebsite", Server.BrainWebSite);
            AppContext.SetData("osslocalfolder", OssFolder);
            _ = LocalData.Service;
        }

        public void Dispose() => Server.Dispose();

        /// <summary>
        /// A client release as the stand-in publishes it (NewestClientVersion) when started with --release (and --force).
        /// </summary>
        public object Release(string version, bool force) => new { version, updateTime = "2026-12-01", url = Server.BrainWebSite + "/files/setup", fileName = "setup.exe", updateContent = "新增模板中心", isforceUpdate = force };

        /// <summary>
        /// Password sign-in filling SystemContext.User as the login view model does.
        /// </summary>
        public static UserToken SignIn(string mobile, string password)
        {
            UserToken token = null;
            WebApiClient.PasswordLogin(mobile, password, (t, e) => token = t);
            SystemContext.User = new AppUserInfo
            {
                UserID = token.UserId, UserAccount = token.UserAccount, AccessToken = token.AccessToken, RefreshToken = token.RefreshToken,
                AccessTokenExpiration = token.AccessTokenExpiration, Phone = mobile, Password = password
            };
            SystemContext.User.Data["LoginToken"] = token;
            LocalData.Service.SetLoginUserInfo(token.UserId);
            return token;
        }

        /// <summary>
        /// A first start with no stored session (the heartbeat every second here), then a sign-in in
        /// the login dialog, which hands LoginExecute what the user typed.
        /// </summary>
        public static void FirstStartAndSignIn(string mobile, string password)
        {
            if (File.Exists(FileAndFolderConstants.UserDataPath))
            {
                File.Delete(FileAndFolderConstants.UserDataPath);
            }
            SynchManage.HeartBeatInterval = TimeSpan.FromSeconds(1);
            UserAccountManager.Instance.Init();
            new UserLoginViewModel().LoginExecute(new UserLoginDto { Mobile = mobile, Password = password });
        }

        public static string NewMobile() => "139" + Random.Shared.Next(10000000, 99999999);

        /// <summary>
        /// Polls until done() holds (background sync) or ten seconds pass.
        /// </summary>
        public static bool Eventually(Func<bool> done)
        {
            for (int i = 0; i < 100; i++)
            {
                if (done())
                {
                    return true;
                }
                Thread.Sleep(100);
            }
            return done();
        }
    }
}
