/*
 * Loads schedule records from the local sync store, keeps those the current user created or takes
 * part in that are accepted and started, and shows them as a tree of group nodes with schedule
 * nodes under them. A full refresh rebuilds the whole list on a background task. An incremental
 * refresh, sent over the message bus with a list of ids, patches the list and then the tree on the
 * UI thread. Both kinds of refresh take the same lock. Each rebuild runs the viewpoint filter,
 * then the time filter, then the hide-finished filter, then grouping and sorting. A left panel
 * shows to-do, distributed and per-target counts, and the hide-finished and time-filter choices
 * are saved through ScheduleManage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.LogService.LogLocal;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls;
using EvroNix.Schedules.ReadOnly;
using EvroNix.Schedules.ReadOnly.Model;
using EvroNix.Schedules.ReadOnly.Util;
using EvroNix.DataSynchronization;
using EvroNix.Web.Contract;

namespace EvroNix.Schedules.View
{
    /// <summary>
    /// Registers this view model against SchedulePageView for navigation. The registration
    /// attribute defines what the null and true arguments mean.
    /// </summary>
    [RegisterViewModelUrl(typeof(SchedulePageView), null, true)]
    public class SchedulePageViewModel : HViewModelBase
    {
        /// <summary>
        /// Set by the BrainMapStateChanged message. InitStationaryContent reads it and clears it,
        /// so a brain-map change causes one full refresh the next time the page settles.
        /// </summary>
        private bool hasBrainMapStateChanged = false;
        #region 参数
        #region 左侧

        /// <summary>
        /// Captured by TreeViewLoadedCommand. AddScheduleView clears its SelectedItem, so the tree
        /// must have raised its loaded event before an incremental add reaches that step.
        /// </summary>
        private Telerik.Windows.Controls.RadTreeView treeView;
        /// <summary>
        /// 今日页头隐藏可见
        /// </summary>
        private Visibility _TodayHeaderVisibility;
        /// <summary>
        /// 事项列表显示
        /// </summary>
        private bool _IsScheduleListShow;
        /// <summary>
        /// 事项规划显示
        /// </summary>
        private bool _IsScheduleProgrammeShow;
        /// <summary>
        /// 日历视图显示
        /// </summary>
        private bool _IsScheduleCalendarShow;
        /// <summary>
        /// 是否显示添加事项按钮
        /// </summary>
        private bool _IsShowAddSchedule;
        /// <summary>
        /// 全部事项数量
        /// </summary>
        private int _AllScheduleCount;
        /// <summary>
        /// 今日事项数量
        /// </summary>
        private int _TodayScheduleCount;
        /// <summary>
        /// 最近3天数量
        /// </summary>
        private int _ThreeScheduleCount;
        /// <summary>
        /// 最近7天事项数量
        /// </summary>
        private int _SevenScheduleCount;
        /// <summary>
        /// 当前所有的事项
        /// </summary>
        public List<SyncScheduleModel> AllScheduleList { get; private set; }
        /// <summary>
        /// 当前月
        /// </summary>
        private string currentMonth;
        /// <summary>
        /// 隐藏已完成
        /// </summary>
        private bool _IsHideFinish;
        /// <summary>
        /// 已完成分组
        /// </summary>
        private ScheduleNode GroupDone;
        /// <summary>
        /// 已中止分组
        /// </summary>
        private ScheduleNode GroupAbort;
        /// <summary>
        /// 进行中分组
        /// </summary>
        private ScheduleNode GroupDoing;
        /// <summary>
        /// 已延期分组
        /// </summary>
        private ScheduleNode GroupDelay;
        /// <summary>
        /// 无时间分组
        /// </summary>
        private ScheduleNode GroupNoTime;
        /// <summary>
        /// 是否保存时间筛选
        /// </summary>
        public bool HasSaveTimeFilter { get; set; } = true;
        #endregion
        #region 右侧TreeView


        /// <summary>
        /// Top-level group nodes that the tree binds to. Groups replaces the whole collection,
        /// while the incremental view updates insert and remove nodes in place.
        /// </summary>
        private ObservableCollection<ScheduleNode> _ScheduleNodeList = new ObservableCollection<ScheduleNode>();
        /// <summary>
        /// Taken once when the object is built and changed only through CurrentDate. CurrentMonth
        /// derives its text from this value.
        /// </summary>
        DateTime currentDate = DateTime.Now.Date;
        /// <summary>
        /// The constructor sets Today and GetSetting then applies the saved value, so this initial
        /// All is overwritten before the page is used.
        /// </summary>
        private ScheduleTimeFilterEnum _TimeFilterEnum = ScheduleTimeFilterEnum.All;
        #endregion
        #endregion

        #region 属性
        /// <summary>
        /// 是否是今日页头可见
        /// </summary>
        public Visibility TodayHeaderVisibility
        {
            get { return _TodayHeaderVisibility; }
            set
            {
                _TodayHeaderVisibility = value;
                RaisePropertyChanged(nameof(TodayHeaderVisibility));
            }
        }


        public bool IsScheduleListShow
        {
            get
            {
                return _IsScheduleListShow;
            }

            set
            {
                _IsScheduleListShow = value;
                OnPropertyChanged("IsScheduleListShow");
            }
        }


        public bool IsScheduleProgrammeShow
        {
            get
            {
                return _IsScheduleProgrammeShow;
            }

            set
            {
                _IsScheduleProgrammeShow = value;
                OnPropertyChanged("IsScheduleProgrammeShow");
            }
        }

        public bool IsScheduleCalendarShow
        {
            get
            {
                return _IsScheduleCalendarShow;
            }

            set
            {
                _IsScheduleCalendarShow = value;
                OnPropertyChanged("IsScheduleCalendarShow");
            }
        }



        public bool IsShowAddSchedule
        {
            get
            {
                return _IsShowAddSchedule;
            }

            set
            {
                _IsShowAddSchedule = value;
                RaisePropertyChanged("IsShowAddSchedule");
            }
        }


        public int AllScheduleCount
        {
            get
            {
                return _AllScheduleCount;
            }

            set
            {
                _AllScheduleCount = value;
                OnPropertyChanged(nameof(AllScheduleCount));
                // AllScheduleCountStr is computed from the count, so it is raised here as well.
                // Without it the label would keep the old number.
                OnPropertyChanged(nameof(AllScheduleCountStr));
            }
        }

        public string AllScheduleCountStr
        {
            // A count of 5 gives the label "全部事项 • 5". The other three labels below follow the
            // same pattern with their own prefix.
            get { return string.Format(@"全部事项 • {0}", AllScheduleCount); }
        }
        public int TodayScheduleCount
        {
            get
            {
                return _TodayScheduleCount;
            }

            set
            {
                _TodayScheduleCount = value;
                OnPropertyChanged(nameof(TodayScheduleCount));
                // The text label is raised together with the count, for the same reason as the
                // all-items label.
                OnPropertyChanged(nameof(TodayScheduleCountStr));
            }
        }

        public string TodayScheduleCountStr
        {
            get { return string.Format(@"今日事项 • {0}", TodayScheduleCount); }
        }

        public int ThreeScheduleCount
        {
            get
            {
                return _ThreeScheduleCount;
            }

            set
            {
                _ThreeScheduleCount = value;
                OnPropertyChanged(nameof(ThreeScheduleCount));
                OnPropertyChanged(nameof(ThreeScheduleCountStr));
            }
        }

        public string ThreeScheduleCountStr
        {
            get { return string.Format(@"最近3天 • {0}", ThreeScheduleCount); }
        }

        public int SevenScheduleCount
        {
            get
            {
                return _SevenScheduleCount;
            }

            set
            {
                _SevenScheduleCount = value;
                OnPropertyChanged(nameof(SevenScheduleCount));
                OnPropertyChanged(nameof(SevenScheduleCountStr));
            }
        }

        public string SevenScheduleCountStr
        {
            get { return string.Format(@"最近7天 • {0}", SevenScheduleCount); }
        }

        /// <summary>
        /// Gets or sets 事项集合
        /// </summary>
        public ObservableCollection<ScheduleNode> ScheduleNodeList
        {
            get { return _ScheduleNodeList; }
            set
            {
                _ScheduleNodeList = value;
                OnPropertyChanged(nameof(ScheduleNodeList));
            }
        }

        /// <summary>
        /// 当前月
        /// </summary>
        public string CurrentMonth
        {
            get
            {
                // The getter always builds the text from CurrentDate. A date in March gives "3月".
                // The CurrentDate setter raises this property, so the month label follows date
                // changes.
                return $"{CurrentDate.Month}月";
            }
            set
            {
                currentMonth = value;
                OnPropertyChanged(nameof(CurrentMonth));
            }
        }

        //当前日期
        public DateTime CurrentDate
        {
            get
            {
                return currentDate;
            }

            set
            {
                currentDate = value;
                OnPropertyChanged(nameof(CurrentDate));
                OnPropertyChanged(nameof(CurrentMonth));
            }
        }

        /// <summary>
        /// 隐藏已完成
        /// </summary>
        public bool IsHideFinish
        {
            get
            {
                return _IsHideFinish;
            }

            set
            {
                _IsHideFinish = value;
                OnPropertyChanged(nameof(IsHideFinish));
                // The tree is refiltered at once. During construction AllScheduleList is still
                // null, so SeeHandle returns null and Groups leaves the tree as it is.
                ScheduleFilterHandle();
                // Stored as "True" or "False" by bool.ToString. GetSetting reads this back with
                // bool.TryParse.
                ScheduleManage.SaveSetting(SettingKeys.ScheduleHideFinish, IsHideFinish.ToString());
            }
        }

        /// <summary>
        /// 时间筛选
        /// </summary>
        public ScheduleTimeFilterEnum TimeFilterEnum
        {
            get
            {
                return _TimeFilterEnum;
            }

            set
            {
                _TimeFilterEnum = value;
                // Only raises the change. Callers that change the filter must call
                // ScheduleFilterHandle themselves, as TimeFilterChangeCommandExecute does.
                OnPropertyChanged(nameof(TimeFilterEnum));
            }
        }


        /// <summary>
        /// 时间筛选切换命令
        /// </summary>
        public ICommand TimeFilterChangeCommand { get; set; }

        /// <summary>
        /// 视角切换命令
        /// </summary>
        public ICommand SeeCommand { get; set; }

        /// <summary>
        /// 目标切换命令
        /// </summary>
        public ICommand SeeTagertRelCommand { get; set; }
        /// <summary>
        /// 切换列表命令
        /// </summary>
        public ICommand TabListChangeCommand { get; set; }

        /// <summary>
        /// TreeView加载好命令
        /// </summary>
        public ICommand TreeViewLoadedCommand { get; set; }

        /// <summary>
        /// 选中的目标ids
        /// </summary>
        public List<string> SelectedMasterIds { get; set; } = new List<string>();
        #endregion

        #region 事件
        /// <summary>
        /// 构造方法
        /// </summary>
        public SchedulePageViewModel()
        {
            // Creates the left-panel commands before the remaining commands and before the message
            // subscriptions.
            InitLeftPanel();
            MessageEventBus.Instance.Subscribe(MessageTokens.BrainMapStateChanged, BrainMapStateChangedHandle);
            MessageEventBus.Instance.Subscribe(MessageTokens.ScheduleListRefresh, ScheduleListRefreshHandle);
            // Full refreshes and data clearing are driven by app-wide data events as well as by
            // the message bus.
            SystemContext.AppDataChangedEvent += SystemContext_AppDataChangedEvent;
            // Through the SeeEnum setter this also shows the add button, because the calendar flag
            // is still false at this point.
            SeeEnum = ScheduleSeeEnum.ScheduleToDo;
            TimeFilterEnum = ScheduleTimeFilterEnum.Today;
            TimeFilterChangeCommand = new HCommand(TimeFilterChangeCommandExecute);
            TabListChangeCommand = new HCommand(TabListChangeCommandExecute);
            SeeCommand = new HCommand(SeeCommandExecute);
            SeeTagertRelCommand = new HCommand(SeeTagertRelCommandExecute);
            TreeViewLoadedCommand = new HCommand(TreeViewLoadedCommandExecute);
            // Runs last so that the saved settings override the Today default set above. Setting
            // IsHideFinish here also writes that setting back and runs a filter pass, which has no
            // data yet.
            GetSetting();
        }

        /// <summary>
        /// Only records that a change happened. The refresh is deferred to InitStationaryContent.
        /// </summary>
        private void BrainMapStateChangedHandle(object sender, MessageEventArgs args)
        {
            hasBrainMapStateChanged = true;
        }


        private void SystemContext_AppDataChangedEvent(UserStatueExecuteEnum obj)
        {
            switch (obj)
            {
                // A target alignment sync reloads the whole list in the background.
                case UserStatueExecuteEnum.SyncTargetAlignData:
                    RefreshScheduleList();
                    break;
                case UserStatueExecuteEnum.ClearLocalData:
                    // With the list set to null, the filter commands, the incremental handler and
                    // SeeHandle all return early until the next full refresh.
                    AllScheduleList = null;
                    break;
            }
        }

        /// <summary>
        /// RefreshScheduleList checks this and returns at once if it is set. Because the
        /// incremental handler sets it too, a full refresh requested while either kind is running
        /// is dropped rather than queued.
        /// </summary>
        private bool Refreshing { get; set; }
        /// <summary>
        /// Both background tasks take this lock, so only one of them builds and assigns
        /// AllScheduleList at a time.
        /// </summary>
        private readonly object refreshLock = new object();

        public override void Initialized()
        {
            base.Initialized();
            // Passes the integer 0, which TabListChangeCommandExecute parses from its text to
            // select the list tab.
            TabListChangeCommand.Execute(0);
            // Starts the first full load. Until it finishes, AllScheduleList stays null and the
            // filter commands do nothing.
            RefreshScheduleList();
        }

        public override void InitStationaryContent()
        {
            base.InitStationaryContent();
            // Refreshes only when a brain-map change was seen since the last time. The flag is
            // then cleared, whether or not a refresh ran.
            if (hasBrainMapStateChanged)
                RefreshScheduleList();
            hasBrainMapStateChanged = false;
        }

        private void TreeViewLoadedCommandExecute(object obj)
        {
            // Expects the routed event arguments of the tree's loaded event. Any other argument,
            // or a source that is not a RadTreeView, leaves the stored tree unchanged.
            RoutedEventArgs routedEventArgs = obj as RoutedEventArgs;
            if (routedEventArgs != null)
            {
                RadTreeView radTreeView = routedEventArgs.Source as RadTreeView;
                if (radTreeView != null)
                {
                    treeView = radTreeView;
                }
            }
        }

        /// <summary>
        /// 时间筛选切换命令执行方法
        /// </summary>
        /// <param name="obj"></param>
        public void TimeFilterChangeCommandExecute(Object obj)
        {
            // With no data loaded, the selected item is neither applied nor saved.
            if (AllScheduleList == null)
                return;
            System.Windows.Controls.ComboBoxItem comboBoxItem = obj as System.Windows.Controls.ComboBoxItem;
            if (comboBoxItem != null)
            {
                Stopwatch sw = Stopwatch.StartNew();

                // The item's Tag must be integer text. It is cast straight to the enum. A value
                // with no matching case reaches Filter's default branch, which keeps only undated
                // items and done or aborted items changed today.
                int filter = int.Parse(comboBoxItem.Tag.ToString());
                TimeFilterEnum = (ScheduleTimeFilterEnum)filter;
                ScheduleFilterHandle();

                sw.Stop();

                // HasSaveTimeFilter defaults to true. When it is false, the choice lasts only for
                // this session.
                if (HasSaveTimeFilter)
                {
                    ScheduleManage.SaveSetting(SettingKeys.ScheduleTimeFilter, TimeFilterEnum.ToString());
                }
                // The elapsed time covers only the filter and the tree rebuild, because the
                // stopwatch stops before the setting is saved.
                LogLocalFactory.LogInfo($"TimeFilterChangeCommandExecute :{sw.ElapsedMilliseconds}");
            }
        }

        /// <summary>
        /// 刷新事项列表
        /// </summary>
        public void RefreshScheduleList()
        {
            // The check and the set are two separate steps on the caller's thread.
            if (Refreshing) return;
            Refreshing = true;

            // Reading, filtering and building the tree run on a thread-pool thread. The count
            // properties and ScheduleNodeList are assigned from that thread too.
            Task.Run(() =>
            {
                try
                {
                    // With no logged-in user nothing is loaded. The finally block still clears
                    // Refreshing.
                    if (SystemContext.User?.UserID == null)
                        return;
                    lock (refreshLock)
                    {
                    Stopwatch sw = Stopwatch.StartNew();

                    List<SyncScheduleModel> allschedules = new List<SyncScheduleModel>();

                    #region 新数据
                    // Called with null rather than an id list, as the full-load counterpart of the
                    // id-based call in SyncSchedules.
                    var data = SynchManage.Instance.GetSyncDatas<SyncScheduleModel>(null);
                    foreach (var model in data)
                    {
                        if (!model.IsDeleted)
                        {
                            // Someone else's record is kept only if one of its participant entries
                            // has the current user as Creator or as UserId.
                            if (model.Creator != SystemContext.User?.UserID)
                            {
                                if (!model.Participants.Exists(T => T.Creator == SystemContext.User?.UserID || T.UserId == SystemContext.User?.UserID))
                                    continue;
                            }
                            // Records not yet accepted, or still in the NotStart state, are never
                            // listed.
                            if (model != null && model.HasAccept && model.State != (int)ScheduleStates.NotStart)
                            {
                                // The group is recomputed on every load because the overdue group
                                // depends on the current time. For example, a deadline of 09:00
                                // today moves a record from 进行中 to 已延期 once 09:00 has passed.
                                SetScheduleGroupName(model);//有时间过期这个属性要变化
                                SetScheduleGroupSortTime(model);
                                allschedules.Add(model);
                            }
                        }
                    }
                    #endregion

                    // The order below matters. Filter and GroupSort need the state-change times.
                    // Statistics fills AllTargetRelations, which ConverterScheduleVMs uses for
                    // CanJump. So both must run before ScheduleFilterHandle.
                    AllScheduleList = allschedules;
                    SetStateChangedTime(AllScheduleList);//设置进行中修改时间
                    Statistics();
                    ScheduleFilterHandle();

                    sw.Stop();
                    LogLocalFactory.LogInfo($"重新刷新首页事项列表全量数据耗时{sw.ElapsedMilliseconds}");
                    }
                }
                catch (Exception ex)
                {
                    // A full-refresh failure is shown to the user, whereas an incremental failure
                    // is only logged.
                    ExceptionHelper.Show(ex, "刷新事项页出错！");
                }
                finally
                {
                    // Cleared on every path, including the early return for a missing user.
                    Refreshing = false;
                }
            });
        }

        private void ScheduleListRefreshHandle(object sender, MessageEventArgs args)
        {
            // Sets Refreshing without checking it, so an incremental update can start while a full
            // refresh is in progress; the lock makes the two replace AllScheduleList in turn.
            Refreshing = true;
            Task.Run(() =>
            {
                try
                {
                    lock (refreshLock)
                    {
                        Stopwatch sw = Stopwatch.StartNew();

                        // Messages that arrive before the first full load are ignored, since there
                        // is no list to patch.
                        if (AllScheduleList == null)
                            return;
                        // Only a List of string ids is handled. Any other argument leaves the data
                        // unchanged.
                        var ids = args?.Argument as List<string>;
                        if (ids != null)
                        {
                            SyncSchedules(ids);
                            sw.Stop();
                            LogLocalFactory.LogInfo($"增量刷新{ids.Count}个数据耗时{sw.ElapsedMilliseconds}");
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex, "事项列表数据刷新失败");
                }
                finally
                {
                    Refreshing = false;
                }
            });
        }

        /// <summary>
        /// Compares the fetched records with the current list and sorts them into removals,
        /// additions, and changes stored as old-to-new pairs. It then publishes a new list and
        /// patches the tree to match. For example, ids A, B and C fetched as A deleted, B changed
        /// and C unknown but accepted give A removed, B replaced and C added.
        /// </summary>
        private void SyncSchedules(List<string> scheduleIds)
        {
            var syncSchedules = SynchManage.Instance.GetSyncDatas<SyncScheduleModel>(scheduleIds);

            var addScheduleModels = new List<SyncScheduleModel>();
            var deleteScheduleModels = new List<SyncScheduleModel>();
            var modifyScheduleModels = new Dictionary<SyncScheduleModel, SyncScheduleModel>();

            // Works on a copy, so AllScheduleList keeps its old contents until the single
            // assignment at the end.
            var schedules = AllScheduleList.ToList();

            // ToDictionary needs unique Ids. A duplicate Id in the current list throws, and the
            // handler logs the error.
            var exists = schedules.ToDictionary(K => K.Id, V => V);
            foreach (var model in syncSchedules)
            {
                // Deleted records and records already in the list pass through so they can remove
                // or update existing rows; other ones must be accepted and started, matching the
                // full refresh rule.
                if (model.IsDeleted || exists.ContainsKey(model.Id) || (model.HasAccept && model.State != (int)ScheduleStates.NotStart))
                {
                    // The group name and sort time are computed even for records that are about to
                    // be removed.
                    SetScheduleGroupName(model);
                    SetScheduleGroupSortTime(model);
                    if (exists.TryGetValue(model.Id, out var current))
                    {
                        if (model.IsDeleted)
                        {
                            // The current instance is passed on, so DeleteScheduleView can find
                            // its node by Id.
                            deleteScheduleModels.Add(current);
                            schedules.Remove(current);
                            continue;
                        }
                        // Changes are detected only by the two timestamps. A record whose
                        // timestamps are equal keeps its existing instance and group name.
                        if (model.LocalModifyTime != current.LocalModifyTime || model.ModifyTime != current.ModifyTime)
                        {
                            // A changed record the user no longer creates or takes part in, or that
                            // is no longer accepted and started, is removed instead of updated.
                            if ((model.Creator == SystemContext.User?.UserID || model.Participants.Exists(T => T.Creator == SystemContext.User?.UserID || T.UserId == SystemContext.User?.UserID)) && model.HasAccept && model.State != (int)ScheduleStates.NotStart)
                            {
                                // The key is the old instance and the value is the new one.
                                // UpdateScheduleView removes the old node and then adds the new
                                // one, which moves the record if its group changed.
                                modifyScheduleModels.Add(current, model);
                                schedules.Remove(current);
                                schedules.Add(model);
                            }
                            else
                            {
                                deleteScheduleModels.Add(current);
                                schedules.Remove(current);
                            }
                        }
                    }
                    else
                    {
                        // A deleted record that was never listed needs no removal.
                        if (model.IsDeleted)
                            continue;
                        // Applies the same ownership rule as the full refresh.
                        if (model.Creator != SystemContext.User?.UserID)
                        {
                            if (!model.Participants.Exists(T => T.Creator == SystemContext.User?.UserID || T.UserId == SystemContext.User?.UserID))
                                continue;
                        }
                        // A new record reaching this point has already met the
                        // accepted-and-started condition above, because it is neither existing nor
                        // deleted.
                        addScheduleModels.Add(model);
                        schedules.Add(model);
                    }
                }
            }

            // Reapplies the accepted-and-started rule over the whole working list before
            // publishing it as the new AllScheduleList.
            AllScheduleList = schedules.Where(T => T.HasAccept && T.State != (int)ScheduleStates.NotStart).ToList();
            // Statistics recounts the left panel and reloads the target list. ScheduleFilter
            // recomputes the four time-filter counts through CaculateCount. The tree itself is
            // patched below rather than rebuilt by Groups.
            Statistics();
            ScheduleFilter();
            // The tree nodes are bound to the view, so they are changed on the UI thread. The
            // order is removals first, then additions, then replacements.
            InvokeOnUIThread(() =>
            {
                DeleteScheduleView(deleteScheduleModels);
                AddScheduleView(addScheduleModels);
                UpdateScheduleView(modifyScheduleModels);
            });
        }

        /// <summary>
        /// Removes the nodes for the given records from whatever group they are in. A record with
        /// no node, for example one hidden by the current filters, is skipped.
        /// </summary>
        private void DeleteScheduleView(List<SyncScheduleModel> deleteScheduleModels)
        {
            if (deleteScheduleModels.Count > 0)
            {
                List<ScheduleNode> deleteParentGroup = new List<ScheduleNode>();
                // Indexes every schedule node under every group by Id. ToDictionary throws if the
                // same Id appears in two groups.
                var exists = ScheduleNodeList.SelectMany(T => T.Children).ToDictionary(K => K.Id, V => V);
                foreach (var model in deleteScheduleModels)
                {
                    if (exists.TryGetValue(model.Id, out var current))
                    {
                        current.Parent.Children.Remove(current);
                        if (current.Parent.Children.Count == 0)
                        {
                            // A group is collected once, when its last child goes. The groups are
                            // removed after the loop, so the top-level list keeps its other groups
                            // in order.
                            deleteParentGroup.Add(current.Parent);
                        }
                    }
                }
                foreach (var node in deleteParentGroup)
                {
                    ScheduleNodeList.Remove(node);
                }
            }
        }

        private void AddScheduleView(List<SyncScheduleModel> addScheduleModels)
        {
            // Narrows the added records by viewpoint in the same way SeeHandle does for to-do and
            // distributed items. Other viewpoints keep every added record.
            if (SeeEnum == ScheduleSeeEnum.ScheduleToDo)
            {
                addScheduleModels = addScheduleModels.Where(T => T.Participants.Any(K => K.UserId == SystemContext.User.UserID)).ToList();
            }
            else if (SeeEnum == ScheduleSeeEnum.ScheduleDistribute)
            {
                addScheduleModels = addScheduleModels.Where(T => T.Participants.Any(K => K.Creator == SystemContext.User.UserID && K.Creator != K.UserId)).ToList();
            }
            if (addScheduleModels.Count() > 0)
            {
                // View models are built once for all added records and looked up by Id inside the
                // loop.
                var converters = ConverterScheduleVMs(addScheduleModels).ToDictionary(K => K.Id, V => V);
                ScheduleNode parent = null;
                ScheduleNode scheduleNode = null;
                foreach (var model in addScheduleModels)
                {
                    // When targets are selected, only records linked to one of them are inserted.
                    if (SelectedMasterIds.Count > 0)
                    {
                        if (!SelectedMasterIds.Contains(model.MasterDiagramId))
                            continue;
                    }
                    // Group nodes use the group name as their Id. A missing group is created
                    // expanded and inserted at its position in the enum order.
                    parent = ScheduleNodeList.FirstOrDefault(T => T.Id == model.GroupName);
                    if (parent == null)
                    {
                        parent = new ScheduleNode()
                        {
                            IsExpanded = true,
                            Id = model.GroupName,
                            DataType = typeof(GroupInfoModel),
                            Data = new GroupInfoModel()
                            {
                                Name = model.GroupName
                            },
                            Children = new ObservableCollection<ScheduleNode>()
                        };
                        var groupSortIndex = GetGroupSortIndex(model.GroupName);
                        ScheduleNodeList.Insert(groupSortIndex, parent);
                    }
                    // The group's current children are reloaded from the sync store by Id so that
                    // the new record can be placed among them. Their sort times are recomputed
                    // because loaded records are not guaranteed to carry one.
                    var oldids = parent.Children.Select(T => T.Id).ToList();
                    var oldschedules = SynchManage.Instance.GetSyncDatas<SyncScheduleModel>(oldids);
                    foreach (var item in oldschedules)
                    {
                        SetScheduleGroupSortTime(item);
                    }
                    // For example, existing children starting at 09:00 and 11:00 with a new record
                    // at 10:00 sort to 09:00, 10:00, 11:00, so the new node goes in at index 1.
                    var insertIndex = GetGroupSortIndex(model.GroupName, model, oldschedules);
                    scheduleNode = new ScheduleNode()
                    {
                        Id = model.Id,
                        Parent = parent,
                        DataType = typeof(ScheduleViewModel),
                        Data = converters[model.Id],
                        Children = new ObservableCollection<ScheduleNode>(),
                    };
                    parent.Children.Insert(insertIndex, scheduleNode);
                }
                // Only the last inserted node is selected. The stored tree's selection is cleared
                // first, so a stored tree is needed here.
                if (scheduleNode != null)
                {
                    treeView.SelectedItem = null;
                    scheduleNode.IsSelected = true;
                }
            }
        }

        private void UpdateScheduleView(Dictionary<SyncScheduleModel, SyncScheduleModel> modifyScheduleModels)
        {
            if (modifyScheduleModels.Count > 0)
            {
                // An update is a delete of the old node followed by an add of the new one. This
                // places the record in its new group and sorted position.
                DeleteScheduleView(modifyScheduleModels.Keys.ToList());
                AddScheduleView(modifyScheduleModels.Values.ToList());
            }
        }

        /// <summary>
        /// 切换列表命令执行方法
        /// </summary>
        /// <param name="obj"></param>
        public void TabListChangeCommandExecute(object obj)
        {
            // Index 0 is the list, 1 the programme view and 2 the calendar. Other integers leave
            // all flags unchanged, and text that is not an integer makes int.Parse throw.
            switch (int.Parse(obj.ToString()))
            {
                case 0:
                    IsScheduleListShow = true;
                    IsScheduleProgrammeShow = false;
                    IsScheduleCalendarShow = false;
                    // The add button is hidden on the list tab while the tree is narrowed to
                    // selected targets.
                    if (SelectedMasterIds.Count > 0)
                    {
                        IsShowAddSchedule = false;
                    }
                    else
                    {
                        IsShowAddSchedule = true;
                    }
                    break;
                case 1:
                    IsScheduleListShow = false;
                    IsScheduleProgrammeShow = true;
                    IsScheduleCalendarShow = false;
                    IsShowAddSchedule = false;
                    break;
                case 2:
                    IsScheduleListShow = false;
                    IsScheduleProgrammeShow = false;
                    IsShowAddSchedule = false;
                    IsScheduleCalendarShow = true;
                    break;
            }
        }
        #endregion

        #region 筛选
        /// <summary>
        /// 事项筛选处理
        /// 1.根据时间筛选
        /// 2.根据已完成隐藏筛选
        /// 3.进行事项分类
        /// 4.更新视图
        /// </summary>
        internal void ScheduleFilterHandle()
        {
            // If ScheduleFilter returns null because no data is loaded, Groups returns and the
            // tree is left as it is.
            Stopwatch sw = Stopwatch.StartNew();
            var ss = ScheduleFilter();
            Groups(ss);
            sw.Stop();
            LogLocalFactory.LogInfo($"事项刷新耗时{sw.ElapsedMilliseconds}");

        }

        private List<SyncScheduleModel> ScheduleFilter()
        {
            // Starts from the viewpoint subset, so the counts and the tree reflect only the chosen
            // viewpoint.
            var syncSchedulesNotGroup = SeeHandle();
            if (syncSchedulesNotGroup == null)
                return null;

            // The counts are taken before the time filter so that each label shows what that
            // filter would give. Each count also respects IsHideFinish, because Filter applies it.
            CaculateCount(syncSchedulesNotGroup);// 计算事项数量

            //时间分类
            var syncSchedules = Filter(syncSchedulesNotGroup, TimeFilterEnum);
            return syncSchedules;
        }

        /// <summary>
        /// 根据时间分类
        /// </summary>
        /// <param name="syncSchedules">事项</param>
        /// <param name="filterEnum">筛选枚举</param>
        /// <returns></returns>
        private List<SyncScheduleModel> Filter(IEnumerable<SyncScheduleModel> syncSchedules, ScheduleTimeFilterEnum filterEnum)
        {
            // An item is kept if any one of its date fields meets the filter. OneDate is checked
            // first, then EndDate, then StartDate, for the Today, Three and Seven cases.
            List<SyncScheduleModel> list = new List<SyncScheduleModel>();
            foreach (var item in syncSchedules)
            {

                if (ScheduleTimeFilterEnum.All != filterEnum)
                {
                    ///如果是完成或中止的任务，只显示当天的数据
                    if (item.State == (int)ScheduleStates.Done || item.State == (int)ScheduleStates.Abort)
                    {
                        // A done or aborted item with no state-change time is dropped from every
                        // filter except All.
                        if (item.StateChangeTime == null)
                            continue;//如果状态发生改变时间有问题就不添加
                        // Compares whole dates, so non-All filters keep done and aborted items only
                        // on the day their state changed and skip the date rules below.
                        if (item.StateChangeTime.Value.Date != DateTime.Now.Date)
                            continue;//完成时间不是当天，就过滤掉
                        list.Add(item);
                        continue;
                    }
                }
                // An item with no OneDate, EndDate or StartDate is kept under every filter,
                // including an unknown one.
                if (item.OneDate == null)
                {
                    if (item.EndDate == null)
                    {
                        if (item.StartDate == null)
                        {
                            list.Add(item);
                            continue;
                        }
                    }
                }
                switch (filterEnum)
                {
                    case ScheduleTimeFilterEnum.All:
                        list.Add(item);
                        break;
                    case ScheduleTimeFilterEnum.Today:
                        // Today keeps anything dated on or before today by full date, so overdue
                        // items stay visible across the year boundary.
                        if (item.OneDate != null && item.OneDate.Value.Date <= DateTime.Now.Date)
                        {
                            list.Add(item);
                        }
                        else if (item.EndDate != null && item.StartDate != null && item.StartDate.Value.Date <= DateTime.Now.Date && item.EndDate.Value.Date >= DateTime.Now.Date)
                        {
                            list.Add(item);
                        }
                        else if (item.EndDate != null && item.EndDate.Value.Date <= DateTime.Now.Date)
                        {
                            list.Add(item);
                        }
                        else if (item.StartDate != null && item.StartDate.Value.Date == DateTime.Now.Date)
                        {
                            list.Add(item);
                        }
                        break;
                    case ScheduleTimeFilterEnum.Three:
                        // Three covers today plus the next two days, e.g. on day 100 it keeps days
                        // up to 102, plus anything earlier; whole dates are compared, so the upper
                        // bound holds across New Year.
                        if (item.OneDate != null
                            && (item.OneDate.Value.Date <= DateTime.Now.Date
                            || (item.OneDate.Value.Date >= DateTime.Now.Date && item.OneDate.Value.Date <= DateTime.Now.AddDays(2).Date)))
                        {
                            list.Add(item);
                        }
                        else if (item.EndDate != null
                            && (item.EndDate.Value.Date <= DateTime.Now.Date
                            || (item.EndDate.Value.Date >= DateTime.Now.Date && item.EndDate.Value.Date <= DateTime.Now.AddDays(2).Date)))
                        {
                            list.Add(item);
                        }
                        else if (item.StartDate != null
                            && (item.StartDate.Value.Date <= DateTime.Now.Date
                            || (item.StartDate.Value.Date >= DateTime.Now.Date && item.StartDate.Value.Date <= DateTime.Now.AddDays(2).Date)))
                        {
                            list.Add(item);
                        }
                        break;
                    case ScheduleTimeFilterEnum.Seven:
                        // This works like Three but with six days ahead. On day 100 it keeps days
                        // up to 106 and anything earlier.
                        if (item.OneDate != null
                            && (item.OneDate.Value.Date <= DateTime.Now.Date
                            || (item.OneDate.Value.Date >= DateTime.Now.Date && item.OneDate.Value.Date <= DateTime.Now.AddDays(6).Date)))
                        {
                            list.Add(item);
                        }
                        else if (item.EndDate != null
                            && (item.EndDate.Value.Date <= DateTime.Now.Date
                            || (item.EndDate.Value.Date >= DateTime.Now.Date && item.EndDate.Value.Date <= DateTime.Now.AddDays(6).Date)))
                        {
                            list.Add(item);
                        }
                        else if (item.StartDate != null
                            && (item.StartDate.Value.Date <= DateTime.Now.Date
                            || (item.StartDate.Value.Date >= DateTime.Now.Date && item.StartDate.Value.Date <= DateTime.Now.AddDays(6).Date)))
                        {
                            list.Add(item);
                        }
                        break;
                    // An enum value with no case keeps nothing beyond the items already added
                    // above.
                    default:
                        break;
                }
            }

            //隐藏已完成过滤

            if (IsHideFinish)
            {
                // Only Done is hidden here. Aborted items remain.
                list = list.Where(t => t.State != (int)ScheduleStates.Done).ToList();
            }

            return list;
        }

        /// <summary>
        /// 计算事项数量
        /// </summary>
        /// <param name="schedules"></param>
        private void CaculateCount(IEnumerable<SyncScheduleModel> schedules)
        {
            // Runs Filter once per time range on the same input. For example, 10 items with 4
            // dated today, 2 in two days, 1 in five days and 3 undated give All 10, Today 7, Three
            // 9 and Seven 10.
            var allList = Filter(schedules, ScheduleTimeFilterEnum.All);
            AllScheduleCount = allList.Count();

            var todayList = Filter(schedules, ScheduleTimeFilterEnum.Today);
            TodayScheduleCount = todayList.Count();

            var threeList = Filter(schedules, ScheduleTimeFilterEnum.Three);
            ThreeScheduleCount = threeList.Count();

            var sevenlist = Filter(schedules, ScheduleTimeFilterEnum.Seven);
            SevenScheduleCount = sevenlist.Count();
        }
        /// <summary>
        /// 获取设置
        /// </summary>
        private void GetSetting()
        {
            bool hideFinish = false;
            // A missing or unparsable value leaves hideFinish false.
            bool.TryParse(ScheduleManage.GetSetting(SettingKeys.ScheduleHideFinish), out hideFinish);
            IsHideFinish = hideFinish;
            var timeFilter = ScheduleManage.GetSetting(SettingKeys.ScheduleTimeFilter);
            // Accepts an enum name, which is what the save step writes. Anything that does not
            // parse falls back to Today.
            if (Enum.TryParse(typeof(ScheduleTimeFilterEnum), timeFilter, out var result))
            {
                TimeFilterEnum = (ScheduleTimeFilterEnum)result;
            }
            else
            {
                TimeFilterEnum = ScheduleTimeFilterEnum.Today;
            }
        }
        #endregion

        #region 分组

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // After this, ScheduleListRefresh messages no longer start background updates on this
            // instance.
            MessageEventBus.Instance.UnSubscribe(MessageTokens.ScheduleListRefresh, ScheduleListRefreshHandle);
        }
        /// <summary>
        /// 执行分组操作
        /// </summary>
        /// <param name="syncSchedules"></param>
        private void Groups(IEnumerable<SyncScheduleModel> syncSchedules)
        {
            // A null list leaves the current tree untouched.
            if (syncSchedules == null)
                return;
            List<ScheduleNode> groups = new List<ScheduleNode>();

            // Drops the Done group by name, which matches the Done-state filter already applied in
            // Filter.
            if (IsHideFinish)
            {
                syncSchedules = syncSchedules.Where(T => T.GroupName != ScheduleGroupNames.已完成.ToString());
            }
            if (!syncSchedules.Any())
            {
                // An empty result clears the tree.
                ScheduleNodeList = new ObservableCollection<ScheduleNode>(groups);
                return;
            }
            // Enum.Parse throws if a GroupName is not an enum member name, so every record must
            // have been through SetScheduleGroupName first. GroupBy keeps the order of first
            // appearance, so the groups come out in enum order.
            var result = syncSchedules.OrderBy(T => (ScheduleGroupNames)Enum.Parse(typeof(ScheduleGroupNames), T.GroupName)).GroupBy(T => T.GroupName);

            ScheduleNode groupSchedule = null;
            ScheduleNode currentItem = null;
            ///事项vm集合
            var vms = ConverterScheduleVMs(syncSchedules).ToDictionary(K => K.Id, V => V);
            foreach (var syncSchedulesItem in result)
            {

                groupSchedule = new ScheduleNode()
                {
                    Id = syncSchedulesItem.Key,
                    DataType = typeof(GroupInfoModel),
                    Data = new GroupInfoModel()
                    {
                        Name = syncSchedulesItem.Key
                    },
                    Children = new ObservableCollection<ScheduleNode>()
                };
                var schedules = GroupSort(syncSchedulesItem.Key, syncSchedulesItem);
                if (syncSchedulesItem.Key == ScheduleGroupNames.已延期.ToString())
                {
                    // Each group-node field keeps the node built last time for its group, so a
                    // rebuild keeps the user's expanded or collapsed choice. The first build
                    // always expands the group.
                    groupSchedule.IsExpanded = GroupDelay == null || GroupDelay.IsExpanded;
                    GroupDelay = groupSchedule;
                }
                else if (syncSchedulesItem.Key == ScheduleGroupNames.已完成.ToString())
                {
                    groupSchedule.IsExpanded = GroupDone == null || GroupDone.IsExpanded;
                    GroupDone = groupSchedule;
                }
                else if (syncSchedulesItem.Key == ScheduleGroupNames.已中止.ToString())
                {
                    groupSchedule.IsExpanded = GroupAbort == null || GroupAbort.IsExpanded;
                    GroupAbort = groupSchedule;
                }
                else if (syncSchedulesItem.Key == ScheduleGroupNames.无时间.ToString())
                {
                    groupSchedule.IsExpanded = GroupNoTime == null || GroupNoTime.IsExpanded;
                    GroupNoTime = groupSchedule;
                }
                else if (syncSchedulesItem.Key == ScheduleGroupNames.进行中.ToString())
                {
                    groupSchedule.IsExpanded = GroupDoing == null || GroupDoing.IsExpanded;
                    GroupDoing = groupSchedule;
                }

                foreach (var schedule in schedules)
                {
                    currentItem = new ScheduleNode()
                    {
                        Id = schedule.Id,
                        Parent = groupSchedule,
                        DataType = typeof(ScheduleViewModel),
                        Data = vms[schedule.Id],
                        Children = new ObservableCollection<ScheduleNode>()
                    };
                    groupSchedule.Children.Add(currentItem);
                }
                groups.Add(groupSchedule);
            }
            // The whole collection is replaced with a single assignment, so the view receives one
            // property change.
            ScheduleNodeList = new ObservableCollection<ScheduleNode>(groups);
        }
        /// <summary>
        /// 设置组名
        /// </summary>
        /// <param name="model"></param>
        private void SetScheduleGroupName(SyncScheduleModel model)
        {

            // Done and aborted records go to their own groups whatever their dates.
            if (model.State == (int)ScheduleStates.Done)
            {
                model.GroupName = ScheduleGroupNames.已完成.ToString();
                return;
            }
            else if (model.State == (int)ScheduleStates.Abort)
            {
                model.GroupName = ScheduleGroupNames.已中止.ToString();
                return;
            }
            if (model.OneDate != null)
            {
                DateTime dateTime = model.OneDate.Value.Date;
                // A one-day item with no times is due at 23:59:59 that day. With an EndTime, it is
                // due at that time.
                if (model.StartTime == null && model.EndTime == null)
                {
                    dateTime = dateTime.AddHours(23).AddMinutes(59).AddSeconds(59);
                }
                else
                {
                    if (model.EndTime != null)
                    {
                        dateTime = dateTime.Add(model.EndTime.Value);
                    }
                    else if (model.StartTime != null)
                    {
                        // A one-day item with only a StartTime is always shown as in progress,
                        // even after that time has passed.
                        model.GroupName = ScheduleGroupNames.进行中.ToString();
                        return;
                    }
                }
                // For example, an item on day D with EndTime 09:00, checked at 10:00 on day D, has
                // a deadline of D 09:00. That is in the past, so DelayTime becomes D 09:00 and the
                // group is 已延期.
                if (dateTime < DateTime.Now)
                {
                    model.DelayTime = dateTime;
                    model.GroupName = ScheduleGroupNames.已延期.ToString();
                    return;
                }
                model.GroupName = ScheduleGroupNames.进行中.ToString();
            }
            else if (model.EndDate != null)
            {
                // A ranged item's deadline is its end date, plus EndTime or until 23:59:59. It
                // becomes overdue once that moment has passed.
                DateTime dateTime = model.EndDate.Value.Date;
                if (model.EndTime != null)
                {
                    dateTime = dateTime.Add(model.EndTime.Value);
                }
                else
                {
                    dateTime = dateTime.AddHours(23).AddMinutes(59).AddSeconds(59);
                }
                if (dateTime < DateTime.Now)
                {
                    model.DelayTime = dateTime;
                    model.GroupName = ScheduleGroupNames.已延期.ToString();
                    return;
                }
                model.GroupName = ScheduleGroupNames.进行中.ToString();

            }
            else if (model.StartDate != null)
            {
                // An item with only a start date never becomes overdue.
                model.GroupName = ScheduleGroupNames.进行中.ToString();
            }
            else
            {
                model.GroupName = ScheduleGroupNames.无时间.ToString();
            }
        }

        /// <summary>
        /// 排序
        /// </summary>
        /// <param name="groupName">分组名称</param>
        /// <param name="schedules">事项</param>
        /// <returns></returns>
        private IEnumerable<SyncScheduleModel> GroupSort(string groupName, IEnumerable<SyncScheduleModel> schedules)
        {
            // Returns a lazy sequence. GetGroupSortIndex and the loop in Groups enumerate it once
            // each.
            if (groupName == ScheduleGroupNames.已延期.ToString())
            {
                //延期组越时间越早排在越前面
                return schedules.OrderBy(x => x.DelayTime);
            }
            else if (groupName == ScheduleGroupNames.已完成.ToString())
            {
                //已完成越时间越晚排在越前面
                return schedules.OrderByDescending(x => x.StateChangeTime);
            }
            else if (groupName == ScheduleGroupNames.已中止.ToString())
            {
                //已中止越时间越晚排在越前面
                return schedules.OrderByDescending(x => x.StateChangeTime);
            }
            else if (groupName == ScheduleGroupNames.无时间.ToString())
            {
                //无时间越创建时间越晚排在越前面
                return schedules.OrderByDescending(x => x.CreateTime);
            }
            else
            {
                //其他组越时间越近排在越前面
                return schedules.OrderBy(T => T.GroupSortTime).ThenByDescending(T => T.CreateTime);
            }
        }

        /// <summary>
        /// 计算某个类别的下标
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        private int GetGroupSortIndex(string groupName)
        {
            // Finds where a new group belongs among the existing ones. For example, existing
            // groups with enum values 1 and 3 and a new group with value 2 sort to 1, 2, 3, so the
            // index is 1. It throws if any node Id is not an enum member name.
            var temp = (ScheduleGroupNames)Enum.Parse(typeof(ScheduleGroupNames), groupName);
            var tempList = ScheduleNodeList.Select(T => (ScheduleGroupNames)Enum.Parse(typeof(ScheduleGroupNames), T.Id)).ToList();
            tempList.Add(temp);
            return tempList.OrderBy(T => T).ToList().IndexOf(temp);
        }

        /// <summary>
        /// 计算某个类别某个事项的下标
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="schedule"></param>
        /// <param name="sortSchedules"></param>
        /// <returns></returns>
        private int GetGroupSortIndex(string groupName, SyncScheduleModel schedule, List<SyncScheduleModel> sortSchedules)
        {

            // Adds the record to the caller's list, then returns its position in the group's
            // sorted order.
            sortSchedules.Add(schedule);
            return GroupSort(groupName, sortSchedules).ToList().IndexOf(schedule);
        }

        /// <summary>
        /// 设置排序时间字段
        /// </summary>
        /// <param name="item"></param>
        private void SetScheduleGroupSortTime(SyncScheduleModel item)
        {
            // OneDate takes precedence, then StartDate, then EndDate. For example, OneDate D with
            // StartTime 08:30 gives D 08:30. A missing time counts as 23:59:59, and a record with
            // no dates keeps its previous GroupSortTime.
            if (item.OneDate != null)
            {
                if (item.StartTime != null)
                {
                    item.GroupSortTime = item.OneDate.Value.Add(item.StartTime.Value);
                }
                else if (item.EndTime != null)
                {
                    item.GroupSortTime = item.OneDate.Value.Add(item.EndTime.Value);
                }
                else
                {
                    item.GroupSortTime = item.OneDate.Value.AddHours(23).AddMinutes(59).AddSeconds(59);
                }
                return;
            }
            else if (item.StartDate != null)
            {
                if (item.StartTime != null)
                {
                    item.GroupSortTime = item.StartDate.Value.Add(item.StartTime.Value);
                }
                else
                {
                    item.GroupSortTime = item.StartDate.Value.AddHours(23).AddMinutes(59).AddSeconds(59);
                }
                return;
            }
            else if (item.EndDate != null)
            {
                if (item.EndTime != null)
                {
                    item.GroupSortTime = item.EndDate.Value.Add(item.EndTime.Value);
                }
                else
                {
                    item.GroupSortTime = item.EndDate.Value.AddHours(23).AddMinutes(59).AddSeconds(59);
                }
                return;
            }
        }

        /// <summary>
        /// 转换为事项视图模型
        /// </summary>
        /// <param name="schedules"></param>
        /// <returns></returns>
        private List<ScheduleViewModel> ConverterScheduleVMs(IEnumerable<SyncScheduleModel> schedules)
        {
            List<ScheduleViewModel> vms = new List<ScheduleViewModel>();
            ScheduleViewModel vm = null;
            // Built from AllTargetRelations, which SetTargetRelationSource fills, so Statistics
            // must run first. ToDictionary throws on a duplicate MasterId.
            var targets = AllTargetRelations.ToDictionary(T => T.MasterId, V => V);
            foreach (var schedule in schedules)
            {
                vm = new ScheduleViewModel(schedule.GetScheduleDto(), true);
                // Jumping to the canvas is allowed only when the linked target is among the loaded
                // target relations.
                vm.CanJump = !string.IsNullOrEmpty(schedule.MasterDiagramId) && targets.ContainsKey(schedule.MasterDiagramId);
                vm.GroupName = schedule.GroupName;
                if (schedule.GroupName == ScheduleGroupNames.已延期.ToString())
                {
                    // TimeSpan.Days truncates. An item overdue by 2 days and 20 hours shows
                    // "已延期2天".
                    vm.DayTips = $"已延期{(DateTime.Now - schedule.DelayTime).Days}天";
                }
                else if (schedule.GroupName == ScheduleGroupNames.无时间.ToString())
                {
                    // Items with no dates count the days since they were created.
                    vm.DayTips = $"已进行{(DateTime.Now - schedule.CreateTime).Days}天";
                }
                vms.Add(vm);
            }
            return vms;
        }
        #endregion



        #region 左侧部分

        public void InitLeftPanel()
        {
            ScheduleCreateCommand = new HCommand(ScheduleCreateCommandExecute);
            ScheduleJumpCommand = new HCommand(ScheduleJumpCommandExecute);
        }

        public ICommand ScheduleCreateCommand { get; set; }
        public ICommand ScheduleJumpCommand { get; set; }
        #region 页面数据

        private int scheduleToDoCount;///待办

        /// <summary>
        /// 待办的
        /// </summary>
        public int ScheduleToDoCount
        {
            get { return scheduleToDoCount; }
            set { scheduleToDoCount = value; RaisePropertyChanged("ScheduleToDoCount"); }
        }
        /// <summary>
        /// 派发的
        /// </summary>
        private int scheduleDistributeCount;///派发
        public int ScheduleDistributeCount
        {
            get { return scheduleDistributeCount; }
            set { scheduleDistributeCount = value; RaisePropertyChanged("ScheduleDistributeCount"); }
        }

        private int targetRelationCount;///关联目标数量

        /// <summary>
        /// 关联目标数量
        /// </summary>
        public int TargetRelationCount
        {
            get { return targetRelationCount; }
            set { targetRelationCount = value; RaisePropertyChanged("TargetRelationCount"); }
        }

        private ObservableCollection<TargetRelation> targetRelations = new ObservableCollection<TargetRelation>();

        /// <summary>
        /// 所有目标
        /// </summary>
        private List<TargetRelation> AllTargetRelations = new List<TargetRelation>();

        /// <summary>
        /// 有关联事项的目标
        /// </summary>
        public ObservableCollection<TargetRelation> TargetRelations
        {
            get { return targetRelations; }
            set { targetRelations = value; RaisePropertyChanged("TargetRelations"); }
        }
        private ScheduleSeeEnum _SeeEnum = ScheduleSeeEnum.ScheduleToDo;///负责人我派发的
        /// <summary>
        /// 事项负责人
        /// </summary>
        public ScheduleSeeEnum SeeEnum
        {
            get
            {
                return _SeeEnum;
            }

            set
            {
                _SeeEnum = value;
                OnPropertyChanged("SeeEnum");
                // The add button is hidden for the target and type viewpoints. For the others it
                // is shown unless the calendar tab is active.
                if (SeeEnum == ScheduleSeeEnum.ToTarget || SeeEnum == ScheduleSeeEnum.ToType)
                {
                    IsShowAddSchedule = false;
                }
                else
                {
                    if (!IsScheduleCalendarShow)
                    {
                        IsShowAddSchedule = true;
                    }
                }
            }
        }

        private bool _IsHideArchive = true;
        /// <summary>
        /// 是否隐藏归档的事项
        /// </summary>
        public bool IsHideArchive
        {
            get
            {
                return _IsHideArchive;
            }

            set
            {
                _IsHideArchive = value;
                // Reloads the target list first, pruning any selected targets that are now hidden,
                // and then rebuilds the tree from the narrowed selection.
                SetTargetRelationSource();
                ScheduleFilterHandle();
                OnPropertyChanged("IsHideArchive");
            }
        }
        #region 命令

        /// <summary>
        /// 创建事项
        /// </summary>
        /// <param name="obj"></param>
        private void ScheduleCreateCommandExecute(object obj)
        {
            // Passes this view model as the sender of the create request, then publishes a
            // tracking event for the action.
            MessageEventBus.Instance.Publish(MessageTokens.AddSurveyArchive, this, null);
            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new HCommandTracking() { ModuleType = "事项面板", EventOpera = "新建目标", OperaType = "新建目标" } });
        }

        /// <summary>
        /// 跳转到脑图指定目标
        /// </summary>
        /// <param name="obj"></param>
        private void ScheduleJumpCommandExecute(object obj)
        {
            TargetRelation nodeModel = obj as TargetRelation;
            if (nodeModel != null)
            {
                // Sends the target's MasterId so the canvas can open that target. Arguments that
                // are not a TargetRelation are ignored.
                MessageEventBus.Instance.Publish(MessageTokens.OpenSurveryArchive, null, new MessageEventArgs() { Argument = nodeModel.MasterId });
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new HCommandTracking() { ModuleType = "事项面板", EventOpera = "按目标分类", OperaType = "点击跳转画布" } });
            }
        }

        /// <summary>
        /// 切换视角命令执行方法
        /// </summary>
        /// <param name="obj"></param>
        public void SeeCommandExecute(object obj)
        {
            Stopwatch sw = Stopwatch.StartNew();
            if (AllScheduleList == null)
                return;
            // The argument must be the viewpoint's integer value as text.
            SeeEnum = (ScheduleSeeEnum)int.Parse(obj.ToString());

            // Switching viewpoint also restores the saved time filter, falling back to Today.
            var oldTimeEnum = TimeFilterEnum;
            var timeFilter = ScheduleManage.GetSetting(SettingKeys.ScheduleTimeFilter);
            if (Enum.TryParse(typeof(ScheduleTimeFilterEnum), timeFilter, out var result))
            {
                TimeFilterEnum = (ScheduleTimeFilterEnum)result;
            }
            else
            {
                TimeFilterEnum = ScheduleTimeFilterEnum.Today;
            }

            // The tree is rebuilt here only when the restored time filter equals the previous one.
            if (TimeFilterEnum == oldTimeEnum)
            {
                ScheduleFilterHandle();
            }

            sw.Stop();
            LogLocalFactory.LogInfo($"SeeCommandExecute :{sw.ElapsedMilliseconds}");

            // The target selection is cleared after the tree has been rebuilt.
            SelectedMasterIds.Clear();

            // The calendar receives the new viewpoint so that it can reload its own data.
            MessageEventBus.Instance.Publish(MessageTokens.ReloadCalendarDataEvent, null, new MessageEventArgs() { Argument = SeeEnum });
            //trigger
            MessageEventArgs messageEvents = new MessageEventArgs();
            // Viewpoints other than distributed and to-do publish a tracking message with empty
            // arguments.
            if (SeeEnum == ScheduleSeeEnum.ScheduleDistribute)
            {
                messageEvents = new MessageEventArgs() { Argument = new HCommandTracking() { ModuleType = "事项面板", EventOpera = "切换分类", OperaType = "我派发的" } };
            }
            else if (SeeEnum == ScheduleSeeEnum.ScheduleToDo)
            {
                messageEvents = new MessageEventArgs() { Argument = new HCommandTracking() { ModuleType = "事项面板", EventOpera = "切换分类", OperaType = "我待办的" } };
            }
            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, messageEvents);
        }

        /// <summary>
        /// 点击目标事项
        /// </summary>
        /// <param name="obj"></param>
        private void SeeTagertRelCommandExecute(object obj)
        {
            if (AllScheduleList == null)
                return;
            // Switches to the target viewpoint with the given ids and rebuilds the tree at once.
            SeeEnum = ScheduleSeeEnum.ToTarget;
            SelectedMasterIds = obj as List<string>;
            ScheduleFilterHandle();
        }

        #endregion
        #region 方法

        /// <summary>
        /// see方式的切割 返回对应的集合
        /// </summary>
        /// <returns></returns>
        private List<SyncScheduleModel> SeeHandle()
        {
            if (AllScheduleList == null)
                return null;
            var userId = SystemContext.User.UserID; //当前登录用户名
            switch (SeeEnum)
            {
                case ScheduleSeeEnum.ScheduleToDo:
                    // To-do means that the user is the UserId of some participant entry.
                    return AllScheduleList.Where(T => T.Participants.Any(K => K.UserId == SystemContext.User.UserID)).ToList();
                case ScheduleSeeEnum.ScheduleDistribute:
                    // Distributed means that some participant entry was created by the user for
                    // someone else.
                    return AllScheduleList.Where(T => T.Participants.Any(K => K.Creator == SystemContext.User.UserID && K.Creator != K.UserId)).ToList();
                case ScheduleSeeEnum.ToTarget:
                    return AllScheduleList.Where(T => !string.IsNullOrEmpty(T.MasterDiagramId) && SelectedMasterIds.Contains(T.MasterDiagramId)).ToList();
                case ScheduleSeeEnum.ToType:
                default:
                    // The type viewpoint, and any other value, returns a copy of the full list.
                    return AllScheduleList.ToList();
            }

        }


        /// <summary>
        /// 统计事项数量 和目标列表
        /// </summary>
        private void Statistics()
        {
            // For example, a record with a participant entry {UserId = me, Creator = me} counts as
            // to-do if it is not done or aborted. A record with {UserId = other, Creator = me}
            // counts as distributed, whatever its state.
            int scheduleToDoCount = 0;///待办的
            int scheduleDistributeCount = 0;///派发的

            foreach (var model in AllScheduleList)
            {
                if (model.Participants.Any(K => K.UserId == SystemContext.User.UserID) && model.State != (int)ScheduleStates.Done && model.State != (int)ScheduleStates.Abort)
                {
                    scheduleToDoCount++;
                }
                if (model.Participants.Any(K => K.Creator == SystemContext.User.UserID && K.Creator != K.UserId)) //自己派发的不是自己
                {
                    scheduleDistributeCount++;
                }
            }
            ScheduleToDoCount = scheduleToDoCount;
            ScheduleDistributeCount = scheduleDistributeCount;

            // Also refreshes the target list and its count, which ConverterScheduleVMs relies on
            // afterwards.
            SetTargetRelationSource();
        }

        /// <summary>
        /// 设置状态发生变化的时间
        /// </summary>
        /// <param name="syncSchedules"></param>
        private void SetStateChangedTime(IEnumerable<SyncScheduleModel> syncSchedules)
        {
            // The logs are looked up by CloudScheduleId, and records without one are skipped in
            // the loop below.
            var ids = syncSchedules.Select(T => T.CloudScheduleId).ToList();

            var statues = new List<sbyte> { 3/* 移动状态 */, 24 };

            var allScheduleLogs = SynchManage.Instance.GetScheduleLogByStatus(ids, statues);
            // Groups the logs by their ScheduleId, which is matched against each record's
            // CloudScheduleId.
            var scheduleLogs = allScheduleLogs.GroupBy(T => T.ScheduleId).ToDictionary(K => K.Key, V => V.ToList());


            foreach (var schedule in syncSchedules)
            {
                if (!String.IsNullOrEmpty(schedule.CloudScheduleId) && scheduleLogs.ContainsKey(schedule.CloudScheduleId))
                {
                    // Only records that have matching logs get a state-change time set here.
                    SetStateTimes(schedule, scheduleLogs[schedule.CloudScheduleId]);
                }
            }
        }

        /// <summary>
        /// 设置目标列表选择
        /// </summary>
        private void SetTargetRelationSource()
        {
            if (SystemContext.User?.UserID == null || AllScheduleList == null)
                return;
            int count = 0;
            // Distinct target ids from all loaded records are sent in one request.
            var masterIds = AllScheduleList.Where(T => !string.IsNullOrEmpty(T.MasterDiagramId))
                                           .Select(T => T.MasterDiagramId).Distinct().ToList();

            var targetList = ThinkingMapServiceProxy.Instance.GetScheduleTargets(masterIds);
            var validMasterIds = AllScheduleList.Where(T => !string.IsNullOrEmpty(T.MasterDiagramId))
                                            .GroupBy(T => T.MasterDiagramId).ToDictionary(K => K.Key, V => V.Key);
            // Keeps only the returned targets that at least one loaded record links to.
            AllTargetRelations = AutoMapperHelper.MapToList<TargetRelation>(targetList.Where(T => validMasterIds.ContainsKey(T.MasterId)).ToList());

            if (IsHideArchive)
            {
                TargetRelations = new ObservableCollection<TargetRelation>(AllTargetRelations.Where(T => !T.IsEnd));
                //------这是取选中的目标节点且是可显示的目标
                var ids = TargetRelations.Select(T => T.MasterId);
                // Drops any selected targets that are now hidden because they are archived.
                SelectedMasterIds.RemoveAll(T => !ids.Contains(T));
            }
            else
            {
                TargetRelations = new ObservableCollection<TargetRelation>(AllTargetRelations);
            }
            var ids2 = TargetRelations.Select(T => T.MasterId);
            // Also runs when archived targets are shown, so the selection always holds only listed
            // targets.
            SelectedMasterIds = SelectedMasterIds.Intersect(ids2).ToList();
            //---begin 统计事项数量
            var vs = TargetRelations.ToDictionary(K => K.MasterId, V => V);
            foreach (var item in AllScheduleList)
            {
                if (!String.IsNullOrEmpty(item.MasterDiagramId) && vs.ContainsKey(item.MasterDiagramId))
                {
                    count++;
                }
            }
            // Counts records, not targets. For example, 3 records on a visible target A and 1 on a
            // hidden archived target B give 3.
            TargetRelationCount = count;
        }

        public void SetStateTimes(SyncScheduleModel syncSchedule, List<BrainScheduleLogDto> LogList)
        {
            // Only done and aborted records take a time, from their newest log of the matching
            // operation type. Other states, and an empty match, leave StateChangeTime unchanged.
            switch ((ScheduleStates)syncSchedule.State)
            {
                case ScheduleStates.Done:
                    LogList = LogList.Where(x => x.OperationType == (int)ScheduleCustomState.ChangeState).OrderByDescending(x => x.OperationTime).ToList();///获取完成的操作
                    if (LogList.Count > 0)
                        syncSchedule.StateChangeTime = LogList.First().OperationTime;
                    break;
                case ScheduleStates.Abort:
                    LogList = LogList.Where(x => x.OperationType == (int)ScheduleCustomState.Abort).OrderByDescending(x => x.OperationTime).ToList();////获取中止的操作
                    if (LogList.Count > 0)
                        syncSchedule.StateChangeTime = LogList.First().OperationTime;
                    break;
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
