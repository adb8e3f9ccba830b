/*
 * Checks the reminder scheduling that RemindTimeQuartzManager.ResumeSchedule starts. Reminders for
 * a fresh user and machine code are written to the local database. The manager is resumed, and
 * then the alerts on ShowMessageAlterEvent and the triggers left in Quartz are inspected. The
 * first test covers due, later and stale reminders. The second covers a reminder whose delay
 * places the item's start in the past. Both set SystemContext.User and MachineCode, which is why
 * the class is in the "SystemContext.User" collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvroNix.Quartz;
using Miverio.IA.Client.Common;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Matchers;
using RelationshipDepict.Dto;
using Xunit;

namespace RelationshipDepict.Tests
{
    [Collection("SystemContext.User")]
    public class QuartzTests
    {
        [Fact]
        public void DueRemindersFromTheDatabaseAreScheduledAndAlertedOnce()
        {
            var service = LocalData.Service;
            string user = LocalData.NewId();
            // The reminders below are stored under this user and machine code, which SystemContext
            // now reports.
            SystemContext.User = new AppUserInfo { UserID = user };
            SystemContext.MachineCode = LocalData.NewId();
            var schedule = new ScheduleDto { Id = LocalData.NewId(), Name = "review" };
            service.SynchSchedule(new List<ScheduleDto> { schedule });
            RemindTimeDto Remind(DateTime at) => new RemindTimeDto { Id = LocalData.NewId(), ObjectId = schedule.Id, ObjectType = 2, ActionStatus = 1, RemindTime = at };
            // Three cases: due one minute ago, later in one hour, and stale five days back.
            var due = Remind(DateTime.Now.AddMinutes(-1));
            var later = Remind(DateTime.Now.AddHours(1));
            var stale = Remind(DateTime.Now.AddDays(-5));
            service.SynchRemindTimes(user, SystemContext.MachineCode, new List<string> { schedule.Id }, new List<RemindTimeDto> { due, later, stale });
            var alerts = new List<MessageRemindTimeModel>();
            MessageEventHandler onAlert = (sender, args) => { if (args.Argument is MessageRemindTimeModel m) alerts.Add(m); };
            MessageEventBus.Instance.Subscribe(MessageTokens.ShowMessageAlterEvent, onAlert);
            try
            {
                // On a default-configured factory, GetScheduler returns the named default
                // scheduler from Quartz's repository, which lets the test inspect jobs scheduled
                // elsewhere in the process with that configuration.
                var scheduler = new StdSchedulerFactory().GetScheduler().Result;
                // Pending collects the remindTimeId stored in each trigger's data map, across all
                // job groups.
                IEnumerable<string> Pending() => scheduler.GetJobKeys(GroupMatcher<JobKey>.AnyGroup()).Result
                    .SelectMany(k => scheduler.GetTriggersOfJob(k).Result).Select(t => t.JobDataMap.GetString("remindTimeId")).ToList();
                bool Reminded() => service.GetRemindTimeDataByLocalRId(user, SystemContext.MachineCode, due.Id).AlreadyReminded;

                RemindTimeQuartzManager.Instance.ResumeSchedule();
                // The result of Eventually is not asserted here, so the assertions below report
                // which condition failed.
                Cloud.Eventually(() => Reminded() && Pending().SequenceEqual(new[] { later.Id }));

                // The due reminder was alerted and marked; the later one waits; the stale one (five
                // days back) was never scheduled.
                Assert.True(Reminded());
                // One alert only, holding the schedule name in the literal checked and pointing at
                // the schedule's id.
                Assert.Equal(("【review】已经开始", schedule.Id), (alerts.Single().Msg, alerts.Single().ScheduleId));
                Assert.Equal(new[] { later.Id }, Pending());
            }
            finally
            {
                MessageEventBus.Instance.UnSubscribe(MessageTokens.ShowMessageAlterEvent, onAlert);
            }
        }

        /// <summary>
        /// A reminder 30 minutes before a start that passed 10 minutes ago, loaded late (at sign-in).
        /// </summary>
        [Fact]
        public void AReminderLoadedAfterItsItemStartedSaysItHasStarted()
        {
            var service = LocalData.Service;
            string user = LocalData.NewId();
            SystemContext.User = new AppUserInfo { UserID = user };
            SystemContext.MachineCode = LocalData.NewId();
            var schedule = new ScheduleDto { Id = LocalData.NewId(), Name = "standup" };
            service.SynchSchedule(new List<ScheduleDto> { schedule });
            // The remind time is 40 minutes ago and DelayTime is 30 minutes in ticks, so the start
            // is 40 − 30 = 10 minutes ago.
            var late = new RemindTimeDto { Id = LocalData.NewId(), ObjectId = schedule.Id, ObjectType = 2, ActionStatus = 1, RemindTime = DateTime.Now.AddMinutes(-40), DelayTime = TimeSpan.FromMinutes(30).Ticks };
            service.SynchRemindTimes(user, SystemContext.MachineCode, new List<string> { schedule.Id }, new List<RemindTimeDto> { late });
            var alerts = new List<MessageRemindTimeModel>();
            // The list is locked because the handler can run on a scheduler thread while the test
            // polls it.
            MessageEventHandler onAlert = (sender, args) => { if (args.Argument is MessageRemindTimeModel m) lock (alerts) alerts.Add(m); };
            MessageEventBus.Instance.Subscribe(MessageTokens.ShowMessageAlterEvent, onAlert);
            try
            {
                RemindTimeQuartzManager.Instance.ResumeSchedule();

                Assert.True(Cloud.Eventually(() => { lock (alerts) return alerts.Count > 0; }));
                // A reminder loaded after its start gives the "has started" form of the message
                // for the schedule name.
                Assert.Equal("【standup】已经开始", alerts.Single().Msg);
            }
            finally
            {
                MessageEventBus.Instance.UnSubscribe(MessageTokens.ShowMessageAlterEvent, onAlert);
            }
        }
    }
}
