/*
 * Turns stored reminder times into Quartz jobs and, when a job fires, shows a reminder message for
 * its schedule. RemindTimeQuartzManager is a lazily created singleton. Sign-in and data-refresh
 * events call Start, which drops every tracked job and schedules the user's reminders again, while
 * bus events for a changed or deleted schedule rebuild or drop only that schedule's jobs. The
 * shared cDic maps each job's GUID key to its schedule ID. For a schedule reminder, a fired
 * RemindTimeQuartz builds the text, publishes it and marks the reminder done, then drops its own
 * key.
 */
using Miverio.IA.Client.Common;
using Quartz;
using Quartz.Impl;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace EvroNix.Quartz
{
    /// <summary>
    /// Quartz job for one reminder; it keeps no state, and every value it needs travels in the
    /// trigger's JobDataMap, which ScheduleJob writes.
    /// </summary>
    public class RemindTimeQuartz : IJob
    {
        public Task Execute(IJobExecutionContext context)
        {
            // The work runs on a thread-pool task, and Execute returns that task, so Quartz sees
            // the job finish only after the lookups, the alert and the key removal.
            return Task.Run(() =>
            {
                var userId = context.Trigger.JobDataMap.GetString("userId");
                var machineCode = context.Trigger.JobDataMap.GetString("machineCode");
                var remindTimeId = context.Trigger.JobDataMap.GetString("remindTimeId");
                // Minutes left until the item starts or ends, worked out when the job was
                // scheduled late (-1 when that moment had already passed); 0 for jobs scheduled at
                // their exact remind time.
                var delayTime = context.Trigger.JobDataMap.GetIntValue("delayTime");
                // The reminder is looked up again at fire time, so one that was removed or marked
                // done after scheduling is skipped; these early returns leave the job key in cDic.
                RemindTimeDto remindTimeDto = ThinkingMapServiceProxy.Instance.GetRemindTimeDataByLocalRId(userId, machineCode, remindTimeId);
                if (remindTimeDto == null)
                {
                    return;
                }
                if (remindTimeDto.AlreadyReminded)
                {
                    return;
                }
                // Only ObjectType 2, a schedule, produces a message; 1 and any other value go
                // straight on to the key removal.
                switch (remindTimeDto.ObjectType)
                {
                    case 1:
                        break;
                    case 2:
                        ScheduleAlert(userId, remindTimeDto, delayTime);
                        break;
                    default:
                        break;
                }
                // RemindJobKey also deletes the job from the scheduler; this line runs even when
                // ScheduleAlert gave up without publishing.
                RemindTimeQuartzManager.Instance.RemoveJobKey(context.Trigger.JobKey.Name);
            });
        }

        /// <summary>
        /// Builds and publishes the reminder text for one schedule. delayMin is the trigger's
        /// value: for status 1 and 2 it gives the minutes left, and 0 means they are taken from the
        /// reminder's own DelayTime.
        /// </summary>
        private void ScheduleAlert(string userId, RemindTimeDto remindTimeDto, int delayMin)
        {
            ScheduleDto scheduleDto = null;
            int num = 0;
            // Tries the schedule lookup up to three times, sleeping 100 ms after the first and
            // second misses; after the third miss the method returns without publishing or marking
            // the reminder done.
            while (true)
            {
                num++;
                scheduleDto = ThinkingMapServiceProxy.Instance.GetScheduleDtoByScheduleId(remindTimeDto.ObjectId);
                if (scheduleDto != null && !string.IsNullOrEmpty(scheduleDto.Id))
                {
                    break;
                }
                if (num == 3)
                {
                    return;
                }
                Thread.Sleep(100);
            }
            MessageRemindTimeModel messageRemindTimeModel = new MessageRemindTimeModel
            {
                CreateTime = remindTimeDto.CreateTime,
                ScheduleId = remindTimeDto.ObjectId,
                DataState = 3,
                MsgState = 0
            };
            // str is the start or end word chosen by ActionStatus, and tsrStr is the formatted
            // time for statuses 3 to 5; a status outside 1 to 5 leaves str empty and takes the
            // minutes path below.
            string str = "";
            DateTime? one = null;
            string tsrStr = null;
            switch (remindTimeDto.ActionStatus)
            {
                case 1:
                    str = "开始";
                    break;
                case 2:
                    str = "截止";
                    break;
                // Status 3 formats the start moment. OneDate is read first, and when StartDate
                // also has a value it overwrites both one and tsrStr, so StartDate wins. With a
                // StartTime the text is month-day plus hour:minute, otherwise month-day only.
                case 3:
                    {
                        str = "开始";
                        if (scheduleDto.OneDate.HasValue)
                        {
                            one = scheduleDto.OneDate.Value.Date;
                            if (scheduleDto.StartTime.HasValue)
                            {
                                one = one.Value.Add(scheduleDto.StartTime.Value);
                                tsrStr = one.Value.ToString("MM-dd HH:mm");
                            }
                            else
                            {
                                tsrStr = one.Value.ToString("MM-dd");
                            }
                        }
                        if (scheduleDto.StartDate.HasValue)
                        {
                            one = scheduleDto.StartDate.Value.Date;
                            if (scheduleDto.StartTime.HasValue)
                            {
                                one = one.Value.Add(scheduleDto.StartTime.Value);
                                tsrStr = one.Value.ToString("MM-dd HH:mm");
                            }
                            else
                            {
                                tsrStr = one.Value.ToString("MM-dd");
                            }
                        }
                        break;
                    }
                // Status 4 mirrors status 3 with EndDate and EndTime; EndDate again overrides
                // OneDate when both are set.
                case 4:
                    {
                        str = "截止";
                        if (scheduleDto.OneDate.HasValue)
                        {
                            one = scheduleDto.OneDate.Value.Date;
                            if (scheduleDto.EndTime.HasValue)
                            {
                                one = one.Value.Add(scheduleDto.EndTime.Value);
                                tsrStr = one.Value.ToString("MM-dd HH:mm");
                            }
                            else
                            {
                                tsrStr = one.Value.ToString("MM-dd");
                            }
                        }
                        if (scheduleDto.EndDate.HasValue)
                        {
                            one = scheduleDto.EndDate.Value.Date;
                            if (scheduleDto.EndTime.HasValue)
                            {
                                one = one.Value.Add(scheduleDto.EndTime.Value);
                                tsrStr = one.Value.ToString("MM-dd HH:mm");
                            }
                            else
                            {
                                tsrStr = one.Value.ToString("MM-dd");
                            }
                        }
                        break;
                    }
                // Status 5 reads only OneDate and StartTime; without OneDate, tsrStr stays null.
                case 5:
                    {
                        str = "开始";
                        if (scheduleDto.OneDate.HasValue)
                        {
                            one = scheduleDto.OneDate.Value.Date;
                            if (scheduleDto.StartTime.HasValue)
                            {
                                one = one.Value.Add(scheduleDto.StartTime.Value);
                                tsrStr = one.Value.ToString("MM-dd HH:mm");
                            }
                            else
                            {
                                tsrStr = one.Value.ToString("MM-dd");
                            }
                        }
                        break;
                    }
            }
            messageRemindTimeModel.ScheduleName = scheduleDto.Name;
            // Statuses 3 to 5 show an absolute time; when no date was found, the text is just the
            // name and the word.
            if (remindTimeDto.ActionStatus == 3 || remindTimeDto.ActionStatus == 4 || remindTimeDto.ActionStatus == 5)
            {
                if (!string.IsNullOrEmpty(tsrStr))
                {
                    messageRemindTimeModel.Msg = "【" + scheduleDto.Name + "】" + tsrStr + str;
                    messageRemindTimeModel.RemindMsg = tsrStr + str;
                }
                else
                {
                    messageRemindTimeModel.Msg = "【" + scheduleDto.Name + "】" + str;
                    messageRemindTimeModel.RemindMsg = str;
                }
            }
            else
            {
                // A trigger value of 0 comes from jobs fired at their remind time, so the minutes
                // come from the reminder's DelayTime ticks, truncated: 9,000,000,000 ticks gives
                // 15, and 90 seconds gives 1.
                if (delayMin == 0)
                {
                    delayMin = (int)TimeSpan.FromTicks(remindTimeDto.DelayTime).TotalMinutes;
                }
                // Still 0, or below 0 when the moment had already passed at scheduling, means the
                // moment itself has come, so the text says it has already started or ended.
                if (delayMin <= 0)
                {
                    messageRemindTimeModel.Msg = "【" + scheduleDto.Name + "】已经" + str;
                    messageRemindTimeModel.RemindMsg = str;
                }
                else
                {
                    // For example, 15 minutes and a schedule named Review give 【Review】15分钟之后
                    // followed by the start or end word.
                    messageRemindTimeModel.Msg = string.Format("【{0}】{1}分钟之后{2}", scheduleDto.Name, delayMin, str);
                    messageRemindTimeModel.RemindMsg = string.Format("{0}分钟之后{1}", delayMin, str);
                }
            }
            MessageEventArgs messageEventArgs = new MessageEventArgs
            {
                Argument = messageRemindTimeModel
            };
            // Publishes with a null sender. AlreadyReminded runs after the publish call returns
            // and is stamped with local time, so later lookups in Execute and ScheduleJob skip
            // this reminder.
            MessageEventBus.Instance.Publish(MessageTokens.ShowMessageAlterEvent, null, messageEventArgs);
            ThinkingMapServiceProxy.Instance.AlreadyReminded(remindTimeDto.Id, userId, DateTime.Now);
        }
    }
    /// <summary>
    /// Owns the Quartz scheduler and the map of live reminder jobs, and keeps them in step with
    /// schedule changes and user data events.
    /// </summary>
    public class RemindTimeQuartzManager
    {
        private static RemindTimeQuartzManager _Instance;
        /// <summary>
        /// Lock object used only for the double-checked creation of _Instance.
        /// </summary>
        private static object obj = new object();
        /// <summary>
        /// Set by a refresh or sync event in its else branch; CheckStart clears it and calls Start
        /// once.
        /// </summary>
        private bool IsNeedStart = false;
        private IScheduler _scheduler;
        public static RemindTimeQuartzManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    lock (obj)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new RemindTimeQuartzManager();
                        }
                    }
                }
                return _Instance;
            }
        }
        /// <summary>
        /// Maps each scheduled job's GUID key to the ObjectId of its reminder, the schedule ID;
        /// RemoveJobKey deletes only jobs whose key is in this map.
        /// </summary>
        private System.Collections.Concurrent.ConcurrentDictionary<string, string> cDic = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();
        /// <summary>
        /// The handlers are subscribed in the constructor, so they are live from the first read of
        /// Instance.
        /// </summary>
        public RemindTimeQuartzManager()
        {
            MessageEventBus.Instance.Subscribe(MessageTokens.RemindTimeChanged, new MessageEventHandler(RemindTimeChanged));
            MessageEventBus.Instance.Subscribe(MessageTokens.RemindTimeDeleted, new MessageEventHandler(RemindTimeDelete));
            SystemContext.AppDataChangedEvent += SystemContext_AppDataChangedEvent;
        }

        public async void PreLoad()
        {
        }

        private void SystemContext_AppDataChangedEvent(UserStatueExecuteEnum obj)
        {
            switch (obj)
            {
                case UserStatueExecuteEnum.Login:
                    // Each sign-in schedules the reminders stored for the user.
                    Start();
                    break;
                case UserStatueExecuteEnum.RefreshData:
                    // Reading scheduler goes through the lazy getter, which creates the scheduler
                    // when none exists yet.
                    if (scheduler != null)
                    {
                        Start();
                    }
                    else
                    {
                        IsNeedStart = true;
                    }
                    break;
                case UserStatueExecuteEnum.LocalSyncData:
                    if (scheduler != null)
                    {
                        Start();
                    }
                    else
                    {
                        IsNeedStart = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Created on first read from a default StdSchedulerFactory, blocking on the async
        /// GetScheduler; it is not started here, because ScheduleJob starts it.
        /// </summary>
        private IScheduler scheduler
        {
            get
            {
                if (_scheduler == null)
                {
                    StdSchedulerFactory factory = new StdSchedulerFactory();
                    _scheduler = factory.GetScheduler().Result;
                }
                return _scheduler;
            }
        }
        /// <summary>
        /// Runs ResumeSchedule on the caller's thread; the ScheduleJob it reaches is async void, so
        /// Start returns before every job is added.
        /// </summary>
        public async void Start()
        {
            ResumeSchedule();
        }
        public void CheckStart()
        {
            if (IsNeedStart)
            {
                IsNeedStart = false;
                Start();
            }
        }

        /// <summary>
        /// Rebuilds one schedule's jobs. A schedule that is missing, deleted or has no ID only has
        /// its jobs dropped. Otherwise its reminder times are fetched, its old jobs dropped and the
        /// new ones scheduled, so old jobs are gone before new ones are added.
        /// </summary>
        public void InsertOrUpdateScheduleRemindJob(string scheduleId)
        {
            var scheduleDto = ThinkingMapServiceProxy.Instance.GetScheduleDtoByScheduleId(scheduleId);
            if (scheduleDto == null || scheduleDto.IsDeleted || string.IsNullOrEmpty(scheduleDto.Id))
            {
                DeleteScheduleRemindJob(new List<string> { scheduleId });
                return;
            }
            List<RemindTimeDto> remindTimes = ThinkingMapServiceProxy.Instance.GetRemindTimeDataBySchedule(SystemContext.User.UserID, SystemContext.MachineCode, new List<string> { scheduleId });
            DeleteScheduleRemindJob(new List<string> { scheduleId });
            ScheduleJob(remindTimes);
        }
        /// <summary>
        /// Uses the same order for many schedules, but without the check for missing or deleted
        /// schedules.
        /// </summary>
        public void InsertOrUpdateScheduleRemindJob(List<string> scheduleIds)
        {
            List<RemindTimeDto> remindTimes = ThinkingMapServiceProxy.Instance.GetRemindTimeDataBySchedule(SystemContext.User.UserID, SystemContext.MachineCode, scheduleIds);
            DeleteScheduleRemindJob(scheduleIds);
            ScheduleJob(remindTimes);
        }
        public void DeleteScheduleRemindJob(List<string> scheduleIds)
        {
            // Matches on the value, the schedule ID, and copies the matches with ToList before
            // removing them, because RemoveJobKey changes cDic.
            foreach (var item in cDic.Where(t => scheduleIds.Contains(t.Value)).ToList())
            {
                RemoveJobKey(item.Key);
            }
        }

        /// <summary>
        /// Full reload: every tracked job is removed, then the current user's reminders are fetched
        /// with a cutoff three days before now. A null result schedules nothing.
        /// </summary>
        public void ResumeSchedule()
        {
            foreach (var item in cDic.Keys.ToList())
            {
                RemoveJobKey(item);
            }
            var remindTimes = ThinkingMapServiceProxy.Instance.GetRemindTimeDataByUserId(SystemContext.User.UserID, SystemContext.MachineCode, DateTime.Now.Subtract(new TimeSpan(3, 0, 0, 0)));
            if (remindTimes == null)
            {
                return;
            }
            ScheduleJob(remindTimes);
        }
        /// <summary>
        /// Creates one job per reminder that is not yet done and is at most seven days past. Each
        /// job gets a new GUID key and a trigger that carries the user ID, machine code, local
        /// reminder ID and a delay value. The key goes into cDic after the job is added, and the
        /// scheduler is started after the loop.
        /// </summary>
        private async void ScheduleJob(List<RemindTimeDto> remindTimes)
        {
            #region 计划任务
            var jobDescription = "事项时间提醒";
            foreach (var remindTime in remindTimes)
            {
                if (remindTime.AlreadyReminded)
                {
                    continue;
                }
                if (DateTime.Now.Subtract(remindTime.RemindTime) > TimeSpan.FromDays(7))
                {
                    continue;
                }

                // Zero when RemindTime is now or past, otherwise the time left; only zero versus
                // non-zero is used below.
                var delayTime = GetTimingTime(remindTime.RemindTime);

                var jobId = Guid.NewGuid().ToString();

                var jobKey = new JobKey(jobId);
                // Due or overdue reminders fire at once and carry a precomputed minute value in
                // delayTime.
                if (delayTime == TimeSpan.Zero)
                {
                    int delayMin = 0;
                    if (remindTime.ActionStatus == 1 || remindTime.ActionStatus == 2)
                    {
                        // Status 1 and 2 count the minutes to the start or end, which is
                        // RemindTime plus DelayTime ticks. Example: a RemindTime 10 minutes ago
                        // with a 30-minute DelayTime leaves 20; a moment 5 minutes past gives -1.
                        var startTime = remindTime.RemindTime;
                        startTime = startTime.AddTicks(remindTime.DelayTime);
                        var del = startTime.Subtract(DateTime.Now);
                        // Negative or partial minutes go to -1, so a moment already past reads as
                        // "already started or ended".
                        delayMin = (int)del.TotalMinutes <= 0 ? -1 : (int)del.TotalMinutes;
                    }
                    // This branch runs only when RemindTime is not after now, so del is never
                    // positive and statuses 3 to 5 always get 0.
                    if (remindTime.ActionStatus == 3 || remindTime.ActionStatus == 4 || remindTime.ActionStatus == 5)
                    {
                        var startTime = remindTime.RemindTime;
                        var del = startTime.Subtract(DateTime.Now);
                        delayMin = (int)del.TotalMinutes <= 0 ? 0 : (int)del.TotalMinutes;
                    }
                    var jobDetail = JobBuilder.Create<RemindTimeQuartz>().WithIdentity(jobKey).WithDescription(jobDescription).Build();
                    var trigger = TriggerBuilder.Create().UsingJobData("userId", SystemContext.User.UserID).UsingJobData("machineCode", SystemContext.MachineCode).UsingJobData("remindTimeId", remindTime.LocalRemindId).UsingJobData("delayTime", delayMin).StartNow().Build();
                    await scheduler.ScheduleJob(jobDetail, trigger);
                    cDic.TryAdd(jobId, remindTime.ObjectId);
                    continue;
                }
                else
                {
                    var jobDetail = JobBuilder.Create<RemindTimeQuartz>().WithIdentity(jobKey).WithDescription(jobDescription).Build();
                    // Future reminders fire at RemindTime with delayTime 0, so for status 1 and 2
                    // ScheduleAlert takes the minutes from DelayTime.
                    var trigger = TriggerBuilder.Create().UsingJobData("userId", SystemContext.User.UserID).UsingJobData("machineCode", SystemContext.MachineCode).UsingJobData("remindTimeId", remindTime.LocalRemindId).UsingJobData("delayTime", 0).StartAt(remindTime.RemindTime).Build();
                    await scheduler.ScheduleJob(jobDetail, trigger);
                    cDic.TryAdd(jobId, remindTime.ObjectId);
                    continue;
                }
            }
            await scheduler.Start();
            #endregion
        }

        /// <summary>
        /// Removes the key from cDic and, only if it was there, deletes the job with that key from
        /// the scheduler; unknown keys do nothing, and exceptions are logged rather than thrown.
        /// </summary>
        public void RemoveJobKey(string key)
        {
            if (cDic.TryRemove(key, out var schId))
            {
                try
                {
                    var jobId = new JobKey(key);
                    // Blocks on the async existence check; the task returned by DeleteJob is not
                    // awaited.
                    if (scheduler.CheckExists(jobId).Result)
                    {
                        scheduler.DeleteJob(jobId);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex, "移除时间提醒任务异常");
                }
            }
        }
        /// <summary>
        /// 判断提醒时间是否已经过了，或者是过了设置的延后时间
        /// </summary>
        /// <param name="remindTime"></param>
        /// <param name="delayTime"></param>
        /// <returns></returns>
        public bool JudgeInTimeRemind(DateTime remindTime, TimeSpan delayTime)
        {
            // False once remindTime plus delayTime lies before now: a reminder at 10:00 with a
            // 15-minute delay is false at 10:20 and true at 10:10.
            if (remindTime.Add(delayTime) < DateTime.Now)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 判断时间差在效验范围之内，超过范围无效
        /// </summary>
        /// <param name="remindTime"></param>
        /// <param name="timeRange"></param>
        public bool JudgeEffectiveRemind(DateTime remindTime, TimeSpan timeRange)
        {
            // Uses the absolute distance, so past and future count alike, and a distance equal to
            // the range counts as outside: with a 60-second range, 30 seconds either side is true
            // and exactly 60 is false.
            var totalSec = Math.Abs(remindTime.Subtract(DateTime.Now).TotalSeconds);
            if (timeRange.TotalSeconds <= totalSec)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 获取下一个时间定时提醒的时间
        /// </summary>
        /// <param name="deadLine"></param>
        /// <returns></returns>
        public TimeSpan GetTimingTime(DateTime deadLine)
        {
            // Example: a 10:30 deadline read at 10:00 gives 30 minutes; at 10:30 or later it gives
            // zero.
            DateTime now = DateTime.Now;//系统当前时间
            if (now >= deadLine)
            {
                return TimeSpan.Zero;
            }
            return deadLine.Subtract(now);
        }

        #region MessageEvent
        /// <summary>
        /// Only events of type schedule act. Their argument may be one schedule ID or a list of
        /// them, and any other argument is ignored; node events return at once.
        /// </summary>
        private async void RemindTimeDelete(object sender, MessageEventArgs args)
        {
            if (args.EventType == "schedule")
            {
                if (args.Argument != null)
                {
                    if (args.Argument is string && args.Argument is string scheduleId)
                    {
                        DeleteScheduleRemindJob(new List<string> { scheduleId });
                    }
                }
                if (args.Argument != null)
                {
                    if (args.Argument is List<string> && args.Argument is List<string> scheduleIds)
                    {
                        DeleteScheduleRemindJob(scheduleIds);
                    }
                }
                return;
            }
            if (args.EventType == "node")
            {
                return;
            }
        }
        /// <summary>
        /// Uses the same dispatch as RemindTimeDelete, but rebuilds the matching schedules' jobs
        /// instead of only dropping them.
        /// </summary>
        private async void RemindTimeChanged(object sender, MessageEventArgs args)
        {
            if (args.EventType == "schedule")
            {
                if (args.Argument != null)
                {
                    if (args.Argument is string && args.Argument is string scheduleId)
                    {
                        InsertOrUpdateScheduleRemindJob(scheduleId);
                    }
                }
                if (args.Argument != null)
                {
                    if (args.Argument is List<string> && args.Argument is List<string> scheduleIds)
                    {
                        InsertOrUpdateScheduleRemindJob(scheduleIds);
                    }
                }
                return;
            }
            if (args.EventType == "node")
            {
                return;
            }
        }
        #endregion
    }
}
