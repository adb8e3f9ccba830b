/*
 * Backs the chart list page. It loads the user's charts from RelationshipDepictProxy on a worker
 * thread, splits them into in-progress and archived sets, filters them by keyword, then sorts and
 * pages them into TaskInfoModelList and fills thumbnails from a static cache. Commands and the
 * per-item callbacks wired in ConverterTaskInfoModel open, rename, archive, pin, encrypt, delete,
 * leave, import and export charts. They usually check login and the chart password first, sync
 * through SynchManage, then reload the list. OpenChart reuses one editor view model per master
 * chart id, and these pass to the next page instance with the message-bus subscriptions. Import
 * and export share the .brain format: a password-protected zip that is then AES-encrypted.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Security;
using Miverio.IA.LogService.LogLocal;
using Miverio.IA.WebApiClient;
using Miverio.XMindAPI;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using RelationshipDepict.ReadOnly;
using RelationshipDepict.ServiceProxy;
using RelationshipDepict.ThinkingMap;
using RelationshipDepict.View;
using RelationshipDepict.View.BrainMap;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using EvroNix.DataSynchronization;
using EvroNix.Windows;

namespace RelationshipDepict
{
    /// <summary>
    /// 脑力图页面
    /// </summary>
	[RegisterViewModelUrl(typeof(BrainMapPage))]
    public class BrainMapPageViewModel : HViewModelBase
    {
        #region 事件
        /// <summary>
        /// Raised on the UI thread during every list reload, after the old TaskInfoModel items have
        /// been cleared and before the new list is built. It fires even when the reload ends with
        /// no charts at all.
        /// </summary>
        public event Action DataSourceChanged;

        #endregion

        #region 字段
        private bool hasData;
        /// <summary>
        /// Number of charts per page. The paging arithmetic in ChangePageCommandExecute and
        /// GetSurveyArchiveListByPage divides by it, so it must stay above zero.
        /// </summary>
        private int pageSize = 25;
        /// <summary>
        /// One-based page index. It is reset to 1 whenever the filter, sort or data changes, and
        /// GetSurveyArchiveListByPage steps it back by one when it points at a page that has become
        /// empty.
        /// </summary>
        private int currentPage = 1;
        /// <summary>
        /// Count of charts after keyword filtering and before paging. Each reload sets it, and the
        /// pager uses it to compute the page count.
        /// </summary>
        private int totalCount;
        private ObservableCollection<TaskInfoModel> _TaskInfoModelList = new ObservableCollection<TaskInfoModel>();

        /// <summary>
        /// Thumbnail cache shared by every instance of this page. It is keyed by chart id plus
        /// modify time, so an edited chart misses its old entry and is decoded again.
        /// DownloadThumbnail trims it back to 50 entries after each fill.
        /// </summary>
        private static Dictionary<string, ImageSource> imgCache = new Dictionary<string, ImageSource>();
        #endregion

        #region 属性

        #region 目标愿景发布所使用字段


        public bool HasData
        {
            get { return hasData; }
            set
            {
                hasData = value;
                OnPropertyChanged("HasData");
            }
        }
        public int PageSize
        {
            get { return pageSize; }
            set
            {
                pageSize = value;
                OnPropertyChanged("PageSize");
            }
        }
        public int CurrentPage
        {
            get { return currentPage; }
            set
            {
                currentPage = value;
                OnPropertyChanged("CurrentPage");
            }
        }
        public int TotalCount
        {
            get { return totalCount; }
            set
            {
                totalCount = value;
                OnPropertyChanged("TotalCount");
            }
        }
        /// <summary>
        /// Read-only editor view models for charts opened with the GeneralUser role, keyed by
        /// master chart id. OpenChart reuses an entry instead of building a new view,
        /// RemoveTabItemHandler drops it when its tab closes, and Subscribe hands the whole
        /// dictionary to the next page instance.
        /// </summary>
        private Dictionary<string, R_DiagramMainViewModel> ReadOnlyDiagramMainDic = new Dictionary<string, R_DiagramMainViewModel>();
        /// <summary>
        /// Editable counterpart of ReadOnlyDiagramMainDic, used for every other role. It follows
        /// the same key, reuse, removal and hand-over rules.
        /// </summary>
        private Dictionary<string, DiagramMainViewModel> DiagramMainDic = new Dictionary<string, DiagramMainViewModel>();
        public ObservableCollection<TaskInfoModel> TaskInfoModelList
        {
            get { return _TaskInfoModelList; }
            set
            {
                _TaskInfoModelList = value;
                OnPropertyChanged("TaskInfoModelList");
            }
        }

        private string todayDate;
        public string TodayDate
        {
            get
            {
                return todayDate;
            }
            set
            {
                todayDate = value;
                OnPropertyChanged("TodayDate");
            }
        }

        /// <summary>
        /// Sort key compared against the literal case labels in GetSurveyArchiveListByPage. A value
        /// matching none of them leaves the charts in the order the proxy returned them.
        /// </summary>
        private string sortTypeSelected = "修改时间";
        public string SortTypeSelected
        {
            get { return sortTypeSelected; }
            set
            {
                // Only a real change resets to the first page and reloads, so rebinding the same
                // value does not trigger another query.
                if (sortTypeSelected != value)
                {
                    sortTypeSelected = value;
                    OnPropertyChanged("SortTypeSelected");
                    CurrentPage = 1;
                    GetSurveyArchiveListByPage();
                }
            }
        }

        private string typeSelected = "进行中";
        public string TypeSelected
        {
            get { return typeSelected; }
            set
            {
                // Same pattern as SortTypeSelected: a changed value restarts at page 1 and
                // reloads. The reload itself reads ScreenType, not this value, to choose which set
                // is shown.
                if (typeSelected != value)
                {
                    typeSelected = value;
                    OnPropertyChanged("TypeSelected");
                    CurrentPage = 1;
                    GetSurveyArchiveListByPage();
                }
            }
        }
        private string keywords = string.Empty;
        public string Keywords
        {
            get { return keywords; }
            set
            {
                // Setting the keyword does not reload on its own. SearchCommand or
                // ClearSearchCommand must follow, and filter reads the value on the next reload.
                keywords = value;
                OnPropertyChanged("Keywords");
            }
        }
        /// <summary>
        /// Last chart picked through SelectedArchiveCommand or ForgetPasswordCommand. It becomes
        /// null after a ForgetPasswordCommand whose parameter is not a TaskInfoModel.
        /// </summary>
        public TaskInfoModel CurrentTaskModel { get; private set; }
        private int _ScreenType { get; set; }
        /// <summary>
        /// Chooses the set shown by each reload. Values 0 and 1 show the in-progress charts from
        /// GetHandling, and any other value shows the archived charts from GetHandled.
        /// SortChangedCommand is what changes it.
        /// </summary>
        public int ScreenType
        {
            get
            {
                return _ScreenType;
            }
            set
            {
                _ScreenType = value;
                OnPropertyChanged("ScreenType");
            }
        }
        #endregion

        #region 命令绑定

        public ICommand ChangePageCommand { get; set; }

        public ICommand ClearSearchCommand { get; set; }
        public ICommand SelectedArchiveCommand { get; set; }
        public ICommand OpenArchiveCommand { get; set; }
        public ICommand SearchCommand { get; set; }
        public ICommand AddSurveyArchiveCommand { get; set; }
        public ICommand ImportSurveyArchiveCommand { get; set; }
        public ICommand ForgetPasswordCommand { get; set; }
        public ICommand SortChangedCommand { get; set; }

        public ICommand TemplateCommand { get; set; }

        public ICommand JoinInviteCommand { get; set; }



        #endregion

        #region 系统常量
        private const string FileExtension = ".hrstfile";

        /// <summary>
        /// AES key passed to AESHelper both when encrypting exports and when decrypting imports.
        /// Export and both decrypting import paths must use the same value, or files written by one
        /// side cannot be read by the other.
        /// </summary>
        private const string FileCryptKey = "AES_KEY_16_CHARS";

        /// <summary>
        /// Password set on the zip stream in ExportTask and in the two decrypting import paths,
        /// with the same pairing requirement as FileCryptKey.
        /// </summary>
        private const string ZipPassword = "ZIP_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// Scratch folder that an export fills, zips and then deletes. StartExportTask wipes and
        /// recreates it before each run, so files left over from an earlier run are removed first.
        /// </summary>
        private static readonly string exportTempDataDir = Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, @"ExportTempFiles");

        /// <summary>
        /// Scratch folder for unpacking imported .brain and .tzorgfile files. Each of those imports
        /// deletes it before unpacking, and again once it has finished or failed.
        /// </summary>
        private static readonly string importTempDataDir = Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, @"ImportTempFiles");

        private static readonly string appDataFilesDir = Path.Combine(Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "..").FullName, @"Data");

        static string cacheFilesDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"CacheFiles");
        #endregion

        #endregion

        #region 构造函数

        public BrainMapPageViewModel()
        {
            //脑力图
            Name = "脑力图";
            // Commands are created before subscribing because NewChartEventHandler, which
            // Subscribe registers, executes AddSurveyArchiveCommand.
            RegisterCommands();
            Subscribe();
            // Starts the first load of the chart list. The call returns at once, and the list
            // fills later on the UI thread.
            GetSurveyArchiveListByPage();
        }

        /// <summary>页面激活时处理</summary>
        public override void InitStationaryContent()
        {
            // Reloads on every activation, so the list reflects the store each time the page is
            // shown rather than only when the instance was built.
            GetSurveyArchiveListByPage();
        }
        #endregion

        #region Command
        /// <summary>
        /// 注册所有命令
        /// </summary>
        private void RegisterCommands()
        {
            // Each command maps straight to one Execute method below. Per-item actions such as
            // delete, export or pin are not commands here; they are delegates attached to each
            // TaskInfoModel in ConverterTaskInfoModel.
            AddSurveyArchiveCommand = new LimitCommand(AddSurveyArchiveCommandExecute);
            SearchCommand = new HCommand(SearchCommandExecute);
            ImportSurveyArchiveCommand = new HCommand(ImportSurveyArchiveCommandExecute);
            SortChangedCommand = new HCommand(SortChangedCommandExecute);
            ClearSearchCommand = new HCommand(ClearSearchCommandExecute);
            SelectedArchiveCommand = new HCommand(SelectedArchiveCommandExecute);
            OpenArchiveCommand = new LimitCommand(OpenArchiveCommandExecute);
            ForgetPasswordCommand = new HCommand(ForgetPasswordCommandExecute);
            ChangePageCommand = new HCommand(ChangePageCommandExecute);
            JoinInviteCommand = new HCommand(JoinInviteCommandExecute);
            TemplateCommand = new HCommand(TemplateCommandExecute);
        }

        private void TemplateCommandExecute(object obj)
        {
            // Opens the template centre dialog with no parameter and no callback.
            NavigationService.OpenWindow<DialogWindow>(new Uri("vta://TemplateCenterViewModel"),null,null);
        }

        private void JoinInviteCommandExecute(object obj)
        {
            // A missing user or an empty access token counts as logged out. The user is told and
            // sent to the login dialog instead of the invite dialog.
            if (SystemContext.User == null || string.IsNullOrEmpty(SystemContext.User.AccessToken))
            {
                VTAMessageBox.ShowInfo("请先登录，再加入协同");
                NavigationService.OpenWindow<DialogWindow>(new Uri("vta://UserLoginViewModel"));
                return;
            }
            NavigationService.OpenWindow<DialogWindow>(new Uri("vta://JoinInviteViewModel"));
        }
        private void SearchCommandExecute(object obj)
        {

            // A new search always starts at page 1, so the page index cannot point past the end of
            // the shorter filtered list.
            CurrentPage = 1;
            GetSurveyArchiveListByPage();
        }
        /// <summary>分页控件传递的命令</summary>
        private void ChangePageCommandExecute(object arg)
        {
            // The pager sends a RoutedEventArgs whose OriginalSource shows which control was used:
            // a page-button model, a "Next" or other string for the arrows, or the page-number
            // TextBox. Any other source is ignored. The argument must be a RoutedEventArgs, since
            // the cast result is dereferenced at once.
            object eventArgs = (arg as System.Windows.RoutedEventArgs).OriginalSource;
            if (eventArgs is EvroNix.Controls.HDataPageControl.PageInfoModel)
            {
                EvroNix.Controls.HDataPageControl.PageInfoModel model = eventArgs as EvroNix.Controls.HDataPageControl.PageInfoModel;
                // Type 0 buttons carry their page number as text in Content and are parsed with
                // Int32.Parse. All other buttons carry the target page in HidePageIndex.
                if (model.Type == 0)
                {
                    CurrentPage = Int32.Parse(model.Content);
                }
                else
                {
                    CurrentPage = model.HidePageIndex;
                }
                GetSurveyArchiveListByPage();
            }
            else if (eventArgs is string)
            {
                string txt = eventArgs as string;
                if (txt == "Next")
                {
                    // The page count is rounded up. TotalCount 51 with PageSize 25 gives 51 / 25 =
                    // 2.04, so 3 pages; on page 3, Next does nothing.
                    int totalpage = Convert.ToInt16(Math.Ceiling((TotalCount * 1.0) / PageSize * 1.0));
                    if (CurrentPage < totalpage)
                    {
                        CurrentPage += 1;
                        GetSurveyArchiveListByPage();
                    }
                }
                else
                {
                    // Any string other than "Next" is treated as previous, which stops at page 1.
                    if (CurrentPage > 1)
                    {
                        CurrentPage -= 1;
                        GetSurveyArchiveListByPage();
                    }
                }
            }
            else if (eventArgs is System.Windows.Controls.TextBox)
            {
                System.Windows.Controls.TextBox pageTextBox = eventArgs as System.Windows.Controls.TextBox;
                int number;
                if (int.TryParse(pageTextBox.Text, out number))
                {
                    // A typed page is accepted only from 1 to the page count. With 51 charts,
                    // typing 4 or 0 is ignored and the page stays as it was; non-numeric text is
                    // ignored too.
                    int totalpage = Convert.ToInt16(Math.Ceiling((TotalCount * 1.0) / PageSize * 1.0));
                    if (number > 0 && number <= totalpage)
                    {
                        CurrentPage = number;
                        GetSurveyArchiveListByPage();
                    }
                }
            }
        }
        private void SortChangedCommandExecute(object obj)
        {
            int type;
            // The parameter may arrive as text or a number and is parsed through ToString, so "2"
            // and 2 both select screen type 2. A null or non-numeric parameter, or the type
            // already shown, causes no reload.
            if (obj != null && int.TryParse(obj.ToString(), out type))
            {
                if (ScreenType != type)
                {
                    ScreenType = type;
                    CurrentPage = 1;
                    GetSurveyArchiveListByPage();
                }
            }
        }
        /// <summary>忘记密码</summary>
        private void ForgetPasswordCommandExecute(object obj)
        {
            // The chart is passed as the dialog parameter, with type=0 in the query. Nothing opens
            // when the parameter is not a TaskInfoModel.
            CurrentTaskModel = obj as TaskInfoModel;
            if (CurrentTaskModel != null)
            {
                NavigationService.OpenWindow<DialogWindow>(new Uri("vta://ResetPasswordViewModel?type=0"), null, CurrentTaskModel);
            }
        }

        /// <summary>选中调查档案命令</summary>
        private void SelectedArchiveCommandExecute(object obj)
        {
            // Every item's check is cleared first, so exactly one item stays checked. The
            // parameter must be a TaskInfoModel, since the cast result is dereferenced without a
            // null check.
            for (int i = 0; i < TaskInfoModelList.Count; i++)
            {
                TaskInfoModelList[i].IsChecked = false;
            }
            CurrentTaskModel = obj as TaskInfoModel;
            CurrentTaskModel.IsChecked = true;
        }
        /// <summary>打开调查档案命令</summary>
        private void OpenArchiveCommandExecute(object obj)
        {
            try
            {

                TaskInfoModel model = obj as TaskInfoModel;
                if (model != null)
                {
                    // Clears the item's update and new-release markers before opening. It then
                    // resolves the master chart id and asks for its most recently opened chart,
                    // which OpenChart checks for null.
                    model.HasUpdate = false;
                    model.IsNewRelease = false;
                    var masterChartId = RelationshipDepictProxy.Instance.GetMasterChartId(model.Id);
                    OpenChartDto openChart = RelationshipDepictProxy.Instance.GetLatelyOpenChartDto(masterChartId);
                    OpenChart(openChart);
                }
                //埋点
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new HCommandTracking() { ModuleType = "系统首页", EventOpera = "打开", OperaType = "打开目标愿景" } });
            }
            catch (Exception ex)
            {
                // The error is shown and then rethrown, so the command's caller also receives the
                // exception.
                ExceptionHelper.Show(ex);
                throw;
            }
        }
        /// <summary>
        /// 归档
        /// </summary>
        private void PlaceFileCommandExecute(object obj)
        {
            // Toggles the archive state. A State 0 chart moves to State 1, and any other state
            // moves back to 0, after a confirmation whose text depends on the current state.
            var model = obj as TaskInfoModel;
            if (model != null)
            {
                var msg = "确定归档并移动到我的归档？";
                if (model.State == 1)
                {
                    msg = "确定取消归档并移动到进行中？";
                }
                var result = VTAMessageBox.ShowConfirm("目标归档", msg, EvroNix.Windows.DialogInfoTypes.Question, "确定");
                if (result.HasValue && result.Value)
                {
                    try
                    {
                        var docId = "";
                        // A release with a master diagram id marks a chart that is synced to the
                        // cloud. Only such charts need a logged-in user, and only their state
                        // change is sent through SynchManage before the local update.
                        ThinkingMapRelease release = RelationshipDepictProxy.Instance.GetMapRelease(model.Id);
                        if (release != null && !string.IsNullOrEmpty(release.MasterDiagramId))
                        {
                            docId = release.MasterDiagramId;
                            if (SystemContext.User == null || string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
                            {
                                VTAMessageBox.ShowInfo("请登录后进行目标操作");
                                return;
                            }
                        }
                        if (model.State == 0)
                        {
                            //归档的需求同步到云端
                            if (!string.IsNullOrEmpty(docId))
                            {
                                var result_file = SynchManage.Instance.TargetPlaceOnFile(docId);
                                // A result reporting failure shows its message and stops the local
                                // change as well. A null result skips the sync-time bookkeeping
                                // but still updates locally.
                                if (result_file != null && !result_file.IsSuccess)
                                {
                                    VTAMessageBox.ShowInfo(result_file.Msg);
                                    return;
                                }
                                else if (result_file != null)
                                {
                                    if (result_file.ModifyTime.HasValue)
                                    {
                                        // Stores the server's modify time as this user's release
                                        // sync time through SynchManage.
                                        SynchManage.Instance.SetReleaseSnycDateTime(result_file.ModifyTime.Value, SystemContext.User.UserID, true);
                                    }
                                }
                            }
                            // The local state is changed by the item's DiagramId, while the remote
                            // call above used the release's master diagram id.
                            RelationshipDepictProxy.Instance.UpdateFileState(new List<string>() { model.DiagramId }, 1);
                            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new HCommandTracking() { ModuleType = "系统首页", EventOpera = "归档", OperaType = "归档目标愿景" } });
                        }
                        else
                        {
                            //取消归档的需求同步到云端
                            if (!string.IsNullOrEmpty(docId))
                            {
                                // Mirror of the archive branch for unarchiving, with the same
                                // failure handling and sync-time recording.
                                var result_file = SynchManage.Instance.TargetCancelFile(docId);
                                if (result_file != null && !result_file.IsSuccess)
                                {
                                    VTAMessageBox.ShowInfo(result_file.Msg);
                                    return;
                                }
                                else if (result_file != null)
                                {
                                    if (result_file.ModifyTime.HasValue)
                                    {
                                        SynchManage.Instance.SetReleaseSnycDateTime(result_file.ModifyTime.Value, SystemContext.User.UserID, true);
                                    }
                                }
                            }
                            RelationshipDepictProxy.Instance.UpdateFileState(new List<string>() { model.DiagramId }, 0);
                            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new HCommandTracking() { ModuleType = "系统首页", EventOpera = "归档", OperaType = "取消归档" } });
                        }
                        // After either change, the list restarts at page 1 because the chart has
                        // moved to the other set, and BrainMapStateChanged notifies other
                        // listeners.
                        CurrentPage = 1;
                        GetSurveyArchiveListByPage();
                        MessageEventBus.Instance.Publish(MessageTokens.BrainMapStateChanged, null);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.Show(ex, "设置归档状态失败！");
                    }
                }
            }
        }
        /// <summary>
        /// 置顶
        /// </summary>
        private void SetIsTopCommandExecute(object obj)
        {
            // Flips IsTop on the item first and rebuilds its context menu, so the menu shows the
            // new state, then saves it. Pinned charts sort first in every sort order of the
            // reload.
            var taskInfo = obj as TaskInfoModel;
            if (taskInfo != null)
            {
                taskInfo.IsTop = !taskInfo.IsTop;
                if (taskInfo.IsTop)
                {
                    //埋点
                    MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new HCommandTracking() { ModuleType = "系统首页", EventOpera = "置顶", OperaType = "置顶目标愿景" } });
                }
                taskInfo.InitContextMenu();
                // IsBusy is cleared by the reload that UpdateIsTopStateComplated starts when the
                // save succeeds.
                IsBusy = true;
                //更新数据库的置顶状态
                UpdateIsTopStateComplated(taskInfo);
            }
        }

        private void UpdateIsTopStateComplated(TaskInfoModel model)
        {
            try
            {
               
                // A true result from the store restarts at page 1 and reloads, where the pin moves
                // the chart to the head of its list. A false result or an exception only shows a
                // message.
                if (RelationshipDepictProxy.Instance.UpdateIsTopState(model.Id, model.IsTop))
                {
                    CurrentPage = 1;
                    GetSurveyArchiveListByPage();
                    MessageEventBus.Instance.Publish(MessageTokens.BrainMapStateChanged, null);
                }
                else
                {
                    VTAMessageBox.ShowInfo("更新置顶状态失败！");
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "更新置顶状态失败！");
            }
        }

        /// <summary>
        /// 添加调查档案事件
        /// </summary>	
        private void AddSurveyArchiveCommandExecute(object obj)
        {
            // Builds a new editable view and view model, then asks the view model to create a
            // chart using the default header as its name. A tab opens only when AddDiagram returns
            // an id; a null id publishes nothing, not even the tracking event.
            var tabItem = new NewTabItemArg { Header = "目标愿景" };

            var liveViewModel = new DiagramMainViewModel();
            var diagramView = new DiagramMainView()
            {
                DataContext = liveViewModel,
            };
            string id=liveViewModel.AddDiagram(tabItem.Header);
            if (id == null)
            {
                return;
            }
            tabItem.Id = id;
            tabItem.Content = diagramView;
            MessageEventBus.Instance.Publish(MessageTokens.NewTabItem, null, new MessageEventArgs { Argument = tabItem });

            //埋点
            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new HCommandTracking() { ModuleType = "系统首页", EventOpera = "创建", OperaType = "新建目标愿景" } });
        }

        private void ClearSearchCommandExecute(object obj)
        {

            // Clears the keyword and reloads. Unlike SearchCommand, it keeps the current page,
            // which the reload steps back by one if that page is now empty.
            Keywords = string.Empty;
            GetSurveyArchiveListByPage();

        }


        #endregion

        #region 获取档案列表方法

        /// <summary>
        /// The page model that holds the subscriptions below. Choosing 日程 or 伙伴 disposes the page
        /// model, which keeps them, so the tab strip's "+" and opening a chart still work; the next
        /// page model takes them over, with the view models of the charts already open. It stands
        /// apart from this class's static fields, whose initialisers load WPF's image types.
        /// </summary>
        private static class Subscriber
        {
            public static BrainMapPageViewModel Page;
        }

        private void Subscribe()
        {
            // The previous page instance, if any, is unsubscribed first so that each bus message
            // reaches one page only. Its two editor dictionaries are taken over, so charts already
            // open keep their view models and cache entries.
            if (Subscriber.Page != null)
            {
                Subscriber.Page.UnSubscribe();
                ReadOnlyDiagramMainDic = Subscriber.Page.ReadOnlyDiagramMainDic;
                DiagramMainDic = Subscriber.Page.DiagramMainDic;
            }
            // Registers this instance as the holder before subscribing, so the next instance can
            // find it and detach it.
            Subscriber.Page = this;
            MessageEventBus.Instance.Subscribe(MessageTokens.RefreshSurveyArchiveListEvent, RefreshSurveyArchiveListEventHandler);
            MessageEventBus.Instance.Subscribe(MessageTokens.OpenSurveryArchive, OpenSurveryArchiveHandler);
            MessageEventBus.Instance.Subscribe(MessageTokens.OpenChart, OpenChartHandler);
            MessageEventBus.Instance.Subscribe(MessageTokens.AddSurveyArchive, NewChartEventHandler);
            MessageEventBus.Instance.Subscribe(MessageTokens.RemoveTabItem, RemoveTabItemHandler);
        }

        private void UnSubscribe()
        {
            // Removes the same five handlers that Subscribe adds. It is called only from
            // Subscribe, on the previous holder.
            MessageEventBus.Instance.UnSubscribe(MessageTokens.RefreshSurveyArchiveListEvent, RefreshSurveyArchiveListEventHandler);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.OpenSurveryArchive, OpenSurveryArchiveHandler);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.OpenChart, OpenChartHandler);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.AddSurveyArchive, NewChartEventHandler);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.RemoveTabItem, RemoveTabItemHandler);
        }

        private void RemoveTabItemHandler(object sender, MessageEventArgs args)
        {
            // The argument is the master chart id of the closed tab. Dropping both entries makes
            // the next open build a fresh view and view model. Non-string arguments are ignored.
            var masterId = args.Argument as string;
            if (masterId != null)
            {
                ReadOnlyDiagramMainDic.Remove(masterId);
                DiagramMainDic.Remove(masterId);
            }
        }

        private void NewChartEventHandler(object sender, MessageEventArgs args)
        {
            // Runs the same path as the new-chart button, so a bus request creates and opens a
            // chart exactly as the page itself does.
            AddSurveyArchiveCommand.Execute(null);
        }

        private void OpenSurveryArchiveHandler(object sender, MessageEventArgs args)
        {
            try
            {
                // The argument is a master chart id. The chart data is fetched on the calling
                // thread, and only the opening runs on the UI thread.
                var arg = args.Argument;
                if (arg is string)
                {
                    var masterId = arg as string;
                    OpenChartDto openChart = RelationshipDepictProxy.Instance.GetLatelyOpenChartDto(masterId);
                    InvokeOnUIThread(() =>
                    {
                        OpenChart(openChart);
                        // For "schedule" events, the remark passed as Source is forwarded to
                        // SearchSchedule after OpenChart has run, so the chart tab is published
                        // before the search message.
                        if (args.EventType == "schedule")
                        {
                            var Remark = args.Source as string;
                            if (Remark != null)
                            {
                                MessageEventBus.Instance.Publish(MessageTokens.SearchSchedule, null, new MessageEventArgs() { Argument = masterId, Source = Remark, EventType = args.EventType });
                            }
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex);
            }
        }
        /// <summary>打开图表</summary>
        private void OpenChartHandler(object sender, MessageEventArgs args)
        {
            try
            {

                // The argument is an id that GetChartId maps to the chart to open. The
                // synergy-panel flag is set so that OpenChart also publishes ShowSnergyPanel.
                var model = args.Argument as string;
                if (model != null)
                {
                    var ms = RelationshipDepictProxy.Instance.GetChartId(model);
                    var openChart = RelationshipDepictProxy.Instance.GetOpenChartDto(ms);
                    if (openChart != null)
                    {
                        openChart.IsShowSnergyPanel = true;
                    }
                    OpenChart(openChart);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex);
            }
        }

        private void RefreshSurveyArchiveListEventHandler(object sender, MessageEventArgs args)
        {
            GetSurveyArchiveListByPage();
        }

        /// <summary>
        /// Opens a chart in a tab in this order: null check, role and remote checks in IsAuthority,
        /// password check in Encryption, reuse or creation of the editor for its master id, and
        /// finally the tab and panel messages. A failed check returns before any tab is published
        /// or background work starts.
        /// </summary>
        private void OpenChart(OpenChartDto openChart)
        {
            if (openChart == null)
            {
                VTAMessageBox.ShowInfo("文件已被删除或无权限打开！");
                return;
            }
            //角色设置
            SynergyRoleType role;
            if (!IsAuthority(openChart, out role))
            {
                return;
            }
            if (!Encryption(openChart))
            {
                return;
            }
            var diagramId = string.Empty;
            var tabItem = new NewTabItemArg();
            tabItem.Header = openChart.Name;
            tabItem.Id = openChart.MasterId;
            // GeneralUser gets the read-only editor. Every other role, including the ACLMemberUser
            // default given to charts with an empty role list, gets the editable one.
            if (role == SynergyRoleType.GeneralUser)
            {
                //  只读的画图板
                R_DiagramMainViewModel diagramMain=null;
                // When a view model for this master id is cached, no new view is built and
                // tabItem.Content stays null. The tab is then published with only its id and
                // header.
                if (!this.ReadOnlyDiagramMainDic.TryGetValue(tabItem.Id, out diagramMain))
                {
                     diagramMain = new R_DiagramMainViewModel();
                    var diagramMainView = new R_DiagramMainView()
                    {
                        DataContext = diagramMain,
                    };
                    tabItem.Content = diagramMainView;
                    this.ReadOnlyDiagramMainDic.Add(tabItem.Id, diagramMain);
                }
                // Role data and the opened diagram are set on every open, cached or new, so
                // reopening reloads the chart described by openChart.
                diagramMain.InitRoleData(openChart.MasterId);
                if (!string.IsNullOrEmpty(openChart.BindUser))
                {
                    diagramMain.HasBindUser = true;
                }
                diagramId = diagramMain.OpenDiagram(openChart);
            }
            else
            {
                //画图板
                DiagramMainViewModel diagramMain=null;
                if(!this.DiagramMainDic.TryGetValue(tabItem.Id,out diagramMain))
                {
                   diagramMain = new DiagramMainViewModel();
                    var diagramMainView = new DiagramMainView()
                    {
                        DataContext = diagramMain,
                    };
                    tabItem.Content = diagramMainView;
                    this.DiagramMainDic.Add(tabItem.Id, diagramMain);
                }
                diagramMain.InitRoleData(openChart.MasterId);
                // A bound user marks a shared chart. In that case the editable editor also shows
                // its synergy panel.
                if (!string.IsNullOrEmpty(openChart.BindUser))
                {
                    diagramMain.HasBindUser = true;
                    diagramMain.IsSynergyModelShow = true;
                }
                diagramId = diagramMain.OpenDiagram(openChart);
            }
            //本地数据库更新最近打开时间
            Task.Run(() =>
            {
                // The last-opened time and version-read state are saved on a worker thread, so the
                // tab opens without waiting for the store or the sync layer.
                RelationshipDepictProxy.Instance.UpdateOpenTime(openChart.Id);
                //同步版本读取数据
                SynchManage.Instance.SetVersionRead(openChart.DiagramId);
            });
            // Source carries the id returned by OpenDiagram alongside the tab.
            // ReLoadSnergyPanelData is published on every open, whether or not the panel is shown.
            MessageEventBus.Instance.Publish(MessageTokens.NewTabItem, null, new MessageEventArgs { Argument = tabItem, Source = diagramId });
            MessageEventBus.Instance.Publish(MessageTokens.ReLoadSnergyPanelData, null, new MessageEventArgs() { Argument = openChart.MasterId });
            if (openChart.IsShowSnergyPanel)
            {
                MessageEventBus.Instance.Publish(MessageTokens.ShowSnergyPanel, this, new MessageEventArgs() { Argument = openChart.MasterId });
            }
        }
        /// <summary>
        /// 获取调查档案列表根据页码
        /// </summary>
        public void GetSurveyArchiveListByPage()
        {
            // Reads on a worker thread and applies on the UI thread. All charts and the user's
            // synergy roles are read first, then the list is split, filtered, sorted and paged.
            // IsBusy is cleared in the finally, and a full collection is queued afterwards.
            IsBusy = true;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Without a signed-in user the empty string is used, which GetHandling and
                    // GetHandled treat as the logged-out case, as they do the machine code.
                    string userid = SystemContext.User != null && !string.IsNullOrEmpty(SystemContext.User.UserID) ? SystemContext.User.UserID : "";
                    Stopwatch stopWatch = new Stopwatch();
                    stopWatch.Start();
                    List<ThinkingChartDto> allCharts = RelationshipDepictProxy.Instance.GetAllChartByUserId(userid);
                    List<SynergyRoleDto> surveyArchives = RelationshipDepictProxy.Instance.GetSynergyRoleByUserId(userid);
                    // Master diagram ids in which the user holds a role, deduplicated so that
                    // ToDictionary does not throw. GetHandling and GetHandled use it only as a
                    // membership set for shared charts.
                    Dictionary<string, string> dict = surveyArchives.Where(t => !string.IsNullOrEmpty(t.MasterDiagramId)).Select(t => t.MasterDiagramId).Distinct().ToDictionary(t => t, t => t);
                    InvokeOnUIThread(() =>
                    {
                        MessageEventBus.Instance.Publish(MessageTokens.WindowStartComplete, null);                        
                        DateTime _time = DateTime.Now;
                        TodayDate = _time.ToString("M月dd日 ddd");
                        // Old items are cleared before the list is replaced, and DataSourceChanged
                        // is raised after that.
                        foreach (var info in TaskInfoModelList)
                        {
                            info.Clear();
                        }
                        if (DataSourceChanged != null)
                        {
                            DataSourceChanged();
                        }
                        // An empty store shows the no-data state and skips sorting, paging and
                        // thumbnails.
                        if (allCharts.Count == 0)
                        {
                            TaskInfoModelList = new ObservableCollection<TaskInfoModel>();
                            HasData = false;
                            return;
                        }
                        List<ThinkingChartDto> source = new List<ThinkingChartDto>();
                        //进行中
                        var resultHandling = GetHandling(allCharts, userid, dict);
                        //已归档
                        var resultHandled = GetHandled(allCharts, userid, dict);
                        // GetHandling and GetHandled both run on every load even though only one
                        // set is shown. HasData depends on both counts, and both set StateType on
                        // the items that ConverterTaskInfoModel reads.
                        if (ScreenType == 0 || ScreenType == 1)
                        {
                            source = resultHandling;
                        }
                        else
                        {
                            source = resultHandled;
                        }
                        // Without a keyword, HasData is true if either set has charts. With a
                        // keyword it is always true here, since an empty allCharts has already
                        // returned. A search with no hits therefore shows an empty page rather
                        // than the no-data state.
                        if (string.IsNullOrEmpty(Keywords))
                        {
                            HasData = resultHandling.Count > 0 || resultHandled.Count > 0;
                        }
                        else
                        {
                            HasData = allCharts.Count > 0;
                        }
                        if (!HasData)
                        {
                            TaskInfoModelList = new ObservableCollection<TaskInfoModel>();
                            return;
                        }
                        switch (SortTypeSelected)
                        {
                            case "新建时间":
                                // In every order, pinned charts come first. Within each group,
                                // charts are newest first by creation or modification time.
                                source = source.OrderByDescending(i => i.IsTop).ThenByDescending(i => i.Createtime).ToList();
                                break;
                            case "修改时间":
                                source = source.OrderByDescending(i => i.IsTop).ThenByDescending(i => i.Modifytime).ToList();
                                break;
                            case "文件名称":
                                // Name order uses the Windows logical string compare, so "Chart 2"
                                // sorts before "Chart 10". The OrderByDescending that follows is
                                // stable and keeps that name order inside the pinned and unpinned
                                // groups.
                                source.Sort((x, y) =>
                                {
                                    return Win32.StrCmpLogicalW(x.Name, y.Name);
                                });
                                source = source.OrderByDescending(i => i.IsTop).ToList();
                                break;
                            default:
                                break;
                        }
                        // TotalCount is the filtered count before paging, which the pager needs to
                        // compute the page count.
                        TotalCount = source.Count();

                        // Page 2 with PageSize 25 skips 25 charts and takes up to 25; with 26
                        // charts it holds one.
                        var result = source.Skip((CurrentPage - 1) * PageSize).Take(PageSize).ToList();
                        // When the current page has become empty, for example after deleting the
                        // only chart on page 2 of 26, the index drops by one and the page is taken
                        // again. This steps back one page only.
                        if (result.Count == 0 && CurrentPage > 1)
                        {
                            CurrentPage -= 1;
                            result = source.Skip((CurrentPage - 1) * PageSize).Take(PageSize).ToList();
                        }
                        // Each DTO is converted and wired with the per-item callbacks. Thumbnails
                        // are filled after the list has been set, inside the same UI-thread call.
                        var taskInfoLst = result.Select(T => ConverterTaskInfoModel(T)).ToList();
                        TaskInfoModelList = new ObservableCollection<TaskInfoModel>(taskInfoLst);
                        stopWatch.Stop();
                        LogLocalFactory.LogInfo(string.Format("加载列表耗时{0}", stopWatch.ElapsedMilliseconds));
                        stopWatch.Restart();
                        DownloadThumbnail(taskInfoLst);
                    });
                }
                catch (Exception ex)
                {
                    ExceptionHelper.Show(ex, "加载调查档案失败！");
                }
                finally
                {
                    IsBusy = false;
                    // A full garbage collection is queued at background priority on the
                    // application dispatcher after every load, whether it succeeded or failed.
                    App.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                    {                       
                        GC.Collect();
                    }));
                }
            });
        }

        /// <summary>
        /// Fetches thumbnail data for all of the page's items in one proxy call, decodes only the
        /// images not already cached, and attaches each image to the matching TaskInfoModel. It
        /// runs synchronously on the caller's thread, here the UI thread.
        /// </summary>
        public void DownloadThumbnail(List<TaskInfoModel> taskInfo)
        {
            if (taskInfo.Count == 0)
            {
                return;
            }

            // Items are keyed by their Key property, which must be unique within the page for
            // ToDictionary. A direct match below requires Key to equal the same id-and-modify-time
            // text used for the cache key.
            var dic = taskInfo.ToDictionary(K => K.Key, V => V);
            var ids = taskInfo.Select(k => k.Id).ToList();
            List<ThinkingChartDto> chats = RelationshipDepictProxy.Instance.GetThinkingChartImages(ids);


            ImageSource img = null;
            string key = string.Empty;
            foreach (ThinkingChartDto item in chats)
            {
                // The cache key is the chart id, an ampersand, and the modify time formatted as
                // yyyyMMddHHmmss. A chart edited since the last load therefore gets a new key and
                // is decoded again.
                key = item.Id + "&" + item.Modifytime.ToString("yyyyMMddHHmmss");


                if (imgCache.ContainsKey(key) && imgCache[key] != null)
                {
                    img = imgCache[key];
                }
                else
                {
                    // Decodes the bytes through BitmapHelper, with 400 as its size argument, and
                    // stores the result, replacing any null left in the cache.
                    img =  BitmapHelper.Byte2BitmapImage(item.Thumbnail, 400);
                    if (imgCache.ContainsKey(key))
                    {
                        imgCache[key] = img;
                    }
                    else
                    {
                        imgCache.Add(key, img);
                    }
                }

                if (dic.ContainsKey(key))
                {
                    dic[key].Thumbnail = img;
                }
                else
                {
                    // When no item key matches exactly, the first item whose key starts with the
                    // chart id receives the image. If no key starts with it, the image is cached
                    // but attached to nothing.
                    var temStr = dic.Keys.FirstOrDefault(T => T.StartsWith(item.Id));
                    if (temStr != null)//不分类另外一个人分享的情况
                    {
                        dic[temStr].Thumbnail = img;
                    }
                }
            }

            // After the page is filled, the cache is trimmed back to 50 entries. With 53 entries,
            // the first 3 keys in the dictionary's enumeration order are removed. Images already
            // set on items stay set.
            if (imgCache.Count > 50)
            {
                foreach (var key1 in imgCache.Keys.ToList().Take(imgCache.Count - 50))
                {
                    imgCache[key1] = null;
                    imgCache.Remove(key1);
                }
            }
        }
        /// <summary>
        /// 关键词过滤
        /// </summary>
        /// <param name="dataSource"></param>
        /// <returns></returns>
        private List<ThinkingChartDto> filter(List<ThinkingChartDto> dataSource)
        {
            // Without a keyword, the list is returned unchanged. Otherwise a chart stays when its
            // name contains the keyword, ignoring case, or when the display name of its bound user
            // contains the keyword. That user-name check is case-sensitive.
            var folteredData = dataSource;
            if (!string.IsNullOrWhiteSpace(Keywords))
            {
                var lst_ids = new List<string>();
                // Charts are grouped by bound user so that each user is looked up once. Every
                // chart of a matching user is then kept by its DiagramId.
                var bindusers = dataSource.Where(t => !string.IsNullOrEmpty(t.BindUser)).GroupBy(t => t.BindUser);
                foreach (var item in bindusers)
                {
                    var userinfo = SynchManage.Instance.FindBySyncId(item.Key);
                    if (userinfo != null && userinfo.DisplayName.Contains(keywords))
                    {
                        lst_ids.AddRange(item.Select(t => t.DiagramId));
                    }
                }
                var dict_ids = lst_ids.Distinct().ToDictionary(t => t, t => t);
                folteredData = dataSource.Where(T => T.Name.ToLower().Contains(Keywords.ToLower()) || dict_ids.ContainsKey(T.DiagramId)).ToList();
            }
            return folteredData;
        }
        /// <summary>
        /// Selects archived charts (State 1). Logged out, meaning an empty user id or the machine
        /// code, only unbound charts count. Logged in, a chart counts when it is bound to this
        /// user, unbound and not shared, or listed in dict by its DiagramId.
        /// </summary>
        private List<ThinkingChartDto> GetHandled(List<ThinkingChartDto> all, string userid, Dictionary<string, string> dict)
        {
            List<ThinkingChartDto> result = new List<ThinkingChartDto>();
            foreach (var item in all)
            {
                if (userid == "" || userid == SystemContext.MachineCode)
                {
                    if (item.State == 1 && string.IsNullOrEmpty(item.BindUser))//未登录
                    {
                        result.Add(item);
                    }
                }
                else
                {

                    if (item.State == 1 && (item.BindUser == userid || (string.IsNullOrEmpty(item.BindUser) && !item.HasSynergy) || dict.ContainsKey(item.DiagramId)))
                    {
                        result.Add(item);
                    }
                }
                // Runs for every chart, archived or not. Any shared chart bound to someone else is
                // marked StateType 1, which ConverterTaskInfoModel uses to choose the shared-chart
                // context menu.
                if (item.HasSynergy && item.BindUser != userid)
                {
                    item.StateType = 1;
                }
            }
            return filter(result);
        }
        /// <summary>
        /// Selects charts not in State 1. Logged out, only unshared, unbound charts are kept.
        /// Logged in, the user's own charts and unshared unbound charts are kept as StateType 0.
        /// Shared charts bound to another user are kept as StateType 1 only when dict lists their
        /// DiagramId.
        /// </summary>
        private List<ThinkingChartDto> GetHandling(List<ThinkingChartDto> all, string userid, Dictionary<string, string> dict)
        {
            List<ThinkingChartDto> result = new List<ThinkingChartDto>();
            foreach (var item in all)
            {
                if (userid == "" || userid == SystemContext.MachineCode)
                {
                    if (item.State != 1 && !item.HasSynergy && string.IsNullOrEmpty(item.BindUser))//未登录
                    {
                        result.Add(item);
                    }
                }
                else
                {
                    if (item.State != 1)
                    {
                        if (item.BindUser == userid || (string.IsNullOrEmpty(item.BindUser) && !item.HasSynergy))
                        {
                            item.StateType = 0;
                            result.Add(item);
                        }
                    }
                    // This condition and the one above cannot both hold for the same chart. The
                    // first needs the chart bound to this user or unshared, while this one needs
                    // it shared and bound to someone else, so no chart is added twice.
                    if (item.State != 1 && item.BindUser != userid && item.HasSynergy && dict.ContainsKey(item.DiagramId))
                    {
                        item.StateType = 1;
                        result.Add(item);
                    }
                }
            }
            return filter(result);
        }
        /// <summary>
        /// Turns a DTO into a list item through TaskInfoModel's conversion from ThinkingChartDto,
        /// then attaches this page's handlers for the item's context-menu actions. The menu is
        /// built only after the handlers are set: StateType 1 items get
        /// InitContextMenuByScreenType, and all others get InitContextMenu.
        /// </summary>
        private TaskInfoModel ConverterTaskInfoModel(ThinkingChartDto dto)
        {
            var model = (TaskInfoModel)dto;
            model.SetIsTopCommandExecute = SetIsTopCommandExecute;
            model.ModifyTaskCommandExecute = ModifyTaskCommandExecute;
            model.DeleteTaskCommandExecute = DeleteTaskCommandExecute;
            model.CancleEncryptionCommandExecute = CancleEncryptionCommandExecute;
            model.ExportTaskCommandExecute = ExportTaskCommandExecuted;
            model.PlaceFileCommandExecute = PlaceFileCommandExecute;
            model.JoinOutTaskCommandExecute = JoinOutTaskCommandExecute;
            model.EncryptionCommandExecute = EncryptionCommandExecute;
            if (dto.StateType == 1)
            {
                model.InitContextMenuByScreenType();
            }
            else
            {
                model.InitContextMenu();
            }
            // A bound user is resolved through SynchManage. An id that SynchManage cannot find
            // leaves UserInfo unset.
            if (!string.IsNullOrEmpty(model.BindUser))
            {
                var userinfo = SynchManage.Instance.FindBySyncId(model.BindUser);
                if (userinfo != null)
                {
                    model.UserInfo = userinfo;
                }
            }
            return model;
        }

        #region 私有方法
        /// <summary>
        /// Needs a logged-in user. It opens the password-removal dialog for the master chart and
        /// closes that dialog once its confirm command reports true. BrainMapStateChanged is
        /// published after the dialog call returns, whatever the outcome.
        /// </summary>
        private void CancleEncryptionCommandExecute(object obj)
        {
            if (SystemContext.User == null || string.IsNullOrEmpty(SystemContext.User.AccessToken))
            {
                NavigationService.OpenWindow<DialogWindow>(new Uri("vta://UserLoginViewModel"));
                return;
            }
            TaskInfoModel model = obj as TaskInfoModel;
            if (model != null)
            {
                string masterchartid = RelationshipDepictProxy.Instance.GetMasterChartId(model.Id);
                NavigationService.OpenWindow<DialogWindow>(new Uri("vta://DeletePasswordViewModel?masterchartid=" + masterchartid), para =>
                 {
                     var vm = para as DeletePasswordViewModel;
                     if (vm != null)
                     {
                         vm.ConfirResultCommand = new HCommand(data =>
                         {
                             if (data is bool)
                             {
                                 var r = (bool)data;
                                 if (r)
                                 {
                                     vm.Windowbase?.Close();
                                 }
                             }

                         });
                     }
                 });
                MessageEventBus.Instance.Publish(MessageTokens.BrainMapStateChanged, null);
            }
        }
        /// <summary>
        /// Uses the same login gate, then opens the set-password dialog for the master chart.
        /// BrainMapStateChanged is published after the call returns, whatever the user chose.
        /// </summary>
        private void EncryptionCommandExecute(object obj)
        {
            if (SystemContext.User == null || string.IsNullOrEmpty(SystemContext.User.AccessToken))
            {
                NavigationService.OpenWindow<DialogWindow>(new Uri("vta://UserLoginViewModel"));
                return;
            }
            TaskInfoModel model = obj as TaskInfoModel;
            if (model != null)
            {
                string masterchartid = RelationshipDepictProxy.Instance.GetMasterChartId(model.Id);
                NavigationService.OpenWindow<DialogWindow>(new Uri("vta://EncryptionPasswordViewModel?masterchartid=" + masterchartid));
                MessageEventBus.Instance.Publish(MessageTokens.BrainMapStateChanged, null);
            }
        }
        /// <summary>
        /// Deletes a chart after the password check and a confirmation. A shared chart is first
        /// removed on the server through AuthortityDelete inside NetConnectCommandHelper.Execute,
        /// and the local delete runs only if that succeeds. An unshared chart is deleted locally at
        /// once.
        /// </summary>
        private void DeleteTaskCommandExecute(object obj)
        {
            OpenChartDto modelchart = null;
            try
            {
                TaskInfoModel model = obj as TaskInfoModel;
                if (model == null) return;


                modelchart = RelationshipDepictProxy.Instance.GetOpenChartDto(model.Id);

                //当文件被加密时，验证密码
                if (!Encryption(modelchart)) return;

                var result = VTAMessageBox.ShowConfirm("警告", "删除后不可恢复！\r\n删除时参与人同时也会被移除，是否确认删除？", EvroNix.Windows.DialogInfoTypes.Stop, "确认删除");
                if (result.HasValue && result.Value)
                {
                    if (modelchart.HasSynergy)
                    {
                        EvroNix.AttachFileManage.NetConnectCommandHelper.Execute((sender) =>
                        {
                            var delResult = SynchManage.Instance.AuthortityDelete(modelchart.MasterId, SystemContext.User.UserID);
                            if (!delResult.IsSuccess)
                            {
                                VTAMessageBox.ShowInfo(delResult.Msg);
                            }
                            else
                            {
                                if (delResult.ModifyTime.HasValue)
                                {
                                    // The server's modify time is stored as this user's
                                    // target-authority sync time before the local delete runs.
                                    SynchManage.Instance.SetTargetAuthSnycDateTime(delResult.ModifyTime.Value, SystemContext.User.UserID, true);
                                }
                                DeletMethod(modelchart.MasterId);
                            }

                        });
                    }
                    else
                    {
                        DeletMethod(modelchart.MasterId);
                    }

                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex);
            }
            // Local function that captures modelchart. It deletes the chart through
            // DeleteSurveyArchive by chart id, then deletes the schedules and attachments, both
            // locally and through SynchManage, by master id.
            void DeletMethod(string masterchartid)
            {
                DeleteSurveyArchive(modelchart.Id);
                SynchManage.Instance.DeleteSchedulesByMasterId(masterchartid);
                //删除附件同时删除云端附件
                SynchManage.Instance.DeleteAttachFile(masterchartid);
                RelationshipDepictProxy.Instance.DeleteAttachFilesByMasterId(masterchartid);
                //埋点
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new HCommandTracking() { ModuleType = "系统首页", EventOpera = "删除", OperaType = "删除目标愿景" } });
            }
        }
        /// <summary>
        /// Leaves a shared chart. After confirmation, its releases are removed and this user's
        /// authority is deleted through SynchManage. The local copy is deleted whether or not the
        /// server call succeeded; on success, the server's modify time is also stored as the sync
        /// time.
        /// </summary>
        private void JoinOutTaskCommandExecute(object obj)
        {
            var model = obj as TaskInfoModel;
            if (model != null)
            {

                EvroNix.AttachFileManage.NetConnectCommandHelper.Execute((sender) =>
                {
                    var result = VTAMessageBox.ShowConfirm("警告", "退出目标愿景时将同时删除本地文件！\r\n是否确认退出？", EvroNix.Windows.DialogInfoTypes.Stop, "确认退出");
                    if (result.HasValue && result.Value)
                    {

                        var docmasterid = RelationshipDepictProxy.Instance.GetMasterChartId(model.Id);
                        var releases = RelationshipDepictProxy.Instance.GetMapReleases(docmasterid);
                        if (releases != null)
                        {
                            SynchManage.Instance.RemoveRelease(releases.Select(t => t.DiagramId).ToList());
                        }
                        //删除本地用户权限关系
                        var delResult = SynchManage.Instance.AuthortityDelete(docmasterid, SystemContext.User.UserID);
                        if (!delResult.IsSuccess)
                        {
                            VTAMessageBox.ShowInfo(delResult.Msg);
                            DeleteSurveyArchive(model.Id);
                        }
                        else
                        {
                            if (delResult.ModifyTime.HasValue)
                            {
                                SynchManage.Instance.SetTargetAuthSnycDateTime(delResult.ModifyTime.Value, SystemContext.User.UserID, true);
                            }
                            DeleteSurveyArchive(model.Id);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Rename flow: the chart is loaded, its password is checked when it is encrypted, and the
        /// rename dialog is opened with it.
        /// </summary>
        private void ModifyTaskCommandExecute(object obj)
        {
            try
            {
                TaskInfoModel model = obj as TaskInfoModel;
                if (model != null)
                {
                    var openchart = RelationshipDepictProxy.Instance.GetOpenChartDto(model.Id);

                    //当文件被加密时，验证密码
                    if (!Encryption(openchart)) return;

                    GoToAddArchiveManageViewModel(openchart);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex);
            }
        }
        #endregion
        /// <summary>
        /// 文件加密时验证密码
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private bool Encryption(OpenChartDto model)
        {
            // Returns true at once for a chart without a password. Otherwise it needs a logged-in
            // user and returns the value that the password dialog's confirm command has stored in
            // result by the time OpenWindow returns. It returns false if no bool was reported. The
            // model must not be null.
            bool result = false;
            if (!model.IsEncryption)
            {
                result = true;
                return result;
            }
            if (SystemContext.User == null || string.IsNullOrEmpty(SystemContext.User.AccessToken))
            {
                NavigationService.OpenWindow<DialogWindow>(new Uri("vta://UserLoginViewModel"));
                return result;
            }
            string masterchartid = RelationshipDepictProxy.Instance.GetMasterChartId(model.Id);
            NavigationService.OpenWindow<DialogWindow>(new Uri("vta://InputPasswordViewModel?masterchartid=" + masterchartid), para =>
            {
                var vm = para as InputPasswordViewModel;
                if (vm != null)
                {
                    vm.ConfirmResultCommand = new HCommand(data =>
                    {
                        if (data is bool)
                        {
                            result = (bool)data;
                        }
                    });
                }
            });
            return result;
        }
        /// <summary>
        /// 文件删除
        /// </summary>
        /// <param name="taskId"></param>
        private void DeleteSurveyArchive(string taskId)
        {
            // Deletes on a worker thread. The master id is resolved, its tab is closed on the UI
            // thread, and its releases are removed. The target is then deleted through
            // SynchManage, the master chart is removed from the store, and the list reloads from
            // page 1.
            IsBusy = true;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    //主空间图Id
                    var chartId = taskId;
                    // chartId falls back to the given id when no master id exists, and only the
                    // remote delete uses it. The tab close, the release lookup and the local
                    // delete all use masterId.
                    var masterId = RelationshipDepictProxy.Instance.GetMasterChartId(taskId);
                    if (!string.IsNullOrEmpty(masterId))
                    {
                        chartId = masterId;
                    }
                    InvokeOnUIThread(() =>
                    {
                        MessageEventBus.Instance.Publish(MessageTokens.CloseTabItem, null, new MessageEventArgs { Argument = masterId });
                    });
                    var releases = RelationshipDepictProxy.Instance.GetMapReleases(masterId);
                    if (releases != null)
                    {
                        SynchManage.Instance.RemoveRelease(releases.Select(t => t.DiagramId).ToList());
                    }
                    SynchManage.Instance.TargetDelete(chartId);
                    RelationshipDepictProxy.Instance.DeleteMasterChart(masterId);
                    CurrentPage = 1;
                    GetSurveyArchiveListByPage();
                    MessageEventBus.Instance.Publish(MessageTokens.BrainMapStateChanged, null);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.Show(ex, "删除档案失败！");
                }
                this.IsBusy = false;
            });

        }
        /// <summary>
        /// 修改档案对话框
        /// </summary>
        private void GoToAddArchiveManageViewModel(OpenChartDto model)
        {
            // Opens the rename dialog with the current name as its parameter. The dialog's
            // ConfirmComplated callback receives the new name and applies it on a worker thread.
            NavigationService.OpenWindow<DialogWindow>(new Uri("vta://UpdateSurveyNameViewModel"), para =>
            {
                UpdateSurveyNameViewModel vm = para as UpdateSurveyNameViewModel;
                if (vm != null)
                {
                    vm.ConfirmComplated = str =>
                    {
                        IsBusy = true;
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                // Charts with a published master-diagram release are renamed on
                                // the server first, which needs a logged-in user. A missing login
                                // or a failed server result returns before the local rename.
                                if (model.MapRelease != null && !string.IsNullOrEmpty(model.MapRelease.MasterDiagramId))
                                {
                                    if (SystemContext.User == null || string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
                                    {
                                        VTAMessageBox.ShowInfo("请登录后进行目标操作");
                                        return;
                                    }
                                    var result = SynchManage.Instance.TargetChangeName(model.MasterId, str);
                                    if (result != null && !result.IsSuccess)
                                    {
                                        VTAMessageBox.ShowInfo(result.Msg);
                                        return;
                                    }
                                    else if (result != null)
                                    {
                                        if (result.ModifyTime.HasValue)
                                        {
                                            SynchManage.Instance.SetReleaseSnycDateTime(result.ModifyTime.Value, SystemContext.User.UserID, true);
                                        }
                                    }
                                }
                                // Local rename, then a reload and BrainMapStateChanged. On the UI
                                // thread, a ModifyTabItem message is then published with the
                                // master chart id and the new name, for the tab keyed by that id.
                                RelationshipDepictProxy.Instance.RemaneChart(model.Id, str);
                                string masterChartId = RelationshipDepictProxy.Instance.GetMasterChartId(model.Id);
                                GetSurveyArchiveListByPage();
                                //发送同步档案名称
                                MessageEventBus.Instance.Publish(MessageTokens.BrainMapStateChanged, null);
                                InvokeOnUIThread(() =>
                                {
                                    MessageEventBus.Instance.Publish(MessageTokens.ModifyTabItem, null, new MessageEventArgs() { Argument = new Tuple<string, string>(masterChartId, str) });
                                });
                            }
                            catch (Exception ex)
                            {
                                // An exception with an empty message is shown without the extra
                                // text.
                                if (string.IsNullOrWhiteSpace(ex.Message))
                                {
                                    ExceptionHelper.Show(ex);
                                }
                                else
                                {
                                    ExceptionHelper.Show(ex, "修改档案名称失败！");
                                }
                            }
                            IsBusy = false;
                        });
                    };
                }
            }, model.Name);
        }
        /// <summary>
        /// 判断是否有权限打开
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private bool IsAuthority(OpenChartDto dto, out SynergyRoleType role)
        {
            // Defaults the role to ACLMemberUser, which OpenChart treats as editable. With a role
            // list, the current user must appear in it, or access is refused; this lookup needs
            // SystemContext.User to be set. Shared charts are also checked on the server while the
            // network is up.
            role = SynergyRoleType.ACLMemberUser;
            if (dto.Roles.Count > 0)
            {
                var t = dto.Roles.FirstOrDefault(T => T.SynergyUserId == SystemContext.User.UserID);
                if (t != null)
                {
                    role = (SynergyRoleType)t.Role;
                }
                else
                {
                    VTAMessageBox.ShowInfo("您暂无权限查看该文件");
                    return false;
                }
            }
            if (dto.HasSynergy && !NetWorkDetection.IsNetDisconnected)
            {
                // A successful IsTargetDelete result refuses the open. Its message is shown as an
                // alert, and the local copy is removed through DeleteSurveyArchive.
                var deleteResult = SynchManage.Instance.IsTargetDelete(dto.MasterId);
                if (deleteResult.IsSuccess)
                {
                    VTAMessageBox.ShowInfo(deleteResult.Msg, EvroNix.Windows.DialogInfoTypes.Alert);
                    DeleteSurveyArchive(dto.Id);
                    return false;
                }
                // Opposite sense from the call above: here a failed result refuses the open, shows
                // its message and removes the local copy.
                var ATresult = SynchManage.Instance.IsTargetAuthority(dto.MasterId);
                if (!ATresult.IsSuccess)
                {
                    VTAMessageBox.ShowInfo(ATresult.Msg);
                    DeleteSurveyArchive(dto.Id);
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region 导入
        /// <summary>
        /// 导入
        /// </summary>	
        private void ImportSurveyArchiveCommandExecute(object obj)
        {
            try
            {
                // IsBusy is raised here, and the import path chosen in the dialog clears it in its
                // finally block. SelectFileTypeCompleted runs when the user picks a type.
                IsBusy = true;
                NavigationService.OpenWindow<DialogWindow>(new Uri("vta://SelectImportFileTypeViewModel"), o =>
                {
                    var vm = o as SelectImportFileTypeViewModel;
                    if (vm != null)
                    {
                        vm.SelectedFileTypeAction = SelectFileTypeCompleted;//选择文件类型完成后后需要执行的方法
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }
        /// <summary>
        /// 选择导入文件类型完成执行的方法
        /// </summary>
        /// <param name="fileType"></param>
        private void SelectFileTypeCompleted(ImportFileType fileType)
        {
            // A null selection does nothing, and a FileType matching no case also falls through
            // without action.
            if (fileType == null)
                return;
            switch (fileType.FileType)
            {
                case ImportFileTypeEnum.脑力图:
                    ImportBrainFile();
                    break;
                case ImportFileTypeEnum.XMind:
                    ImportXMindFile();
                    break;
                case ImportFileTypeEnum.探踪思维导图:
                    ImportTZThinkMapFile();
                    break;
            }
        }

        /// <summary>
        /// .brain import reverses ExportTask. The file is copied into the import temp folder, read
        /// whole, AES-decrypted with FileCryptKey, and unzipped with ZipPassword into that same
        /// folder. The unpacking runs in a worker task started inside the progress window's setup
        /// callback.
        /// </summary>
        private void ImportBrainFile()
        {
            try
            {
                var taskId = string.Empty;
                Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                dialog.Filter = "脑力图|*.brain";//定义可供导入的文件类型
                if (dialog.ShowDialog().Value)//文件夹选择
                {
                    NavigationService.OpenWindow<DialogWindow>(new Uri("vta://ShowProgressViewModel"), o =>
                    {
                        ShowProgressViewModel vm = o as ShowProgressViewModel;
                        vm.CancelCommand = new HCommand(c =>
                        {
                            vm.Message = "正在取消操作";
                            vm.Windowbase.Close();
                        });
                        Task.Run(() =>
                        {
                            try
                            {
                                #region 导入
                                string newTempFileName = string.Empty;

                                vm.Message = "正在导入，请稍候";
                                vm.IsHandling = true;
                                vm.ProgressValue = 15;
                                //删除临时文件
                                DeleteTempDirectory(importTempDataDir);
                                #region 解压缩文件

                                vm.HandingMessage = "正在解密文件...";
                                if (!Directory.Exists(importTempDataDir))
                                {
                                    Directory.CreateDirectory(importTempDataDir);
                                }
                                // Takes the text after the last backslash as the file name. A path
                                // without a backslash gives LastIndexOf -1, so the whole path is
                                // used.
                                var fname = dialog.FileName.Substring(dialog.FileName.LastIndexOf("\\") + 1, dialog.FileName.Length - dialog.FileName.LastIndexOf("\\") - 1);
                                newTempFileName = Path.Combine(importTempDataDir, fname);
                                File.Copy(dialog.FileName, newTempFileName, true);

                                using (FileStream fs = new FileStream(newTempFileName, FileMode.Open, FileAccess.Read))
                                {
                                    byte[] decptbytes = new byte[fs.Length];
                                    fs.Read(decptbytes, 0, decptbytes.Length);
                                    fs.Close();
                                    fs.Dispose();
                                    using (MemoryStream ms = new MemoryStream(AESHelper.Decrypt(FileCryptKey, decptbytes)))
                                    {
                                        vm.HandingMessage = "正在解压文件...";
                                        using (ZipInputStream Zipmemstream = new ZipInputStream(ms))
                                        {
                                            Zipmemstream.Password = ZipPassword;
                                            FileHelper.UnZipMultiFiles(newTempFileName, Zipmemstream, importTempDataDir);
                                        }
                                        vm.ProgressValue += 15;
                                    }
                                }
                                #endregion
                                //导出老版本文件格式
                                if (File.Exists(Path.Combine(importTempDataDir, "CommunityExportTempFiles", "t_rs_thinkingchart.txt")))
                                {
                                    // An archive containing
                                    // CommunityExportTempFiles/t_rs_thinkingchart.txt is handed to
                                    // the CommunityMindAnalysis handler, together with the unpack
                                    // folder and a default chart name. The import then stops
                                    // without reading ExportInfo.json or deleting the temp folder.
                                    InvokeOnUIThread(() =>
                                    {
                                        var pars = new Dictionary<string, string>();
                                        pars.Add("AnalysisDir", importTempDataDir);
                                        pars.Add("newChatName", "图表1");
                                        MessageEventBus.Instance.Publish(MessageTokens.CommunityMindAnalysis, pars, new MessageEventArgs { });
                                    });
                                    vm.Windowbase?.Close();
                                    return;
                                }
                                // ExportInfo.json must sit under ExportTempFiles in the unpacked
                                // tree. A missing file makes ReadAllText throw into the catch,
                                // which shows the error and deletes the temp folder.
                                var exportInfo = JsonConvert.DeserializeObject<DiagramExportInfo>(File.ReadAllText(Path.Combine(importTempDataDir, "ExportTempFiles", "ExportInfo.json")));
                                if (exportInfo == null)
                                {
                                    vm.Windowbase?.Close();
                                    return;
                                }
                                var version = exportInfo.Version;

                                #region 执行导入操作
                                // Each import passes a fresh GUID to ImportChart as the chart id.
                                taskId = Guid.NewGuid().ToString();
                                var isOnlyExportDiagram = exportInfo.IsOnlyExportDiagram;
                                ImportTask(taskId, newTempFileName, isOnlyExportDiagram, vm);
                                #endregion
                                #endregion
                                //清楚临时目录
                                GetSurveyArchiveListByPage();
                                // The temp folder is deleted after the list reload has been
                                // started.
                                DeleteTempDirectory(importTempDataDir);
                                IsBusy = false;
                                //埋点
                                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new HCommandTracking() { ModuleType = "系统首页", EventOpera = "导入", OperaType = "导入脑力图文件" } });
                            }
                            catch (Exception ex)
                            {
                                ExceptionHelper.Show(ex, "导入出错！");
                                DeleteTempDirectory(importTempDataDir);
                                IsBusy = false;
                            }
                        });
                    });
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "导入失败!");
            }
            finally
            {
                this.IsBusy = false;
            }
            //导入文件后自动刷新
        }

        /// <summary>
        /// XMind import parses the file on a worker task and builds one XmlDocument per sheet. Tabs
        /// are created afterwards on the calling thread, from whatever the task has stored in
        /// xmlDocs and isSucess by the time OpenWindow returns.
        /// </summary>
        private void ImportXMindFile()
        {
            try
            {
                IsBusy = true;
                var dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Filter = "XMind|*.xmind";//定义可供导入的文件类型
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                List<XmlDocument> xmlDocs = new List<XmlDocument>();
                bool isSucess = false;
                NavigationService.OpenWindow<DialogWindow>(new Uri("vta://ShowProgressViewModel"), o =>
                {
                    ShowProgressViewModel vm = o as ShowProgressViewModel;
                    vm.CancelCommand = new HCommand(c =>
                    {
                        vm.Message = "正在取消操作";
                        vm.Windowbase.Close();
                    });
                    Task.Run(() =>
                    {
                        try
                        {
                            #region 导入
                            string newTempFileName = string.Empty;

                            vm.Message = "正在导入，请稍候";
                            vm.IsHandling = true;
                            vm.ProgressValue = 15;

                            // XMindFactory reads the chosen file directly. Unlike the .brain
                            // import, nothing is decrypted or copied into the temp folder.
                            var xmindFactory = new XMindFactory(dialog.FileName);
                            List<XMindNode> list = xmindFactory.XMindData();
                            vm.ProgressValue += 15;
                            //未能识别解析
                            if (list == null || list.Count == 0)
                            {
                                // An empty parse result shows a message and leaves isSucess false,
                                // so no tab opens.
                                VTAMessageBox.ShowInfo("导入失败");
                                return;
                            }

                            //读取到的内容可能是一个Sheet下有多个“子图”，一般情况是一个Sheet下只有一个“根节点”的树，比较常见，有些情况会不一样，比如“主题工具可视化”这个Sheet有有3个“根节点”的子图
                            foreach (var group in list.GroupBy(a => a.SheetID))
                            {
                                //一个Sheet下的所有子图节点
                                var nodes = group.ToList();
                                // Nodes are grouped by SheetID, and each sheet becomes one
                                // document, even when it holds several root trees.
                                var xmldoc = GetXMindXml(nodes);
                                if (xmldoc != null)
                                {
                                    xmlDocs.Add(xmldoc);
                                }
                            }
                            vm.HandingMessage = "";
                            vm.ProgressValue = 100;
                            vm.IsHandling = false;
                            vm.IsCompleted = true;
                            vm.Message = "导入成功";
                            isSucess = true;
                            IsBusy = false;
                            //埋点
                            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new HCommandTracking() { ModuleType = "系统首页", EventOpera = "导入", OperaType = "导入Xmind文件" } });
                            #endregion
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.Show(ex, "导入出错！");
                            //导入失败，清除临时目录
                            DeleteTempDirectory(importTempDataDir);
                            IsBusy = false;
                        }
                    });
                });
                if (isSucess)
                {
                    if (xmlDocs?.Count > 0)
                    {
                        foreach (var xmlDoc in xmlDocs)
                        {
                            // The tab header comes from the Name attribute set by GetXMindXml,
                            // with carriage returns and line feeds removed.
                            string name = xmlDoc.DocumentElement.GetAttribute("Name")?.Replace("\r", "")?.Replace("\n", "");

                            var tabItem = new NewTabItemArg { Header = name };

                            var liveViewModel = new DiagramMainViewModel();
                            var diagramView = new DiagramMainView()
                            {
                                DataContext = liveViewModel,
                            };
                            string id = liveViewModel.AddDiagram(name, xmlDoc);
                            if (id == null)
                            {
                                // A null id from AddDiagram stops the loop, so later sheets are
                                // not opened.
                                break;
                            }
                            tabItem.Id = id;
                            tabItem.Content = diagramView;
                            MessageEventBus.Instance.Publish(MessageTokens.NewTabItem, null, new MessageEventArgs { Argument = tabItem });

                            // Lets the dispatcher process pending work at background priority
                            // between tabs, so each new tab can render before the next one is
                            // built.
                            ApplicationHelper.DoEvents(System.Windows.Threading.DispatcherPriority.Background);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "导入失败!");
            }
            finally
            {
                this.IsBusy = false;
            }
            //导入文件后自动刷新
        }

        /// <summary>
        /// Asks for a .tzorgfile and passes the chosen path to ImportTZThinkMap. Cancelling the
        /// dialog does nothing.
        /// </summary>
        private void ImportTZThinkMapFile()
        {
            try
            {
                var dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Filter = "思维导图|*.tzorgfile";//定义可供导入的文件类型
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ImportTZThinkMap(dialog.FileName);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "导入失败!");
            }
        }
        /// <summary>
        /// 执行一个导入脑力图文件任务
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="fileName"></param>
        /// <param name="isOnlyExportDiagram">仅导出图表模式</param>
        private void ImportTask(string taskId, string fileName, bool isOnlyExportDiagram, ShowProgressViewModel progress)
        {
            // Blocks the worker until the import tasks finish, then marks the progress view
            // complete. An exception in any task surfaces from WaitAll as an AggregateException in
            // the caller's catch.
            var importTasks = GetImportTasks(taskId, fileName, isOnlyExportDiagram, progress);
            Task.WaitAll(importTasks.ToArray());
            //思维导图
            progress.HandingMessage = "";
            progress.ProgressValue = 100;
            progress.IsHandling = false;
            progress.IsCompleted = true;
            progress.Message = "导入成功";
        }
        List<Task> GetImportTasks(string taskId, string fileName, bool isOnlyExportDiagram, ShowProgressViewModel progress)
        {
            // Inserts the unpacked chart under taskId for the current user, or with a null user id
            // when logged out. It then stores the bytes of thumbnail.jpg from the same folder as
            // the chart's thumbnail.
            var importChart = Task.Run(() =>
            {
                progress.HandingMessage = "正在往数据库插入数据...";
                var importDir = Path.Combine(importTempDataDir, "ExportTempFiles");
                RelationshipDepict.ServiceProxy.RelationshipDepictProxy.Instance.ImportChart(taskId, importDir, SystemContext.User?.UserID);
                byte[] buffer;
                using (FileStream fs = new FileStream(Path.Combine(importTempDataDir, "ExportTempFiles", "thumbnail.jpg"), FileMode.Open, FileAccess.Read))
                {
                    BinaryReader br = new BinaryReader(fs);
                    buffer = br.ReadBytes((int)fs.Length);
                    fs.Close();
                }
                RelationshipDepict.ServiceProxy.RelationshipDepictProxy.Instance.UpdateThumbnail(taskId, buffer);
            });

            return new List<Task>() { importChart };
        }
        
        /// <summary>
        /// Follows the same decrypt-and-unzip steps as the .brain import. It then reads the chart
        /// name from the first line of t_rs_surveyarchive.csv and builds the chart XML with
        /// GetThinkingMapXml before deleting the temp folder. The tab is created afterwards from
        /// taskName and xmlDoc if isSucess has been set by then.
        /// </summary>
        private void ImportTZThinkMap(string fileName)
        {
            try
            {
                IsBusy = true;
                var taskName = string.Empty;
                XmlDocument xmlDoc = null;
                bool isSucess = false;
                NavigationService.OpenWindow<DialogWindow>(new Uri("vta://ShowProgressViewModel"), o =>
                {
                    ShowProgressViewModel vm = o as ShowProgressViewModel;
                    vm.CancelCommand = new HCommand(c =>
                    {
                        vm.Message = "正在取消操作";
                        vm.Windowbase.Close();
                    });
                    Task.Run(() =>
                    {
                        try
                        {
                            #region 导入
                            string newTempFileName = string.Empty;

                            vm.Message = "正在导入，请稍候";
                            vm.IsHandling = true;
                            vm.ProgressValue = 15;
                            //删除临时文件
                            DeleteTempDirectory(importTempDataDir);
                            #region 解压缩文件

                            vm.HandingMessage = "正在解密文件...";
                            if (!Directory.Exists(importTempDataDir))
                            {
                                Directory.CreateDirectory(importTempDataDir);
                            }
                            var fname = fileName.Substring(fileName.LastIndexOf("\\") + 1, fileName.Length - fileName.LastIndexOf("\\") - 1);
                            newTempFileName = Path.Combine(importTempDataDir, fname);
                            File.Copy(fileName, newTempFileName, true);

                            using (FileStream fs = new FileStream(newTempFileName, FileMode.Open, FileAccess.Read))
                            {
                                byte[] decptbytes = new byte[fs.Length];
                                fs.Read(decptbytes, 0, decptbytes.Length);
                                fs.Close();
                                fs.Dispose();
                                using (MemoryStream ms = new MemoryStream(AESHelper.Decrypt(FileCryptKey, decptbytes)))
                                {
                                    vm.HandingMessage = "正在解压文件...";
                                    using (ZipInputStream Zipmemstream = new ZipInputStream(ms))
                                    {
                                        Zipmemstream.Password = ZipPassword;
                                        FileHelper.UnZipMultiFiles(newTempFileName, Zipmemstream, importTempDataDir);
                                    }
                                    vm.ProgressValue += 15;
                                }
                            }
                            #endregion

                            string file = Path.Combine(importTempDataDir, "ExportTempFiles", "t_rs_surveyarchive.csv");
                            var read = string.Empty;
                            using (var sr = new StreamReader(file, Encoding.UTF8))
                            {
                                read = sr.ReadLine();
                                sr.Close();
                                sr.Dispose();
                            }
                            if (!string.IsNullOrEmpty(read))
                            {
                                // Lines are tab-separated and the second field is the name. A line
                                // with a single field leaves taskName empty.
                                var parms = read?.Split('\t');
                                if (parms != null && parms.Count() > 1)
                                {
                                    taskName = parms[1];
                                }
                            }
                            xmlDoc = GetThinkingMapXml();
                            if (xmlDoc == null)
                            {
                                VTAMessageBox.ShowInfo("导入失败");
                                return;
                            }
                            vm.HandingMessage = "";
                            vm.ProgressValue = 100;
                            vm.IsHandling = false;
                            vm.IsCompleted = true;
                            vm.Message = "导入成功";
                            isSucess = true;
                            //清楚临时目录
                            DeleteTempDirectory(importTempDataDir);
                            IsBusy = false;
                            #endregion
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.Show(ex, "导入出错！");
                            //导入思维导图失败，清除临时目录
                            DeleteTempDirectory(importTempDataDir);
                            IsBusy = false;
                        }
                    });
                });
                if (isSucess)
                {
                    var tabItem = new NewTabItemArg { Header = taskName };

                    var liveViewModel = new DiagramMainViewModel();
                    var diagramView = new DiagramMainView()
                    {
                        DataContext = liveViewModel,
                    };
                    string id = liveViewModel.AddDiagram(taskName, xmlDoc);
                    if (id == null)
                    {
                        return;
                    }
                    tabItem.Id = id;
                    tabItem.Content = diagramView;
                    MessageEventBus.Instance.Publish(MessageTokens.NewTabItem, null, new MessageEventArgs { Argument = tabItem });
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// 获取导入思维导图格式的Xml
        /// </summary>
        /// <returns></returns>
        XmlDocument GetThinkingMapXml()
        {
            // Builds an XmlDocument whose root element carries LayoutType and Name, from the
            // latest version stored in t_rs_thinkingchart.csv. It returns null when that file is
            // missing, when the latest content is blank, or when it holds no text nodes.
            var xmlDoc = new XmlDocument();
            string file = Path.Combine(importTempDataDir, "ExportTempFiles", "t_rs_surveyarchive.csv");
            string filedata = Path.Combine(importTempDataDir, "ExportTempFiles", "t_rs_thinkingchart.csv");
            if (!File.Exists(filedata))
            {
                return null;
            }
            string thinkingmap = string.Empty;//主题名
            var read = string.Empty;
            using (var sr = new StreamReader(file, Encoding.UTF8))
            {
                read = sr.ReadLine();
                sr.Close();
                sr.Dispose();
            }
            if (!string.IsNullOrEmpty(read))
            {
                var parms = read?.Split('\t');
                if (parms != null && parms.Count() > 1)
                {
                    thinkingmap = parms[1];
                }
            }
            string line = string.Empty;//待读取的行
            int version = 0;
            Dictionary<int, string> VersionAndContent = new Dictionary<int, string>();
            using (var sr = new StreamReader(filedata, Encoding.UTF8))
            {
                // Each line's fourth field is the JSON content and its fifth is the version
                // number. Only the first line seen for each version is kept, and a version that
                // fails to parse counts as 0.
                while ((line = sr.ReadLine()) != null)
                {
                    if (!string.IsNullOrEmpty(line))
                    {
                        var parms = line.Split('\t');
                        if (parms != null && parms.Count() > 1)
                        {
                            var content = parms[3];
                            int.TryParse(parms[4]??"", out version);
                            if (!VersionAndContent.ContainsKey(version))
                            {
                                VersionAndContent.Add(version, content);
                            }
                        }
                    }

                }
                sr.Close();
                sr.Dispose();
            }
            //获取最新版本的存储数据：
            var content2 = VersionAndContent.OrderByDescending(a => a.Key)?.FirstOrDefault().Value;
            //取出节点部分和连线部分
            if (!string.IsNullOrWhiteSpace(content2))
            {
                // Picks the highest version: with lines for versions 1, 3 and 2, version 3's
                // content is used. The JSON is turned into XML under a root element so that Nodes,
                // Links and LayoutType can be queried by name.
                XDocument xd = JsonConvert.DeserializeXNode(content2, "root");
                var nodes = xd?.Descendants("Nodes");
                var links = xd?.Descendants("Links")?.ToList();
                var layouttype = xd?.Descendants("LayoutType")?.FirstOrDefault()?.Value;
                // Only nodes whose type element names RelationshipDepict.ThinkingMap.TextInfoModel
                // become mind-map nodes; nodes of every other type are dropped.
                var _nodes = nodes.Where(a => a.Descendants("type")?.FirstOrDefault()?.Value == "RelationshipDepict.ThinkingMap.TextInfoModel");
                var nodesElement = _nodes?.ToList();
                //探踪没有节点
                if (nodesElement != null && nodesElement.Count() == 0)
                {
                    return null;
                }

                XmlDeclaration part1 = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                xmlDoc.AppendChild(part1);
                var newele = xmlDoc.CreateElement("root");
                var attrLayout = xmlDoc.CreateAttribute("LayoutType");
                attrLayout.Value = layouttype;
                newele.Attributes.Append(attrLayout);
                var attrName = xmlDoc.CreateAttribute("Name");
                attrName.Value = thinkingmap;
                newele.Attributes.Append(attrName);
                // Tree building starts from the empty parent id, which marks the top-level nodes.
                newele = CreatXmlElement(nodesElement, links, "", xmlDoc, newele);
                xmlDoc.AppendChild(newele);
            }
            else
            {
                return null;
            }
            return xmlDoc;
        }
        /// <summary>
        /// 获取导入XMind文件格式的Xml
        /// </summary>
        /// <param name="nodes"></param>
        /// <returns></returns>
        XmlDocument GetXMindXml(List<XMindNode> nodes)
        {
            // Returns null when there are no nodes. The root element gets an empty LayoutType and,
            // as its Name, the name of the first node of type root. The tree is then built from
            // the nodes that have a null parent id.
            if (nodes == null || nodes.Count == 0)
            {
                return null;
            }
            var xmlDoc = new XmlDocument();
            XmlDeclaration part1 = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            xmlDoc.AppendChild(part1);
            var newele = xmlDoc.CreateElement("root");
            var attrLayout = xmlDoc.CreateAttribute("LayoutType");
            attrLayout.Value = "";
            newele.Attributes.Append(attrLayout);
            var attrName = xmlDoc.CreateAttribute("Name");
            attrName.Value = nodes.FirstOrDefault(a => a.Type == "root")?.Name;
            newele.Attributes.Append(attrName);
            newele = CreateXMindXmlElement(nodes, null, xmlDoc, newele);

            xmlDoc.AppendChild(newele);
            return xmlDoc;
        }
        /// <summary>
        /// 循环创建Xml内容
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="parentNodeId"></param>
        /// <param name="xd"></param>
        /// <param name="xeParent"></param>
        /// <returns></returns>
        XmlElement CreateXMindXmlElement(List<XMindNode> nodes, string parentNodeId, XmlDocument xd, XmlElement xeParent)
        {
            //父节点为parentNodeId的所有nodes
            var currentNodes = nodes.Where(a => a.ParentID == parentNodeId && (a.Type == "attached" || a.Type == "root"));
            Dictionary<int, XmlElement> childNodesOrderByNum = new Dictionary<int, XmlElement>();
            // Only attached and root nodes are followed, so nodes of other types are left out
            // along with all their descendants. Children keep their order in the list, and each
            // node recurses on its own ID before being appended.
            foreach (var item in currentNodes)
            {
                var nodeEle = xd.CreateElement("Node");
                var attrTxt = xd.CreateAttribute("Text");
                attrTxt.Value = item.Name;
                nodeEle.Attributes.Append(attrTxt);
                nodeEle = CreateXMindXmlElement(nodes, item.ID, xd, nodeEle);
                xeParent.AppendChild(nodeEle);

            }

            return xeParent;
        }
        /// <summary>
        /// 循环创建Xml内容
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="links"></param>
        /// <param name="parentNodeId"></param>
        /// <param name="xd"></param>
        /// <param name="xeParent"></param>
        /// <returns></returns>
        XmlElement CreatXmlElement(List<XElement> nodes, List<XElement> links, string parentNodeId, XmlDocument xd, XmlElement xeParent)
        {
            //父节点为parentNodeId的所有nodes
            var currentNodes = nodes.Where(a => a.Element("ParentNodeId")?.Value == parentNodeId);
            Dictionary<int, XmlElement> childNodesOrderByNum = new Dictionary<int, XmlElement>();
            foreach (var item in currentNodes)
            {
                // Each node becomes a Node element with its SubjectText as Text, and recurses on
                // its Id before being placed among its siblings.
                var nodeId = item.Element("Id")?.Value;
                var nodeEle = xd.CreateElement("Node");
                var attrTxt = xd.CreateAttribute("Text");
                attrTxt.Value = item.Descendants("SubjectText")?.FirstOrDefault()?.Value;
                nodeEle.Attributes.Append(attrTxt);
                nodeEle = CreatXmlElement(nodes, links, nodeId, xd, nodeEle);
                // Child order comes from the link whose TargetId is this node: its Index sets the
                // position. A missing Index defaults to 1, and one that fails to parse becomes 0.
                // When two children share an index, only the first is kept.
                var nodeLink = links.FirstOrDefault(a => a.Element("TargetId")?.Value == nodeId);
                if (nodeLink != null)
                {
                    var v = nodeLink.Element("Index")?.Value ?? "1";
                    int index = 1;
                    int.TryParse(v, out index);
                    if (!childNodesOrderByNum.ContainsKey(index))
                    {
                        childNodesOrderByNum.Add(index, nodeEle);
                    }
                }
                else
                {
                    // A top-level node with no incoming link replaces everything collected so far
                    // and sits at key 0. With several unlinked top-level nodes, only the last one
                    // remains. Unlinked nodes below the top level are dropped.
                    if (parentNodeId == "")
                    {
                        childNodesOrderByNum.Clear();
                        childNodesOrderByNum.Add(0, nodeEle);
                    }
                }
            }
            // Children are appended in ascending index order, so indices 2, 1, 3 give the order 1,
            // 2, 3.
            foreach (var cNode in childNodesOrderByNum.OrderBy(a => a.Key))
            {
                xeParent.AppendChild(cNode.Value);
            }

            return xeParent;
        }
        #endregion

        #region 导出
        /// <summary>
        /// 导出命令执行
        /// </summary>
        /// <param name="obj"></param>
        private void ExportTaskCommandExecuted(object obj)
        {
            // An encrypted chart needs a login and a verified password before StartExportTask
            // runs. verification is read after OpenWindow returns, so it is true only if the
            // dialog's confirm command has reported true by then.
            TaskInfoModel model = obj as TaskInfoModel;
            if (model == null)
            {
                return;
            }
            if (model.IsEncryption)
            {
                bool verification = false;
                if (SystemContext.User == null || string.IsNullOrEmpty(SystemContext.User.AccessToken))
                {
                    NavigationService.OpenWindow<DialogWindow>(new Uri("vta://UserLoginViewModel"));
                    return;
                }
                string masterchartid = RelationshipDepictProxy.Instance.GetMasterChartId(model.Id);
                NavigationService.OpenWindow<DialogWindow>(new Uri("vta://InputPasswordViewModel?masterchartid=" + masterchartid), para =>
                {
                    var vm = para as InputPasswordViewModel;
                    if (vm != null)
                    {
                        vm.ConfirmResultCommand = new HCommand(data =>
                        {
                            if (data is bool)
                            {
                                var r = (bool)data;
                                if (r)
                                {
                                    verification = true;
                                }
                            }

                        });
                    }
                });
                if (verification)
                {
                    StartExportTask(model);
                }
            }
            else
            {
                StartExportTask(model);
            }
        }

        private void StartExportTask(TaskInfoModel model)
        {
            try
            {

                // The .brain file name defaults to the chart name. The export temp folder is wiped
                // and recreated before the progress window starts the worker task, and is deleted
                // again in the task's finally.
                var dialog = new System.Windows.Forms.SaveFileDialog();
                dialog.Filter = "图力图|*.brain";
                dialog.FileName = model.Name;

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    DeleteTempDirectory(exportTempDataDir);
                    Directory.CreateDirectory(exportTempDataDir);

                    NavigationService.OpenWindow<DialogWindow>(new Uri("vta://ShowProgressViewModel"), o =>
                     {
                         ShowProgressViewModel vm = o as ShowProgressViewModel;
                         vm.CancelCommand = new HCommand(c =>
                         {
                             vm.Message = "正在取消操作";
                             vm.Windowbase.Close();
                         });

                         Task.Run(() =>
                         {

                             vm.Message = "正在导出，请稍候";
                             vm.IsHandling = true;
                             vm.ProgressValue = 15;
                             try
                             {
                                 ExportTask(model, dialog.FileName, vm);
                                 //埋点
                                 MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new HCommandTracking() { ModuleType = "系统首页", EventOpera = "导出", OperaType = "导出文件" } });

                             }
                             catch (Exception ex)
                             {
                                 // A failure shows the error and closes the progress window on the
                                 // UI thread.
                                 ExceptionHelper.Show(ex, "导出失败");
                                 InvokeOnUIThread(() =>
                                 {
                                     vm.Windowbase.Close();
                                 });
                             }
                             finally
                             {
                                 DeleteTempDirectory(exportTempDataDir);
                             }
                         });
                     });
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "架构图导出失败。");
            }
        }
        /// <summary>
        /// Writes the chart data and ExportInfo.json into the temp folder concurrently, then zips
        /// the folder with ZipPassword at the highest level into the chosen file. It then reads
        /// that file back and overwrites it with its AES-encrypted bytes; ImportBrainFile undoes
        /// these two layers in the opposite order.
        /// </summary>
        private void ExportTask(TaskInfoModel model, string saveFileName, ShowProgressViewModel progress)
        {
            var taskid = model.Id;
            bool isOnlyExportDiagram = true;
            // The IsOnlyExportDiagram setting defaults to true when it is missing or empty. A
            // value that bool.TryParse cannot read sets it to false.
            var isOnlyExport = RelationshipDepictProxy.Instance.GetSetting("IsOnlyExportDiagram");
            if (isOnlyExport != null && !string.IsNullOrEmpty(isOnlyExport.Value))
            {
                bool.TryParse(isOnlyExport.Value, out isOnlyExportDiagram);
            }
            var exportTasks = GetExportTasks(taskid, isOnlyExportDiagram, progress);
            Task.WaitAll(exportTasks.ToArray());
            //Compress
            progress.HandingMessage = "正在压缩文件...";
            byte[] data;
            // The zip stream is disposed before the file is read back, because the encryption step
            // needs the complete archive on disk.
            using (ZipOutputStream s = new ZipOutputStream(File.Create(saveFileName)))
            {
                s.Password = ZipPassword;
                s.SetLevel(9); // 压缩质量和压缩速度的平衡点
                FileHelper.ZipMultiFiles(exportTempDataDir, s, "");
            }
            progress.ProgressValue += 5;
            progress.HandingMessage = "正在加密文件...";
            // Progress goes to 15 at the start, +5 for ExportInfo.json, +45 for the chart data and
            // +5 after zipping, then jumps to 100 once the encrypted file is written.
            using (FileStream fsRead = new FileStream(saveFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                data = new byte[fsRead.Length];
                fsRead.Read(data, 0, data.Length);
            }
            using (FileStream fsWrite = new FileStream(saveFileName, FileMode.Create))
            {
                byte[] encptbytes = AESHelper.Encrypt(FileCryptKey, data);
                fsWrite.writeAll(encptbytes);
                data = null;
            }
            progress.ProgressValue = 100;
            progress.IsCompleted = true;
            progress.IsHandling = false;
            progress.Message = "导出完成";
        }
        List<Task> GetExportTasks(string taskId, bool isOnlyExportDiagram, ShowProgressViewModel progress)
        {
            // Writes TaskId, the export mode and the product version to ExportInfo.json. Import
            // reads this file to get IsOnlyExportDiagram.
            var exportInfoTask = Task.Run(() =>
            {
                var exportInfo = new DiagramExportInfo();
                exportInfo.TaskId = taskId;
                exportInfo.IsOnlyExportDiagram = isOnlyExportDiagram;
                exportInfo.Version = SystemContext.Product.Version.ToString();
                File.WriteAllText(Path.Combine(exportTempDataDir, "ExportInfo.json"), JsonConvert.SerializeObject(exportInfo));
                progress.ProgressValue += 5;
            });
            var exportTask = Task.Run(() =>
            {
                if (isOnlyExportDiagram)
                {
                    progress.HandingMessage = "正在导出图表数据...";
                }
                else
                {
                    progress.HandingMessage = "正在导出数据库数据...";
                }

                // A false result is turned into an exception, so Task.WaitAll fails and the export
                // stops before zipping.
                bool isSuccess = RelationshipDepictProxy.Instance.ExportChart(taskId, exportTempDataDir);
                if (!isSuccess)
                {
                    throw new Exception("导出图表数据失败");
                }
                progress.ProgressValue += 45;
                return isSuccess;
            });
            return new List<Task>() { exportInfoTask, exportTask };
        }
        /// <summary>
        /// 删除临时文件
        /// </summary>
        /// <param name="dir"></param>
        void DeleteTempDirectory(string dir)
        {
            // Removes the folder and everything in it. Errors are logged and swallowed, so callers
            // carry on even when the delete fails.
            try
            {
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }

        #endregion
    }
}
