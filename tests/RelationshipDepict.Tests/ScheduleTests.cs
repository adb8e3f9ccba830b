/*
 * Runs the schedule module's push, setting and state-button calls against the local database with
 * no one signed in. Each test instance makes a fresh user id, sets it as SystemContext.User and
 * starts SynchManage, so queue rows, stored schedules and settings are looked up under that id.
 * Results are read back through LocalData.Service and SynchManage's cache. Stored schedules are
 * polled with Cloud.Eventually, because the tests expect them to appear only after
 * PushScheduleChanged has returned.
 */
using System;
using System.Linq;
using EvroNix.DataSynchronization;
using EvroNix.Schedules.ReadOnly;
using EvroNix.Schedules.ReadOnly.Util;
using Miverio.IA.Client.Common;
using RelationshipDepict.Dto;
using Xunit;
using ScheduleManage = EvroNix.Schedules.ScheduleManage;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// Schedules through the schedule module's ScheduleManage (019) and SynchManage's upload queue, on the
    /// temporary BrainMap.db. The quick-add and page view models hold WPF types (IconModel.Visibility,
    /// RadTreeView), so their create path and settings are run through the ScheduleManage calls they make.
    /// </summary>
    [Collection("SystemContext.User")]
    public class ScheduleTests
    {
        /// <summary>
        /// A new id per test, so that GetScheduleQueues(user) and GetUserSetting(..., user) see
        /// only this test's rows.
        /// </summary>
        private readonly string user = LocalData.NewId();

        public ScheduleTests()
        {
            _ = LocalData.Service;
            // Signed out (no token): changes are queued and stored locally, nothing is uploaded.
            SystemContext.User = new AppUserInfo { UserID = user };
            SynchManage.Instance.Init();
        }

        [Fact]
        public void AQuickCreatedScheduleLandsInTheLocalDatabaseAndTheUploadQueue()
        {
            // As AddScheduleTextBoxViewModel's create command builds it.
            var dto = new ScheduleDto { Id = LocalData.NewId(), Name = "周报", State = 1, Creator = user, CreateTime = DateTime.Now, OneDate = DateTime.Today };
            dto.Participants.Add(new ScheduleParticipantDto { Id = LocalData.NewId(), UserId = user, UserRoleType = 20, Creator = user, CreateTime = DateTime.Now });

            ScheduleManage.PushScheduleChanged(dto, ScheduleOperateEnum.创建事项);

            // PushScheduleChanged writes back into the dto it is given: IsSynced becomes 0, and
            // LocalModifyTime is stamped in whole seconds, which the zero millisecond checks.
            Assert.Equal(0, dto.IsSynced);
            Assert.Equal(0, dto.LocalModifyTime.Millisecond);
            // The change sits in SynchManage's in-memory queue and in one stored queue row for
            // this user; Single holds because the user id is new.
            Assert.Contains(SynchManage.Instance.ScheduleConsumeQueue, q => q.Schedule.Id == dto.Id && q.OperationEnum == ScheduleOperateEnum.创建事项);
            Assert.Contains(dto.Id, LocalData.Service.GetScheduleQueues(user).Single().ScheduleJson);
            Assert.Equal("周报", SynchManage.Instance.FindScheduleById(dto.Id).Name);
            Assert.True(Cloud.Eventually(() => LocalData.Service.GetScheduleDtoByScheduleId(dto.Id) != null));
            var stored = LocalData.Service.GetScheduleDtoByScheduleId(dto.Id);
            Assert.Equal(user, stored.Participants.Single().UserId);
        }

        [Fact]
        public void ADeletedScheduleGetsAnIdAndIsNoLongerRestoredFromDeletion()
        {
            // No Id is set, so the Delete push must assign one.
            var dto = new ScheduleDto { Name = "旧事项", Creator = user, IsDeleted = true, IsRevertFromDeleted = true };

            ScheduleManage.PushScheduleChanged(dto, ScheduleOperateEnum.Delete);

            // Delete assigns the missing Id and clears IsRevertFromDeleted on the same object.
            Assert.False(string.IsNullOrEmpty(dto.Id));
            Assert.False(dto.IsRevertFromDeleted);
            Assert.True(Cloud.Eventually(() => LocalData.Service.GetScheduleDtoByScheduleId(dto.Id) != null));
            Assert.True(LocalData.Service.GetScheduleDtoByScheduleId(dto.Id).IsDeleted);
        }

        [Fact]
        public void ThePageFilterSettingIsUpdatedInPlaceAndKeptPerUser()
        {
            // A fresh user has no stored filter setting, so GetSetting returns null.
            Assert.Null(ScheduleManage.GetSetting(SettingKeys.ScheduleTimeFilter));
            ScheduleManage.SaveSetting(SettingKeys.ScheduleTimeFilter, "Three");
            var first = LocalData.Service.GetUserSetting(SettingKeys.ScheduleTimeFilter, user).Id;

            ScheduleManage.SaveSetting(SettingKeys.ScheduleTimeFilter, "Seven");

            Assert.Equal("Seven", ScheduleManage.GetSetting(SettingKeys.ScheduleTimeFilter));
            // The second save keeps the same row Id, so the setting is updated in place, not added
            // again.
            Assert.Equal(first, LocalData.Service.GetUserSetting(SettingKeys.ScheduleTimeFilter, user).Id);
            // Under another user id the saved value is not found.
            SystemContext.User = new AppUserInfo { UserID = LocalData.NewId() };
            Assert.Null(ScheduleManage.GetSetting(SettingKeys.ScheduleTimeFilter));
        }

        [Fact]
        public void TheStateButtonCyclesStatesAndPercentages()
        {
            var state = ScheduleStates.Undone;
            int percentage = 30;
            // Undone at 30 becomes Done at 100.
            ScheduleManage.BtnState_Click(ref state, ref percentage);
            Assert.Equal((ScheduleStates.Done, 100), (state, percentage));

            state = ScheduleStates.Done;
            // Done becomes Undone, and the percentage drops from 100 to 0.
            ScheduleManage.BtnState_Click(ref state, ref percentage);
            Assert.Equal((ScheduleStates.Undone, 0), (state, percentage));

            state = ScheduleStates.Abort;
            percentage = 40;
            // Abort at 40 becomes Undone but keeps 40.
            ScheduleManage.BtnState_Click(ref state, ref percentage);
            Assert.Equal((ScheduleStates.Undone, 40), (state, percentage));
        }

        [Fact]
        public void TheReadOnlyStateButtonFinishesAnItemInProgressAndReopensIt()
        {
            var state = ScheduleStates.Progress;
            int percentage = 40;
            // The read-only module's button takes Progress at 40 to Done at 100.
            EvroNix.Schedules.ReadOnly.ScheduleManage.BtnState_Click(ref state, ref percentage);
            Assert.Equal((ScheduleStates.Done, 100), (state, percentage));

            // A second click reopens the item: Done at 100 becomes Undone at 0.
            EvroNix.Schedules.ReadOnly.ScheduleManage.BtnState_Click(ref state, ref percentage);
            Assert.Equal((ScheduleStates.Undone, 0), (state, percentage));
        }
    }
}
