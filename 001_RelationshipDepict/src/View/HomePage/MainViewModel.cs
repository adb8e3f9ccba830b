/*
 * Hosts the main window's tab strip and routes application events to it. The constructor
 * subscribes to the message bus and to static application events, and the tab handlers work on the
 * shared TabSource collection. Each HTabItem carries its view in Content, and GetTabView and
 * GetTabVm reach the view and its view model through that. Tabs open through NewTabItemHandler and
 * close through DeleteTab, which detaches, disposes and announces RemoveTabItem. Login,
 * network-reconnect and upgrade events are forwarded to the sync manager, the proxy or an upgrade
 * dialog, and AppClosing asks about unsaved tabs before exit.
 */
using BrainMap.DependencyViewModel;
using RelationshipDepict.View.Dialogs;
using EvroNix.Partner.View;
using RelationshipDepict.View.UserInfo;
using Miverio.IA.Client.Auth;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.WebApiClient;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using EvroNix.Controls;
using EvroNix.DataSynchronization;
using EvroNix.DataSynchronization.Model;
using EvroNix.Windows;
using Newtonsoft.Json;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.ThinkingMap;
using System.Windows;
using RelationshipDepict.ServiceProxy;

namespace RelationshipDepict.View.HomePage
{
    [RegisterViewModelUrlAttribute(typeof(MainView), isInit: true)]
    public class MainViewModel : HViewModelBase
    {
        private int tabControlSelectIndex;
        private HTabItem tabControlSelectItem;
        private string systemVerson;

        public int TabControlSelectIndex
        {
            get => tabControlSelectIndex;
            set
            {
                tabControlSelectIndex = value;
                OnPropertyChanged("TabControlSelectIndex");
            }
        }
        /// <summary>
        /// 窗体选中项
        /// </summary>
        public HTabItem TabControlSelectItem
        {
            get => tabControlSelectItem;
            // When the new item is null or its content exposes no tab view model,
            // SetCurrentMasterId is called with an empty string; otherwise the current master id
            // is left as it was.
            set
            {
                tabControlSelectItem = value;
                ITabControlVM tabControlVm = null;
                if (value == null || !GetTabVm(value, out tabControlVm))
                    ClientFuncAuth.Instance.SetCurrentMasterId("");
                this.OnPropertyChanged("TabControlSelectItem");
            }
        }
        /// <summary>
        /// Each item's Content is expected to be an ITabControlV; items without one are never
        /// closed through TabItem_Delete and are skipped on logout.
        /// </summary>
        public ObservableCollection<HTabItem> TabSource { get; set; } = new ObservableCollection<HTabItem>();
        public ICommand ListItemCloseCommand { get; set; }

        /// <summary>
        /// 新建原子图模板
        /// </summary>
        public ICommand AddSurveyArchiveCommand { get; set; }

        /// <summary>
        /// 左侧菜单命令
        /// </summary>
        public ICommand NavMenuCommand { get; set; }

        public string SystemVerson
        {
            get => systemVerson;
            set
            {
                systemVerson = value;
                OnPropertyChanged("SystemVerson");
            }
        }
        public MainViewModel()
        {
            // Subscriptions are registered before the commands are created, and they stay for the
            // object's lifetime because none are removed in this class.
            RegisterEventBus();
            this.ListItemCloseCommand = new HCommand(ListItemCloseCommandExecute);
            this.AddSurveyArchiveCommand = new HCommand(AddSurveyArchiveCommandExecute);
            this.NavMenuCommand = new HCommand(NavMenuCommandExecuted);
            SystemVerson = SystemContext.Product.Version;
        }

        /// <summary>
        /// 界面初始化
        /// </summary>
        public override void Initialized()
        {
            base.Initialized();
            // The target is the view model's class name, the same string form that NavMenuCommand
            // passes through.
            NavigateTo(nameof(PartnerViewModel));
        }

        private void NavMenuCommandExecuted(object obj)
        {
            // The command parameter's string form is used as the navigation target, so the menu
            // must bind a value whose ToString is a registered view model name.
            NavigateTo(obj.ToString());
        }

        private void AddSurveyArchiveCommandExecute(object obj)
        {
            // Tab creation is not done here; a listener on the AddSurveyArchive token handles it,
            // and this view model sends itself as the source with no arguments.
            MessageEventBus.Instance.Publish(MessageTokens.AddSurveyArchive, this, null);
        }

        #region  窗体关闭
        private void ListItemCloseCommandExecute(object obj)
        {
            // Only a string parameter is accepted as the tab id; any other parameter type does
            // nothing.
            string cardId = obj as string;
            if (cardId != null)
                DeleteTabItem(cardId);
        }
        #endregion
        #region 窗体操作

        /// <summary>
        /// 注册消息总线
        /// </summary>
        private void RegisterEventBus()
        {
            MessageEventBus.Instance.Subscribe(MessageTokens.NewTabItem, NewTabItemHandler);
            MessageEventBus.Instance.Subscribe(MessageTokens.ModifyTabItem, ModifyTabItemHandler);
            MessageEventBus.Instance.Subscribe(MessageTokens.CloseTabItem, CloseTabItemHandler);
            MessageEventBus.Instance.Subscribe(MessageTokens.AppUpgrade, AppUpgradeHandler);
            MessageEventBus.Instance.Subscribe(MessageTokens.UnreadMsg, UnreadMsgHandler);
            SystemContext.AppClosingEvent += AppClosing;
            // The logout, close and modify handlers below all look tabs up by the Id set when the
            // tab was created.
            MessageEventBus.Instance.Subscribe(MessageTokens.LoginOutEvent, LoginOutEventHandler);
            SystemContext.AppDataChangedEvent += AppDataChangedEvent;
            NetWorkDetection.NetWorkReConnectedEvent += NetWorkDetection_NetWorkReConnectedEvent;
        }

        #region 未读消息

        private bool _HasNewVerify;
        /// <summary>
        /// 待验证数量，有数量显示标志
        /// </summary>
        public bool HasNewVerify
        {
            get { return _HasNewVerify; }
            set 
            { 
                _HasNewVerify = value;
                RaisePropertyChanged("HasNewVerify"); 
            }
        }

        /// <summary> UnreadMsgHandler </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void UnreadMsgHandler(object sender, MessageEventArgs args)
        {
            if (args.EventType == "Verify")
            {
                // Assumes a Verify event always carries a bool; the unboxing cast throws for any
                // other argument.
                HasNewVerify = (bool)args.Argument;
            }
        }

        #endregion
        /// <summary>
        /// 版本升级
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void AppUpgradeHandler(object sender, MessageEventArgs args)
        {
            object arg = args.Argument;
            if (arg is UpgradeInfoModel uim)
            {
                // The dialog is opened on the UI thread because this handler may be raised from
                // another thread; the UpgradeInfoModel is passed as the dialog's argument.
                InvokeOnUIThread(() =>
                {
                    NavigationService.OpenWindow<DialogWindow>(new Uri("vta://UpgradeViewModel"), (vm) =>
                    {
                        if (vm is Dialogs.UpgradeViewModel uv)
                        {
                            uv.ConfirmAction += delegate
                            {
                                // Raising AppClosingEvent first lets subscribers such as
                                // AppClosing prompt for unsaved charts before the process is
                                // replaced.
                                SystemContext.AppClosingEvent?.Invoke(null);
                                #region 启动更新程序并退出程序

                                Process process = new Process();
                                // The updater path is built from the application's base directory.
                                process.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + "BrainMap.exe";
                                process.StartInfo.UseShellExecute = false;
                                process.Start();
                                Environment.Exit(0);
                            };
                            #endregion
                        }
                    }, uim);
                });

                //等待主窗体消失后新版本才开始检查更新
                SynchManage.Instance.VersionUpdateEvent.WaitOne();
            }
        }

        /// <summary>
        /// 应用程序数据改变事件（登录 或者 注销）
        /// </summary>
        /// <param name="obj"></param>
        private void AppDataChangedEvent(UserStatueExecuteEnum obj)
        {
            // The proxy is given the current UserID on every login or logout change, and then
            // unsynced schedules are uploaded with the reconnect flag false.
            RelationshipDepictProxy.Instance.SetLoginUserInfo(SystemContext.User.UserID);
            UploadUnSyncedSchedules(false, obj);
        }

        /// <summary>
        /// 网络重连
        /// </summary>
        /// <param name="obj"></param>
        private void NetWorkDetection_NetWorkReConnectedEvent(bool obj)
        {
            if (SystemContext.User != null)
            {
                // The sync start date is reset only when a user is logged in, but the upload below
                // runs in every case and is reported as a login change.
                SynchManage.Instance.SetSyncDateStart();
            }
            UploadUnSyncedSchedules(true, UserStatueExecuteEnum.Login);
        }

        /// <summary>
        /// 上传未同步完成记录
        /// </summary>
        private void UploadUnSyncedSchedules(bool isNetWorkReConnected, UserStatueExecuteEnum changedEnum)
        {
            SynchManage.Instance.UploadUnSyncedSchedules(isNetWorkReConnected, changedEnum);
        }

        /// <summary>
        /// 注销事件处理
        /// </summary>
        private void LoginOutEventHandler(object sender, MessageEventArgs args)
        {
            // Two passes are used: the first asks every tab's view model to close, walking from
            // the end of the list, and the second removes the collected tabs. The result of
            // Closing is ignored here, so logout removes tabs even if a view model would have
            // declined.
            if (TabSource != null)
            {
                List<HTabItem> failed = new List<HTabItem>();
                for (int i = TabSource.Count - 1; i >= 0; i--)
                {
                    var tabItem = TabSource[i] as HTabItem;
                    ITabControlVM tabVm = null;
                    if (this.GetTabVm(tabItem, out tabVm))
                    {
                        tabVm.Closing();
                        failed.Add(tabItem);
                    }
                }
                for (int i = 0; i < failed.Count; i++)
                {
                    // DeleteTab removes the tab and announces RemoveTabItem itself; the Remove and
                    // Publish that follow act on the same tab again.
                    DeleteTab(failed[i]);
                    TabSource.Remove(failed[i]);
                    MessageEventBus.Instance.Publish(
                        MessageTokens.RemoveTabItem,
                        null,
                        new MessageEventArgs
                        {
                            Argument = failed[i].Id
                        });
                }
            }
        }

        /// <summary>
        /// 关闭选项卡处理
        /// </summary>
        /// <param name="args"></param>
        private void CloseTabItemHandler(object sender, MessageEventArgs args)
        {
            object arg = args.Argument;
            if (arg is string chartId)
            {
                // Closing by id skips the view model's Closing check. Afterwards the selected
                // index is set to -1 so no tab stays selected.
                var item = TabSource.FirstOrDefault(T => T.Id == chartId);
                if (item != null)
                {
                    this.DeleteTab(item);
                    TabControlSelectIndex = -1;
                }
            }
        }

        /// <summary>
        /// 修改选项卡处理
        /// </summary>
        /// <param name="args"></param>
        private void ModifyTabItemHandler(object sender, MessageEventArgs args)
        {
            object arg = args.Argument;
            // The argument is read as a pair of id and new header; ids that match no open tab are
            // ignored.
            if (arg is Tuple<string, string> tt)
            {
                var item = TabSource.FirstOrDefault(T => T.Id == tt.Item1);
                if (item != null)
                    item.Header = tt.Item2;
            }
        }
        #region  删除选项卡
        /// <summary>
        /// UI删除选项卡
        /// </summary>
        /// <param name="chartId"></param>
        private void DeleteTabItem(string chartId)
        {
            // Goes through the same path as the tab's own close button, so the view model's
            // Closing decides whether the tab is removed.
            var item = TabSource.FirstOrDefault(T => T.Id == chartId);
            if (item != null)
                TabItem_Delete(item, null);
        }
        #endregion

        /// <summary>
        /// 创建新的选项卡视图
        /// </summary>
        /// <param name="obj"></param>
        private void NewTabItemHandler(object sender, MessageEventArgs args)
        {
            // The argument is cast with as and dereferenced at once, so this handler requires a
            // NewTabItemArg.
            NewTabItemArg itemVm = args.Argument as NewTabItemArg;
            var item = TabSource.FirstOrDefault(T => T.Id == itemVm.Id);

            //已经存在的直接激活
            if (item != null)
            {
                item.IsSelected = true;

                // A string in args.Source is passed to the existing tab's view model through Open;
                // a new tab receives only its Content.
                if (args.Source is string initData)
                {
                    ITabControlVM tabControlVm = null;
                    if (this.GetTabVm(item, out tabControlVm))
                    {
                        tabControlVm.Open(initData);
                    }
                }
            }
            //打开新系统
            else
            {
                //创建新的选项卡
                BitmapImage logon = new BitmapImage(new Uri(@"/Resources/Images/logo_tabitem.png", UriKind.Relative));
                var tabItem = new HTabItem()
                {
                    SelectBackground = (Brush)new BrushConverter().ConvertFromString("#FFF6F6F6"),
                    Height = 36,
                    Header = itemVm.Header,
                    Image = logon,
                    Id = itemVm.Id,
                    Content = itemVm.Content
                };

                ITabControlVM tabVm = null;
                if (this.GetTabVm(tabItem, out tabVm))
                {
                    // Binds the tab's IsChanged to the view model's HasChanged, which lets
                    // AppClosing find unsaved tabs through TabSource alone.
                    Binding binding = new Binding(nameof(tabVm.HasChanged));
                    binding.Source = tabVm;
                    tabItem.SetBinding(HTabItem.IsChangedProperty, binding);
                }
                TabSource.Add(tabItem);
                //激活新添加的图表
                tabItem.IsSelected = true;
                // This subscription is what lets the tab's own close action reach TabItem_Delete;
                // DeleteTab removes it again.
                tabItem.Delete += TabItem_Delete;
            }

        }
        #region HTabItem 关闭事件
        private void TabItem_Delete(object sender, RoutedEventArgs e)
        {
            HTabItem tabItem = sender as HTabItem;
            ITabControlVM tabVM = null;
            if (this.GetTabVm(tabItem, out tabVM))
            {
                // Any non-null result from Closing removes the tab; a null result leaves it open.
                if (tabVM.Closing().HasValue)
                {
                    this.DeleteTab(tabItem);
                }
            }
        }
        /// <summary>
        /// 删除选项卡
        /// </summary>
        /// <param name="tabItem"></param>
        private void DeleteTab(HTabItem tabItem)
        {
            // Unsubscribing and clearing bindings before removal releases the tab's references to
            // the view model.
            tabItem.Delete -= TabItem_Delete;
            BindingOperations.ClearAllBindings(tabItem);
            this.TabSource.Remove(tabItem);
            MessageEventBus.Instance.Publish(
                        MessageTokens.RemoveTabItem,
                        null,
                        new MessageEventArgs
                        {
                            Argument = tabItem.Id
                        });

            ITabControlV tabControlV = null;
            if (this.GetTabView(tabItem, out tabControlV))
            {
                // After the view is disposed, DiagramMainViewModel.IsDisposing is set back to
                // false, so the static flag does not stay set once this tab is gone.
                tabControlV.Dispose();
                DiagramMainViewModel.IsDisposing = false;
            }

            tabItem.Content = null;
            // The static SVG visual cache is cleared only when the last tab is removed; while any
            // tab stays open the cache is kept.
            if (TabSource?.Count == 0)
            {
                //关闭所有视图时，清除缓存的视图
                SvgVisualDic.svgVisualDic.Clear();
            }

            //垃圾清理
            App.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    // Win32.Flush runs later at Background priority, after the removal has been
                    // processed by the UI.
                    Win32.Flush();
                })
            );
        }
        #endregion

        /// <summary>
        /// 关闭事件
        /// </summary>
        /// <returns></returns>
        public bool? AppClosing(object arg)
        {
            // This query is lazy and is re-evaluated on every Count and ElementAt call, so it
            // always reflects the current TabSource.
            var tabControls = TabSource.Where(T => T.IsChanged);
            if (tabControls.Count() > 0)
            {
                for (int i = 0; i < tabControls.Count(); i++)
                {
                    var item = tabControls.ElementAt(i);
                    // Choosing not to save, or dismissing the dialog, moves to the next tab and
                    // does not block closing.
                    var ChoseValue = VTAMessageBox.ShowConfirm($"图表【{item.Header}】未保存，是否保存？", DialogInfoTypes.Question, "保存", "不保存");
                    if (ChoseValue.HasValue && ChoseValue.Value)
                    {
                        ITabControlVM tabVM = null;
                        if (this.GetTabVm(item, out tabVM))
                        {
                            if (!tabVM.Save())
                            {
                                // A failed save returns false at once, and the remaining unsaved
                                // tabs are not asked about.
                                return false;
                            }
                            this.DeleteTab(item);
                            // The saved tab has left TabSource, so the index steps back. Example:
                            // unsaved A and B; i=0 saves A and deletes it, i becomes -1 and then
                            // 0, and the query now yields B at index 0.
                            i--;
                        }
                    }

                }
            }
            // True is also returned when a changed tab has no view model to save, since such a tab
            // is only skipped.
            return true;
        }
        #region 获取图表内容数据
        /// <summary>
        /// 获取选项卡的View
        /// </summary>
        /// <param name="hTabItem"></param>
        /// <param name="view"></param>
        /// <returns></returns>
        private bool GetTabView(HTabItem hTabItem, out ITabControlV view)
        {
            view = null;
            // A tab is treated as having a view only when its Content implements ITabControlV.
            var ctView = hTabItem.Content as ITabControlV;
            if (ctView != null)
            {
                view = ctView;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取选项卡的ViewModel
        /// </summary>
        /// <param name="hTabItem"></param>
        /// <param name="vm"></param>
        /// <returns></returns>
        private bool GetTabVm(HTabItem hTabItem, out ITabControlVM vm)
        {
            vm = null;
            var ctView = hTabItem.Content as ITabControlV;
            if (ctView != null)
            {
                // A view whose DataContextVm is null counts as having no view model, so callers
                // skip it.
                var ctVm = ctView.DataContextVm;
                if (ctVm != null)
                {
                    vm = ctVm;
                    return true;
                }
            }
            return false;
        }
        #endregion

        #endregion
    }
}
