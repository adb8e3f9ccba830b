using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using EvroNix.DataSynchronization;
using EvroNix.DataSynchronization.Model;
using EvroNix.Partner;
using EvroNix.UserManage;
using EvroNix.UserManage.View;
using EvroNix.Web.Contract;
using Miverio.IA.Client.Common;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// Sign-in through the login dialog's view model (what UserClientLoginView's button hands it), from
    /// a first start with no stored session, and sign-out as the tool bar raises it (UserViewModel, whose
    /// command is WPF-bound, raises LoginOut); a refused password is told on the login form;
    /// the heartbeat's upgrade prompt comes only for a forced release.
    /// </summary>
    [Collection("SystemContext.User")]
    public class SignInTests : IClassFixture<Cloud>, IDisposable
    {
        private readonly Cloud cloud;
        private readonly string mobile = Cloud.NewMobile();
        private readonly string me;
        private readonly string ann;
        private readonly DateTime befriended = DateTime.Now.AddMilliseconds(-1);

        public SignInTests(Cloud cloud)
        {
            this.cloud = cloud;
            me = cloud.Server.AddAccount(mobile, "pw", "Dai");
            ann = cloud.Server.AddAccount(Cloud.NewMobile(), "pw", "Ann");
            cloud.Server.AddFriend(me, ann);
            Cloud.FirstStartAndSignIn(mobile, "pw");
        }

        /// <summary>
        /// Signed out at the end, as the tool bar signs out, so that no heartbeat goes on.
        /// </summary>
        public void Dispose() => SystemContext.AppDataChanged(UserStatueExecuteEnum.LoginOut);

        private static bool IsPartner(string id) => PartnerDataManage.Instance.Partners.Any(p => p.UserId == id);

        /// <summary>
        /// The heartbeat (and only it) records the cloud's friend time, here the one of Ann.
        /// </summary>
        private bool HeartbeatRan() => SynchManage.Instance.UserSnycDateTime >= befriended;

        [Fact]
        public void SignInWritesTheSessionFillsThePartnersAndTheHeartbeatBringsANewOne()
        {
            Assert.True(SystemContext.IsLogined);
            Assert.True(Cloud.Eventually(() => IsPartner(ann)));
            Assert.True(Cloud.Eventually(HeartbeatRan));

            // A partner added on the cloud arrives with the heartbeat that SignalR's Online started.
            string bob = cloud.Server.AddAccount(Cloud.NewMobile(), "pw", "Bob");
            cloud.Server.AddFriend(me, bob);
            Assert.True(Cloud.Eventually(() => IsPartner(bob)));
            Assert.Equal("Bob", PartnerDataManage.Instance.Partners.Single(p => p.UserId == bob).NickName);

            // The next start signs in again from the stored session.
            SystemContext.User = new AppUserInfo();
            SystemContext.IsLogined = false;
            UserAccountManager.Instance.Init();
            Assert.True(Cloud.Eventually(() => SystemContext.User.UserID == me && SystemContext.IsLogined));
            Assert.Equal(("Dai", mobile), (SystemContext.User.UserName, SystemContext.User.Phone));
        }

        [Fact]
        public void SignOutStopsTheHeartbeatAndEmptiesTheSyncCache()
        {
            Assert.True(Cloud.Eventually(HeartbeatRan));

            SystemContext.AppDataChanged(UserStatueExecuteEnum.LoginOut);

            Assert.Null(SynchManage.Instance.FindBySyncId(me));
            // A beat already under way ends; none follows, so the friend time of a partner added now is never taken.
            Thread.Sleep(2 * SynchManage.HeartBeatInterval);
            DateTime? synced = SynchManage.Instance.UserSnycDateTime;
            cloud.Server.AddFriend(me, cloud.Server.AddAccount(Cloud.NewMobile(), "pw", "Eve"));
            Thread.Sleep(3 * SynchManage.HeartBeatInterval);
            Assert.Equal(synced, SynchManage.Instance.UserSnycDateTime);
        }

        [Fact]
        public void AWrongPasswordIsToldOnTheLoginFormAndLeavesTheUserSignedOut()
        {
            // Signed out as the tool bar signs out.
            SystemContext.IsLogined = false;
            SystemContext.AppDataChanged(UserStatueExecuteEnum.LoginOut);
            SystemContext.User = new AppUserInfo();

            var login = new UserLoginViewModel();
            login.LoginExecute(new UserLoginDto { Mobile = mobile, Password = "wrong" });

            Assert.False(SystemContext.IsLogined);
            Assert.Null(SystemContext.User.UserID);
            Assert.Equal("账号或密码错误", login.Message);
        }

        [Fact]
        public void AFailedWeChatSignInIsToldAndLeavesTheUserSignedOut()
        {
            // Signed out as the tool bar signs out; the scanned key is one the cloud no longer knows.
            SystemContext.IsLogined = false;
            SystemContext.AppDataChanged(UserStatueExecuteEnum.LoginOut);
            SystemContext.User = new AppUserInfo();
            var shown = new ConcurrentQueue<object>();
            MessageEventHandler handler = (s, e) => shown.Enqueue(e.Argument);
            MessageEventBus.Instance.Subscribe(MessageTokens.ShowError, handler);
            try
            {
                new UserLoginViewModel().LoginExecuteForWechat(Guid.NewGuid().ToString("N"));

                Assert.False(SystemContext.IsLogined);
                Assert.Null(SystemContext.User.UserID);
                Assert.NotEmpty(shown);
            }
            finally
            {
                MessageEventBus.Instance.UnSubscribe(MessageTokens.ShowError, handler);
            }
        }

        [Fact]
        public void TheHeartbeatAsksForAnUpgradeOnlyForAForcedRelease()
        {
            Assert.True(Cloud.Eventually(HeartbeatRan));
            SystemContext.Product.InstalledVersion = new Version(1, 0, 0, 0);
            var upgrades = new ConcurrentQueue<string>();
            MessageEventHandler handler = (s, e) => upgrades.Enqueue(((UpgradeInfoModel)e.Argument).VerUpgrade);
            MessageEventBus.Instance.Subscribe(MessageTokens.AppUpgrade, handler);
            try
            {
                cloud.Server.NewestClientVersion = cloud.Release("9.1.0.0", false);
                Thread.Sleep(3 * SynchManage.HeartBeatInterval);
                Assert.Empty(upgrades);

                cloud.Server.NewestClientVersion = cloud.Release("9.2.0.0", true);
                Assert.True(Cloud.Eventually(() => upgrades.Contains("9.2.0.0")));
            }
            finally
            {
                MessageEventBus.Instance.UnSubscribe(MessageTokens.AppUpgrade, handler);
                cloud.Server.NewestClientVersion = null;
            }
        }
    }

    /// <summary>
    /// The product info dialog's edition list, for a product that holds no grant (no licence here).
    /// </summary>
    public class ProductInfoTests
    {
        [Fact]
        public void WithNoGrantTheInstalledVersionIsListedAlone()
        {
            Assert.Empty(SystemContext.Product.GetAllGrants());

            Assert.Equal(SystemContext.Product.InstalledVersion?.ToString() ?? "", Assert.Single(new ProductInfoViewModel().VersionList));
        }
    }
}
