/*
 * Joins the local data service the way the application does and tests it against a SQLite
 * BrainMap.db in a per-run temporary data folder. A module initializer points XDG_DATA_HOME at a
 * new temporary folder before any test runs. LocalData.Service registers the SQLite provider and
 * installs the container once, under a lock, and then hands out IRelationshipDepict proxies.
 * LocalData.Chart inserts charts with fresh ids. The tests then cover chart listing and editing,
 * released versions with their roles, reminder synchronisation, and per-user queues and settings.
 * All of them share one database, so each test uses new GUID user ids.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Castle.Windsor.Installer;
using Miverio.IA.Client.Common;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// The local data service joined as ApplicationHelper.Prepare joins it, on a BrainMap.db that
    /// the shipped Db template creates in a temporary LocalApplicationData.
    /// </summary>
    internal static class LocalData
    {
        /// <summary>
        /// Gate guards joined, so that provider registration and the container install happen once
        /// even if several test classes ask for the service at the same time.
        /// </summary>
        private static readonly object Gate = new object();
        private static bool joined;

        /// <summary>
        /// Before any test: LocalApplicationData (XDG_DATA_HOME on Linux) is a fresh temporary folder.
        /// </summary>
        [ModuleInitializer]
        internal static void UseTemporaryAppData()
        {
            // GetFolderPath gives "" for a folder that does not exist.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rd-tests-" + Guid.NewGuid().ToString("N")));
            // On Linux, GetFolderPath(LocalApplicationData) reads XDG_DATA_HOME, so every path
            // built from that folder later in the run lands inside this temporary directory.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder.FullName);
            // The folder is deleted recursively when the process exits. An IOException, for
            // example from a file that is still open, is swallowed so the deletion cannot disturb
            // exit.
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => { try { folder.Delete(true); } catch (IOException) { } };
        }

        /// <summary>
        /// Every get returns a new proxy from SystemContext.ProxyFactory; only the first get also
        /// does the one-time setup.
        /// </summary>
        public static IRelationshipDepict Service
        {
            get
            {
                lock (Gate)
                {
                    if (!joined)
                    {
                        // Registers the SQLite ADO.NET factory by its assembly-qualified type name
                        // under the invariant name "System.Data.Sqlite", so DbProviderFactories
                        // can resolve it by that name.
                        DbProviderFactories.RegisterFactory("System.Data.Sqlite", "System.Data.SQLite.SQLiteFactory, System.Data.SQLite, Version=1.0.102.0, Culture=neutral, PublicKeyToken=db937bc2d44ff139");
                        SystemContext.ProxyFactory = new ProxyFactory();
                        // Runs every Windsor installer found in the assembly that defines
                        // Container.
                        Container.Current.Install(FromAssembly.Instance(typeof(Container).Assembly));
                        joined = true;
                    }
                }
                // The lock covers only the setup; proxy creation happens outside it.
                return SystemContext.ProxyFactory.CreateProxy<IRelationshipDepict>();
            }
        }

        /// <summary>
        /// A new GUID in its default hyphenated form, so ids from different tests never collide in
        /// the shared database.
        /// </summary>
        public static string NewId() => Guid.NewGuid().ToString();

        /// <summary>
        /// Builds a chart row with a fresh Id and, unless one is given, a fresh DiagramId. It
        /// stores the row through AddChart and returns the DTO so tests can compare ids. Defaults
        /// are name "chart", state 0, no bound user and no synergy.
        /// </summary>
        public static ThinkingChartDto Chart(string userId, string diagramId = null, string name = "chart", int state = 0, string bindUser = null, bool hasSynergy = false)
        {
            var chart = new ThinkingChartDto
            {
                Id = NewId(), DiagramId = diagramId ?? NewId(), Name = name, UserId = userId, State = state, BindUser = bindUser,
                HasSynergy = hasSynergy, Createtime = DateTime.Now, Modifytime = DateTime.Now
            };
            Service.AddChart(chart);
            return chart;
        }
    }

    public class LocalDataTests
    {
        /// <summary>
        /// Each test instance gets its own proxy, but the database behind it is shared with every
        /// other test.
        /// </summary>
        private readonly IRelationshipDepict service = LocalData.Service;

        [Fact]
        public void ChartsAreListedForTheirUserRenamedPinnedArchivedAndDeleted()
        {
            string user = LocalData.NewId(), other = LocalData.NewId();
            var first = LocalData.Chart(user);
            var second = LocalData.Chart(user);
            // A chart owned by a different user, which the listing for user must leave out.
            var others = LocalData.Chart(other);
            // The listing filters on the UserId column, so the test first confirms that column
            // exists in t_rs_thinkingchart.
            Assert.True(service.CheckColumnExists("t_rs_thinkingchart", "UserId"));

            var ids = service.GetAllChartByUserId(user).Select(c => c.Id).ToList();
            Assert.Contains(first.Id, ids);
            Assert.Contains(second.Id, ids);
            Assert.DoesNotContain(others.Id, ids);

            // RemaneChart is the interface's own spelling; it changes the chart's Name.
            service.RemaneChart(first.Id, "renamed");
            Assert.True(service.UpdateIsTopState(first.Id, true));
            // UpdateFileState works on diagram ids. It reports true when it moves the chart to
            // state 1, and false on the repeat call, when the chart is already at state 1.
            Assert.True(service.UpdateFileState(new List<string> { first.DiagramId }, 1));
            Assert.False(service.UpdateFileState(new List<string> { first.DiagramId }, 1));
            // A single read-back shows all three edits: the name, the pin and the archived state.
            var listed = service.GetAllChartByUserId(user).Single(c => c.Id == first.Id);
            Assert.Equal(("renamed", true, 1), (listed.Name, listed.IsTop, listed.State));

            // Deletion takes the master chart id that GetMasterChartId resolves from the chart id.
            // After it, the chart is gone from the listing and GetOpenChartDto returns null.
            service.DeleteMasterChart(service.GetMasterChartId(first.Id));
            Assert.DoesNotContain(service.GetAllChartByUserId(user), c => c.Id == first.Id);
            Assert.Null(service.GetOpenChartDto(first.Id));
        }

        [Fact]
        public void VersionsOfAReleasedTargetShowAsOneChartWithItsReleasesAndRoles()
        {
            string user = LocalData.NewId(), target = LocalData.NewId();
            var v1 = LocalData.Chart(user);
            var v2 = LocalData.Chart(user);
            foreach (var version in new[] { v1, v2 })
            {
                // Each release links one version's DiagramId to the same target MasterDiagramId,
                // so v1 and v2 become two releases of one target.
                service.AddRelease(new ThinkingMapRelease { Id = LocalData.NewId(), DiagramId = version.DiagramId, MasterDiagramId = target, MasterName = "target", CreateTime = DateTime.Now, UserId = user });
            }
            // Grants the user the GeneralUser role on the target, which comes back later in the
            // open DTO's Roles.
            service.SynchSynergyRole(new List<SynergyRoleDto> { new SynergyRoleDto { MasterDiagramId = target, SynergyUserId = user, Role = (int)SynergyRoleType.GeneralUser } });
            // Stamps v1 as opened, which makes it the latest-opened version of the target.
            service.UpdateOpenTime(v1.Id);

            // The user's listing folds both versions into a single entry whose DiagramId is the
            // target, not either version's own diagram id.
            Assert.Equal(target, service.GetAllChartByUserId(user).Single(c => c.UserId == user).DiagramId);
            // GetMasterChartId maps a version's chart id to the target it was released into.
            Assert.Equal(target, service.GetMasterChartId(v2.Id));
            Assert.Equal(2, service.GetMapReleases(target).Count);
            // GetLatelyOpenChartDto picks v1, the version whose open time was stamped. It carries
            // the target as MasterId, along with the single role and a release of that target.
            var open = service.GetLatelyOpenChartDto(target);
            Assert.Equal((v1.Id, target, user), (open.Id, open.MasterId, open.Roles.Single().SynergyUserId));
            Assert.Equal(target, open.MapRelease.MasterDiagramId);
        }

        [Fact]
        public void RemindersOfAScheduleAreSyncedReadBackAndHiddenOnceReminded()
        {
            string user = LocalData.NewId(), machine = LocalData.NewId();
            var schedule = new ScheduleDto { Id = LocalData.NewId(), Name = "meet", StartDate = DateTime.Today };
            // The service is told the signed-in user before the schedule is synced.
            service.SetLoginUserInfo(user);
            service.SynchSchedule(new List<ScheduleDto> { schedule });
            // Every reminder is tied to the schedule through ObjectId and differs from the others
            // only in its time and id.
            RemindTimeDto Remind(DateTime at) => new RemindTimeDto { Id = LocalData.NewId(), ObjectId = schedule.Id, ObjectType = 2, ActionStatus = 1, RemindTime = at };
            var soon = Remind(DateTime.Now.AddHours(1));
            var old = Remind(DateTime.Now.AddDays(-5));

            // SynchRemindTimes compares the given list with what is stored for these schedules and
            // returns one operation for each change, so two new reminders come back as two 新增
            // entries.
            var synced = service.SynchRemindTimes(user, machine, new List<string> { schedule.Id }, new List<RemindTimeDto> { soon, old });
            Assert.All(synced, r => Assert.Equal((sbyte)RemindTimeOperateEnum.新增, r.RemindTimeOperationEnum));
            // Both reminders are stored, whether read by schedule id or through the schedule's own
            // DTO.
            Assert.Equal(2, service.GetRemindTimeDataBySchedule(user, machine, new List<string> { schedule.Id }).Count);
            Assert.Equal(2, service.GetScheduleDtoByScheduleId(schedule.Id).RemindTimeDtos.Count);
            // Reminders before the window (three days back) are not read for scheduling.
            Assert.Equal(new[] { soon.Id }, service.GetRemindTimeDataByUserId(user, machine, DateTime.Now.AddDays(-3)).Select(r => r.Id));

            // Marking soon as reminded drops it from the scheduling read even though it lies
            // inside the window, while a read by local id still shows the flag.
            service.AlreadyReminded(soon.Id, user, DateTime.Now);
            Assert.Empty(service.GetRemindTimeDataByUserId(user, machine, DateTime.Now.AddDays(-3)));
            Assert.True(service.GetRemindTimeDataByLocalRId(user, machine, soon.Id).AlreadyReminded);

            // Moving the time makes it due again; leaving a reminder out deletes it.
            soon.RemindTime = soon.RemindTime.AddHours(1);
            // Resyncing with only soon, now moved one hour later, returns 修改 for soon and then 删除
            // for old, in that order. The move also makes soon due again.
            var resynced = service.SynchRemindTimes(user, machine, new List<string> { schedule.Id }, new List<RemindTimeDto> { soon });
            Assert.Equal(new[] { RemindTimeOperateEnum.修改, RemindTimeOperateEnum.删除 }, resynced.Select(r => (RemindTimeOperateEnum)r.RemindTimeOperationEnum));
            // With the window starting now, soon is returned alone, because it is about two hours
            // ahead (now plus one hour, moved one more hour).
            Assert.Single(service.GetRemindTimeDataByUserId(user, machine, DateTime.Now));

            // Syncing the schedule as deleted removes its reminders from the scheduling read.
            schedule.IsDeleted = true;
            service.SynchSchedule(new List<ScheduleDto> { schedule });
            Assert.Empty(service.GetRemindTimeDataByUserId(user, machine, DateTime.Now));
        }

        [Fact]
        public void ScheduleQueueAndUserSettingsAreKeptPerUser()
        {
            string user = LocalData.NewId();
            var queued = new[] { LocalData.NewId(), LocalData.NewId() };
            foreach (var id in queued)
            {
                service.AddScheduleQueue(new ScheduleOperationQueueDto { Id = id, UserId = user, ScheduleJson = "{}", ModifyTime = DateTime.Now });
            }
            // Removing one queue entry by id leaves only the other for that user.
            service.RemoveScheduleQueue(queued[0]);
            Assert.Equal(new[] { queued[1] }, service.GetScheduleQueues(user).Select(q => q.Id));

            service.SaveUserSetting(new UserSettingDto { Id = LocalData.NewId(), Userid = user, Key = "view", Value = "week" });
            // A second save with the same user and key but a new Id replaces the value, so the
            // read returns "month".
            service.SaveUserSetting(new UserSettingDto { Id = LocalData.NewId(), Userid = user, Key = "view", Value = "month" });
            Assert.Equal("month", service.GetUserSetting("view", user).Value);
            // Settings belong to one user: the same key read for another user id gives null.
            Assert.Null(service.GetUserSetting("view", LocalData.NewId()));
        }
    }
}
