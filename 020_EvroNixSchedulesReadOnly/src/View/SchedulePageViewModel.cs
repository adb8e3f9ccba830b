/*
 * Backs a schedule page that loads the current user's synced schedule records, narrows them by a
 * view mode (SeeEnum) and a time window (TimeFilterEnum), and presents them as a two-level tree of
 * group nodes and item nodes in ScheduleNodeList. A full refresh runs on a background task under
 * refreshLock. It rebuilds AllScheduleList, stamps each model with a group name, sort time and
 * state-change time, recomputes the badge counts and target relations, and then rebuilds the tree.
 * An incremental refresh from the message bus also runs under refreshLock, but it patches the
 * existing tree on the UI thread instead of rebuilding it. AllScheduleList is the shared state:
 * while it is null, the commands and filters return early. SetScheduleGroupName and
 * SetScheduleGroupSortTime must run on a model before it is grouped or sorted, because Groups,
 * GroupSort and ConverterScheduleVMs read the GroupName, GroupSortTime and DelayTime that they
 * set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using System.Windows.Input;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation; 
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.LogService.LogLocal;
using RelationshipDepict.Dto;
using EvroNix.DataSynchronization;
using EvroNix.Schedules.ReadOnly.Model;
using EvroNix.Schedules.ReadOnly.Util;
using EvroNix.Web.Contract; 
using System.Threading.Tasks;



namespace EvroNix.Schedules.ReadOnly.View
{
    [RegisterViewModelUrlAttribute(typeof(SchedulePageView), null, true)]
    public class SchedulePageViewModel : HViewModelBase
    {
        /// <summary>
        /// The order of steps matters here. Setting SeeEnum runs its setter, which shows the add
        /// button because the calendar tab is still off. The Today filter set here is then replaced
        /// by whatever GetSetting reads. GetSetting also assigns IsHideFinish, whose setter calls
        /// ScheduleFilterHandle; at this point AllScheduleList is still null, so that call builds
        /// nothing.
        /// </summary>
        public SchedulePageViewModel()
        {
            InitLeftPanel();
            // A brain-map change only raises a flag; the refresh waits until the page's stationary
            // content is initialised again.
            MessageEventBus.Instance.Subscribe(MessageTokens.BrainMapStateChanged, BrainMapStateChangedHandle);
            MessageEventBus.Instance.Subscribe(MessageTokens.ScheduleListRefresh, ScheduleListRefreshHandle);
            SystemContext.AppDataChangedEvent += SystemContext_AppDataChangedEvent;
            SeeEnum = ScheduleSeeEnum.ScheduleToDo;
            TimeFilterEnum = ScheduleTimeFilterEnum.Today;
            TimeFilterChangeCommand = new HCommand(TimeFilterChangeCommandExecute);
            TabListChangeCommand = new HCommand(TabListChangeCommandExecute);
            SeeCommand = new HCommand(SeeCommandExecute);
            SeeTagertRelCommand = new HCommand(SeeTagertRelCommandExecute);
            TreeViewLoadedCommand = new HCommand(TreeViewLoadedCommandExecute);
            GetSetting();
        }
        /// <summary>
        /// Set by the bus handler and consumed once in InitStationaryContent, so that several map
        /// changes while the page is away cause a single full refresh.
        /// </summary>
        private bool hasBrainMapStateChanged = false;


        /// <summary>
        /// When false, TimeFilterChangeCommandExecute still applies the chosen filter but does not
        /// write it to the stored settings.
        /// </summary>
        public bool HasSaveTimeFilter { get; set; } = true;
        private void BrainMapStateChangedHandle(object sender, MessageEventArgs args)
        {
            hasBrainMapStateChanged = true;
        }

        /// <summary>
        /// SyncComplete triggers a full reload. WorkspaceChanged only drops the loaded list, so
        /// commands, filters and incremental refreshes return early until the next full refresh
        /// assigns a new one.
        /// </summary>
        private void SystemContext_AppDataChangedEvent(UserStatueExecuteEnum obj)
        {
            switch (obj)
            {
                case UserStatueExecuteEnum.SyncComplete:
                    RefreshScheduleList();
                    break;
                case UserStatueExecuteEnum.WorkspaceChanged:
                    AllScheduleList = null;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Set while a refresh task runs. RefreshScheduleList returns at once while it is true, and
        /// both refresh paths clear it in their finally blocks.
        /// </summary>
        bool Refreshing { get; set; } = false;
        /// <summary>
        /// Both the full and the incremental refresh run their bodies inside this lock, so they
        /// never rebuild AllScheduleList at the same time.
        /// </summary>
        private readonly object refreshLock = new object();
        /// <summary>
        /// Captured when the tree raises Loaded; AddScheduleView uses it to clear the current
        /// selection before selecting the newly added node.
        /// </summary>
        RadTreeView treeView;

        private Visibility _TodayHeaderVisibility;

        public Visibility TodayHeaderVisibility
        {
            get
            {
                return _TodayHeaderVisibility;
            }
            set
            {
                _TodayHeaderVisibility = value;
                this.RaisePropertyChanged("TodayHeaderVisibility");
            }
        }

        private bool _IsScheduleListShow = false;

        public bool IsScheduleListShow
        {
            get
            {
                return _IsScheduleListShow;
            }
            set
            {
                _IsScheduleListShow = value;
                this.OnPropertyChanged("IsScheduleListShow");

            }
        }
        private bool _IsScheduleProgrammeShow = false;

        public bool IsScheduleProgrammeShow
        {
            get
            {
                return _IsScheduleProgrammeShow;
            }
            set
            {
                _IsScheduleProgrammeShow = value;
                this.OnPropertyChanged("IsScheduleProgrammeShow");
            }
        }
        private bool _IsScheduleCalendarShow = false;

        public bool IsScheduleCalendarShow
        {
            get
            {
                return _IsScheduleCalendarShow;
            }
            set
            {
                _IsScheduleCalendarShow = value;
                this.OnPropertyChanged("IsScheduleCalendarShow");
            }
        }

        private bool _IsShowAddSchedule = false;
        public bool IsShowAddSchedule
        {
            get
            {
                return _IsShowAddSchedule;
            }
            set
            {
                _IsShowAddSchedule = value;
                this.RaisePropertyChanged("IsShowAddSchedule");
            }
        }

        private int _AllScheduleCount = 0;

        /// <summary>
        /// The setter also raises AllScheduleCountStr, because that label is computed from this
        /// count and would otherwise not refresh in bindings; the Today, Three and Seven counts
        /// below follow the same pattern.
        /// </summary>
        public int AllScheduleCount
        {
            get
            {
                return _AllScheduleCount;
            }
            set
            {
                _AllScheduleCount = value;
                this.OnPropertyChanged("AllScheduleCount");
                this.OnPropertyChanged("AllScheduleCountStr");
            }
        }

        /// <summary>
        /// Joins a fixed label, a bullet and the count, so a count of 5 ends the label with "5".
        /// </summary>
        public string AllScheduleCountStr => $"{"全部事项 • " + AllScheduleCount}";

        private int _TodayScheduleCount = 0;
        public int TodayScheduleCount
        {
            get
            {
                return _TodayScheduleCount;
            }
            set
            {
                _TodayScheduleCount = value;
                this.OnPropertyChanged("TodayScheduleCount");
                this.OnPropertyChanged("TodayScheduleCountStr");
            }
        }
        public string TodayScheduleCountStr => $"{"今日事项 • " + TodayScheduleCount}";

        private int _ThreeScheduleCount = 0;
        public int ThreeScheduleCount
        {
            get
            {
                return _ThreeScheduleCount;
            }
            set
            {
                _ThreeScheduleCount = value;
                this.OnPropertyChanged("ThreeScheduleCount");
                this.OnPropertyChanged("ThreeScheduleCountStr");
            }
        }
        public string ThreeScheduleCountStr => $"{"最近3天 • " + ThreeScheduleCount}";

        private int _SevenScheduleCount = 0;

        public int SevenScheduleCount
        {
            get
            {
                return _SevenScheduleCount;
            }
            set
            {
                _SevenScheduleCount = value;
                this.OnPropertyChanged("SevenScheduleCount");
                this.OnPropertyChanged("SevenScheduleCountStr");
            }
        }
        public string SevenScheduleCountStr => $"{"最近7天 • " + SevenScheduleCount}";

        //原始数据
        public List<SyncScheduleModel> AllScheduleList { get; private set; } = null;
 

        private ObservableCollection<ScheduleNode> _ScheduleNodeList = new ObservableCollection<ScheduleNode>();

        /// <summary>
        /// Groups replaces this whole collection on each rebuild, while DeleteScheduleView and
        /// AddScheduleView insert and remove nodes in place.
        /// </summary>
        public ObservableCollection<ScheduleNode> ScheduleNodeList
        {
            get { return _ScheduleNodeList; }
            set
            {
                _ScheduleNodeList = value;
                this.OnPropertyChanged("ScheduleNodeList");
            }
        }

        private string currentMonth;
        /// <summary>
        /// 当前月份
        /// </summary>
        public string CurrentMonth
        {
            // The getter is always derived from CurrentDate, so a month of 3 yields "3月".
            // CurrentDate's setter raises this name so that the label follows the date.
            get { return string.Format("{0}月", CurrentDate.Month); }
            set
            {
                currentMonth = value;
                this.OnPropertyChanged("CurrentMonth");
            }
        }

        /// <summary>
        /// Starts at today's date with the time of day cleared.
        /// </summary>
        private DateTime currentDate = DateTime.Now.Date;
        /// <summary>
        /// 当前日期
        /// </summary>
        public DateTime CurrentDate
        {
            get { return currentDate; }
            set
            {
                currentDate = value;
                this.OnPropertyChanged("CurrentDate");
                this.OnPropertyChanged("CurrentMonth");
            }
        }

        private bool _IsHideFinish = false;
        /// <summary>
        /// Every assignment re-filters and persists the value, including the one GetSetting makes
        /// during construction.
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
                this.OnPropertyChanged("IsHideFinish");
                ScheduleFilterHandle();
                ScheduleManage.SaveSetting(SettingKeys.ScheduleHideFinish, IsHideFinish.ToString());
            }
        }

        /// <summary>
        /// Each field remembers the node last built for its group, so that Groups can carry the
        /// user's expand or collapse state into the next rebuild; null means no earlier node, which
        /// Groups treats as expanded.
        /// </summary>
        private ScheduleNode GroupDone = null;
        private ScheduleNode GroupAbort = null;
        private ScheduleNode GroupDoing = null;
        private ScheduleNode GroupDelay = null;
        private ScheduleNode GroupNoTime = null;




        /// <summary>
        /// The All default is overwritten in the constructor, first with Today and then with the
        /// stored setting.
        /// </summary>
        private ScheduleTimeFilterEnum _TimeFilterEnum = ScheduleTimeFilterEnum.All;
        public ScheduleTimeFilterEnum TimeFilterEnum
        {
            get { return _TimeFilterEnum; }
            set
            {
                _TimeFilterEnum = value;
                this.OnPropertyChanged("TimeFilterEnum");
            }
        }


        public ICommand TimeFilterChangeCommand { get; set; }
        public ICommand SeeCommand { get; set; }
        public ICommand SeeTagertRelCommand { get; set; }
        public ICommand TabListChangeCommand { get; set; }
        public ICommand TreeViewLoadedCommand { get; set; }

 
 
        /// <summary>
        /// Selects the list tab (argument 0) before starting the first full load.
        /// </summary>
        public override void Initialized()
        {
            base.Initialized();
            TabListChangeCommand.Execute(0);
            RefreshScheduleList();
        }
        /// <summary>
        /// A full reload happens here only when a brain-map change arrived since the last visit;
        /// the flag is reset either way.
        /// </summary>
        public override void InitStationaryContent()
        {
            base.InitStationaryContent();
            if (hasBrainMapStateChanged)
            {
                RefreshScheduleList();
            }
            hasBrainMapStateChanged = false;
        }



        /// <summary>
        /// Ignores any argument that is not a RoutedEventArgs whose source is a RadTreeView,
        /// leaving treeView unchanged.
        /// </summary>
        private void TreeViewLoadedCommandExecute(object obj)
        {
            if (obj is RoutedEventArgs args)
            {
                if (args.Source is RadTreeView tree)
                {
                    treeView = tree;
                }
            }
        }


        /// <summary>
        /// Expects the selected ComboBoxItem, whose Tag holds the enum's integer value as text; a
        /// Tag of "2" becomes (ScheduleTimeFilterEnum)2. A non-numeric Tag makes int.Parse throw.
        /// The method does nothing before the first load.
        /// </summary>
        public void TimeFilterChangeCommandExecute(object obj)
        {
            if (AllScheduleList == null)
            {
                return;
            }
            if (obj is ComboBoxItem item)
            {
                Stopwatch stopwatch = Stopwatch.StartNew();
                int tag = int.Parse(item.Tag.ToString());
                TimeFilterEnum = (ScheduleTimeFilterEnum)tag;
                ScheduleFilterHandle();
                stopwatch.Stop();
                if (HasSaveTimeFilter)
                {
                    ScheduleManage.SaveSetting(SettingKeys.ScheduleTimeFilter, TimeFilterEnum.ToString());
                }
                LogLocalFactory.LogInfo($"TimeFilterChangeCommandExecute :{stopwatch.ElapsedMilliseconds}");
            }

        }

        /// <summary>
        /// Full reload. A second call while a refresh runs returns immediately. The work runs on a
        /// pool thread and ends by calling ScheduleFilterHandle, so the filtered tree is rebuilt
        /// from the new list.
        /// </summary>
        public void RefreshScheduleList()
        {
            if (Refreshing)
            {
                return;
            }
            Refreshing = true;
            Task.Run(() =>
            {
                try
                {
                    // Returning inside the try still runs the finally block, so Refreshing is
                    // cleared even when no user is signed in.
                    if (SystemContext.User?.UserID == null)
                    {
                        return;
                    }
                    lock (refreshLock)
                    {
                    Stopwatch stopwatch = Stopwatch.StartNew();

                    List<SyncScheduleModel> allmodes = new List<SyncScheduleModel>();
                    foreach (var mode in SynchManage.Instance.GetSyncDatas<SyncScheduleModel>(null))
                    {
                        if (!mode.IsDeleted)
                        {
                            // Keeps a model only when the user created it, or when one of its
                            // participants was created by or refers to the user.
                            if (mode.Creator != SystemContext.User?.UserID && !mode.Participants.Exists(T => T.Creator == SystemContext.User?.UserID || T.UserId == SystemContext.User?.UserID))
                            {
                                continue;
                            }
                            // A model that is still in the to-do state, or one that has not been
                            // accepted, is left out of the page.
                            if (mode == null || mode.State == (int)ScheduleStates.ToDo || !mode.HasAccept)
                            {
                                continue;
                            }
                            // The group name and sort time are stored on the model itself, so
                            // later filtering, grouping and sorting read them without recomputing.
                            SetScheduleGroupName(mode);
                            SetScheduleGroupSortTime(mode);
                            allmodes.Add(mode);

                        }

                    }
                    // Assigned before the next steps because Statistics, and
                    // SetTargetRelationSource through it, read AllScheduleList instead of a
                    // parameter.
                    AllScheduleList = allmodes;
                    // Has to precede filtering, because Filter keeps finished and aborted items
                    // under non-All windows by their StateChangeTime, and GroupSort orders those
                    // groups by it.
                    SetStateChangedTime(AllScheduleList);

                    Statistics();

                    ScheduleFilterHandle();

                    stopwatch.Stop();
                    LogLocalFactory.LogInfo($"重新刷新首页事项列表全量数据耗时{stopwatch.ElapsedMilliseconds}");
                    }
                }
                catch (Exception ex)
                {
                    // A failure is shown to the user with this message, and the finally block
                    // still clears Refreshing.
                    ExceptionHelper.Show(ex, "刷新事项页出错！");
                }
                finally
                {
                    Refreshing = false;
                }
            });

        }

        /// <summary>
        /// Incremental refresh. The message argument must be a List&lt;string&gt; of schedule ids;
        /// any other argument does nothing. Refreshing is set without being checked, so
        /// RefreshScheduleList calls made while this task runs return immediately.
        /// </summary>
        private void ScheduleListRefreshHandle(object sender, MessageEventArgs args)
        {
            Refreshing = true;
            Task.Run(() =>
            {
                try
                {
                    lock (refreshLock)
                    {
                        Stopwatch stopwatch = Stopwatch.StartNew();
                        // Before the first full load there is nothing to patch, and a later full
                        // load reads every record anyway.
                        if (AllScheduleList == null)
                        {
                            return;
                        }
                        if (args?.Argument is List<string> scheduleIds)
                        {
                            SyncSchedules(scheduleIds);
                            stopwatch.Stop();
                            LogLocalFactory.LogInfo($"增量刷新{scheduleIds.Count}个数据耗时{stopwatch.ElapsedMilliseconds}");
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
        /// Applies an incremental sync for the given ids. A deleted task, or one the user no longer
        /// creates or takes part in, or that is no longer accepted or is to-do, is removed. A
        /// changed task is replaced. A new relevant task is added. Entries whose local and server
        /// modify times both match are skipped as unchanged.
        /// </summary>
        private void SyncSchedules(List<string> scheduleIds)
        {
            // Fetches only the records for the changed ids.
            List<SyncScheduleModel> newModel = SynchManage.Instance.GetSyncDatas<SyncScheduleModel>(scheduleIds);

            List<SyncScheduleModel> addScheduleModels = new List<SyncScheduleModel>();
            List<SyncScheduleModel> deleteScheduleModels = new List<SyncScheduleModel>();
            Dictionary<SyncScheduleModel, SyncScheduleModel> modifyScheduleModels = new Dictionary<SyncScheduleModel, SyncScheduleModel>();

            // Works on a copy so that AllScheduleList is replaced in one assignment at the end and
            // is never seen half-updated.
            List<SyncScheduleModel> models = AllScheduleList.ToList();
            // ToDictionary throws on a duplicate Id; such a failure ends up in the handler's catch
            // and is logged.
            Dictionary<string, SyncScheduleModel> modelsById = models.ToDictionary(K => K.Id, V => V);

            foreach (var scheduleModel in newModel)
            {
                // Unaccepted or to-do tasks are skipped unless deleted or already listed, so a
                // deletion or change still removes a task that was listed before.
                if (!scheduleModel.IsDeleted && !modelsById.ContainsKey(scheduleModel.Id) && (!scheduleModel.HasAccept || scheduleModel.State == (int)ScheduleStates.ToDo))
                {
                    continue;
                }
                // Stamped before the comparisons so that any model added or swapped in already
                // carries the group name and sort time the view needs.
                SetScheduleGroupName(scheduleModel);
                SetScheduleGroupSortTime(scheduleModel);

                if (modelsById.TryGetValue(scheduleModel.Id, out SyncScheduleModel model))
                {
                    if (scheduleModel.IsDeleted)
                    {
                        deleteScheduleModels.Add(model);
                        models.Remove(model);
                        continue;
                    }
                    if (scheduleModel.LocalModifyTime == model.LocalModifyTime && scheduleModel.ModifyTime == model.ModifyTime)
                    {
                        continue;
                    }
                    // The modified record is still the user's, accepted and past to-do, so it is
                    // recorded as old to new and swapped in the working list; UpdateScheduleView
                    // later moves its node.
                    if ((scheduleModel.Creator == SystemContext.User?.UserID || scheduleModel.Participants.Exists(T => T.Creator == SystemContext.User?.UserID || T.UserId == SystemContext.User?.UserID)) && scheduleModel.HasAccept && scheduleModel.State != (int)ScheduleStates.ToDo)
                    {
                        modifyScheduleModels.Add(model, scheduleModel);
                        models.Remove(model);
                        models.Add(scheduleModel);
                    }
                    else
                    {
                        // The record no longer qualifies for this page, so its existing node is
                        // queued for removal.
                        deleteScheduleModels.Add(model);
                        models.Remove(model);
                    }
                }
                else
                {
                    if (!scheduleModel.IsDeleted)
                    {
                        // A new record is added only when the user created it or takes part in it.
                        if (scheduleModel.Creator != SystemContext.User?.UserID && !scheduleModel.Participants.Exists(T => T.Creator == SystemContext.User?.UserID || T.UserId == SystemContext.User?.UserID))
                        {
                            continue;
                        }
                        addScheduleModels.Add(scheduleModel);
                        models.Add(scheduleModel);
                    }
                }

            }
            // Applies the accept and to-do rule over the whole merged list before it becomes the
            // shared list.
            this.AllScheduleList = models.Where(T => T.HasAccept && T.State != (int)ScheduleStates.ToDo).ToList();
            Statistics();
            // Used here only for its side effect of recomputing the four time-window counts
            // through CaculateCount. The tree is patched below instead of being rebuilt by Groups.
            ScheduleFilter();
            // Tree nodes are bound to the UI, so they are changed on its thread. Deletions run
            // first, then additions, then modifications, which themselves remove the old node and
            // add the new one.
            InvokeOnUIThread(() =>
            {
                DeleteScheduleView(deleteScheduleModels);
                AddScheduleView(addScheduleModels);
                UpdateScheduleView(modifyScheduleModels);
            });
        }
        /// <summary>
        /// Indexes every item node under every group by Id, removes each matching node from its
        /// parent, and then removes any group left empty. Ids without a node are skipped. Group
        /// removal happens after the loop, and a group is queued only once, at the moment its last
        /// child goes.
        /// </summary>
        private void DeleteScheduleView(List<SyncScheduleModel> deleteScheduleModels)
        {
            if (deleteScheduleModels.Count > 0)
            {
                List<ScheduleNode> delGroup = new List<ScheduleNode>();
                Dictionary<string, ScheduleNode> nodesById = ScheduleNodeList.SelectMany(T => T.Children).ToDictionary(K => K.Id, V => V);
                foreach (var model in deleteScheduleModels)
                {
                    if (nodesById.TryGetValue(model.Id, out ScheduleNode viewModel))
                    {
                        viewModel.Parent.Children.Remove(viewModel);
                        if (viewModel.Parent.Children.Count == 0)
                        {
                            delGroup.Add(viewModel.Parent);
                        }
                    }
                }
                foreach (var item in delGroup)
                {
                    ScheduleNodeList.Remove(item);
                }
            }
        }

        private void AddScheduleView(List<SyncScheduleModel> addScheduleModels)
        {
            // Repeats SeeHandle's participant rules for the to-do and distribute modes so that new
            // items appear only in the matching view; other modes add them unfiltered here.
            if (SeeEnum == ScheduleSeeEnum.ScheduleToDo)
            {
                addScheduleModels = addScheduleModels.
                    Where(T => T.Participants.Any(K => K.UserId == SystemContext.User.UserID)).
                    ToList();
            }
            else if (SeeEnum == ScheduleSeeEnum.ScheduleDistribute)
            {
                addScheduleModels = addScheduleModels.
                    Where(T => T.Participants.Any(K => K.Creator == SystemContext.User.UserID && K.Creator != K.UserId)).
                    ToList();

            }
            if (addScheduleModels.Count() > 0)
            {
                // Builds all view models in one batch so that the target lookup inside
                // ConverterScheduleVMs is made once.
                Dictionary<string, ScheduleViewModel> models = ConverterScheduleVMs(addScheduleModels).ToDictionary(K => K.Id, V => V);
                ScheduleNode group;
                ScheduleNode lastAddViewModel = null;
                foreach (var item in addScheduleModels)
                {
                    // While targets are selected, only items whose master diagram id is among them
                    // are added.
                    if (SelectedMasterIds.Count > 0 && !SelectedMasterIds.Contains(item.MasterDiagramId))
                    {
                        continue;
                    }
                    // Finds the group node whose Id equals the item's group name; a missing group
                    // is created expanded and inserted at its enum-ordered position.
                    group = ScheduleNodeList.FirstOrDefault(T => T.Id == item.GroupName);
                    if (group == null)
                    {
                        group = new ScheduleNode()
                        {
                            IsExpanded = true,
                            Id = item.GroupName,
                            DataType = typeof(GroupInfoModel),
                            Data = new GroupInfoModel()
                            {
                                Name = item.GroupName
                            },
                            Children = new ObservableCollection<ScheduleNode>()
                        };
                        var index = GetGroupSortIndex(item.GroupName);
                        ScheduleNodeList.Insert(index, group);
                    }
                    // Refetches the group's current children and recomputes their sort times, so
                    // the insertion index is worked out against fresh data. For example, in a
                    // group sorted by GroupSortTime with children at 09:00 and 14:00, a new item
                    // at 11:00 gets index 1.
                    var ids = group.Children.Select(T => T.Id).ToList();
                    var groupScheduleModels = SynchManage.Instance.GetSyncDatas<SyncScheduleModel>(ids);
                    foreach (var ite in groupScheduleModels)
                    {
                        SetScheduleGroupSortTime(ite);
                    }
                    var gorupIndex = GetGroupSortIndex(item.GroupName, item, groupScheduleModels);
                    var model = new ScheduleNode()
                    {
                        Id = item.Id,
                        Parent = group,
                        DataType = typeof(ScheduleViewModel),
                        Data = models[item.Id],
                        Children = new ObservableCollection<ScheduleNode>()
                    };
                    group.Children.Insert(gorupIndex, model);
                    lastAddViewModel = model;
                }
                // Clears the tree's selection and selects the last inserted node, so that when
                // several items arrive at once only that one ends up selected.
                if (lastAddViewModel != null)
                {
                    treeView.SelectedItem = null;
                    lastAddViewModel.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// A change is applied as a removal of the old node followed by an insertion of the new
        /// one. This way, a changed group name, such as a state moving to done, puts the node under
        /// its new group in sorted position.
        /// </summary>
        private void UpdateScheduleView(Dictionary<SyncScheduleModel, SyncScheduleModel> modifyScheduleModels)
        {
            if (modifyScheduleModels.Count > 0)
            {
                DeleteScheduleView(modifyScheduleModels.Keys.ToList());
                AddScheduleView(modifyScheduleModels.Values.ToList());
            }
        }




        /// <summary>
        /// Parses the argument as an integer: 0 is the list tab, 1 the programme tab and 2 the
        /// calendar tab. Any other value leaves every flag unchanged, and non-numeric text makes
        /// int.Parse throw.
        /// </summary>
        public void TabListChangeCommandExecute(object obj)
        {
            switch (int.Parse(obj.ToString()))
            {
                default:
                    break;
                case 0:
                    //区分列表视图、编程视图和日历视图的内容布局
                    IsScheduleListShow = true;
                    IsScheduleProgrammeShow = false;
                    IsScheduleCalendarShow = false;
                    // In the list tab, the add button is hidden while specific targets are
                    // selected.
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


        #region 筛选
        /// <summary>
        /// Filters and then rebuilds the tree. When ScheduleFilter returns null because nothing is
        /// loaded, Groups returns early and the current tree stays.
        /// </summary>
        internal void ScheduleFilterHandle()
        {
            Stopwatch stopwatch = Stopwatch.StartNew();

            var newData = ScheduleFilter();
            Groups(newData);
            stopwatch.Stop();

            LogLocalFactory.LogInfo($"事项刷新耗时{stopwatch.ElapsedMilliseconds}");

        }

        /// <summary>
        /// Takes the view-mode subset and refreshes the four window counts from it, whatever window
        /// is active, then returns the subset narrowed by the current TimeFilterEnum.
        /// </summary>
        private List<SyncScheduleModel> ScheduleFilter()
        {

            var seedata = SeeHandle();
            if (seedata == null)
            {
                return null;
            }

            CaculateCount(seedata);

            return Filter(seedata, TimeFilterEnum);
        }

        /// <summary>
        /// Returns a new list and leaves the input untouched. Under All, every item passes, because
        /// undated items and the All case both add it. IsHideFinish is then applied in every
        /// window, so the counts from CaculateCount honour it as well.
        /// </summary>
        private List<SyncScheduleModel> Filter(IEnumerable<SyncScheduleModel> syncSchedules, ScheduleTimeFilterEnum filterEnum)
        {
            List<SyncScheduleModel> models = new List<SyncScheduleModel>();

            foreach (var syncSchedule in syncSchedules)
            {
                // Outside All, finished and aborted items skip every date rule and are kept only
                // if their state changed today; under All this block is skipped, so they are kept
                // whenever they changed.
                if (ScheduleTimeFilterEnum.All != filterEnum)
                {
                    if (syncSchedule.State == (int)ScheduleStates.Abort || syncSchedule.State == (int)ScheduleStates.Done)
                    {
                        if (!syncSchedule.StateChangeTime.HasValue)
                        {
                            continue;
                        }
                        // Whole dates are compared here and in the date cases below, so the year
                        // takes part.
                        if (syncSchedule.StateChangeTime.Value.Date != DateTime.Now.Date)
                        {
                            continue;
                        }
                        models.Add(syncSchedule);
                        continue;
                    }
                }

                // An item with none of OneDate, EndDate or StartDate passes every window.
                if (!syncSchedule.OneDate.HasValue && !syncSchedule.EndDate.HasValue && !syncSchedule.StartDate.HasValue)
                {
                    models.Add(syncSchedule);
                    continue;
                }

                switch (filterEnum)
                {
                    case ScheduleTimeFilterEnum.All:
                        models.Add(syncSchedule);
                        break;
                    // The checks are tried in order, and the first match adds the item. With today
                    // as day 100: a OneDate of 99 passes; a StartDate of 98 with an EndDate of 105
                    // passes as a running range; an EndDate of 97 passes as past due; a StartDate
                    // of 101 with no EndDate fails every check.
                    case ScheduleTimeFilterEnum.Today:
                        if (syncSchedule.OneDate.HasValue && syncSchedule.OneDate.Value.Date <= DateTime.Now.Date)
                        {
                            models.Add(syncSchedule);
                            break;
                        }
                        if (syncSchedule.EndDate.HasValue && syncSchedule.StartDate.HasValue && syncSchedule.StartDate.Value.Date <= DateTime.Now.Date && syncSchedule.EndDate.Value.Date >= DateTime.Now.Date)
                        {
                            models.Add(syncSchedule);
                            break;
                        }
                        if (syncSchedule.EndDate.HasValue && syncSchedule.EndDate.Value.Date <= DateTime.Now.Date)
                        {
                            models.Add(syncSchedule);
                            break;
                        }
                        if (syncSchedule.StartDate.HasValue && syncSchedule.StartDate.Value.Date == DateTime.Now.Date)
                        {
                            models.Add(syncSchedule);
                            break;
                        }


                        break;
                    case ScheduleTimeFilterEnum.Three:
                        // The condition reduces to "date is at most today plus 2", because
                        // a day cannot be both after and before today. Past days also pass. With
                        // today on day 100, days 1 to 102 pass and day 103 does not.
                        if (syncSchedule.OneDate.HasValue && !(syncSchedule.OneDate.Value.Date > DateTime.Now.Date && (syncSchedule.OneDate.Value.Date < DateTime.Now.Date || syncSchedule.OneDate.Value.Date > DateTime.Now.AddDays(2).Date)))
                        {
                            models.Add(syncSchedule);
                            break;
                        }
                        if (syncSchedule.EndDate.HasValue && !(syncSchedule.EndDate.Value.Date > DateTime.Now.Date && (syncSchedule.EndDate.Value.Date < DateTime.Now.Date || syncSchedule.EndDate.Value.Date > DateTime.Now.AddDays(2).Date)))
                        {
                            models.Add(syncSchedule);
                            break;
                        }
                        if (syncSchedule.StartDate.HasValue && !(syncSchedule.StartDate.Value.Date > DateTime.Now.Date && (syncSchedule.StartDate.Value.Date < DateTime.Now.Date || syncSchedule.StartDate.Value.Date > DateTime.Now.AddDays(2).Date)))
                        {
                            models.Add(syncSchedule);
                            break;
                        }

                        break;
                    // Same shape as the three-day case but bounded at today plus 6: with today as
                    // day 100, dates up to 106 pass and 107 does not.
                    case ScheduleTimeFilterEnum.Seven:
                        if (syncSchedule.OneDate.HasValue && !(syncSchedule.OneDate.Value.Date > DateTime.Now.Date && (syncSchedule.OneDate.Value.Date < DateTime.Now.Date || syncSchedule.OneDate.Value.Date > DateTime.Now.AddDays(6).Date)))
                        {
                            models.Add(syncSchedule);
                            break;
                        }
                        if (syncSchedule.EndDate.HasValue && !(syncSchedule.EndDate.Value.Date > DateTime.Now.Date && (syncSchedule.EndDate.Value.Date < DateTime.Now.Date || syncSchedule.EndDate.Value.Date > DateTime.Now.AddDays(6).Date)))
                        {
                            models.Add(syncSchedule);
                            break;
                        }
                        if (syncSchedule.StartDate.HasValue && !(syncSchedule.StartDate.Value.Date > DateTime.Now.Date && (syncSchedule.StartDate.Value.Date < DateTime.Now.Date || syncSchedule.StartDate.Value.Date > DateTime.Now.AddDays(6).Date)))
                        {
                            models.Add(syncSchedule);
                            break;
                        }


                        break;
                    default:
                        break;
                }

            }

            // Only the done state is removed; aborted items stay.
            if (IsHideFinish)
            {
                models = models.Where(t => t.State != (int)ScheduleStates.Done).ToList();
            }

            return models;
        }

        /// <summary>
        /// Runs Filter four times on the same subset, once per window. Because Filter applies
        /// IsHideFinish, done items drop out of all four counts while hiding is on.
        /// </summary>
        private void CaculateCount(IEnumerable<SyncScheduleModel> schedules)
        {
            List<SyncScheduleModel> allModels = Filter(schedules, ScheduleTimeFilterEnum.All);
            AllScheduleCount = allModels.Count();

            List<SyncScheduleModel> todayModels = Filter(schedules, ScheduleTimeFilterEnum.Today);
            TodayScheduleCount = todayModels.Count();

            List<SyncScheduleModel> threemodels = Filter(schedules, ScheduleTimeFilterEnum.Three);
            ThreeScheduleCount = threemodels.Count();

            List<SyncScheduleModel> sevenmodels = Filter(schedules, ScheduleTimeFilterEnum.Seven);
            SevenScheduleCount = sevenmodels.Count();
        }

        /// <summary>
        /// A missing or unparsable hide setting leaves hideFinish false, so finished items are
        /// shown. Assigning IsHideFinish also writes the value straight back to settings.
        /// </summary>
        private void GetSetting()
        {
            {
                var result = bool.TryParse(ScheduleManage.GetSetting(SettingKeys.ScheduleHideFinish), out bool hideFinish);
                IsHideFinish = hideFinish;
            }
            {
                var settingContent = ScheduleManage.GetSetting(SettingKeys.ScheduleTimeFilter);
                // Enum.TryParse accepts the enum member names that TimeFilterChangeCommandExecute
                // saves; any other content falls back to Today.
                if (Enum.TryParse(typeof(ScheduleTimeFilterEnum), settingContent, out object timeFilter))
                {
                    TimeFilterEnum = (ScheduleTimeFilterEnum)timeFilter;
                }
                else
                {
                    TimeFilterEnum = ScheduleTimeFilterEnum.Today;

                }
            }

        }

        /// <summary>
        /// Removes the ScheduleListRefresh subscription along with the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.ScheduleListRefresh, ScheduleListRefreshHandle);
        }

        /// <summary>
        /// Rebuilds the whole tree. Groups are ordered by the enum value that GroupName parses to,
        /// so every GroupName must be a ScheduleGroupNames member name, which SetScheduleGroupName
        /// guarantees; Enum.Parse throws otherwise. Items inside each group are ordered by
        /// GroupSort.
        /// </summary>
        private void Groups(IEnumerable<SyncScheduleModel> syncSchedules)
        {
            if (syncSchedules == null)
            {
                return;
            }

            List<ScheduleNode> groups = new List<ScheduleNode>();
            if (IsHideFinish)
            {
                // SetScheduleGroupName gives every done model the 已完成 group, so while hiding is on
                // that group is left out entirely.
                syncSchedules = syncSchedules.Where(T => T.GroupName != ScheduleGroupNames.已完成.ToString());
            }
            // An empty result still replaces the collection, so the previous nodes disappear from
            // the tree.
            if (!syncSchedules.Any())
            {
                ScheduleNodeList = new ObservableCollection<ScheduleNode>(groups);
                return;
            }
            var syncSchedulesGroups = syncSchedules.OrderBy(T => (ScheduleGroupNames)Enum.Parse(typeof(ScheduleGroupNames), T.GroupName)).GroupBy(T => T.GroupName).ToList();
            ScheduleNode group = null;
            ScheduleNode child = null;
            // Keyed by schedule Id; ToDictionary throws if two schedules share an Id.
            Dictionary<string, ScheduleViewModel> ScheduleViewMode = ConverterScheduleVMs(syncSchedules).ToDictionary(K => K.Id, V => V);
            foreach (var schedulesGroup in syncSchedulesGroups)
            {
                group = new ScheduleNode()
                {
                    Id = schedulesGroup.Key,
                    DataType = typeof(GroupInfoModel),
                    Data = new GroupInfoModel()
                    {
                        Name = schedulesGroup.Key
                    },
                    Children = new ObservableCollection<ScheduleNode>()
                };
                var sortSchedules = GroupSort(schedulesGroup.Key, schedulesGroup);
                // Copies the expand state from the node built last time for this group, then
                // records the new node. If the user collapsed the 已延期 group, the next rebuild
                // creates it collapsed too. Groups not named here always take the initializer's
                // default.
                if (schedulesGroup.Key == ScheduleGroupNames.已延期.ToString())
                {
                    group.IsExpanded = GroupDelay == null || GroupDelay.IsExpanded;
                    GroupDelay = group;
                }
                else if (schedulesGroup.Key == ScheduleGroupNames.已完成.ToString())
                {
                    group.IsExpanded = GroupDone == null || GroupDone.IsExpanded;
                    GroupDone = group;
                }
                else if (schedulesGroup.Key == ScheduleGroupNames.已中止.ToString())
                {
                    group.IsExpanded = GroupAbort == null || GroupAbort.IsExpanded;
                    GroupAbort = group;
                }
                else if (schedulesGroup.Key == ScheduleGroupNames.无时间.ToString())
                {
                    group.IsExpanded = GroupNoTime == null || GroupNoTime.IsExpanded;
                    GroupNoTime = group;
                }
                else if (schedulesGroup.Key == ScheduleGroupNames.进行中.ToString())
                {
                    group.IsExpanded = GroupDoing == null || GroupDoing.IsExpanded;
                    GroupDoing = group;
                }
                foreach (var item in sortSchedules)
                {
                    child = new ScheduleNode()
                    {
                        Id = item.Id,
                        Parent = group,
                        DataType = typeof(ScheduleViewModel),
                        Data = ScheduleViewMode[item.Id],
                        Children = new ObservableCollection<ScheduleNode>()
                    };
                    group.Children.Add(child);
                }
                groups.Add(group);
            }
            ScheduleNodeList = new ObservableCollection<ScheduleNode>(groups);
        }
        /// <summary>
        /// Picks a group name by precedence: done, aborted, then OneDate, EndDate, StartDate, and
        /// finally 无时间 when no date is set. The deadline is checked against the clock when this
        /// runs, and the result is stored, so it holds until the model is processed again.
        /// </summary>
        private void SetScheduleGroupName(SyncScheduleModel model)
        {
            if (model.State == (int)ScheduleStates.Done)
            {
                model.GroupName = ScheduleGroupNames.已完成.ToString();
                return;
            }
            if (model.State == (int)ScheduleStates.Abort)
            {
                model.GroupName = ScheduleGroupNames.已中止.ToString();
                return;
            }
            if (model.OneDate != null)
            {
                var dateTime = model.OneDate.Value.Date;
                // A single-day item with no times gets its deadline at 23:59:59 of that day; with
                // an EndTime, the deadline is that time on that day. A OneDate of yesterday with
                // no times is therefore past due now.
                if (model.StartTime == null && model.EndTime == null)
                {
                    dateTime = dateTime.AddHours(23).AddMinutes(59).AddSeconds(59);
                }
                else if (model.EndTime != null)
                {
                    dateTime = dateTime.Add(model.EndTime.Value);
                }
                else if (model.StartTime != null)
                {
                    model.GroupName = ScheduleGroupNames.进行中.ToString();
                    return;
                }
                // A passed deadline is also stored as DelayTime, which GroupSort and the day tip
                // in ConverterScheduleVMs read.
                if (dateTime < DateTime.Now)
                {
                    model.DelayTime = dateTime;
                    model.GroupName = ScheduleGroupNames.已延期.ToString();
                    return;
                }
                else
                {
                    model.GroupName = ScheduleGroupNames.进行中.ToString();
                    return;
                }
            }
            else if (model.EndDate != null)
            {
                // Same deadline rule as the single-day case: the EndTime on the end date, or
                // 23:59:59 when no EndTime is set.
                var dateTime = model.EndDate.Value.Date;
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
                else
                {
                    model.GroupName = ScheduleGroupNames.进行中.ToString();
                    return;
                }
            }
            else if (model.StartDate != null)
            {
                model.GroupName = ScheduleGroupNames.进行中.ToString();
                return;
            }
            model.GroupName = ScheduleGroupNames.无时间.ToString();
        }
        /// <summary>
        /// Orders a group's items. 已延期 is ordered by oldest deadline first; 已完成 and 已中止 by newest
        /// state change first; 无时间 by newest creation first; any other group by GroupSortTime
        /// ascending and then newest creation first.
        /// </summary>
        private IEnumerable<SyncScheduleModel> GroupSort(string groupName, IEnumerable<SyncScheduleModel> schedules)
        {
            if (groupName == ScheduleGroupNames.已延期.ToString())
            {
                return schedules.OrderBy(x => x.DelayTime);
            }
            else if (groupName == ScheduleGroupNames.已完成.ToString())
            {
                return schedules.OrderByDescending(x => x.StateChangeTime);
            }
            else if (groupName == ScheduleGroupNames.已中止.ToString())
            {
                return schedules.OrderByDescending(x => x.StateChangeTime);
            }
            else if (groupName == ScheduleGroupNames.无时间.ToString())
            {
                return schedules.OrderByDescending(x => x.CreateTime);

            }
            else
            {
                return schedules.OrderBy(T => T.GroupSortTime).ThenByDescending(T => T.CreateTime);
            }
        }

        /// <summary>
        /// Finds where a group node belongs among the current top-level nodes by enum order. If the
        /// existing group ids parse to enum values 0 and 2 and the new one to 1, the sorted list is
        /// 0, 1, 2 and index 1 is returned. Every top-level node Id must parse as a member name.
        /// </summary>
        private int GetGroupSortIndex(string groupName)
        {
            var order = (ScheduleGroupNames)Enum.Parse(typeof(ScheduleGroupNames), groupName);
            var names = ScheduleNodeList.Select(T => (ScheduleGroupNames)Enum.Parse(typeof(ScheduleGroupNames), T.Id)).ToList();
            names.Add(order);
            return names.OrderBy(T => T).ToList().IndexOf(order);
        }
        /// <summary>
        /// Adds the schedule to the caller's list and returns its position in that list sorted by
        /// GroupSort's rule for the group; the caller's list is left one element longer.
        /// </summary>
        private int GetGroupSortIndex(string groupName, SyncScheduleModel schedule, List<SyncScheduleModel> sortSchedules)
        {
            sortSchedules.Add(schedule);
            return GroupSort(groupName, sortSchedules).ToList().IndexOf(schedule);
        }
        /// <summary>
        /// Precedence here is OneDate, then StartDate, then EndDate, which differs from
        /// SetScheduleGroupName's order. A start time wins over an end time, and a missing time
        /// counts as 23:59:59. A model with no date keeps whatever GroupSortTime it had. A OneDate
        /// of the 10th with StartTime 09:00 sorts at the 10th 09:00.
        /// </summary>
        private void SetScheduleGroupSortTime(SyncScheduleModel item)
        {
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
            }
        }

        /// <summary>
        /// Wraps each model in a view model. CanJump is true only when the model's master diagram
        /// id has a target in AllTargetRelations, which includes ended targets even while they are
        /// hidden. ToDictionary throws if two targets share a MasterId.
        /// </summary>
        private List<ScheduleViewModel> ConverterScheduleVMs(IEnumerable<SyncScheduleModel> schedules)
        {
            List<ScheduleViewModel> scheduleVMS = new List<ScheduleViewModel>();
            ScheduleViewModel model = null;

            Dictionary<string, TargetRelation> validMasters = AllTargetRelations.ToDictionary(T => T.MasterId, V => V);


            foreach (var item in schedules)
            {
                model = new ScheduleViewModel(item.GetScheduleDto(), true);
                if (!string.IsNullOrEmpty(item.MasterDiagramId) && validMasters.ContainsKey(item.MasterDiagramId))
                {
                    model.CanJump = true;
                }
                else
                {
                    model.CanJump = false;
                }
                model.GroupName = item.GroupName;
                if (item.GroupName == ScheduleGroupNames.已延期.ToString())
                {
                    // TimeSpan.Days counts whole days only, so a deadline passed 1 day and 23
                    // hours ago shows 1.
                    model.DayTips = $"已延期{(DateTime.Now - item.DelayTime).Days}天";
                }
                else if (item.GroupName == ScheduleGroupNames.无时间.ToString())
                {
                    model.DayTips = $"已进行{(DateTime.Now - item.CreateTime).Days}天";
                }
                scheduleVMS.Add(model);

            }
            return scheduleVMS;
        }

        #endregion

        #region 分类

        /// <summary>
        /// Called first in the constructor, so these commands exist before any binding can use
        /// them.
        /// </summary>
        public void InitLeftPanel()
        {
            ScheduleCreateCommand = new HCommand(ScheduleCreateCommandExecute);
            ScheduleJumpCommand = new HCommand(ScheduleJumpCommandExecute);
        }
        public ICommand ScheduleCreateCommand { get; set; }
        public ICommand ScheduleJumpCommand { get; set; }



        /// <summary>
        /// Publishes the create request with this view model as sender, followed by a tracking
        /// event.
        /// </summary>
        private void ScheduleCreateCommandExecute(object obj)
        {
            MessageEventBus.Instance.Publish(MessageTokens.AddSurveyArchive, this, null);
            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
            {
                Argument = new HCommandTracking()
                {
                    ModuleType = "事项面板",
                    EventOpera = "新建目标",
                    OperaType = "新建目标"
                }
            });
        }



        /// <summary>
        /// Acts only on a TargetRelation and publishes its MasterId so the matching diagram is
        /// opened, followed by a tracking event; other arguments do nothing.
        /// </summary>
        private void ScheduleJumpCommandExecute(object obj)
        {
            if (obj is TargetRelation model)
            {
                MessageEventBus.Instance.Publish(MessageTokens.OpenSurveryArchive, null, new MessageEventArgs() { Argument = model.MasterId });
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                {
                    Argument = new HCommandTracking()
                    {
                        ModuleType = "事项面板",
                        EventOpera = "按目标分类",
                        OperaType = "点击跳转画布"
                    }
                });

            }
        }


        private int scheduleToDoCount;

        /// <summary>
        /// Set by Statistics. Unlike the to-do view, it leaves out done and aborted items.
        /// </summary>
        public int ScheduleToDoCount
        {
            get
            {
                return scheduleToDoCount;
            }
            set
            {
                scheduleToDoCount = value;
                this.RaisePropertyChanged("ScheduleToDoCount");
            }
        }
        private int scheduleDistributeCount;

        public int ScheduleDistributeCount
        {
            get
            {
                return scheduleDistributeCount;
            }
            set
            {
                scheduleDistributeCount = value;
                this.RaisePropertyChanged("ScheduleDistributeCount");
            }
        }
        private int targetRelationCount;

        /// <summary>
        /// Counts schedules rather than targets: it is the number of loaded schedules whose master
        /// id has a target currently listed.
        /// </summary>
        public int TargetRelationCount
        {
            get
            {
                return targetRelationCount;
            }
            set
            {
                targetRelationCount = value;
                this.RaisePropertyChanged("TargetRelationCount");
            }
        }

        private ObservableCollection<TargetRelation> targetRelations = new ObservableCollection<TargetRelation>();

        public ObservableCollection<TargetRelation> TargetRelations
        {
            get { return targetRelations; }
            set
            {
                targetRelations = value;
                this.RaisePropertyChanged("TargetRelations");
            }
        }

        /// <summary>
        /// Set by SeeTagertRelCommandExecute, cleared by SeeCommandExecute and pruned by
        /// SetTargetRelationSource. While it is non-empty, the list tab hides the add button and
        /// AddScheduleView skips items on other masters.
        /// </summary>
        public List<String> SelectedMasterIds { get; set; } = new List<string>();

        /// <summary>
        /// All targets for the master ids in the loaded schedules, before ended targets are
        /// filtered out; ConverterScheduleVMs reads it for CanJump.
        /// </summary>
        private List<TargetRelation> AllTargetRelations = new List<TargetRelation>();

        private ScheduleSeeEnum _SeeEnum = ScheduleSeeEnum.ScheduleToDo;

        /// <summary>
        /// The target and type views hide the add button, and the other views show it unless the
        /// calendar tab is active. The setter does not re-filter, so callers run
        /// ScheduleFilterHandle themselves.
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
                this.OnPropertyChanged("SeeEnum");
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

        /// <summary>
        /// The argument is parsed as the integer value of ScheduleSeeEnum. The stored time filter
        /// is then reloaded. The tree is rebuilt here only when that reloaded filter equals the one
        /// in effect before, and when it differs this method does not rebuild it. Afterwards the
        /// target selection is cleared, and the calendar is told the new mode.
        /// </summary>
        public void SeeCommandExecute(object obj)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            if (AllScheduleList == null)
            {
                return;
            }
            SeeEnum = (ScheduleSeeEnum)int.Parse(obj.ToString());
            ScheduleTimeFilterEnum timeFilter = TimeFilterEnum;
            var settingContent = ScheduleManage.GetSetting(SettingKeys.ScheduleTimeFilter);
            if (Enum.TryParse(typeof(ScheduleTimeFilterEnum), settingContent, out object timeFilterNew))
            {
                TimeFilterEnum = (ScheduleTimeFilterEnum)timeFilterNew;

            }
            else
            {
                TimeFilterEnum = ScheduleTimeFilterEnum.Today;

            }
            if (TimeFilterEnum == timeFilter)
            {
                ScheduleFilterHandle();
            }

            stopwatch.Stop();
            LogLocalFactory.LogInfo($"SeeCommandExecute :{stopwatch.ElapsedMilliseconds}");

            SelectedMasterIds.Clear();
            MessageEventBus.Instance.Publish(MessageTokens.ReloadCalendarDataEvent, null, new MessageEventArgs() { Argument = SeeEnum });
            MessageEventArgs messageEventArgs = new MessageEventArgs();
            // Modes other than distribute and to-do publish an empty tracking argument.
            if (SeeEnum == ScheduleSeeEnum.ScheduleDistribute)
            {
                messageEventArgs = new MessageEventArgs()
                {
                    Argument = new HCommandTracking()
                    {
                        ModuleType = "事项面板",
                        EventOpera = "切换分类",
                        OperaType = "我派发的"
                    }
                };
            }
            else if (SeeEnum == ScheduleSeeEnum.ScheduleToDo)
            {
                messageEventArgs = new MessageEventArgs()
                {
                    Argument = new HCommandTracking()
                    {
                        ModuleType = "事项面板",
                        EventOpera = "切换分类",
                        OperaType = "我待办的"
                    }
                };

            }
            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, messageEventArgs);
        }

        /// <summary>
        /// Switches to the target view, takes the argument as the new selection and rebuilds the
        /// tree.
        /// </summary>
        private void SeeTagertRelCommandExecute(object obj)
        {
            if (AllScheduleList == null)
            {
                return;
            }
            SeeEnum = ScheduleSeeEnum.ToTarget;

            SelectedMasterIds = obj as List<string>;

            ScheduleFilterHandle();
        }
        /// <summary>
        /// Starts true, so ended targets are hidden. Each change recomputes the target list and
        /// selection before rebuilding the tree.
        /// </summary>
        private bool _IsHideArchive = true;
        /// <summary>
        /// 隐藏已结束的目标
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
                SetTargetRelationSource();
                ScheduleFilterHandle();
                this.OnPropertyChanged("IsHideArchive");
            }
        }
        #endregion
        /// <summary>
        /// Returns a new list for the current view mode. To-do keeps items where the user is a
        /// participant. Distribute keeps items with a participant row the user created for someone
        /// else. The target view keeps items whose master id is selected, so an empty selection
        /// yields nothing. The type view and any other value keep everything. Null means nothing is
        /// loaded.
        /// </summary>
        private List<SyncScheduleModel> SeeHandle()
        {
            if (AllScheduleList == null)
            {
                return null;
            }
            var key = SystemContext.User.UserID;
            switch (SeeEnum)
            {
                case ScheduleSeeEnum.ScheduleToDo:
                    return AllScheduleList.Where(T => T.Participants.Any(K => K.UserId == SystemContext.User.UserID)).ToList();
                case ScheduleSeeEnum.ScheduleDistribute:
                    return AllScheduleList.Where(T => T.Participants.Any(K => K.Creator == SystemContext.User.UserID && K.Creator != K.UserId)).ToList();
                case ScheduleSeeEnum.ToTarget:

                    return AllScheduleList.Where(T => !string.IsNullOrEmpty(T.MasterDiagramId) && SelectedMasterIds.Contains(T.MasterDiagramId)).ToList();
                case ScheduleSeeEnum.ToType:
                    return AllScheduleList.ToList();

            }
            return AllScheduleList.ToList();
        }
        /// <summary>
        /// Recomputes the two left-panel badges over the whole loaded list, whatever the view and
        /// window, and then refreshes the target list, because the set of master ids may have
        /// changed.
        /// </summary>
        private void Statistics()
        {
            int scheduleToDoCount = 0;
            int scheduleDistributeCount = 0;
            foreach (var item in AllScheduleList)
            {
                if (item.Participants.Any(K => K.UserId == SystemContext.User.UserID) && item.State != (int)ScheduleStates.Done && item.State != (int)ScheduleStates.Abort)
                {
                    scheduleToDoCount++;
                }
                if (item.Participants.Any(K => K.Creator == SystemContext.User.UserID && K.Creator != K.UserId))
                {
                    scheduleDistributeCount++;
                }
            }
            ScheduleToDoCount = scheduleToDoCount;
            ScheduleDistributeCount = scheduleDistributeCount;
            SetTargetRelationSource();

        }

        private void SetStateChangedTime(IEnumerable<SyncScheduleModel> syncSchedules)
        {
            // Records without a cloud id are still passed in this list but are skipped in the loop
            // below.
            var ids = syncSchedules.Select(T => T.CloudScheduleId).ToList();
            List<sbyte> logTypes = new List<sbyte>()
            {
                3,
                24,
            };
            // Fetches state logs of operation types 3 and 24, the same two types SetStateTimes
            // reads for done and aborted records, grouped by schedule id.
            var scheduleLogList = SynchManage.Instance.GetScheduleLogByStatus(ids, logTypes).GroupBy(T => T.ScheduleId).ToDictionary(K => K.Key, V => V.ToList());
            foreach (var item in syncSchedules)
            {
                if (string.IsNullOrEmpty(item.CloudScheduleId))
                {
                    continue;
                }
                // Records with no matching logs keep whatever StateChangeTime they already had.
                if (scheduleLogList.ContainsKey(item.CloudScheduleId))
                {
                    SetStateTimes(item, scheduleLogList[item.CloudScheduleId]);
                }
            }

        }

        /// <summary>
        /// Collects the distinct master ids from the loaded schedules and asks the service for
        /// their targets. It keeps only targets whose MasterId appears in the schedules, maps them
        /// to TargetRelation, and hides ended ones while IsHideArchive is on. It then prunes the
        /// selection to the listed targets and counts schedules on those targets; with 3 schedules
        /// on target A and 1 on an ended target B, hiding gives 3.
        /// </summary>
        private void SetTargetRelationSource()
        {
            if (SystemContext.User?.UserID == null || AllScheduleList == null)
            {
                return;
            }

            int count = 0;

            var masterIds = AllScheduleList.Where(T => !string.IsNullOrEmpty(T.MasterDiagramId)).Select(T => T.MasterDiagramId).Distinct().ToList();
            var currentTargets = ThinkingMapServiceProxy.Instance.GetScheduleTargets(masterIds);
            var validMasterIds = AllScheduleList.Where(T => !string.IsNullOrEmpty(T.MasterDiagramId)).GroupBy(T => T.MasterDiagramId).ToDictionary(K => K.Key, V => V.Key);
            AllTargetRelations = AutoMapperHelper.MapToList<TargetRelation>(currentTargets.Where(T => validMasterIds.ContainsKey(T.MasterId)).ToList());
            if (IsHideArchive)
            {
                TargetRelations = new ObservableCollection<TargetRelation>(AllTargetRelations.Where(T => !T.IsEnd));
                var ids = TargetRelations.Select(T => T.MasterId);
                SelectedMasterIds.RemoveAll(T => !ids.Contains(T));
            }
            else
            {
                TargetRelations = new ObservableCollection<TargetRelation>(AllTargetRelations);
            }

            var currentIds = TargetRelations.Select(T => T.MasterId);
            // Intersect also drops duplicate ids, so the selection ends up distinct and limited to
            // listed targets.
            SelectedMasterIds = SelectedMasterIds.Intersect(currentIds).ToList();

            Dictionary<string, TargetRelation> Movels = TargetRelations.ToDictionary(K => K.MasterId, V => V);
            foreach (var item in AllScheduleList)
            {
                if (!string.IsNullOrEmpty(item.MasterDiagramId) && Movels.ContainsKey(item.MasterDiagramId))
                {
                    count++;
                }
            }


            TargetRelationCount = count;
        }


        /// <summary>
        /// For a done record, takes the newest operation-type-3 log time; for an aborted record,
        /// the newest type-24 time. Other states, or no matching log, leave StateChangeTime
        /// unchanged. Two type-3 logs at 10:00 and 15:00 give 15:00.
        /// </summary>
        public void SetStateTimes(SyncScheduleModel syncSchedule, List<BrainScheduleLogDto> LogList)
        {
            switch (syncSchedule.State)
            {
                case (int)ScheduleStates.Done:
                    LogList = LogList.Where(x => x.OperationType == 3).OrderByDescending(x => x.OperationTime).ToList();
                    if (LogList.Count > 0)
                    {
                        syncSchedule.StateChangeTime = LogList.First().OperationTime;
                    }
                    break;
                case (int)ScheduleStates.Abort:
                    LogList = LogList.Where(x => x.OperationType == 24).OrderByDescending(x => x.OperationTime).ToList();
                    if (LogList.Count > 0)
                    {
                        syncSchedule.StateChangeTime = LogList.First().OperationTime;
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
