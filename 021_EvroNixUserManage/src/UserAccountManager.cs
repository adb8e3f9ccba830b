/*
 * Keeps the client's current user account in one shared instance, stores it in a local file, and
 * ties it to login, logout, expiry and realtime-connection state changes. Init reloads the saved
 * user and then tries a login with a stored phone and password, or a token refresh, or falls back
 * to a guest user identified by the machine code; it then starts data sync and records a start-up
 * usage event. ByryingPoint queues usage-tracking events, and a single background loop, woken by
 * an auto-reset event, posts them to the server. The user file holds JSON that is AES-encrypted
 * with a constant key and written as a binary-formatted string; ReadData and WriteData take a
 * shared lock around file access. Most remaining public methods post one account request with a
 * bearer header only when an access token is present, log any failure, and return false or an
 * unsuccessful result; LoginQRCode sends no token.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.WebApiClient;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Serializer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using EvroNix.DataSynchronization;
using EvroNix.UserManage.Model;
using EvroNix.UserManage.View;
using EvroNix.Web.Contract;
using AltaRa.Admin.Security;
using System.Collections.Concurrent;
using Miverio.IA.Client.Auth;
using EvroNix.Partner;

namespace EvroNix.UserManage
{
    /// <summary>
    /// Each construction subscribes its own handlers to two static events, so every instance reacts
    /// to app-data and realtime-state changes.
    /// </summary>
    public class UserAccountManager
    {
        /// <summary>
        /// Created eagerly when the type is first used, so the constructor's subscriptions are in
        /// place from then on.
        /// </summary>
        static UserAccountManager _Instance = new UserAccountManager();

        /// <summary>
        /// ReadData and WriteData both hold this lock through Monitor, so within this process a
        /// read and a write of the user file never overlap.
        /// </summary>
        static object lockObj = new object();
        /// <summary>
        /// 生成秘钥key
        /// </summary>
        const string key = "YOUR_AES_KEY_16C";
        /// <summary>
        /// 用户账户管理类的静态变量
        /// </summary>
        public static UserAccountManager Instance
        {
            get
            {
                return _Instance;
            }
        }
        /// <summary>
        /// Each Set releases one WaitOne and then resets. A Set that comes while the loop is busy
        /// posting stays signaled, so the next wait on an empty queue returns at once.
        /// </summary>
        private AutoResetEvent trackingManualReset = new AutoResetEvent(false);

        /// <summary>
        /// ByryingPoint fills this from any thread; only the loop started by StartBackgroudWork
        /// drains it.
        /// </summary>
        private ConcurrentQueue<HCommandTracking> trackingQueue = new ConcurrentQueue<HCommandTracking>();
        /// <summary>
        /// The handlers are attached here, before Init runs, so state changes raised during Init's
        /// login attempt already reach AppDataChangedEvent.
        /// </summary>
        public UserAccountManager()
        {
            SystemContext.AppDataChangedEvent += AppDataChangedEvent;
            BrainSignalRClient.SignalRStateChangedEvent += BrainSignalRClient_SignalRStateChangedEvent;
        }

        /// <summary>
        /// Set to true at the end of every AppDataChangedEvent call and back to false after sync
        /// initialization in Init.
        /// </summary>
        private bool IsChanged
        {
            get; set;
        }
        /// <summary>
        /// 用户
        /// </summary> 
        public UserInfo User { get; private set; }

        /// <summary>
        /// 埋点
        /// </summary>
        public void ByryingPoint(object sender, MessageEventArgs args)
        {
            // A null argument, or one whose Argument is not an HCommandTracking, is dropped
            // without logging.
            if (args == null)
            {
                return;
            }
            var hCommandTracking = args.Argument as HCommandTracking;
            if(hCommandTracking == null)
            {
                return;
            }
            // The item must be enqueued before Set. In the other order the loop could wake, find
            // the queue empty, and wait again, leaving the item queued until the next signal.
            trackingQueue.Enqueue(hCommandTracking);
            this.trackingManualReset.Set();
        }

        /// <summary>
        /// Drains the tracking queue in a loop and builds one ClientUseDto per item from machine,
        /// product and user data before posting it. When the queue is empty the loop blocks on the
        /// auto-reset event.
        /// </summary>
        private void StartBackgroudWork()
        {
            // The task starts with default options and never exits the while loop on its own, so
            // it keeps a thread-pool thread for as long as it runs.
            Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    // Dequeueing before waiting means items queued while a post was in progress
                    // are sent without needing another signal.
                    if (trackingQueue.TryDequeue(out var result))
                    {
                        var computer = ComputerInfo.Computer;
                        // If this returns null, the ?. operators leave both IpV4 and IpV6 null.
                        var ip = computer.GetInternalIP();
                        var product = SystemContext.Product;
                        // AccountID gets the user ID only when an access token exists; otherwise
                        // it is an empty string. For example, a guest user whose UserID is the
                        // machine code reports "".
                        var clientUseInfo = new ClientUseDto
                        {
                        AccountID= string.IsNullOrEmpty(User?.Login?.AccessToken)?"":User?.Login?.UserID,
                        IpV4 = ip?.MapToIPv4().ToString(),
                        IpV6 = ip?.MapToIPv6().ToString(),
                        ProductCode = product.ProductId,
                        ClientVersion = product.InstalledVersion?.ToString(),
                        Version = SystemContext.Product.Version,
                        ComputerName = computer.ComputerName,
                        SystemVersion = computer.GetWindowVersion(),
                        MachineCode = SystemContext.MachineCode,
                        ClientState = "0",
                        ModuleType = result.ModuleType,
                        EventOpera = result.EventOpera,
                        OperaType = result.OperaType,
                        VersionType = SystemContext.Product.VersionType,
                        ClientChannel = SystemContext.Product.ProductType,
                        PeriodIdentification = SystemContext.Product.PeriodIdentification
                        };
                        // For the operation type "退出系统" the loop blocks for up to 2000 ms on the
                        // Task.Run that starts the post. PostAsync's returned task is not awaited
                        // inside that lambda, and the result of Wait is not checked.
                        if (result.OperaType == "退出系统")
                        {
                            Task.Run(() =>
                            {
                                WebApiClient.PostAsync<bool>(WebApiUrl.RecordClientInfo, null,  clientUseInfo, null, null, "");
                            }).Wait(2000);
                        }
                        else
                        {
                            // For every other operation type the post is fire-and-forget: the loop
                            // moves on at once and no error from the post is observed here.
                            Task.Factory.StartNew(() =>
                            {
                                WebApiClient.PostAsync<bool>(WebApiUrl.RecordClientInfo, null,  clientUseInfo, null, null, "");
                            });
                        }
                    }
                    else
                    {
                        // WaitOne has no timeout, so it blocks until ByryingPoint calls Set again.
                        if (trackingManualReset.WaitOne() == false)
                        {
                            break;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // The consumer loop and the bus subscription must come first so the start-up tracking
            // event sent in the continuation below gets delivered. ReadData must run before the
            // login branch because it sets User.
            StartBackgroudWork();
            // Unsubscribing first keeps a repeated Init from adding ByryingPoint to the bus twice,
            // provided the bus matches handlers by delegate equality.
            MessageEventBus.Instance.UnSubscribe(MessageTokens.ByryingPoint, ByryingPoint);
            MessageEventBus.Instance.Subscribe(MessageTokens.ByryingPoint, ByryingPoint);
            ReadData();
            // There are three paths. Saved phone and password lead to a full login; otherwise a
            // saved refresh token leads to a token refresh; otherwise the user is reset to a
            // guest. A login or refresh that throws also ends as a guest, with UnLogin raised.
            if (User != null && !string.IsNullOrEmpty(User.Login.Phone) && !string.IsNullOrEmpty(User.Login.Password))
            {
                var loginViewModel = new UserLoginViewModel();
                try
                {
                    loginViewModel.Login(new UserLoginDto() { Mobile = User.Login.Phone, Password = User.Login.Password}, true);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex,null);
                    // UserLogout replaces User and SystemContext.User before UnLogin is raised, so
                    // handlers of that change already see the guest state.
                    UserLogout();
                    SystemContext.AppDataChanged(UserStatueExecuteEnum.UnLogin);
                }
            }
            else if (!string.IsNullOrEmpty(User.Login.RefreshToken))
            {
                var loginViewModel = new UserLoginViewModel();
                try
                {
                    loginViewModel.RefreshToken(User.Login);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex,null);
                    UserLogout();
                    SystemContext.AppDataChanged(UserStatueExecuteEnum.UnLogin);
                }
            }
            else
            {
                UserLogout();
                // IsLogined is cleared explicitly only on this path; the two catch paths raise
                // UnLogin without setting it.
                SystemContext.IsLogined = false;
                SystemContext.AppDataChanged(UserStatueExecuteEnum.UnLogin);
            }
            //初始化用户是否执行同步 故同步数据后执行此方法
            Task.Run(() =>
            {
                // Sync initialization runs off the calling thread. ContinueWith has no options, so
                // the continuation runs after it whether it completed or faulted.
                var syncManage = SynchManage.Instance;
                syncManage.Init();
                IsChanged = false;
                // Runs only if SynchManage.Init did not throw, because it comes after that call in
                // the same lambda.
                UpdateChartCountMessage();
            }).ContinueWith(result =>
            {
                // Records the start-up event, pings the login status, then reloads the profile. An
                // exception from any of them is logged, and the steps after it are skipped.
                try
                {
                    //判断用户登录状态
                    ByryingPoint(null, new MessageEventArgs { Argument = new HCommandTracking { ModuleType = "系统登录", EventOpera = "登录", OperaType = "打开软件" } });
                    // RefreshUserLogin and GetNewUserStatu both return immediately when no access
                    // token is held, so a guest start sends only the tracking event.
                    RefreshUserLogin();
                    GetNewUserStatu();
                    
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex,null);
                }

            });

        }
         
        /// <summary>
        /// 用户登出
        /// </summary>
        public void UserLogout()
        {
            // The new AppUserInfo is shared: User.Login and SystemContext.User point to the same
            // object, so setting UserID to the machine code changes both.
            SystemContext.User = new AppUserInfo();
            User = new UserInfo();
            User.Login = SystemContext.User;
            User.Login.UserID = SystemContext.MachineCode;
        }

        /// <summary>
        /// Updates User and its saved copy for each state change raised through SystemContext, then
        /// marks IsChanged. Login, LogOut and Expired each end with a file write, though LogOut
        /// writes only when SystemContext.User is not null.
        /// </summary>
        private void AppDataChangedEvent(UserStatueExecuteEnum @enum)
        {
            switch (@enum)
            {
                case UserStatueExecuteEnum.Login:
                    // Without an access token, Login only writes the current User to the file and
                    // leaves IsLogin as it was.
                    if (!string.IsNullOrEmpty(SystemContext.User.AccessToken))
                    {
                        User.Login = SystemContext.User;
                        User.IsLogin = true;
                        var h = new SyncUserModel()
                        {
                            SyncId = SystemContext.User.UserID,
                            Phone = SystemContext.User.Phone,
                            NikeName = SystemContext.User.UserName
                        };
                        var use = SynchManage.Instance;
                    
                            // DataSync runs synchronously on the thread that raised the change,
                            // before the background steps below are queued.
                            use.DataSync(h);

                        // These five steps run in order on one pool thread. If one throws, the
                        // rest are skipped and the exception is not observed here.
                        Task.Run(() =>
                        {
                            SynchManage.Instance.InitTargetCache();
                            SynchManage.Instance.SynchLocalUsers();
                            SynchManage.Instance.SynchLocalSchedules();
                            BrainSignalRClient.Instance.Start();
                            PartnerDataManage.Instance.InitData();
                        });
                    }
                    WriteData(User);
                    break;
                // Closes the realtime connection and stops sync before writing, so the saved file
                // keeps the signed-out account's own UserID.
                case UserStatueExecuteEnum.LogOut:
                    User.Login = SystemContext.User;
                    User.IsLogin = false;
                    BrainSignalRClient.Instance.Close();
                    //停止时也执行停止逻辑 手动退出时退出
                    SynchManage.Instance.SetSyncDateSuspend();
                    SynchManage.Instance.Clear();
                    if (SystemContext.User != null)
                    {
                        WriteData(User);
                    }
                    // User.Login is the same object as SystemContext.User here, so both switch to
                    // the machine-code ID. This happens after the write above, so the change is
                    // not saved.
                    User.Login.UserID = SystemContext.MachineCode;
                    ClientFuncAuth.Instance.ClientRoleCacheClear();
                    
                    break;
                // Clears the access token on the shared user object and saves it, so the file
                // holds no access token. The next Init therefore depends on the saved phone and
                // password or the refresh token.
                case UserStatueExecuteEnum.Expired:
                    User.IsLogin = false;
                    User.Login = SystemContext.User;
                    SystemContext.User.AccessToken = string.Empty;
                    WriteData(User);
                    break;
                // Start and any other values change nothing except IsChanged, which is set below.
                case UserStatueExecuteEnum.Start:
                    break;
                default:
                    break;
            }

            IsChanged = true;
        }


        /// <summary>
        /// Finds the sync record for the current user ID before switching on the state. If no
        /// record is found, or the lookup returns a different type, the online flag is left alone.
        /// </summary>
        private void BrainSignalRClient_SignalRStateChangedEvent(BrainSignalRStatue statueEnum, object arg2, Exception arg3)
        {
            SyncUserModel syncUser = null;
            var temp = SynchManage.Instance.FindBySyncId(SystemContext.User?.UserID) as SyncUserModel;
            if(temp != null)
            {
                syncUser = temp;
            }
            switch (statueEnum)
            {
                // Going offline only clears the record's online flag; sync and caches are left
                // running.
                case BrainSignalRStatue.OffLine:
                    if (syncUser != null)
                    {
                        syncUser.IsOnline = false;
                    }

                    break;
                // The cache refresh, role-cache clear and sync restart are queued on a pool
                // thread. The Refresh change and both bus messages are raised right away, so their
                // handlers can run before that background refresh finishes.
                case BrainSignalRStatue.Online:
                    if (SystemContext.User != null)
                    {
                        //通过websocket  自动更新远程数据
                        Task.Run(() =>
                        {
                            SynchManage.Instance.UpdateTargetCache();
                            ClientFuncAuth.Instance.ClientRoleCacheClear();
                            //更新数据
                            SynchManage.Instance.SetSyncDateStart();
                        });
                    }
                    if (syncUser != null)
                    {
                        syncUser.IsOnline = true;
                    }
                    SystemContext.AppDataChanged(UserStatueExecuteEnum.Refresh);
                    MessageEventBus.Instance.Publish(MessageTokens.LoginEvent, null, new MessageEventArgs());
                    MessageEventBus.Instance.Publish(MessageTokens.RefreshSurveyArchiveListEvent, null, new MessageEventArgs());
                    break;
                // Any other connection state is ignored, although the sync-record lookup above has
                // still run.
                default:
                    break;
            }
        }

        /// <summary>
        /// 更新图表相关信息
        /// </summary>
        private void UpdateChartCountMessage()
        {
            //最底层版本
            var productInfo = SystemContext.Product;
            // Any product whose maximum level differs from its minimum level gets 99999 charts.
            // Otherwise MaxChartCount keeps whatever value it already has.
            if (!productInfo.MaxLevelIsMinLevel())
            {
                //个人版数量设置为无穷多
                SystemContext.MaxChartCount = 99999;
            }
        }

        /// <summary>
        /// 初始化用户界面显示
        /// </summary>
        private void InitUserView()
        {
            // The user counts as logged in only if the token is non-empty, an expiration is set,
            // and it is later than local DateTime.Now. For example, an expiration one minute in
            // the past raises Expired. If User or User.Login is null, nothing happens.
            if (User != null && User.Login != null)
            {
                if (!string.IsNullOrEmpty(User.Login.AccessToken))
                {
                    if (User.Login.AccessTokenExpiration.HasValue)
                    {
                        if (User.Login.AccessTokenExpiration.Value > DateTime.Now)
                        {
                            User.IsLogin = true;
                            return;
                        }
                    }
                }
                SystemContext.AppDataChanged(UserStatueExecuteEnum.Expired);
            }
        }

        /// <summary>
        /// 判断用户是否需要重新登录
        /// </summary>
        private void RefreshUserLogin()
        {
            // Posts the token to the login-status endpoint. The returned bool is discarded, so
            // only the call's effect on the server matters; errors are logged.
            if (string.IsNullOrEmpty(User?.Login?.AccessToken))
                return;
            var parms = new Dictionary<string, object>();
            var header = new Dictionary<string, string>();
            header.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(User.Login.AccessToken));
            try
            {
                var userProStatue = WebApiClient.Post<bool>(WebApiUrl.RefreshLoginStatue, null, null, header, "");
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex,null);
            }
        }
        /// <summary>
        /// 获取用户最新属性
        /// </summary>
        public  void GetNewUserStatu()
        {
            // Copies profile fields from the server response into the current user. The response
            // is read as dynamic, so a null response or a failed conversion throws at that field,
            // leaving the fields copied before it already changed.
            if (string.IsNullOrEmpty(User?.Login?.AccessToken))
                return;
            var parms = new Dictionary<string, object>();
            var header = new Dictionary<string, string>();
            header.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(User.Login.AccessToken));
            try
            {
               var  use = WebApiClient.Request<dynamic>(WebApiUrl.GetUserInfoForPC, null, header, "");
                User.Login.UserName = use.nickName;
                User.Login.Signature = use.signature;
                User.Login.Organization = use.organization;
                User.Login.Sex = use.sex;
                User.Login.EMail = use.eMail;
                User.Login.Major = use.major;
                User.Login.IdentityId = use.identityId;
                User.Login.Phone = use.mobile;
                if (User.Login.PhotoTag != use.picETag)
                {
                    User.Login.PhotoTag = use.picETag;
                }
                // Raised only after every field has been copied. Nothing is written to the file
                // here; the next WriteData call saves these values.
                SystemContext.AppDataChanged(UserStatueExecuteEnum.RefreshUserStatue);
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex, null);
            }

        }

        /// <summary>
        /// 初始化本地用户信息
        /// </summary>
        private void ReadData()
        {
            // Reads the file as a binary-formatted string, AES-decrypts it with the class key, and
            // parses the JSON as AppUserInfo. A missing file or any failure leaves an empty
            // UserInfo, and the failure is logged.
            try
            {
                Monitor.Enter(lockObj);
                var userPath = FileAndFolderConstants.UserDataPath;
                if (System.IO.File.Exists(userPath))
                {
                    using (FileStream stream = new FileStream(userPath, FileMode.Open, FileAccess.Read))
                    {
                        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                        // The binder resolves only System.String. Any other type in the stream
                        // raises SerializationException, which the catch below turns into an empty
                        // user.
                        bFormatter.Binder = new StringOnlyBinder();
                        var loginUser =  JsonSerializer.Deserialize<AppUserInfo>(AESEncryption.AESDecrypt(bFormatter.Deserialize(stream).ToString(), key));
                        User = new UserInfo();
                        User.Login = loginUser;
                        stream.Close();
                        stream.Dispose();
                    }
                }
                else
                {
                    User = new UserInfo();
                }
            }
            catch (Exception ex)
            {   
                User = new UserInfo();
                ExceptionHelper.CatchAndLog(ex, "初始化用户信息");
            }
            finally {
                // Whatever happened above, SystemContext.User and User.Login end up as the same
                // non-null object with a non-null Data dictionary. When the file is missing or
                // unreadable, that object is a guest whose UserID is the machine code.
                SystemContext.User = (User.Login ?? new AppUserInfo() {UserID = SystemContext.MachineCode });
                if (SystemContext.User.Data == null)
                {
                    SystemContext.User.Data = new Dictionary<string, object>();
                }
                User.Login = SystemContext.User;
                Monitor.Exit(lockObj);
            }

        }

        /// <summary>
        /// 保存当前用户到本地
        /// </summary>
        public void WriteData(UserInfo user)
        {
            // Does the reverse of ReadData: the user's Login is turned into JSON through JObject,
            // AES-encrypted with the same key, and written as one binary-formatted string. Errors
            // are logged rather than thrown.
            try
            {
                Monitor.Enter(lockObj);
                if (!Directory.Exists(FileAndFolderConstants.LocalApplicationDataPath))
                {
                    Directory.CreateDirectory(FileAndFolderConstants.LocalApplicationDataPath);
                }
                string rulePath = FileAndFolderConstants.UserDataPath;
                // This changes the caller's object, so every saved user, and the in-memory object
                // behind it, is marked for auto-login.
                user.Login.IsAutoLogin = true;
                var loginContent = AESEncryption.AESEncrypt(JsonSerializer.Serialize(JObject.FromObject(user.Login)), key);
                // FileMode.Create replaces any existing file with only the new content.
                using (FileStream stream = new FileStream(rulePath, FileMode.Create, FileAccess.ReadWrite))
                {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    bFormatter.Serialize(stream, loginContent);
                    stream.Close();
                    stream.Dispose();
                }


            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex, "初始化用户信息");
            }
            finally
            {
                Monitor.Exit(lockObj);
            }

        }

    /// <summary>
    /// 提交反馈信息
    /// </summary>
    /// <param name="feedbackType">反馈类型</param>
    /// <param name="content">反馈内容</param>
    /// <param name="contactWay">联系方式情况</param>
    public bool SaveFeedback(string feedbackType,string content,string contactWay)
        {
            // Checks the token on User.Login but sends the one on SystemContext.User. ReadData,
            // UserLogout and the Login and Expired handlers set these to the same object. The
            // method returns the server's bool, or false with no token or on error, so the caller
            // cannot tell these cases apart.
            if(!string.IsNullOrEmpty(User?.Login?.AccessToken))
            {
                try
                {
                    var header = new Dictionary<string, string>();
                    header.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken));
                    header.Add("Content-Type", "application/json; charset=utf-8");
                    header.Add("accept", "text/plain");
                    var body = new
                    {
                        feedBackType = feedbackType,
                        feedBackContent = content,
                        contactWay = contactWay
                    };
                    return WebApiClient.Post<bool>(WebApiUrl.SaveFeedback, null, body, header, "");
                }
                catch (Exception ex)
                {
                     ExceptionHelper.CatchAndLog(ex, null);
                }
               
            }
            return false;
        }

        /// <summary>
        /// 修改用户信息
        /// </summary>
        /// <param name="useinfo">需要更新的用户信息</param>
        /// <param name="isPicChange">图片是否改变</param>
        public JudgeResultDto ChangeUserInfo(ChangeUserDto useinfo ,bool isPicChange)
        {
            // With no token the new JudgeResultDto is returned unchanged. On failure IsSuccess is
            // false and Msg holds the exception message.
            JudgeResultDto ju = new JudgeResultDto();
            if (!string.IsNullOrEmpty(User?.Login?.AccessToken))
            {
                try
                {
                    var header = new Dictionary<string, string>();
                    header.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken));
                    var judgeResult = WebApiClient.Post<bool>(WebApiUrl.ChangeUserInfo, null, useinfo, header, "");
                    ju.IsSuccess = judgeResult;
                }
                catch (Exception ex)
                {
                    ju.IsSuccess = false;
                    ju.Msg = ex.Message;
                    ExceptionHelper.CatchAndLog(ex, null);
                }
            }
            return ju;
        }

        /// <summary>
        /// 设置账户新密码
        /// </summary>
        public bool SetNewPassword(string accountId, string loginName, string password, string salt)
        {
            // The body sends the caller's values together with fixed userType 0, state 0 and
            // isDeleted false, and with lastLoginTime and createTime both set to the local time of
            // this call.
            if(!string.IsNullOrEmpty(User?.Login?.AccessToken))
            {
                try
                {
                    var header = new Dictionary<string, string>();
                    header.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken));
                    var request = new Dictionary<string, object>();
                    request.Add("id", accountId);
                    request.Add("loginName", loginName);
                    request.Add("password", password);
                    request.Add("salt", salt);
                    request.Add("lastLoginTime", DateTime.Now);
                    request.Add("userType", 0);
                    request.Add("state", 0);
                    request.Add("createTime", DateTime.Now);
                    request.Add("isDeleted", false);
                    var body = new { id = accountId, loginName = loginName, password = password, salt = salt, lastLoginTime = DateTime.Now, userType = 0, state = 0, createTime = DateTime.Now, isDeleted = false };
                    return WebApiClient.Post<bool>(WebApiUrl.SetNewPassword, null, body, header, "");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex, null);
                }
            }
            return false;
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        public JudgeResultDto ResetPasswordByPassword(string oldPassword, string password)
        {
            // The anonymous type takes its JSON field names, oldPassword and password, from the
            // parameter names, so renaming a parameter changes the request.
            JudgeResultDto ju = new JudgeResultDto();
            if (!string.IsNullOrEmpty(User?.Login?.AccessToken))
            {
                try
                {
                    var header = new Dictionary<string, string>();
                    header.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken));
                    var request = new Dictionary<string, object>();
                    var body = new { oldPassword, password };
                    var judgeResult = WebApiClient.Post<bool>(WebApiUrl.ResetPasswordByPassword, null, body, header, "");
                    ju.IsSuccess = judgeResult;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex, null);
                    ju.IsSuccess = false;
                    ju.Msg = ex.Message;
                }
            }
            return ju;
        }

        /// <summary>
        /// 设置新手机号
        /// </summary>
        public JudgeResultDto SetNewMobile(string mobile, string code)
        {
            // Sends the new number and its SMS code; the result and failures are reported in the
            // same way as ChangeUserInfo.
            JudgeResultDto ju = new JudgeResultDto();
            if (!string.IsNullOrEmpty(User?.Login?.AccessToken))
            {
                try
                {
                    var header = new Dictionary<string, string>();
                    header.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken));
                    var request = new Dictionary<string, object>();
                    var body = new { mobile, code };
                    var judgeResult = WebApiClient.Post<bool>(WebApiUrl.SetNewMobile, null, body, header, "");
                    ju.IsSuccess = judgeResult;

                }
                catch (Exception ex)
                {
                    ju.IsSuccess = false;
                    ju.Msg = ex.Message;
                    ExceptionHelper.CatchAndLog(ex, null);

                }
            }
            return ju;
        }

        /// <summary>
        /// 通过账户进行手机短信验证
        /// </summary>
        public bool MobileCodeVerifyByAccount(string code)
        {
            // The verification channel is always the fixed literal in the body, whatever the
            // caller's context.
            if(!string.IsNullOrEmpty(User?.Login?.AccessToken))
            {
                try
                {
                    var header = new Dictionary<string, string>();
                    header.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken));
                    var body = new { code, verificationCodeChannel = "更换手机" };
                    return WebApiClient.Post<bool>(WebApiUrl.MobileCodeVerifyByAccount, null, body, header, "");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex, null);
                }
            }
            return false;
        }

        /// <summary>
        /// 生成登录二维码图片
        /// </summary>
        public WechatQRStrSceneOutPutDto LoginQRCode(string sign, int expire)
        {
            // Needs no login: the header dictionary stays empty. Returns null when the request
            // fails.
            WechatQRStrSceneOutPutDto ju = null;
            try
            {
                var header = new Dictionary<string, string>();
                var request = new Dictionary<string, object>();

                request.Add("sign", sign);
                request.Add("expire", expire);
                var body = new { sign, expire };
                ju = WebApiClient.Post<WechatQRStrSceneOutPutDto>(WebApiUrl.LoginQRCode, null, body, header, "");

            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex, null);
            }
            return ju;
        }

        /// <summary>
        /// 微信用户登录账户生成
        /// </summary>
        public JudgeResultDto WechatNewAccountAndPass(string phone, string msgcode, string pass, string confirmPass)
        {
            // Maps the parameters to the request fields phone, verificationCode, password and
            // confirmPassword; matching the password and its confirmation is left to the server.
            JudgeResultDto ju = new JudgeResultDto();
            if (!string.IsNullOrEmpty(User?.Login?.AccessToken))
            {
                try
                {
                    var header = new Dictionary<string, string>();
                    header.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken));
                    var body = new
                    {
                        phone,
                        verificationCode = msgcode,
                        password = pass,
                        confirmPassword = confirmPass
                    };

                    var judgeResult = WebApiClient.Post<bool>(WebApiUrl.WechatNewAccountAndPass, null, body, header, "");
                    ju.IsSuccess = judgeResult;
                }
                catch (Exception ex)
                {
                    ju.IsSuccess = false;
                    ju.Msg = ex.Message;
                    ExceptionHelper.CatchAndLog(ex, null);
                }
            }
            return ju;
        }

        /// <summary>
        /// 获取当前绑定第三方登录平台
        /// </summary>
        public List<BindPlatformOutputDto> MiverioBindPlatforminfo()
        {
            // Starts as an empty list, so a missing token or an error returns an empty list. A
            // null result from the server is passed through as null.
            List<BindPlatformOutputDto> ju = new List<BindPlatformOutputDto>();
            if (!string.IsNullOrEmpty(User?.Login?.AccessToken))
            {
                try
                {
                    var header = new Dictionary<string, string>();
                    header.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken));
                    var request = new Dictionary<string, object>();
                    ju = WebApiClient.Post<List<BindPlatformOutputDto>>(WebApiUrl.MiverioBindPlatforminfo, null, null, header, "");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex, null);
                }
            }
            return ju;
        }

        /// <summary>
        /// 解绑账户平台
        /// </summary>
        public JudgeResultDto MiverioUnbound(int platformType, string version, string terminalSource)
        {
            // Sends platformType, version and terminalSource; a true reply from the server sets
            // IsSuccess.
            JudgeResultDto ju = new JudgeResultDto();
            if (!string.IsNullOrEmpty(User?.Login?.AccessToken))
            {
                try
                {
                    var header = new Dictionary<string, string>();
                    header.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken));
                    var request = new Dictionary<string, object>();
                    var body = new { platformType, version, terminalSource };
                    ju.IsSuccess = WebApiClient.Post<bool>(WebApiUrl.MiverioUnbound, null, body, header, "");
                }
                catch (Exception ex)
                {
                    ju.IsSuccess = false;
                    ju.Msg = ex.Message;
                    ExceptionHelper.CatchAndLog(ex, null);
                }
            }
            return ju;
        }

        /// <summary>
        /// 在个人中心绑定第三方平台账户
        /// </summary>
        public JudgeResultDto PersonalCenterBindPlatforminfo(int platformType, string sign, string version, string terminalSource)
        {
            // Like MiverioUnbound, but also sends the sign value that identifies the third-party
            // account being bound.
            JudgeResultDto ju = new JudgeResultDto();
            if(!string.IsNullOrEmpty(User?.Login?.AccessToken))
            {
                try
                {
                    var header = new Dictionary<string, string>();
                    header.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken));
                    var request = new Dictionary<string, object>();
                    var body = new { platformType, sign, version, terminalSource };
                    ju.IsSuccess = WebApiClient.Post<bool>(WebApiUrl.PersonalCenterBindPlatforminfo, null, body, header, "");
                }
                catch (Exception ex)
                {
                    ju.IsSuccess = false;
                    ju.Msg = ex.Message;
                    ExceptionHelper.CatchAndLog(ex, null);
                }
            }
            return ju;
        }

        /// <summary>
        /// 本地用户文件只允许反序列化字符串
        /// </summary>
        private sealed class StringOnlyBinder : SerializationBinder
        {
            /// <summary>
            /// BinaryFormatter asks the binder for every type it finds in the stream. Only
            /// System.String is resolved, and any other type name throws.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(string).FullName)
                {
                    return typeof(string);
                }
                throw new SerializationException("Unexpected type in user data: " + typeName);
            }
        }
    }
}
