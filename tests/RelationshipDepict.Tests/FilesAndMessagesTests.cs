/*
 * Runs three client flows against the shared Cloud fixture. In the first, a partner request sent
 * from one account reaches a second, signed-in client through the message bus. In the second, a
 * group is made and renamed through PartnerDataManage. In the third, an upload is made after the
 * cloud session has been logged out. The constructor creates two fresh accounts for every test.
 * The class is in the "SystemContext.User" collection, so xUnit never runs it in parallel with
 * other classes in that collection that change the signed-in user.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvroNix.AttachFileManage;
using EvroNix.DataSynchronization;
using EvroNix.Messages;
using EvroNix.Partner;
using EvroNix.Web.Contract;
using Miverio.IA.Client.Common;
using Miverio.IA.WebApiClient;
using Miverio.IA.WebApiClient.Model;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// The friend-request alert, partner groups and failed uploads, against the cloud stand-in. (The
    /// error alert's log upload, ExceptionLogMessageBoxView, is a window: not run here.)
    /// </summary>
    [Collection("SystemContext.User")]
    public class FilesAndMessagesTests : IClassFixture<Cloud>
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own pair of mobile
        /// numbers and accounts, while the Cloud fixture is shared across the class.
        /// </summary>
        private readonly string annMobile = Cloud.NewMobile(), bobMobile = Cloud.NewMobile();
        private readonly string ann, bob;

        /// <summary>
        /// AddAccount returns the account id, and the tests compare that id with the sender and
        /// recipient fields of alerts and messages.
        /// </summary>
        public FilesAndMessagesTests(Cloud cloud)
        {
            ann = cloud.Server.AddAccount(annMobile, "pw", "Ann");
            bob = cloud.Server.AddAccount(bobMobile, "pw", "Bob");
        }

        [Fact]
        public void AFriendRequestRaisesTheDesktopAlertOnceWithTheRequestedClientsHeartbeat()
        {
            var alerts = new List<MessageAlertShowDataModel>();
            var unread = new List<object>();
            // Only alerts whose argument is a MessageAlertShowDataModel are kept; other payloads
            // published on the same token are ignored.
            MessageEventHandler onAlert = (s, e) => { if (e.Argument is MessageAlertShowDataModel m) alerts.Add(m); };
            MessageEventHandler onUnread = (s, e) => unread.Add(e.Argument);
            // Subscribing before the sign-in means an alert raised by Bob's first heartbeat is not
            // missed. The finally block removes both handlers because MessageEventBus.Instance
            // outlives this test.
            MessageEventBus.Instance.Subscribe(MessageTokens.ShowMessageAlterEvent, onAlert);
            MessageEventBus.Instance.Subscribe(MessageTokens.UnreadMsg, onUnread);
            try
            {
                // Bob signs in in the login dialog; his heartbeat runs.
                Cloud.FirstStartAndSignIn(bobMobile, "pw");
                Assert.True(SystemContext.IsLogined);

                // Ann's client asks Bob to be her partner.
                UserToken annToken = null;
                // Ann signs in through the web client alone, not through SystemContext, so Bob
                // stays the signed-in desktop user. The next line reads annToken, so it needs the
                // callback to have run before PasswordLogin returns.
                WebApiClient.PasswordLogin(annMobile, "pw", (t, e) => annToken = t);
                var headers = new Dictionary<string, string> { { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(annToken.AccessToken) } };
                Assert.True(WebApiClient.Post<bool>(WebApiUrl.AddFriend, null, new AddFriendDto { FriendId = bob }, headers));

                // Waits for the unread notification, then expects exactly one alert by then. The
                // tuple checks sender, recipient, DataState 1 and ActionState 0 in a single
                // comparison.
                Assert.True(Cloud.Eventually(() => unread.Count > 0));
                var alert = Assert.Single(alerts);
                Assert.Equal((ann, bob, 1, 0), (alert.FromAccountID, alert.ToAccountID, alert.DataState, alert.ActionState));
                Assert.Contains("Ann", alert.Msg);
                // The unread event was published once, with the boolean true as its argument.
                Assert.Equal(new object[] { true }, unread);

                // Later beats do not show the same request again.
                System.Threading.Thread.Sleep(3 * SynchManage.HeartBeatInterval);
                // After three heartbeat intervals the list still holds one alert, so the heartbeat
                // does not raise a request it has already shown.
                Assert.Single(alerts);
            }
            finally
            {
                // Signs Bob out so that the next test in the collection starts with no signed-in
                // user.
                SystemContext.AppDataChanged(UserStatueExecuteEnum.LoginOut);
                MessageEventBus.Instance.UnSubscribe(MessageTokens.ShowMessageAlterEvent, onAlert);
                MessageEventBus.Instance.UnSubscribe(MessageTokens.UnreadMsg, onUnread);
            }
        }

        [Fact]
        public void ANewGroupIsMadeAndRenamedFromThePartnerPagesGroupMenu()
        {
            var manage = PartnerDataManage.Instance;
            // SignIn makes Ann the current user before InitData loads that user's partners and
            // groups.
            Cloud.SignIn(annMobile, "pw");
            manage.InitData();

            string id = manage.AddGroup();
            // AddGroup returns the new group's id, and the group starts with the default name
            // checked here.
            Assert.Equal("新建分组", manage.Groups.Single(g => g.ID == id).SavedName);
            // RenameGroup reports success as a bool, and the saved name is then read back from
            // Groups.
            Assert.True(manage.RenameGroup(id, "同事"));

            Assert.Equal("同事", manage.Groups.Single(g => g.ID == id).SavedName);
        }

        [Fact]
        public void AnUploadTheCloudRefusesIsListedAsFailed()
        {
            // The token is kept so that this same session can be logged out on the cloud after the
            // file is registered.
            var token = Cloud.SignIn(annMobile, "pw");
            // A real file is written under the fixture's OssFolder with a GUID name, so repeated
            // runs never reuse a path.
            var local = Path.Combine(Cloud.OssFolder, "local", Guid.NewGuid() + ".docx");
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            File.WriteAllText(local, "plan");
            // MD5 is a random GUID string rather than a hash of "plan", and MasterDiagramId is a
            // fresh id, so both are unique to this run.
            var file = new AttachFileInfoModel { Name = "plan", Extension = ".docx", MD5 = Guid.NewGuid().ToString("N"), FileSize = 4, FilePath = local, MasterDiagramId = LocalData.NewId() };
            AttachFileManage.Instance.AddAttachFile(file);
            // The session ends on the cloud while the client still holds it.
            WebApiClient.LogOut(token);

            // The upload view model is disposed when the block ends.
            using (var uploads = new UploadFileListViewModel())
            {
                uploads.UploadingAttachFiles.Add(file);
                // UploadFiles does not finish the work before returning, so the test polls until
                // the file moves from the uploading list to the failed list.
                uploads.UploadFiles();

                Assert.True(Cloud.Eventually(() => uploads.FailAttachFiles.Contains(file)));
                Assert.Empty(uploads.UploadingAttachFiles);
            }
            // After the failure, the model itself records UploadFail and carries no cloud file id.
            Assert.Equal(FileLoadStates.UploadFail, file.FileLoadState);
            Assert.Null(file.CloudFileId);
        }
    }
}
