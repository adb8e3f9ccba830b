/*
 * Runs one shared synchronization manager for the signed-in user. Person, schedule and
 * collaboration-version models are cached in one concurrent dictionary keyed by SyncId. People and
 * versions are merged in place there, so bound views keep the same object. Init must run first: it
 * creates the upload queue, starts the release-writing loop and a background upload thread, and
 * creates the heartbeat timer, which SetSyncDateStart and SetSyncDateSuspend then start and stop.
 * Each heartbeat asks the cloud for change times and pulls only what is newer than the stored sync
 * times, which Clear resets at sign-out.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.LogService.LogLocal;
using EvroNix.DataSynchronization.Model;
using RelationshipDepict.Dto;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvroNix.Web.Contract;

namespace EvroNix.DataSynchronization
{
    /// <summary>
    /// 同步管理：同步缓存（人员、事项、协作版本，按 SyncId）、心跳（好友、版本、授权、事项的云端变更）、
    /// 版本下载与写入循环、事项上传队列。
    /// </summary>
    public partial class SynchManage
    {
        /// <summary>
        /// Created when the type is first used; every caller shares this one instance and its
        /// caches.
        /// </summary>
        private static readonly SynchManage _Instance = new SynchManage();
        public static SynchManage Instance => _Instance;

        /// <summary>
        /// 心跳间隔
        /// </summary>
        public static TimeSpan HeartBeatInterval { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>
        /// 未完成下载记录的有效期，过期后不再重试
        /// </summary>
        private static readonly TimeSpan OverTimeStamp = TimeSpan.FromDays(7);

        /// <summary>
        /// One map holds every model kind, so a person and a schedule with the same SyncId would
        /// replace each other. The concurrent dictionary lets the timer thread and UI callers use
        /// it at the same time.
        /// </summary>
        private readonly ConcurrentDictionary<string, ISyncModelBase> syncDatas = new ConcurrentDictionary<string, ISyncModelBase>();
        private readonly ConcurrentDictionary<string, Dictionary<string, ISyncModelBase>> dictMasterRole = new ConcurrentDictionary<string, Dictionary<string, ISyncModelBase>>();

        /// <summary>
        /// 已下载待写入的版本，由 BackgroudSyncRelease 依次写入；ResetEvent 通知其有新数据
        /// </summary>
        private readonly Queue<WaitSyncRelease> waitSyncReleases = new Queue<WaitSyncRelease>();
        private readonly AutoResetEvent ResetEvent = new AutoResetEvent(false);

        /// <summary>
        /// 版本 Id -> 已为之排队写入的用户
        /// </summary>
        private readonly Dictionary<string, List<string>> complete = new Dictionary<string, List<string>>();

        /// <summary>
        /// 通过邀请加入、下载完成后要打开的目标
        /// </summary>
        private readonly List<string> JoinWaitDown = new List<string>();

        /// <summary>
        /// 处理云端推送（授权、事项）时互斥；初始为有信号
        /// </summary>
        private readonly AutoResetEvent msgConsumeEvent = new AutoResetEvent(true);

        /// <summary>
        /// Wakes the upload thread. It resets automatically, so several Set calls before the thread
        /// wakes collapse into one pass, and that pass drains the whole queue anyway.
        /// </summary>
        private readonly AutoResetEvent scheduleConsumeEvent = new AutoResetEvent(false);

        /// <summary>
        /// 新版本提示的处理方等待它，直到下一次版本检查结束（没有新的要提示）
        /// </summary>
        public AutoResetEvent VersionUpdateEvent { get; } = new AutoResetEvent(false);

        /// <summary>
        /// 待上传云端的事项操作；Init 之前为 null，此时事项只改本地
        /// </summary>
        public ConcurrentQueue<ScheduleOperationQueue> ScheduleConsumeQueue { get; private set; }

        /// <summary>
        /// 已拉取到的云端变更时间；Self 为自己上传得到的时间
        /// </summary>
        public DateTime? ScheduleSnycDateTime { get; private set; }
        public DateTime? ScheduleSnycSelfDateTime { get; private set; }
        public DateTime? TargetAuthSnycDateTime { get; private set; }
        public DateTime? TargetAuthSnycSelfDateTime { get; private set; }
        public DateTime? ReleaseSnycDateTime { get; private set; }
        public DateTime? ReleaseSnycSelfDateTime { get; private set; }
        /// <summary>
        /// 好友数据已同步到的时间
        /// </summary>
        public DateTime? UserSnycDateTime { get; private set; }

        private readonly object initLock = new object();
        private readonly object heartBeatLock = new object();
        private Timer heartBeatTimer;
        /// <summary>
        /// The newest version already announced, so each version is prompted at most once while
        /// this instance lives.
        /// </summary>
        private string notifiedVersion;

        /// <summary>
        /// Signed in means there is a current user with a non-blank access token. HeartBeat,
        /// SynchLocalUsers and the upload path all check this.
        /// </summary>
        public static bool IsSignedIn => SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken);

        #region 启动、暂停、清理
        /// <summary>
        /// 启动版本写入循环、事项上传消费者与心跳定时器（只做一次）；已登录时开始心跳
        /// </summary>
        public void Init()
        {
            // The null check on ScheduleConsumeQueue inside the lock makes the start-up steps run
            // once, even when Init is called again or from several threads. Clear later replaces
            // the queue but never sets it back to null.
            lock (initLock)
            {
                if (ScheduleConsumeQueue == null)
                {
                    ScheduleConsumeQueue = new ConcurrentQueue<ScheduleOperationQueue>();
                    BackgroudSyncRelease();
                    new Thread(ScheduleConsumeLoop) { IsBackground = true, Name = "ScheduleConsume" }.Start();
                    // A Timer built with only a callback has an infinite due time, so no heartbeat
                    // runs until SetSyncDateStart.
                    heartBeatTimer = new Timer(t => HeartBeat());
                    MessageEventBus.Instance.Subscribe(MessageTokens.ReleaseComplete, ReleaseCompleteRefresh);
                }
            }
            // This sits outside the lock and runs on every call, so calling Init again after
            // signing in restarts the heartbeat.
            if (IsSignedIn)
            {
                SetSyncDateStart();
            }
        }

        /// <summary>
        /// 立即心跳一次，之后按 HeartBeatInterval 继续
        /// </summary>
        public void SetSyncDateStart()
        {
            // A zero due time fires the first heartbeat at once on a pool thread. Before Init the
            // timer is null and nothing happens.
            heartBeatTimer?.Change(TimeSpan.Zero, HeartBeatInterval);
        }

        public void SetSyncDateSuspend()
        {
            // An infinite due time and period stop further ticks; a heartbeat that is already
            // running still finishes.
            heartBeatTimer?.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// 注销时清空缓存、内存队列与同步时间；本地库中未上传的事项操作留给该用户下次登录
        /// </summary>
        public void Clear()
        {
            syncDatas.Clear();
            ClearMasterRoleData();
            lock (complete)
            {
                complete.Clear();
            }
            JoinWaitDown.Clear();
            // The queue is replaced only after Init has run, so calling Clear before Init does not
            // turn uploads on. A drain that already took the old queue keeps its reference to it.
            if (ScheduleConsumeQueue != null)
            {
                ScheduleConsumeQueue = new ConcurrentQueue<ScheduleOperationQueue>();
            }
            // Null sync times make the next heartbeat treat every cloud change time as newer, so
            // the next user pulls everything again.
            ScheduleSnycDateTime = ScheduleSnycSelfDateTime = TargetAuthSnycDateTime = TargetAuthSnycSelfDateTime = null;
            ReleaseSnycDateTime = ReleaseSnycSelfDateTime = UserSnycDateTime = null;
            TargetClear();
        }
        #endregion

        #region 同步缓存
        /// <summary>
        /// 放入缓存。已有同 SyncId 的人员或协作版本时在原对象上更新（界面绑定着它），事项则换成新的
        /// </summary>
        public void DataSync(ISyncModelBase model)
        {
            // A null model or an empty SyncId is dropped without notice.
            if (string.IsNullOrEmpty(model?.SyncId))
            {
                return;
            }
            // The update factory can run more than once when threads race on one key. Merge only
            // copies fields, so a repeat ends in the same state.
            syncDatas.AddOrUpdate(model.SyncId, model, (id, old) => Merge(old, model));
        }

        private static ISyncModelBase Merge(ISyncModelBase old, ISyncModelBase model)
        {
            if (ReferenceEquals(old, model))
            {
                return old;
            }
            // Null fields in the update keep the cached values; for example, an update with only
            // NikeName set leaves Phone and ModifyTime alone. Avatar, tag and online state are
            // never taken from the update.
            if (old is SyncUserModel user && model is SyncUserModel update)
            {
                user.Phone = update.Phone ?? user.Phone;
                user.NikeName = update.NikeName ?? user.NikeName;
                user.ModifyTime = update.ModifyTime ?? user.ModifyTime;
                return user;
            }
            if (old is SyncSnergyModel snergy && model is SyncSnergyModel snergyUpdate)
            {
                snergy.MasterDiagramId = snergyUpdate.MasterDiagramId ?? snergy.MasterDiagramId;
                // Unread is copied even when it is 0, so a new version model always sets the
                // count.
                snergy.Unread = snergyUpdate.Unread;
                return snergy;
            }
            // A schedule is replaced by the new object. If the new one has no cloud Id yet, it
            // takes the old one, so the link to the cloud copy survives a local rebuild of the
            // model.
            if (old is SyncScheduleModel oldSchedule && model is SyncScheduleModel schedule && string.IsNullOrEmpty(schedule.CloudScheduleId))
            {
                schedule.CloudScheduleId = oldSchedule.CloudScheduleId;
            }
            return model;
        }

        /// <summary>
        /// 缓存中的数据，没有时为 null。调用方按需要的类型取用（SyncUserModel、SyncScheduleModel ...），故为 dynamic
        /// </summary>
        public dynamic FindBySyncId(string syncId)
        {
            // ConcurrentDictionary throws on a null key, so null is handled before the lookup.
            if (syncId != null && syncDatas.TryGetValue(syncId, out ISyncModelBase model))
            {
                return model;
            }
            return null;
        }

        /// <summary>
        /// 缓存中类型为 T 的数据；syncIds 为 null 时全部，否则只取这些 Id 中有的
        /// </summary>
        public List<T> GetSyncDatas<T>(List<string> syncIds) where T : class, ISyncModelBase
        {
            if (syncIds == null)
            {
                return syncDatas.Values.OfType<T>().ToList();
            }
            // Casting to object first turns the dynamic result back into a static value so OfType
            // can filter it. Unknown Ids and other types drop out, and the order of syncIds is
            // kept, duplicates included.
            return syncIds.Select(t => (object)FindBySyncId(t)).OfType<T>().ToList();
        }

        /// <summary>
        /// 事项放入缓存，并通知事项列表按 Id 增量刷新
        /// </summary>
        public void ScheduleDataSync(List<ISyncModelBase> models)
        {
            foreach (var model in models)
            {
                DataSync(model);
            }
            // Published only after all models are cached, carrying their SyncIds, so listeners
            // that read the cache see every item.
            MessageEventBus.Instance.Publish(MessageTokens.ScheduleListRefresh, this, new MessageEventArgs()
            {
                Argument = models.Select(t => t.SyncId).ToList()
            });
        }

        /// <summary>
        /// 按本地或云端 Id 找事项，缓存中没有时读本地库；找不到或已删除时为 null
        /// </summary>
        public SyncScheduleModel FindScheduleById(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            // Looks up the local SyncId first, then scans the cached schedules for a matching
            // cloud Id.
            SyncScheduleModel model = FindBySyncId(id) as SyncScheduleModel
                ?? GetSyncDatas<SyncScheduleModel>(null).FirstOrDefault(t => t.CloudScheduleId == id);
            if (model == null)
            {
                // Falls back to the local store. With no proxy the result is null; a row that is
                // found gets cached, so the next lookup stays in memory.
                ScheduleDto dto = ThinkingMapServiceProxy.Instance?.GetScheduleDtoByScheduleId(id);
                if (dto == null)
                {
                    return null;
                }
                model = new SyncScheduleModel(dto);
                DataSync(model);
            }
            // Deleted schedules stay in the cache but are hidden from callers.
            return model.IsDeleted ? null : model;
        }

        /// <summary>
        /// 节点上的事项：未删除的优先，其次最近修改的
        /// </summary>
        public SyncScheduleModel FindScheduleByNodeId(string nodeId)
        {
            if (string.IsNullOrEmpty(nodeId))
            {
                return null;
            }
            // OrderBy on a bool puts false first, so any schedule that is not deleted wins. Among
            // equals, the newest ModifyTime comes first, or LocalModifyTime when ModifyTime is
            // missing.
            return GetSyncDatas<SyncScheduleModel>(null).Where(t => t.NodeId == nodeId)
                .OrderBy(t => t.IsDeleted).ThenByDescending(t => t.ModifyTime ?? t.LocalModifyTime).FirstOrDefault();
        }

        /// <summary>
        /// 登录后：把当前用户在本地库中的事项放入缓存
        /// </summary>
        public void SynchLocalSchedules()
        {
            if (SystemContext.User == null)
            {
                return;
            }
            List<ScheduleDto> dtos = ThinkingMapServiceProxy.Instance.GetSchedulesByUserId(SystemContext.User.UserID);
            ScheduleDataSync(dtos.Select(t => (ISyncModelBase)new SyncScheduleModel(t)).ToList());
        }

        /// <summary>
        /// 登录后：同步好友，并取来本地目标的参与人及事项参与人的资料
        /// </summary>
        public void SynchLocalUsers()
        {
            if (!IsSignedIn)
            {
                return;
            }
            SynchronSvcFriends(null);
            var proxy = ThinkingMapServiceProxy.Instance;
            // Ids come from collaboration roles and from the participants of schedules already
            // cached, so running SynchLocalSchedules first widens the set. Empty Ids and
            // duplicates are filtered later in SynchronUserInfos.
            var userIds = proxy.GetSynergyRoleByUserId(SystemContext.User.UserID).Select(t => t.SynergyUserId)
                .Concat(GetSyncDatas<SyncScheduleModel>(null).SelectMany(t => t.Participants ?? new List<ScheduleParticipantDto>()).Select(t => t.UserId));
            SynchronUserInfos(userIds.ToList());
        }

        /// <summary>
        /// 取缓存中还没有名字的人员的资料与头像
        /// </summary>
        public void SynchronUserInfos(List<string> userIds)
        {
            // A person counts as known once the cache holds a SyncUserModel with a non-empty
            // DisplayName. The remaining Ids, deduplicated, are fetched.
            List<string> ids = userIds.Where(id => !string.IsNullOrEmpty(id) && string.IsNullOrEmpty((FindBySyncId(id) as SyncUserModel)?.DisplayName)).Distinct().ToList();
            if (ids.Count == 0)
            {
                return;
            }
            SynchronUsers(ids);
            // A null picture result is treated as empty, and pictures for people still not cached
            // are skipped.
            foreach (FriendPicDto pic in GetUserPicInfo(ids) ?? new List<FriendPicDto>())
            {
                (FindBySyncId(pic.AccountId) as SyncUserModel)?.SetPicValue(pic);
            }
        }

        public Task SyncFriendAloneAsync()
        {
            // Runs the full friend sync on the thread pool; the returned task faults if that sync
            // throws.
            return Task.Run(() => SynchronSvcFriends(null));
        }
        #endregion

        #region 心跳
        /// <summary>
        /// 一次心跳：取云端各类数据的变更时间，比已拉取到的新的就拉取（好友、人员在线与资料、版本、授权、事项），
        /// 并提示须强制升级的新版本（可选的新版本由工具栏的版本提示给出）。上一次心跳未完时跳过。
        /// </summary>
        public void HeartBeat()
        {
            // Ticks from the timer can overlap. TryEnter does not wait, so a tick that arrives
            // during a heartbeat is dropped, not queued.
            if (!Monitor.TryEnter(heartBeatLock))
            {
                return;
            }
            try
            {
                if (!IsSignedIn)
                {
                    return;
                }
                string userId = SystemContext.User.UserID;
                // Every cached person is sent, not only friends, so the reply can report online
                // state and info times for all of them.
                List<string> friendIds = GetSyncDatas<SyncUserModel>(null).Select(t => t.SyncId).ToList();
                List<string> targetIds = ThinkingMapServiceProxy.Instance.GetSynergyRoleByUserId(userId).Select(t => t.MasterDiagramId).Distinct().ToList();
                UserHeartBeatResultDto state = GetUserState(friendIds, targetIds);
                // With no reply, all sync times stay unchanged and the next heartbeat asks again
                // from the same point.
                if (state == null)
                {
                    return;
                }
                SyncUserStates(state.BrainUserStateModelList);
                // Friends are pulled with the cloud time, and UserSnycDateTime moves forward only
                // after that call returns.
                if (IsNewer(state.FriendModifyTime, UserSnycDateTime))
                {
                    SynchronSvcFriends(state.FriendModifyTime);
                    UserSnycDateTime = state.FriendModifyTime;
                }
                if (IsNewer(state.VersionModifyTime, ReleaseSnycDateTime))
                {
                    // The query runs from the last synced time (DateTime.MinValue on the first
                    // sync) to one second after the cloud change time; for example, 10:00:05
                    // becomes 10:00:06.
                    DownLoadReleases(GetModifyDataTargetIds(ReleaseSnycDateTime ?? DateTime.MinValue, state.VersionModifyTime.Value.AddSeconds(1)));
                    // Stored after the download call returns. If that call throws, the catch skips
                    // this step and the next heartbeat queries the same window.
                    SetReleaseSnycDateTime(state.VersionModifyTime.Value, userId, false);
                }
                if (IsNewer(state.AuthorityModifyTime, TargetAuthSnycDateTime))
                {
                    List<string> authTargetIds = GetModifyAuthTargetIds(TargetAuthSnycDateTime ?? DateTime.MinValue, state.AuthorityModifyTime.Value.AddSeconds(1));
                    if (authTargetIds.Count > 0)
                    {
                        AuthSync(authTargetIds);
                    }
                    // Stored even when no targets came back, so an empty window is not queried
                    // again.
                    SetTargetAuthSnycDateTime(state.AuthorityModifyTime.Value, userId, false);
                }
                SyncScheduleInfo(state, null);
                CheckUpgrade(state.ProductInfoDto);
            }
            catch (Exception ex)
            {
                LogLocalFactory.LogError("心跳同步出错", ex);
            }
            finally
            {
                Monitor.Exit(heartBeatLock);
            }
        }

        private static bool IsNewer(DateTime? cloudTime, DateTime? syncedTime)
        {
            // True when the cloud gives a time and nothing was synced yet, or when the cloud time
            // is strictly later. Cloud 10:00 against synced 10:00 gives false, and a null cloud
            // time always gives false.
            return cloudTime.HasValue && (!syncedTime.HasValue || cloudTime.Value > syncedTime.Value);
        }

        /// <summary>
        /// 人员在线状态；资料有更新的重新拉取
        /// </summary>
        private void SyncUserStates(List<BrainUserStateDto> states)
        {
            if (states == null || states.Count == 0)
            {
                return;
            }
            // Changes are collected across all people, so at most one reorder message goes out per
            // heartbeat.
            bool onlineChanged = false;
            var stale = new List<BrainUserStateDto>();
            foreach (BrainUserStateDto state in states)
            {
                // States for people who are not cached are ignored.
                if (FindBySyncId(state.AccountId) is SyncUserModel user)
                {
                    onlineChanged |= user.SetOnlineState(state.IsUserLogin);
                    if (user.IsNeedUpdateInfo(state.UserInfoModifyTime))
                    {
                        stale.Add(state);
                    }
                }
            }
            if (stale.Count > 0)
            {
                SynchronUsers(stale.Select(t => t.AccountId).ToList());
                // ModifyTime is recorded only after SynchronUsers returns, so a fetch that throws
                // leaves these people marked stale for the next heartbeat.
                stale.ForEach(t => ((SyncUserModel)FindBySyncId(t.AccountId)).ModifyTime = t.UserInfoModifyTime);
            }
            if (onlineChanged)
            {
                MessageEventBus.Instance.Publish(MessageTokens.ReOrderFriendOnlineEvent, this, new MessageEventArgs());
            }
        }

        private void CheckUpgrade(EvroNix.Web.Contract.ProductInfo info)
        {
            Version installed = SystemContext.Product?.InstalledVersion;
            // No forced prompt when: there is no info, the installed version is unknown, this
            // version was already announced, the newest version can't be parsed or isn't newer,
            // the force version can't be parsed, or the installed version is already past it.
            // Installed 2.1, newest 2.3, force 2.2 prompts; an installed version equal to the
            // force version still prompts; force 2.0 does not.
            if (info == null || installed == null || info.NewestVersion == notifiedVersion
                || !Version.TryParse(info.NewestVersion, out Version newest) || newest <= installed
                || !Version.TryParse(info.ForceVersion, out Version force) || installed > force)
            {
                VersionUpdateEvent.Set();
                return;
            }
            // Recorded before publishing, so the next heartbeat does not prompt again even while
            // the handler is still waiting.
            notifiedVersion = info.NewestVersion;
            // 处理方会一直等到 VersionUpdateEvent，不占用心跳
            Task.Run(() => MessageEventBus.Instance.Publish(MessageTokens.AppUpgrade, this, new MessageEventArgs()
            {
                Argument = new UpgradeInfoModel { VerNow = installed.ToString(), VerUpgrade = info.NewestVersion, UpgradeContent = info.NewestDetail }
            }));
        }

        /// <summary>
        /// A self change only records the time of the user's own upload. A cloud time at or after
        /// that self time clears it: self 10:02 with cloud 10:05 clears it, while cloud 10:01 keeps
        /// it. A null self time compares false and stays null.
        /// </summary>
        public void SetReleaseSnycDateTime(DateTime releaseSnycDateTime, string userId, bool selfChange)
        {
            if (selfChange)
            {
                ReleaseSnycSelfDateTime = releaseSnycDateTime;
                return;
            }
            ReleaseSnycDateTime = releaseSnycDateTime;
            if (ReleaseSnycSelfDateTime <= releaseSnycDateTime)
            {
                ReleaseSnycSelfDateTime = null;
            }
        }
        #endregion

        #region 事项上传队列
        private void ScheduleConsumeLoop()
        {
            // WaitOne blocks this background thread until a Set. An exception in one pass is
            // logged, and the thread then waits for the next signal; the loop itself never exits.
            while (scheduleConsumeEvent.WaitOne())
            {
                try
                {
                    DrainScheduleQueue();
                }
                catch (Exception ex)
                {
                    LogLocalFactory.LogError("事项上传出错", ex);
                }
            }
        }

        /// <summary>
        /// 按入队顺序上传。一条未被云端接受（断网、服务拒绝）就停下：它和其后的都留在队列与本地库中，
        /// 等下一次信号（新的改动、登录、网络恢复）再试。
        /// </summary>
        private void DrainScheduleQueue()
        {
            // The property is read once, so a Clear during the drain does not switch queues
            // midway.
            ConcurrentQueue<ScheduleOperationQueue> queue = ScheduleConsumeQueue;
            // Peek, upload, then dequeue: an item leaves the queue only after ScheduleConsume
            // reports success, and the loop also stops once the user signs out.
            while (queue != null && IsSignedIn && queue.TryPeek(out ScheduleOperationQueue item))
            {
                if (!ScheduleConsume(item.Id, item.Schedule, item.OperationEnum))
                {
                    return;
                }
                queue.TryDequeue(out _);
            }
        }

        /// <summary>
        /// 登录或网络恢复时：把本地库中该用户还未上传的事项操作补进队列并开始上传
        /// </summary>
        public void UploadUnSyncedSchedules(bool isNetWorkReConnected, UserStatueExecuteEnum changedEnum)
        {
            ConcurrentQueue<ScheduleOperationQueue> queue = ScheduleConsumeQueue;
            // Only a network reconnect or a Login state change reloads the queue; any other change
            // returns without touching it.
            if (queue == null || !IsSignedIn || (!isNetWorkReConnected && changedEnum != UserStatueExecuteEnum.Login))
            {
                return;
            }
            // Ids already in memory are skipped, so an operation held both in memory and in the
            // store is queued once.
            HashSet<string> queued = new HashSet<string>(queue.Select(t => t.Id));
            foreach (ScheduleOperationQueueDto row in ThinkingMapServiceProxy.Instance.GetScheduleQueues(SystemContext.User.UserID))
            {
                if (!queued.Contains(row.Id))
                {
                    // Each stored row holds the whole operation as JSON. The row Id replaces any
                    // Id in the JSON, so it matches the Ids used in the check above.
                    var item = Newtonsoft.Json.JsonConvert.DeserializeObject<ScheduleOperationQueue>(row.ScheduleJson);
                    item.Id = row.Id;
                    queue.Enqueue(item);
                }
            }
            // Signals even when nothing was added, so items left over from an earlier failed pass
            // are tried again.
            scheduleConsumeEvent.Set();
        }
        #endregion
    }
}
