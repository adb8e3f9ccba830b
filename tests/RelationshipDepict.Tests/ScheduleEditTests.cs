using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EvroNix.DataSynchronization;
using EvroNix.Partner;
using EvroNix.Quartz;
using EvroNix.Schedules.ReadOnly.Model;
using EvroNix.UserManage;
using EvroNix.UserManage.Model;
using Miverio.IA.Client.Common;
using Newtonsoft.Json.Linq;
using RelationshipDepict.Dto;
using Xunit;
using ScheduleManage = EvroNix.Schedules.ScheduleManage;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// Editing a schedule in its detail view, and reminders scheduled after the sign-in and after a
    /// download, against the cloud stand-in and the temporary BrainMap.db.
    /// </summary>
    [Collection("SystemContext.User")]
    public class ScheduleEditTests : IClassFixture<Cloud>, IDisposable
    {
        private readonly Cloud cloud;
        private readonly string mobile = Cloud.NewMobile();
        private readonly string me;
        private readonly List<MessageRemindTimeModel> alerts = new List<MessageRemindTimeModel>();
        private readonly MessageEventHandler onAlert;

        public ScheduleEditTests(Cloud cloud)
        {
            this.cloud = cloud;
            me = cloud.Server.AddAccount(mobile, "pw", "Ann");
            SystemContext.MachineCode = LocalData.NewId();
            onAlert = (sender, args) =>
            {
                if (args.Argument is MessageRemindTimeModel alert) lock (alerts) alerts.Add(alert);
            };
            MessageEventBus.Instance.Subscribe(MessageTokens.ShowMessageAlterEvent, onAlert);
        }

        public void Dispose() => MessageEventBus.Instance.UnSubscribe(MessageTokens.ShowMessageAlterEvent, onAlert);

        private MessageRemindTimeModel AlertFor(string scheduleId)
        {
            Cloud.Eventually(() => { lock (alerts) return alerts.Any(a => a.ScheduleId == scheduleId); });
            lock (alerts) return alerts.FirstOrDefault(a => a.ScheduleId == scheduleId);
        }

        /// <summary>
        /// ScheduleDetailViewModel can't be built here (its base ScheduleViewModel reads the priority
        /// IconModel, whose Visibility is a WPF type), so its commands' close and delete calls are made
        /// as they make them: OK hands GetScheduleDto to ScheduleManage.OpenDetailView's callback, which
        /// pushes an Update; ScheduleDelCommand, once its WPF confirm box says yes, pushes a Delete.
        /// </summary>
        [Fact]
        public void AScheduleEditedAndThenDeletedInItsDetailViewReachesTheCloud()
        {
            Cloud.SignIn(mobile, "pw");
            SynchManage.Instance.Init();
            var created = new ScheduleDto { Id = LocalData.NewId(), Name = "周报", State = 1, Creator = me, CreateTime = DateTime.Now };
            created.Participants.Add(new ScheduleParticipantDto { Id = LocalData.NewId(), UserId = me, UserRoleType = 20, Creator = me });
            ScheduleManage.PushScheduleChanged(created, ScheduleOperateEnum.创建事项);
            Assert.True(Cloud.Eventually(() => cloud.Server.FindSchedule(created.Id) != null));

            ScheduleDto edited = SynchManage.Instance.FindScheduleById(created.Id).GetScheduleDto();
            edited.Name = "周报（改）";
            edited.Description = "周五前";
            edited.LocalModifyTime = DateTime.Now;
            ScheduleManage.PushScheduleChanged(edited, ScheduleOperateEnum.Update);
            ScheduleDto deleted = SynchManage.Instance.FindScheduleById(created.Id).GetScheduleDto();
            deleted.IsDeleted = true;
            EvroNix.Schedules.ReadOnly.ScheduleManage.PushScheduleChanged(deleted, ScheduleOperateEnum.Delete);

            Assert.True(Cloud.Eventually(() => cloud.Server.FindSchedule(created.Id)?.Value<bool?>("IsDeleted") == true && LocalData.Service.GetScheduleQueues(me).Count == 0));
            JObject cloudCopy = cloud.Server.FindSchedule(created.Id);
            Assert.Equal(("周报（改）", "周五前"), ((string)cloudCopy["Name"], (string)cloudCopy["Describe"]));
            // A heartbeat that pulled the edit while the delete was on its way can write the edit
            // back; the next heartbeat brings the delete down again.
            Assert.True(Cloud.Eventually(() => LocalData.Service.GetScheduleDtoByScheduleId(created.Id).IsDeleted));
        }

        /// <summary>
        /// The quick-add box's participant picker (its view models hold WPF types, so their calls are
        /// made as they make them): the picker's ScheduleAppoint lists the partners, Bob checked beside
        /// Ann; SelectPersonCommand takes its NewParticipants, CreateScheduleCommand pushes the schedule.
        /// </summary>
        [Fact]
        public void ParticipantsChosenInThePickerReachTheCloudWithTheSchedule()
        {
            string bob = cloud.Server.AddAccount(Cloud.NewMobile(), "pw", "Bob");
            cloud.Server.AddFriend(me, bob);
            Cloud.SignIn(mobile, "pw");
            PartnerDataManage.Instance.InitData();
            SynchManage.Instance.Init();
            var schedule = new ScheduleModel { Name = "评审" };
            schedule.Participants.Add(new SyncScheduleParticipant { UserId = me, UserRoleType = 20, Creator = me, CreateTime = DateTime.Now });

            var appoint = new ScheduleAppoint(schedule.Participants);
            appoint.Users.Single(u => u.User.SyncId == bob).IsChecked = true;
            schedule.Participants = new ObservableCollection<SyncScheduleParticipant>(appoint.Ok().NewParticipants.Where(a => a.SyncId != "-999"));
            ScheduleDto dto = schedule.GetScheduleDto();
            dto.Participants = new List<ScheduleParticipantDto>(schedule.Participants.Select(a => a.GetDto()));
            dto.State = 1;
            dto.Creator = me;
            dto.CreateTime = DateTime.Now;
            ScheduleManage.PushScheduleChanged(dto, ScheduleOperateEnum.创建事项);

            Assert.True(Cloud.Eventually(() => cloud.Server.FindSchedule(dto.Id) != null));
            Assert.Equal(new[] { me, bob }, cloud.Server.FindSchedule(dto.Id)["ScheduleParticipants"].Select(p => (string)p["AccountId"]));
        }

        [Fact]
        public void AReminderStoredBeforeTheStartFiresAfterTheSignIn()
        {
            Cloud.SignIn(mobile, "pw");
            UserAccountManager.Instance.WriteData(new UserInfo { Login = SystemContext.User });
            var schedule = new ScheduleDto { Id = LocalData.NewId(), Name = "晨会", Creator = me };
            LocalData.Service.SynchSchedule(new List<ScheduleDto> { schedule });
            var remind = new RemindTimeDto { Id = LocalData.NewId(), ObjectId = schedule.Id, ObjectType = 2, ActionStatus = 1, RemindTime = DateTime.Now.AddSeconds(2) };
            LocalData.Service.SynchRemindTimes(me, SystemContext.MachineCode, new List<string> { schedule.Id }, new List<RemindTimeDto> { remind });
            SystemContext.User = new AppUserInfo();

            // As ApplicationHelper.AutoLogin starts the program.
            RemindTimeQuartzManager.Instance.PreLoad();
            UserAccountManager.Instance.Init();

            Assert.Equal("【晨会】已经开始", AlertFor(schedule.Id)?.Msg);
            Assert.True(LocalData.Service.GetRemindTimeDataByLocalRId(me, SystemContext.MachineCode, remind.Id).AlreadyReminded);
        }

        [Fact]
        public void ADownloadedReminderFires()
        {
            string bob = cloud.Server.AddAccount(Cloud.NewMobile(), "pw", "Bob");
            string localId = LocalData.NewId();
            cloud.Server.SaveSchedule(bob, JObject.FromObject(new
            {
                LocalSId = localId, Name = "评审", TargetId = "t1", NodeId = "n1", ScheduleState = 1,
                scheduleParticipants = new[] { new { AccountId = bob, ScheduleRoleType = 10 }, new { AccountId = me, ScheduleRoleType = 20 } },
                RemindTimeDatas = new[] { new { LocalTId = LocalData.NewId(), ObjectType = 2, ActionStatus = 1, RemindTime = DateTime.Now.AddSeconds(2), DelayTime = 0L } }
            }));
            RemindTimeQuartzManager.Instance.PreLoad();

            // Signed in, the sync starts and its first heartbeat downloads the schedule.
            Cloud.SignIn(mobile, "pw");
            SynchManage.Instance.Init();

            Assert.Equal("【评审】已经开始", AlertFor(localId)?.Msg);
        }
    }
}
