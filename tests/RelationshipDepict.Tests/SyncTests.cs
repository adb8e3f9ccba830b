using System;
using System.Collections.Generic;
using System.Linq;
using EvroNix.DataSynchronization;
using EvroNix.Schedules.ReadOnly;
using EvroNix.UserManage;
using EvroNix.UserManage.View;
using EvroNix.Web.Contract;
using Miverio.IA.Client.Common;
using Miverio.IA.WebApiClient;
using Newtonsoft.Json.Linq;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// SynchManage between the cloud stand-in and the temporary BrainMap.db: the schedule upload
    /// queue, the heartbeat's schedule, friend and version downloads (a chart joined by invite code included),
    /// the creator's delete of a shared chart, and a lost network. (Applying a downloaded
    /// version, SyncRelease, builds a desktop alert whose avatar is a WPF ImageSource: not run here.)
    /// </summary>
    [Collection("SystemContext.User")]
    public class SyncTests : IClassFixture<Cloud>, IDisposable
    {
        private readonly Cloud cloud;
        private readonly IRelationshipDepict local = LocalData.Service;
        private readonly string mobile = Cloud.NewMobile();
        private readonly string me;

        public SyncTests(Cloud cloud)
        {
            this.cloud = cloud;
            me = cloud.Server.AddAccount(mobile, "pw", "Ann");
            // Signed out with sync started, as at the program's start, then signed in in the login dialog:
            // the heartbeat, every second here, starts when SignalR is online.
            SynchManage.HeartBeatInterval = TimeSpan.FromSeconds(1);
            UserAccountManager.Instance.UserLogout();
            SynchManage.Instance.Init();
            new UserLoginViewModel().LoginExecute(new UserLoginDto { Mobile = mobile, Password = "pw" });
        }

        public void Dispose() => SystemContext.AppDataChanged(UserStatueExecuteEnum.LoginOut);

        private ScheduleDto NewSchedule(string name)
        {
            return new ScheduleDto
            {
                Name = name, MasterDiagramId = LocalData.NewId(), NodeId = LocalData.NewId(), State = 1, Creator = me, CreateTime = DateTime.Now,
                Participants = new List<ScheduleParticipantDto> { new ScheduleParticipantDto { Id = LocalData.NewId(), UserId = me, UserRoleType = 10 } }
            };
        }

        [Fact]
        public void PushedScheduleIsUploadedAndTakesTheCloudTime()
        {
            ScheduleDto dto = NewSchedule("写周报");
            ScheduleManage.PushScheduleChanged(dto, ScheduleOperateEnum.Create);

            Assert.True(Cloud.Eventually(() => local.GetScheduleDtoByScheduleId(dto.Id)?.ModifyTime != null && local.GetScheduleQueues(me).Count == 0));
            JObject cloudCopy = cloud.Server.FindSchedule(dto.Id);
            Assert.Equal("写周报", (string)cloudCopy["Name"]);
            Assert.Equal(cloudCopy.Value<DateTime>("OperationTime"), local.GetScheduleDtoByScheduleId(dto.Id).ModifyTime);
        }

        [Fact]
        public void ScheduleChangedOnTheServerComesDownByTheScheduleDownload()
        {
            string bob = cloud.Server.AddAccount(Cloud.NewMobile(), "pw", "Bob");
            string localId = LocalData.NewId();
            cloud.Server.SaveSchedule(bob, JObject.FromObject(new
            {
                LocalSId = localId, Name = "评审方案", TargetId = "t1", NodeId = "n1", ScheduleState = 1, StartTime = "09:30:00",
                scheduleParticipants = new[] { new { AccountId = bob, ScheduleRoleType = 10 }, new { AccountId = me, ScheduleRoleType = 20 } }
            }));
            string cloudId = (string)cloud.Server.FindSchedule(localId)["Id"];

            Assert.True(Cloud.Eventually(() => local.GetScheduleDtoByScheduleId(localId) != null));
            ScheduleDto down = local.GetScheduleDtoByScheduleId(localId);
            Assert.Equal((cloudId, "评审方案", bob, new TimeSpan(9, 30, 0)), (down.CloudScheduleId, down.Name, down.Creator, down.StartTime.Value));
            Assert.True(down.IsChangedByOther);
            Assert.Equal("评审方案", SynchManage.Instance.FindScheduleById(cloudId).Name);
        }

        [Fact]
        public void VersionPublishedOnTheServerIsTakenForDownload()
        {
            string bob = cloud.Server.AddAccount(Cloud.NewMobile(), "pw", "Bob");
            string target = LocalData.NewId(), version = LocalData.NewId();
            cloud.Server.PublishVersion(bob, target, "团队目标", version, "v1", System.Text.Encoding.UTF8.GetBytes("{}"), me);

            // The heartbeat finds the version and records its download before fetching it (applying it is WPF-bound).
            Assert.True(Cloud.Eventually(() => local.GetDeadLineDownloadData(0, DateTime.Now).Any(d => d.ObjectKey == version + "_" + target && d.UserId == me)));
        }

        /// <summary>
        /// The chart library's 删除 of a shared chart that the user created: its first step, removing the user on the cloud, deletes the chart there.
        /// </summary>
        [Fact]
        public void CreatorsDeleteOfASharedChartDeletesItForTheOthers()
        {
            string bobMobile = Cloud.NewMobile(), bob = cloud.Server.AddAccount(bobMobile, "pw", "Bob"), target = LocalData.NewId();
            cloud.Server.PublishVersion(me, target, "团队目标", LocalData.NewId(), "v1", System.Text.Encoding.UTF8.GetBytes("{}"), bob);

            Assert.True(SynchManage.Instance.AuthortityDelete(target, me).IsSuccess);

            SystemContext.AppDataChanged(UserStatueExecuteEnum.LoginOut);
            Cloud.SignIn(bobMobile, "pw");
            JudgeResultDto deleted = SynchManage.Instance.IsTargetDelete(target);
            Assert.Equal((true, "该目标已被创建者删除"), (deleted.IsSuccess, deleted.Msg));
        }

        /// <summary>
        /// Ann makes an invite code for a chart she published before the chart she shares with me; the join
        /// dialog hands me the code once my heartbeat took that later chart.
        /// </summary>
        [Fact]
        public void ChartJoinedByInviteCodeIsTakenForDownloadWithTheNextHeartbeat()
        {
            string annMobile = Cloud.NewMobile(), ann = cloud.Server.AddAccount(annMobile, "pw", "Ann");
            string joined = LocalData.NewId(), joinedVersion = LocalData.NewId();
            byte[] content = System.Text.Encoding.UTF8.GetBytes("{}");
            cloud.Server.PublishVersion(ann, joined, "新目标", joinedVersion, "v1", content);
            SystemContext.AppDataChanged(UserStatueExecuteEnum.LoginOut);
            Cloud.SignIn(annMobile, "pw");
            string code = SynchManage.Instance.GetNewInviteCode(joinedVersion, 30).InviteCode;
            SystemContext.AppDataChanged(UserStatueExecuteEnum.LoginOut);
            // The client sends its sync window to the second: the shared chart changes in a later second.
            System.Threading.Thread.Sleep(1000);
            cloud.Server.PublishVersion(ann, LocalData.NewId(), "团队目标", LocalData.NewId(), "v1", content, me);
            new UserLoginViewModel().LoginExecute(new UserLoginDto { Mobile = mobile, Password = "pw" });
            Assert.True(Cloud.Eventually(() => SynchManage.Instance.ReleaseSnycDateTime != null));

            Assert.True(SynchManage.Instance.JoinBrainByInviteCode(code, me).IsSuccess);

            Assert.True(Cloud.Eventually(() => local.GetDeadLineDownloadData(0, DateTime.Now).Any(d => d.ObjectKey == joinedVersion + "_" + joined && d.UserId == me)));
        }

        [Fact]
        public void FriendsSyncIntoTheLocalDatabase()
        {
            string carol = cloud.Server.AddAccount(Cloud.NewMobile(), "pw", "Carol");
            cloud.Server.AddFriend(me, carol);

            Assert.True(Cloud.Eventually(() => local.GetFriends(me).Any(f => f.UserId == carol)));
            Assert.Equal("Carol", (SynchManage.Instance.FindBySyncId(carol) as SyncUserModel)?.DisplayName);
        }

        [Fact]
        public void LostNetworkKeepsTheQueueUntilTheConnectionIsBack()
        {
            var lost = new List<TemporaryMessageEnum>();
            MessageEventHandler onMessage = (sender, args) => { if (sender is TemporaryMessageArg arg) lock (lost) lost.Add(arg.MessageEnum); };
            MessageEventBus.Instance.Subscribe(MessageTokens.TemporaryMessageEvent, onMessage);
            ScheduleDto dto = NewSchedule("离线事项");
            NetWorkDetection.IsNetDisconnected = true;
            try
            {
                ScheduleManage.PushScheduleChanged(dto, ScheduleOperateEnum.Create);

                Assert.True(Cloud.Eventually(() => { lock (lost) return lost.Contains(TemporaryMessageEnum.NetWorkLost); }));
                Assert.Single(local.GetScheduleQueues(me), q => q.ScheduleJson.Contains(dto.Id));
                Assert.Contains(SynchManage.Instance.ScheduleConsumeQueue, q => q.Schedule.Id == dto.Id);
                Assert.Null(cloud.Server.FindSchedule(dto.Id));
            }
            finally
            {
                NetWorkDetection.IsNetDisconnected = false;
                MessageEventBus.Instance.UnSubscribe(MessageTokens.TemporaryMessageEvent, onMessage);
            }

            SynchManage.Instance.UploadUnSyncedSchedules(true, UserStatueExecuteEnum.Login);
            Assert.True(Cloud.Eventually(() => local.GetScheduleQueues(me).Count == 0));
            Assert.Equal("离线事项", (string)cloud.Server.FindSchedule(dto.Id)["Name"]);
        }
    }
}
