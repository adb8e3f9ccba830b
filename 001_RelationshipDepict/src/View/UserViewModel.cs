/*
 * Backs the user account panel. It exposes the signed-in user's name, phone, sync state and
 * licence grants as bindable properties, and it wires commands that open dialogs, browse site
 * pages with the login token, send logs and sign out. The constructor creates the commands, loads
 * the user from UserAccountManager and subscribes to MessageEventBus tokens and
 * SystemContext.AppDataChangedEvent. It then starts Init2, which checks for a newer release on a
 * background task and calls RefreshStatue. SystemContext is the shared state that the whole class
 * reads and writes, and AppDataChangedEvent re-raises notifications so bindings re-read computed
 * properties such as VersionList and CanRenewal.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core.Configuration;
using Miverio.IA.WebApiClient;
using Miverio.IA.WebApiClient.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using ThinkingTools.Admin.Security.Enum;
using System.Windows.Input;
using System.Threading.Tasks;
using EvroNix.DataSynchronization;
using EvroNix.UserManage;
using EvroNix.UserManage.Model;
using Miverio.IA.Client.Auth;
using EvroNix.Windows;
using System.Windows;
using ThinkingTools.Admin.Security;
using Miverio.IA.LogService.LogLocal;
using Miverio.IA.Infrastructure.Core.Exceptions;
using EvroNix.Partner;

namespace RelationshipDepict.View
{
    /// <summary>
    /// 用户信息视图模型类
    /// </summary>
    public class UserViewModel : HViewModelBase
    {
        /// <summary>
        /// 网站地址
        /// </summary>
        string mainAddress = ApplicationSettingsFactory.GetApplicationSettings().MainWebSite;

        #region 属性

        #region 经后端校验数据
        /// <summary>
        /// 头像
        /// </summary>
        private System.Windows.Media.ImageSource photo;
        /// <summary>
        /// 用户名
        /// </summary>
        private string userName;
        /// <summary>
        /// 手机号
        /// </summary>
        private string phone;
        #endregion

        /// <summary>
        /// 保持窗口打开
        /// 
        /// true：表示保持窗口一直打开；false：表示保持窗口自动关闭
        /// </summary>
        private bool staysOpen;
        /// <summary>
        /// 添加文件的命令
        /// </summary>
        public ICommand AddFileCommand { get; set; }
        /// <summary>
        /// 保存用户信息的命令
        /// </summary>
        public ICommand UpdateUserInfoCommand { get; set; }
        /// <summary>
        /// 是否已经改变用户状态
        /// </summary>
        private bool IsChanged { get; set; }
        /// <summary>
        /// 头像显示
        /// </summary>
        public System.Windows.Media.ImageSource Photo
        {
            get
            {
                return photo;
            }
            set
            {
                photo = value;
                OnPropertyChanged("Photo");
            }
        }
        /// <summary>
        ///  用户名
        /// </summary>
        public string UserName
        {
            get
            {
                return userName;
            }
            set
            {
                userName = value;
                // Only the user name marks the model dirty. Phone's setter leaves IsChanged alone,
                // so a phone change does not by itself let UpdateUserInfoCommandExecute run.
                IsChanged = true;
                OnPropertyChanged("UserName");
            }
        }

        /// <summary>
        /// 手机号
        /// </summary>
        public string Phone
        {
            get
            {
                return phone;
            }
            set
            {
                phone = value;
                OnPropertyChanged("Phone");
            }
        }

        /// <summary>
        /// 保持窗口打开
        /// </summary>
        public bool StaysOpen
        {
            get
            {
                return staysOpen;
            }
            set
            {
                staysOpen = value;
                OnPropertyChanged("StaysOpen");
            }
        }
        /// <summary>
        /// 刷新用户信息
        /// </summary>
        public ICommand RefreshUserInfoCommand { get; set; }
        /// <summary>
        /// 访问社区的命令
        /// </summary>
        public ICommand BrowseCommunityCommand { get; set; }
        /// <summary>
        /// 打开购买地址
        /// </summary>
        public string BuyProductAddress { get; set; }
        /// <summary>
        /// 打开反馈地址
        /// </summary>
        public string FeedbackAddress { get; set; }
        /// <summary>
        /// 发送日志的命令
        /// </summary>
        public ICommand SendLogInfoCommand { get; set; }

        /// <summary>
        /// 非最低版本时更新最大作品数量
        /// </summary>
        private void UpdateChartCountMessage()
        {
            // When the product reports its max level equal to its min level, MaxChartCount is left
            // as it is. Otherwise the limit is set to 99999, and nothing in this class lowers it
            // again.
            if (!SystemContext.Product.MaxLevelIsMinLevel())
                SystemContext.MaxChartCount = 99999;
        }

        /// <summary>
        /// 刷新用户信息
        /// </summary>
        /// <param name="obj"></param>
        void RefreshUserInfoCommandExecute(object obj)
        {
            // Refreshing only re-evaluates the chart limit; it does not reload user data from the
            // server.
            UpdateChartCountMessage();
        }


        #endregion

        #region "企业版"相关的变量
        /// <summary>
        /// 获取新版本结果的事件
        /// </summary>
        public event Action<bool> GetNewVersionCallbackEvent;
        /// <summary>
        /// 选中时的时间
        /// </summary>
        public DateTime ClickTime { get; set; } = DateTime.Now;
        #endregion

        #region “标准版”相关的变量
        /// <summary>
        /// 当前版本是不是最高级版本
        /// </summary>
        bool isMaxVersion = true;
        /// <summary>
        /// 当前版本类型
        /// </summary>
        string _versionType = "专业版";
        /// <summary>
        /// 获取版本提示信息
        /// </summary>
        public List<VisionForShow> VersionList
        {
            get
            {
                // The list is rebuilt on every get, so raising a VersionList notification is
                // enough for bindings to pick up grant changes. For example, valid grants made of
                // one low version, one BasisData grant and one other grant yield a single entry:
                // that grant's name and its expiry as yyyy-MM-dd followed by 到期.
                List<VisionForShow> visions = new List<VisionForShow>();
                foreach (var g in SystemContext.Product.GetValidGrants())
                {
                    if (g.IsLowVersion || g.GrantVerson == GrantVersonEnum.BasisData)
                        continue;
                    visions.Add(
                        new VisionForShow()
                        {
                            VisionName = g.GrantName,
                            VisionTime = g.ValidityTime.Value.ToString("yyyy-MM-dd") + "到期",
                        });
                }
                // When every valid grant was filtered out, the list falls back to the grant
                // matching LowestGrantVersionEnum, shown by name only with no expiry text. If no
                // grant matches, the list stays empty.
                if (visions.Count==0)
                {
                    var plist = SystemContext.Product.GetAllGrants().FirstOrDefault(t=>t.GrantVerson== SystemContext.Product.LowestGrantVersionEnum);
                    if (plist!=null)
                    {
                        visions.Add(
                        new VisionForShow()
                        {
                            VisionName = plist.GrantName,
                        });
                    }
                }
                return visions;
            }
        }
        /// <summary>
        /// 是不是可以续费
        /// </summary>
        public bool CanRenewal
        {
            get
            {
                // Professional products never offer renewal; for every other product, renewal
                // follows IsValidity.
                if (SystemContext.Product.IsProfession())
                    return false;
                return IsValidity;
            }
        }
        /// <summary>
        /// 是不是最高等级产品已经过期
        /// </summary>
        public bool IsValidity
        {
            get
            {
                // The value is computed from SystemContext.Product on each read.
                return !SystemContext.Product.MaxLevelIsMinLevel();
            }
            set
            {
                // The assigned value is discarded. Assigning anything only raises notifications
                // for IsValidity and CanRenewal, so the bindings re-read both computed values.
                OnPropertyChanged("IsValidity");
                OnPropertyChanged("CanRenewal");
            }
        }

        /// <summary>
        /// 当前版本是不是最高级版本
        /// </summary>
        public bool IsMaxVersion
        {
            get
            {
                return isMaxVersion;
            }

            set
            {
                isMaxVersion = value;
                OnPropertyChanged("IsMaxVersion");
                // Listeners receive the version-check result. Init2 assigns this from its
                // background task, so handlers run on that thread, and Init2 only ever assigns
                // false.
                if (GetNewVersionCallbackEvent != null)
                {
                    GetNewVersionCallbackEvent(value);
                }
            }
        }
        /// <summary>
        /// 当前版本类型
        /// </summary>
        public string VersionType
        {
            get => _versionType;
            set
            {
                _versionType = value;
                OnPropertyChanged("VersionType");
            }
        }
        /// <summary>
        /// 最高版本信息地址
        /// </summary>
        public string UserInfoAddress { get; set; }



        /// <summary>
        /// 版本提示实体
        /// </summary>
        public class VisionForShow
        {
            /// <summary>
            /// 版本名
            /// </summary>
            string _VisionName;
            /// <summary>
            /// 版本名
            /// </summary>
            public string VisionName
            {
                get
                {
                    return _VisionName;
                }
                set
                {
                    _VisionName = value;
                }
            }
            /// <summary>
            /// 版本时长
            /// </summary>
            public string VisionTime { get; set; }
        }

        #endregion
        /// <summary>
        /// 用户数据模型
        /// </summary>
        private EvroNix.UserManage.Model.UserInfo _User;
        /// <summary>
        /// Holds the AppUserInfo last taken from SystemContext.User; it is set on login and refresh
        /// and cleared to null on sign-out.
        /// </summary>
        private AppUserInfo userLogin;

        /// <summary>
        /// 用户数据模型
        /// </summary>
        public EvroNix.UserManage.Model.UserInfo User
        {
            get { return _User; }
            set
            {
                _User = value;
                OnPropertyChanged(nameof(User));
            }
        }

        /// <summary>
        /// 同步登录用户信息（用于数据同步状态判断）
        /// </summary>
        public AppUserInfo UserLogin
        {
            get { return userLogin; }
            set
            {
                userLogin = value;
                // The sync record is looked up by user id whenever a user with a non-empty id is
                // assigned. Assigning null skips the lookup, so SyncUser keeps its previous value.
                if (value != null && value.UserID != "")
                {
                    SyncUser = SynchManage.Instance.FindBySyncId(UserLogin.UserID) as SyncUserModel;
                }
                OnPropertyChanged("UserLogin");
            }
        }

        private SyncUserModel syncUser;

        /// <summary>
        /// 用户信息修改后上传服务器的跟实体类
        /// </summary>
        public SyncUserModel SyncUser
        {
            get { return syncUser; }
            set
            {
                syncUser = value;
                OnPropertyChanged("SyncUser");
            }
        }

        private Visibility visibility;
        /// <summary>
        /// 是否显示信息条数提醒
        /// </summary>
        public Visibility Visibility
        {
            get { return visibility; }
            set
            {
                visibility = value;
                OnPropertyChanged("Visibility");
            }
        }
        /// <summary>
        /// 打开购买信息
        /// </summary>
        public ICommand OpenPurchaseInfoCommand { get; set; }

        /// <summary>
        /// 修改用户信息
        /// </summary>
        public ICommand EditUserInfoInfoCommand { get; set; }
        /// <summary>
        /// 修改反馈信息
        /// </summary>
        public ICommand EditFeedbackInfoCommand { get; set; }

        /// <summary>
        /// 查看产品信息
        /// </summary>
        public ICommand OpenProductInfoCommand { get; set; }
        /// <summary>
        /// 查看版本信息
        /// </summary>
        public ICommand OpenVersionInfoCommand { get; set; }
        /// <summary>
        /// 打开产品官网
        /// </summary>
        public ICommand OpenProductWebsiteCommand { get; set; }
        /// <summary>
        /// 登录的命令
        /// </summary>
        public ICommand LoginCommand { get; set; }
        /// <summary>
        /// 解绑登录的命令
        /// </summary>
        public ICommand UnLoginCommand { get; set; }

        /// <summary>
        /// 最大作品数量
        /// </summary>
        private string _chartCountMessage;
        /// <summary>
        /// 最大作品数量
        /// </summary>
        public string ChartCountMessage
        {
            get { return _chartCountMessage; }
            set
            {
                _chartCountMessage = value;
                OnPropertyChanged(nameof(ChartCountMessage));
            }
        }

        #region 命令函数
        /// <summary>
        /// 打开购买信息的命令
        /// </summary>
        /// <param name="obj"></param>
        void OpenPurchaseInfoCommandExecute(object obj)
        {
            NavigationService.OpenWindow<DialogWindow>(new Uri("vta://PurchaseInfoViewModel"), null);
        }
        /// <summary>
        /// 修改反馈信息的命令
        /// </summary>
        /// <param name="obj"></param>
        void EditFeedbackInfoCommandExecute(object obj)
        {
            object token = null;
            // The login token is stored under the LoginToken key of SystemContext.User.Data.
            // Without a signed-in user or a token, the feedback page is not opened at all.
            if (SystemContext.User?.Data.TryGetValue("LoginToken", out token) == true)
            {
                WebApiClient.Navigate($"{mainAddress}/feedback", token as UserToken);
            }
        }
        /// <summary>
        /// 修改用户信息
        /// </summary>
        /// <param name="obj"></param>
        void EditUserInfoInfoCommandExecute(object obj)
        {
            // Debounces by wall-clock second, comparing only the Second field: a click at
            // 12:00:05.9 after one recorded at 12:00:05.2 is ignored because 5 equals 5. ClickTime
            // starts at construction time and is shared with BrowseCommunityCommandExecute, so a
            // click on either command can suppress the other.
            if (ClickTime.Second == DateTime.Now.Second)
                return;
            NavigationService.OpenWindow<DialogWindow>(new Uri("vta://UserInfoViewModel"), null);
            // The time is recorded only after OpenWindow returns.
            ClickTime = DateTime.Now;
        }
        /// <summary>
        /// 访问社区命令
        /// </summary>
        /// <param name="obj"></param>
        void BrowseCommunityCommandExecute(object obj)
        {
            if (ClickTime.Second == DateTime.Now.Second)
                return;
            object token = null;
            if (SystemContext.User?.Data.TryGetValue("LoginToken", out token) == true)
            {
                // The community page is addressed by the current user id in the query string, and
                // it opens only when a login token exists.
                WebApiClient.Navigate($"{mainAddress}/udiagrams?id={SystemContext.User?.UserID}", token as UserToken);
            }
            ClickTime = DateTime.Now;
        }
        /// <summary>
        /// 发送日志命令的执行方法
        /// </summary>
        /// <param name="obj"></param>
        private void SendLogInfoCommandExecute(object obj)
        {
            // Sending runs on a background task, so the command returns at once. The message tells
            // whether the cloud took the log.
            Task.Factory.StartNew(() =>
            {
                try
                {

                    bool sent = RealationLog.SendInfoLog("发送日志");
                    MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent, new LightMessageArgs
                    {
                        Message = sent ? "发送成功" : "发送失败",
                        MessageImage = sent ? MessageImages.Success : MessageImages.Error
                    }, new MessageEventArgs());
                }
                catch (Exception ex)
                {
                    // Only a lost network gets its own user-facing message. Every exception, this
                    // one included, is then logged.
                    if (ex is NetworkLostException)
                    {
                        MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent,
                            new LightMessageArgs
                            {
                                Message = "网络连接超时，请恢复网络之后再操作",
                                MessageImage = MessageImages.Error
                            }, new MessageEventArgs());
                    }
                    ExceptionHelper.CatchAndLog(ex);
                }
            });

        }
        /// <summary>
        /// 打开产品信息的命令
        /// </summary>
        /// <param name="obj"></param>
        void OpenProductInfoCommandExecute(object obj)
        {
            NavigationService.OpenWindow<DialogWindow>(new Uri("vta://ProductInfoViewModel"), null);
        }
        /// <summary>
        /// 版本信息
        /// </summary>
        /// <param name="obj"></param>
        void OpenVersionInfoCommandExecute(object obj)
        {
            NavigationService.OpenWindow<DialogWindow>(new Uri("vta://VersionInfoViewModel"), null);
        }
        /// <summary>
        /// 产品官网
        /// </summary>
        /// <param name="obj"></param>
        void OpenProductWebsiteCommandExecute(object obj)
        {
            object token = null;
            if (SystemContext.User?.Data.TryGetValue("LoginToken", out token) == true)
            {
                WebApiClient.Navigate($"{mainAddress}", token as UserToken);
            }
            else
            {
                // Without a token the site is opened anonymously, and only if the configured
                // MainWebSite is non-empty.
                if (!string.IsNullOrEmpty(mainAddress))
                {
                    WebApiClient.Navigate($"{mainAddress}");
                }
            }

        }
        /// <summary>
        /// 打开登录窗口
        /// </summary>
        /// <param name="obj"></param>
        void LoginCommandExecute(object obj)
        {
            NavigationService.OpenWindow<DialogWindow>(new Uri("vta://UserLoginViewModel"), null);
            // Runs after OpenWindow returns and re-evaluates the chart limit against whatever
            // SystemContext.Product holds at that point.
            UpdateChartCountMessage();
        }

        /// <summary>
        /// 解绑登录
        /// </summary>
        /// <param name="obj"></param>
        void UnLoginCommandExecute(object obj)
        {
            // Sign-out order matters. LogOut reads the token from the current SystemContext.User,
            // so it has to run before that user is replaced below.
            SystemContext.IsLogined = false;
            WebApiClient.LogOut(SystemContext.User?.Data.GetValueOrDefault("LoginToken") as UserToken);
            SystemContext.AppDataChanged(UserStatueExecuteEnum.LoginOut);

            //登录信息清空
            UserLogin = null;
            // A fresh AppUserInfo replaces the signed-in user. If its Data already carries a
            // LoginToken key, that entry is overwritten with an empty UserToken, so token lookups
            // no longer return the old one.
            SystemContext.User = new AppUserInfo();
            if (SystemContext.User.Data != null && SystemContext.User.Data.ContainsKey("LoginToken"))
            {
                SystemContext.User.Data["LoginToken"] = new UserToken();
            }
            UserAccountManager.Instance.UserLogout();
            // Re-reads User from the account manager after UserLogout. VersionList is then
            // re-raised so that its getter reads SystemContext.Product again.
            LoadUser();
            OnPropertyChanged("VersionList");

            // The command parameter may be a toggle button, which is unchecked. Any other
            // parameter is ignored.
            var btn = obj as System.Windows.Controls.Primitives.ToggleButton;
            if (btn != null)
            {
                btn.IsChecked = false;
            }

            // Partner data is cleared before any logout notification goes out, so handlers of
            // those notifications run after the partner data is gone.
            PartnerDataManage.Instance.ClearData();

            SystemContext.AppDataChanged(UserStatueExecuteEnum.ChartsOperateState);
            SystemContext.AppDataChanged(UserStatueExecuteEnum.LoginOutData);
            MessageEventBus.Instance.Publish(MessageTokens.LoginOutEvent);
            MessageEventBus.Instance.Publish(MessageTokens.RefreshSurveyArchiveListEvent);
            MessageEventBus.Instance.Publish(MessageTokens.LoginOutFinishedEvent);
            // OpenLoginWindow is published last. This view model's own subscription handles it, so
            // sign-out ends by opening the login dialog.
            MessageEventBus.Instance.Publish(MessageTokens.OpenLoginWindow);
        }

        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public UserViewModel()
        {
            // LoadUser runs before Init2, so User is already set when RefreshStatue copies login
            // state into it. VersionType is read once here and changes later only through its
            // setter.
            UpdateUserInfoCommand = new HCommand(UpdateUserInfoCommandExecute);
            OpenProductInfoCommand = new HCommand(OpenProductInfoCommandExecute);
            OpenVersionInfoCommand = new HCommand(OpenVersionInfoCommandExecute);
            OpenProductWebsiteCommand = new HCommand(OpenProductWebsiteCommandExecute);
            LoginCommand = new HCommand(LoginCommandExecute);
            // UnLoginCommand carries an HCommandTracking record describing the operation; the
            // other commands are created without one.
            UnLoginCommand =new HCommand(
            UnLoginCommandExecute, new HCommandTracking() { ModuleType = "系统登录", EventOpera = "退出", OperaType = "退出登录" });
            LoadUser();
            OpenPurchaseInfoCommand = new HCommand(OpenPurchaseInfoCommandExecute);
            EditUserInfoInfoCommand = new HCommand(EditUserInfoInfoCommandExecute);
            EditFeedbackInfoCommand = new HCommand(EditFeedbackInfoCommandExecute);
            RefreshUserInfoCommand = new HCommand(RefreshUserInfoCommandExecute);
            BrowseCommunityCommand = new HCommand(BrowseCommunityCommandExecute);
            SendLogInfoCommand = new HCommand(SendLogInfoCommandExecute);
            MessageEventBus.Instance.Subscribe(MessageTokens.OpenLoginWindow, OpenLoginWindowEventHandler);
            MessageEventBus.Instance.Subscribe(MessageTokens.RelashPhoneBindAndSetPassword, RelashPhoneBindAndSetPasswordHandler);
            SystemContext.AppDataChangedEvent += new Action<UserStatueExecuteEnum>(AppDataChangedEvent);
            VersionType = SystemContext.Product.VersionType;
            Init2();
        }

        private void RelashPhoneBindAndSetPasswordHandler(object sender, MessageEventArgs args)
        {
            // Copies the phone number from SystemContext.User. Phone's setter raises the
            // notification but does not set IsChanged.
            Phone = SystemContext.User.Phone;
        }

        private void OpenLoginWindowEventHandler(object sender,MessageEventArgs args)
        {
            NavigationService.OpenWindow<DialogWindow>(new Uri("vta://UserLoginViewModel"), null);
        }

        void AppDataChangedEvent(UserStatueExecuteEnum @enum)
        {
            // Every event kind, including those with no case here, ends by setting IsChanged. The
            // next UpdateUserInfoCommand therefore copies UserName and Phone into User.Login.
            switch (@enum)
            {
                case UserStatueExecuteEnum.UserStatusChanged:
                    OnPropertyChanged("Version");
                    OnPropertyChanged("IsValidity");
                    OnPropertyChanged("CanRenewal");
                    break;
                case UserStatueExecuteEnum.LoginIn:
                    // Assigning UserLogin also refreshes SyncUser through its setter. The online
                    // flag comes from the sync record when one exists; otherwise User.IsLogin
                    // keeps its previous value.
                    UserLogin = SystemContext.User;
                    User.Login = UserLogin;
                    var syncUser = SynchManage.Instance.FindBySyncId(SystemContext.User?.UserID) as SyncUserModel;
                    if (syncUser != null)
                        User.IsLogin = syncUser.IsOnline;
                    OnPropertyChanged("VersionList");
                    OnPropertyChanged("IsValidity");
                    OnPropertyChanged("CanRenewal");
                    break;
                case UserStatueExecuteEnum.NumberChanged:
                    OnPropertyChanged("Version");
                    OnPropertyChanged("IsValidity");
                    OnPropertyChanged("CanRenewal");
                    OnPropertyChanged("VersionList");
                    break;
                case UserStatueExecuteEnum.PhotoeChanged:
                    OnPropertyChanged("Version");
                    OnPropertyChanged("IsValidity");
                    OnPropertyChanged("CanRenewal");
                    OnPropertyChanged("VersionList");
                    break;
                case UserStatueExecuteEnum.RefreshUserStatue:
                    RefreshStatue();
                    break;
                case UserStatueExecuteEnum.DataSync:
                    // DataSync only refreshes the online flag, and unlike LoginIn it checks User
                    // for null first.
                    var syncUser2 = SynchManage.Instance.FindBySyncId(SystemContext.User?.UserID) as SyncUserModel;
                    if (syncUser2 != null && User != null)
                        User.IsLogin = syncUser2.IsOnline;
                    OnPropertyChanged("User");
                    break;
                default:
                    break;
            }
            IsChanged = true;
        }

        void LoadUser()
        {
            User = UserAccountManager.Instance.User;
        }

        void Init2()
        {
            // The version check runs on a thread-pool task while RefreshStatue runs synchronously
            // right away, so the constructor never waits for the network.
            Task.Run(() =>
            {
                try
                {
                    // curVersion is sent as null when no installed version is known.
                    var p = new { productId = SystemContext.Product.ProductId, cardType = "1", useType = "1", cardKey = "", curVersion = SystemContext.Product.InstalledVersion?.ToString() };
                    dynamic res = WebApiClient.Post<dynamic>(WebApiUrl.GetNewVersion, null, p);
                    // When the response has no data, the server's message is logged and
                    // IsMaxVersion stays true.
                    if (res.data == null)
                    {
                        LogLocalFactory.LogInfo($"{res.message}");
                        return;
                    }
                    string str = res.data.version;
                    // Only a parseable version strictly greater than the installed one changes
                    // IsMaxVersion. For example, 2.1 against an installed 2.0 sets it false, while
                    // an equal, lower or unparseable version leaves it true.
                    if (Version.TryParse(str, out var v))
                    {
                        if (v > SystemContext.Product.InstalledVersion)
                        {
                            IsMaxVersion = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex);
                }
            });
            RefreshStatue();
        }

        /// <summary>
        /// 获取最新的用户状态
        /// </summary>
        private void GetNewUserStatu()
        {
            // Without an access token, no request is sent.
            if (string.IsNullOrEmpty(User?.Login?.AccessToken))
            {
                return;
            }
            var param = new Dictionary<string, object>();
            var header = new Dictionary<string, string>();
            // The access token travels in an Authorization header built by AuthenticationHeader.
            header.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(User.Login.AccessToken));
            try
            {
                dynamic str = WebApiClient.Request<dynamic>(WebApiUrl.GetUserInfoForPC, null, header);
                // Assigning UserName marks the model changed, so the next UpdateUserInfoCommand
                // writes these server values into User.Login.
                this.UserName = str.nickName;
                this.Phone = str.mobile;
                // PhotoTag is written only when the server's picETag differs from the stored one.
                if (str.picETag != User.Login.PhotoTag)
                {
                    User.Login.PhotoTag = str.picETag;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }

        void RefreshStatue()
        {
            // Only a signed-in user with an access token updates the sync record and the name
            // fields. The notifications at the end are raised in every case.
            if (SystemContext.User != null && !string.IsNullOrEmpty(SystemContext.User.AccessToken))
            {
                SyncUserModel syncUser = null;
                // An existing sync record is refreshed in place with id, phone and name, and it is
                // not passed to DataSync. When no record exists, a new one is built with the same
                // fields and handed to SynchManage.DataSync.
                if (SynchManage.Instance.FindBySyncId(SystemContext.User?.UserID) is SyncUserModel s)
                {
                    syncUser = s;
                    syncUser.SyncId = SystemContext.User.UserID;
                    syncUser.Phone = SystemContext.User.Phone;
                    syncUser.NikeName = SystemContext.User.UserName;
                }
                if (syncUser == null)
                {
                    syncUser = new SyncUserModel();
                    syncUser.SyncId = SystemContext.User.UserID;
                    syncUser.Phone = SystemContext.User.Phone;
                    syncUser.NikeName = SystemContext.User.UserName;
                    SynchManage.Instance.DataSync(syncUser);
                }
                UserLogin = SystemContext.User;
                // UserName's setter sets IsChanged, so every refresh that reaches this line leaves
                // the model dirty.
                this.UserName = UserLogin.UserName;
                this.Phone = UserLogin.Phone;
                if (User != null)
                {
                    User.IsLogin = syncUser.IsOnline;
                    User.Login = UserLogin;
                }
            }
            OnPropertyChanged("VersionList");
            OnPropertyChanged("IsValidity");
            OnPropertyChanged("CanRenewal");
            OnPropertyChanged("Version");
            OnPropertyChanged(nameof(User));
        }
        /// <summary>
        /// 保存修改的用户信息
        /// </summary>
        /// <param name="obj"></param>
        void UpdateUserInfoCommandExecute(object obj)
        {
            // Nothing is saved unless UserName was assigned or an app-data event arrived since the
            // last save.
            if (!IsChanged)
            {
                return;
            }
            if (User != null)
            {
                // Values are written only into the in-memory User.Login; nothing is sent to a
                // server here.
                User.Login.UserName = UserName;
                User.Login.Phone = Phone;
            }
            IsChanged = false;
            // When no shared user exists, one is created from the name and photo tag in
            // User.Login.
            if (SystemContext.User == null)
            {
                SystemContext.User = new AppUserInfo()
                {
                    UserName = User.Login.UserName,
                    PhotoTag = User.Login.PhotoTag
                };
            }
        }
        #endregion

    }
}
