/*
 * Two accounts take turns signing in on one client process against the shared Cloud fixture.
 * Partner requests, agreements and nickname changes are checked through the PartnerDataManage and
 * UserAccountManager singletons and the synchronised user records. Every switch of user is a
 * SignIn followed by InitData, so the singleton's lists belong to whoever is signed in. The
 * "SystemContext.User" collection keeps this class from running in parallel with other classes in
 * that collection that also change the current user.
 */
using System.Linq;
using EvroNix.DataSynchronization;
using EvroNix.Partner;
using EvroNix.UserManage;
using EvroNix.Web.Contract;
using Miverio.IA.Client.Common;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// Partners through PartnerDataManage and the account manager, two clients taking turns against
    /// the cloud stand-in; the friends synchronised into the temporary BrainMap.db and read back.
    /// </summary>
    [Collection("SystemContext.User")]
    public class PartnerTests : IClassFixture<Cloud>
    {
        /// <summary>
        /// The fixture is kept so that a test can create a friendship directly on the server.
        /// </summary>
        private readonly Cloud cloud;
        private readonly string annMobile = Cloud.NewMobile(), bobMobile = Cloud.NewMobile();
        private readonly string ann, bob;

        public PartnerTests(Cloud cloud)
        {
            this.cloud = cloud;
            ann = cloud.Server.AddAccount(annMobile, "pw", "Ann");
            bob = cloud.Server.AddAccount(bobMobile, "pw", "Bob");
        }

        [Fact]
        public void APartnerRequestFromOneClientAgreedByAnotherMakesThemPartners()
        {
            var manage = PartnerDataManage.Instance;
            Cloud.SignIn(annMobile, "pw");
            // InitData follows every SignIn, so Partners and verify messages are reloaded for the
            // new user.
            manage.InitData();
            var found = manage.Search(bobMobile);
            Assert.True(found.IsSuccess);
            // A request alone does not make a partner: Partners stays empty until Bob agrees.
            Assert.True(manage.AddFriend(found.Data.AccountId));
            Assert.Empty(manage.Partners);

            Cloud.SignIn(bobMobile, "pw");
            manage.InitData();
            var request = Assert.Single(manage.GetVerifyMessages());
            Assert.Equal(ann, request.FromAccountID);
            // Agreeing adds Ann to Bob's partners at once and leaves no verify message in
            // ActionState 0.
            Assert.True(manage.Agree(request));
            Assert.Equal("Ann", Assert.Single(manage.Partners).Name);
            Assert.Empty(manage.GetVerifyMessages().Where(m => m.ActionState == 0));

            Cloud.SignIn(annMobile, "pw");
            manage.InitData();
            var partner = Assert.Single(manage.Partners);
            // On Ann's side, Bob appears in the group named 我的伙伴, and a new search reports that he
            // can no longer be added.
            Assert.Equal(("Bob", "我的伙伴"), (partner.Name, partner.GroupName));
            Assert.False(manage.Search(bobMobile).Data.CanAdd);
        }

        [Fact]
        public void ANicknameChangedOnOneClientReachesItsPartnersClient()
        {
            // The friendship is created directly on the server, skipping the request flow.
            cloud.Server.AddFriend(ann, bob);
            Cloud.SignIn(bobMobile, "pw");
            PartnerDataManage.Instance.InitData();
            // InitData has synced Ann into a SyncUserModel that can be found by her account id.
            Assert.Equal("Ann", (SynchManage.Instance.FindBySyncId(ann) as SyncUserModel).NikeName);

            UserAccountManager.Instance.UserLogout();
            Cloud.SignIn(annMobile, "pw");
            // What the sign-in event does for the account manager.
            UserAccountManager.Instance.User.Login = SystemContext.User;
            // The account manager's user is set to the signed-in user first, so ChangeUserInfo has
            // a current login to act on.
            Assert.True(UserAccountManager.Instance.ChangeUserInfo(new ChangeUserDto { nickName = "Ann Lee" }, false).IsSuccess);

            Cloud.SignIn(bobMobile, "pw");
            try
            {
                // The heartbeat that Init starts for a signed-in client.
                SynchManage.Instance.Init();
                // Polls until the heartbeat brings Ann's new nickname into Bob's synced record.
                Assert.True(Cloud.Eventually(() => (SynchManage.Instance.FindBySyncId(ann) as SyncUserModel).NikeName == "Ann Lee"));
            }
            finally
            {
                // Suspends sync in finally, so the heartbeat that Init started does not keep
                // running into later tests.
                SynchManage.Instance.SetSyncDateSuspend();
            }
        }
    }
}
