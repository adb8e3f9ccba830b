using System;
using System.Threading;
using CloudService;
using Miverio.IA.Client.Common;
using Miverio.IA.WebApiClient;
using Miverio.IA.WebApiClient.Model;
using RelationshipDepict.Interface;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// The cloud stand-in (stubs/CloudService) in-process on LocalApi's port, where WebApiClient
    /// looks (it reads the addresses once per run), and the temporary BrainMap.db.
    /// </summary>
    public sealed class Cloud : IDisposable
    {
        public readonly CloudServer Server = new CloudServer(LocalApi.port);

        public Cloud()
        {
            AppContext.SetData("mainwebsite", Server.MainWebSite);
            AppContext.SetData("brainwebsite", Server.BrainWebSite);
            _ = LocalData.Service;
        }

        public void Dispose() => Server.Dispose();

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
            ((IUser)LocalData.Service).SetLoginUserInfo(token.UserId);
            return token;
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
