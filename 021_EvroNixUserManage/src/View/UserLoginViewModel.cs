/*
 * Runs the sign-in window. On start it shows a login form and swaps between the login,
 * registration and password-reset views through commands that point back at one another. Password,
 * WeChat-key and refresh-token sign-ins each pass a callback to the web API client. On success,
 * the callback stores the token in the shared SystemContext user, fetches the profile, marks the
 * app logged in, shows the main window, then confirms and closes this window. A failure inside any
 * callback goes to SignInFailed, and closing the window before a sign-in completes ends the
 * process.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core.Exceptions;
using Miverio.IA.WebApiClient;
using Miverio.IA.WebApiClient.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using EvroNix.DataSynchronization;
using EvroNix.Web.Contract;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;

namespace EvroNix.UserManage.View
{
    [RegisterViewModelUrl(typeof(UserLoginView), null, false)]
    public class UserLoginViewModel : HViewModelBase
    {
        /// <summary>
        /// Backing field for the view the window displays; it is replaced on every navigation and
        /// set to null once a sign-in succeeds.
        /// </summary>
        private object _viewContent;
        public object ViewContent
        {
            get { return _viewContent; }
            // Raises the change notification on every set, even when the same object is assigned
            // again.
            set
            {
                _viewContent = value;
                OnPropertyChanged(nameof(ViewContent));
            }
        }

        public UserRegisterView RegisterView;

        private string _Message;
        /// <summary>
        /// 登录页上给用户看的提示（如账号或密码错误）
        /// </summary>
        public string Message
        {
            get { return _Message; }
            set { _Message = value; OnPropertyChanged(nameof(Message)); }
        }

        /// <summary>
        /// Sets up the first screen's commands, then hooks two outside entry points: the event on
        /// UserToken, and the window's close command.
        /// </summary>
        public UserLoginViewModel()
        {
            this.Name = "脑力图";
            this.IsShowTitle = false;
            this.NavigateLoginCommand = new DelegateCommand(NavigateLoginCommandExecute);
            this.NavigateRegisterCommand = new DelegateCommand(NavigateRegisterCommandExecute);
            this.NavigateResetPasswordCommand = new DelegateCommand(NavigateResetPasswordCommandExecute);

            // Subscribed through the type name, so any code that raises this event can replace the
            // displayed view from outside this class.
            UserToken.ViewContentChangedEvent += new Action<object>(UserToken_ViewContentChangedEvent);
            // Closing the window now runs ClosedCommandExecute, which decides whether the whole
            // application ends.
            this.Windowbase.ClosedCommand = new HCommand(ClosedCommandExecute);
        }
        public System.Windows.Input.ICommand NavigateLoginCommand { get; set; }
        public System.Windows.Input.ICommand NavigateRegisterCommand { get; set; }
        public System.Windows.Input.ICommand NavigateResetPasswordCommand { get; set; }

        /// <summary>
        /// Ends the process only while SystemContext.IsLogined is false. The success callbacks set
        /// IsLogined to true before calling Windowbase.Close, so a close after a sign-in reaches
        /// this method and leaves the application running.
        /// </summary>
        private void ClosedCommandExecute(object obj)
        {
            if (!SystemContext.IsLogined)
            {
                Application.Current?.Dispatcher?.InvokeShutdown();
                Environment.Exit(0);

                Process.GetCurrentProcess().Kill();
            }
        }
        /// <summary>
        /// Builds a new login form on every call. Its register and forgot-password buttons lead to
        /// the sibling views, and both of its login events lead back to this view model.
        /// </summary>
        public void NavigateLoginCommandExecute(object obj)
        {
            var usereginview = new UserClientLoginView();
            usereginview.RegisterCommand = new DelegateCommand(NavigateRegisterCommandExecute);
            usereginview.ForgetPasswordCommand = new DelegateCommand(NavigateResetPasswordCommandExecute);
            usereginview.LoginAct += this.LoginExecute;
            usereginview.LoginActForWeChat += this.LoginExecuteForWechat;
            this.ViewContent = usereginview;

            // Runs after the form has become ViewContent, so it acts on the form already placed in
            // the window.
            usereginview.FlashQRCode();
        }
        /// <summary>
        /// Both the back button and a successful reset return to a fresh login form. Unlike
        /// registration, a reset does not sign the user in automatically.
        /// </summary>
        private void NavigateResetPasswordCommandExecute(object obj)
        {
            var forgetpasswordview = new ForgetPasswordView();
            forgetpasswordview.BackToLoginCommand = new DelegateCommand(NavigateLoginCommandExecute);
            forgetpasswordview.ResetPasswordSuccessCommand = new DelegateCommand(NavigateLoginCommandExecute);

            this.ViewContent = forgetpasswordview;
        }
        private void NavigateRegisterCommandExecute(object obj)
        {
            var userregisterview = new UserRegisterView();
            userregisterview.BackToLoginCommand = new DelegateCommand(NavigateLoginCommandExecute);
            // A successful registration passes its data to AutoLoginExecute, which signs in with
            // the new mobile number and password.
            userregisterview.RegisterSuccessCommand = new DelegateCommand(AutoLoginExecute);
            this.ViewContent = userregisterview;
        }

        /// <summary>
        /// Shows whatever object the event carries, including null, in place of the current view.
        /// </summary>
        private void UserToken_ViewContentChangedEvent(object obj)
        {
            this.ViewContent = obj;
        }
        /// <summary>
        /// Opens on the login form. An exception while building it is shown with a message that the
        /// connection to the login service failed.
        /// </summary>
        public override void Initialized()
        {
            try
            {
                this.NavigateLoginCommand.Execute(null);
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "连接登录服务失败。");
            }
        }

        /// <summary>
        /// Handler for the form's password login. A null DTO is ignored and publishes no tracking
        /// event.
        /// </summary>
        public void LoginExecute(UserLoginDto obj)
        {
            if (obj == null)
            {
                return;
            }
            // Cleared before each attempt so an error from a previous try does not stay on the
            // form.
            this.Message = null;
            try
            {
                Login(obj);
            }
            catch (MiverioException ex)
            {
                // A refused sign-in (账号或密码错误) comes as a message for the user, shown on the
                // login form, which stays open for another try.
                this.Message = ex.Message;
            }

            // The tracking event is published as soon as Login returns, so the event is recorded
            // whether or not the sign-in succeeds.
            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
            {
                Argument = new HCommandTracking() { ModuleType = "系统登录", EventOpera = "登录", OperaType = "用户登录" }
            });
        }
        /// <summary>
        /// Handler for the form's WeChat login. It has no null check and does not clear Message;
        /// LoginForWeChat's own catch-all swallows any synchronous failure, and the tracking event
        /// is published afterwards.
        /// </summary>
        public void LoginExecuteForWechat(string key)
        {
            LoginForWeChat(key);

            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
            {
                Argument = new HCommandTracking() { ModuleType = "系统登录", EventOpera = "登录", OperaType = "用户登录" }
            });
        }
        /// <summary>
        /// Called with the registration result. Null, or any object that is not a UserRegisterDto,
        /// is ignored without a message.
        /// </summary>
        private void AutoLoginExecute(object obj)
        {
            if (obj == null)
            {
                return;
            }

            var dto = obj as UserRegisterDto;
            if (dto != null)
            {
                var userLoginDto = new UserLoginDto()
                {
                    Mobile = dto.Mobile,
                    Password = dto.Password
                };
                // Calls Login directly, so this path does not clear Message, does not catch
                // MiverioException and publishes no tracking event.
                Login(userLoginDto);
            }
        }

        /// <summary>
        /// Sends the mobile number and password to the web API. All the sign-in work then happens
        /// in the callback, which is passed either a token or an error.
        /// </summary>
        public void Login(UserLoginDto loginDto, bool isAuto = false)
        {
            if (loginDto == null)
            {
                return;
            }

            WebApiClient.PasswordLogin(loginDto.Mobile, loginDto.Password, delegate (UserToken logintoken, Exception error)
            {
                try
                {
                    if (error != null)
                    {
                        // Rethrowing the API error sends it to the same catch as local failures,
                        // so SignInFailed handles both kinds.
                        throw error;
                    }
                    // If the view model was disposed before the callback ran, nothing is stored
                    // and no failure handling runs.
                    if (this.DisposeState)
                    {
                        return;
                    }
                    // The password comes from the DTO because the token does not carry it.
                    AppUserInfo userInfo = new AppUserInfo() { UserAccount = logintoken.UserAccount, Password = loginDto.Password, AccessToken = logintoken.AccessToken, UserName = "赵明", };
                    this.ViewContent = null;
                    // An existing user object is updated in place, so code that already holds
                    // SystemContext.User sees the new token; otherwise the new object is
                    // installed.
                    if (SystemContext.User != null)
                    {
                        SystemContext.User.AccessToken = userInfo.AccessToken;
                        SystemContext.User.UserAccount = userInfo.UserAccount;
                        SystemContext.User.UserID = logintoken.UserId;
                        SystemContext.User.RefreshToken = logintoken.RefreshToken;
                        SystemContext.User.AccessTokenExpiration = logintoken.AccessTokenExpiration;
                        SystemContext.User.UserName = userInfo.UserName;
                        // Phone is not set in userInfo's initializer, so this writes its default
                        // until the profile read below overwrites it.
                        SystemContext.User.Phone = userInfo.Phone;
                        SystemContext.User.Password = loginDto.Password;
                        // Checked first so that a repeat sign-in overwrites the stored token
                        // instead of calling Add on a key that already exists.
                        if (SystemContext.User.Data.ContainsKey("LoginToken"))
                        {
                            SystemContext.User.Data["LoginToken"] = logintoken;
                        }
                        else
                        {
                            SystemContext.User.Data.Add("LoginToken", logintoken);
                        }
                    }
                    else
                    {
                        SystemContext.User = userInfo;
                        SystemContext.User.Data.Add("LoginToken", logintoken);
                    }

                    Dictionary<string, object> parameters = new Dictionary<string, object>();
                    Dictionary<string, string> headers = new Dictionary<string, string>();
                    // The profile request is authorized with the access token just received.
                    headers.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(logintoken.AccessToken));
                    // The result is read dynamically. An exception from the request or from these
                    // member reads lands in the catch below, after SystemContext.User already
                    // holds the new token, so SignInFailed logs it out again.
                    dynamic userinfoObject = WebApiClient.Request<object>(WebApiUrl.GetUserInfoForPC, null, headers, "");
                    userInfo.UserName = userinfoObject.nickName;
                    SystemContext.User.UserName = userInfo.UserName;
                    userInfo.Phone = userinfoObject.mobile;
                    SystemContext.User.Phone = userInfo.Phone;
                    string iconUrl = userinfoObject.picETag;
                    // Observers receive UserLoginViewOk before IsLogined becomes true.
                    SystemContext.AppDataChanged(UserStatueExecuteEnum.UserLoginViewOk);

                    var machinecode = SystemContext.MachineCode;

                    SystemContext.Product.IsProfession();

                    // Must come before Windowbase.Close below; otherwise ClosedCommandExecute
                    // would still see false and end the process.
                    SystemContext.IsLogined = true;

                    MessageEventBus.Instance.Publish(MessageTokens.ShowMainWindowView);

                    //为了刷新激活状态
                    UserAccountManager.Instance.GetNewUserStatu();

                    // Hands the signed-in user to the window's confirm command, then closes the
                    // window. If Windowbase is null, both steps are skipped.
                    this.Windowbase?.ConfirmCommand?.Execute(SystemContext.User);
                    this.Windowbase?.Close();

                }
                catch (Exception ex)
                {
                    SignInFailed(logintoken, ex);
                }
            });


        }

        /// <summary>
        /// A failed sign-in (password, token refresh or WeChat): the session is dropped, the three
        /// state events are raised in this order, the login window opens and the error is shown.
        /// </summary>
        private void SignInFailed(UserToken logintoken, Exception ex)
        {
            WebApiClient.LogOut(logintoken);
            UserAccountManager.Instance.UserLogout();
            SystemContext.AppDataChanged(UserStatueExecuteEnum.UserLoginViewFail);
            SystemContext.AppDataChanged(UserStatueExecuteEnum.UserLoginView);
            SystemContext.AppDataChanged(UserStatueExecuteEnum.PortableDiskVertify2Fail);

            MessageEventBus.Instance.Publish(MessageTokens.OpenLoginWindow);

            if (!this.DisposeState)
            {
                ExceptionHelper.Show(ex, ex.Message);
            }
        }

        /// <summary>
        /// Signs in again with a stored refresh token instead of a password. The account, user ID,
        /// name and phone come from the passed AppUserInfo, and the stored password is left
        /// unchanged.
        /// </summary>
        public void RefreshToken(AppUserInfo appUserInfo)
        {
            WebApiClient.RefreshToken(appUserInfo.RefreshToken, delegate (UserToken logintoken, Exception error)
            {
                try
                {
                    if (error != null)
                    {
                        throw error;
                    }

                    if (this.DisposeState)
                    {
                        return;
                    }

                    AppUserInfo userInfo = new AppUserInfo() { UserAccount = appUserInfo.UserAccount, AccessToken = logintoken.AccessToken, UserName = appUserInfo.UserName, Phone = appUserInfo.Phone };
                    this.ViewContent = null;
                    if (SystemContext.User != null)
                    {
                        SystemContext.User.AccessToken = userInfo.AccessToken;
                        SystemContext.User.UserAccount = appUserInfo.UserAccount;
                        // The user ID is taken from the passed info, not from the refreshed token
                        // as in the password sign-in.
                        SystemContext.User.UserID = appUserInfo.UserID;
                        SystemContext.User.RefreshToken = logintoken.RefreshToken;
                        SystemContext.User.AccessTokenExpiration = logintoken.AccessTokenExpiration;
                        SystemContext.User.UserName = userInfo.UserName;
                        SystemContext.User.Phone = userInfo.Phone;
                        if (SystemContext.User.Data.ContainsKey("LoginToken"))
                        {
                            SystemContext.User.Data["LoginToken"] = logintoken;
                        }
                        else
                        {
                            SystemContext.User.Data.Add("LoginToken", logintoken);
                        }
                    }
                    else
                    {
                        SystemContext.User = userInfo;
                        SystemContext.User.Data.Add("LoginToken", logintoken);
                    }

                    Dictionary<string, object> parameters = new Dictionary<string, object>();
                    Dictionary<string, string> headers = new Dictionary<string, string>();
                    headers.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(logintoken.AccessToken));
                    // This profile read overrides the name and phone copied from appUserInfo a few
                    // lines above.
                    dynamic userinfoObject = WebApiClient.Request<object>(WebApiUrl.GetUserInfoForPC, null, headers, "");
                    userInfo.UserName = userinfoObject.nickName;
                    SystemContext.User.UserName = userInfo.UserName;
                    userInfo.Phone = userinfoObject.mobile;
                    SystemContext.User.Phone = userInfo.Phone;
                    string iconUrl = userinfoObject.picETag;


                    SystemContext.AppDataChanged(UserStatueExecuteEnum.UserLoginViewOk);
                    var machinecode = SystemContext.MachineCode;
                    SystemContext.Product.IsProfession();
                    SystemContext.IsLogined = true;
                    MessageEventBus.Instance.Publish(MessageTokens.ShowMainWindowView);
                    //为了刷新激活状态
                    UserAccountManager.Instance.GetNewUserStatu();

                    this.Windowbase?.ConfirmCommand?.Execute(SystemContext.User);
                    this.Windowbase?.Close();
                }
                catch (Exception ex)
                {
                    SignInFailed(logintoken, ex);
                }
            });
        }
        /// <summary>
        /// Starts from the product's id list and removes each product the response reports as
        /// activated, publishing its code and id. Every id left over is then published with a null
        /// code. Example: ids A, B and C, with only A reported successful, publish (codeA, A), then
        /// (null, B) and (null, C). If the response's overall success is false, every id in the
        /// list gets null.
        /// </summary>
        private void ActivateMachine(ActiveV2OutPutDto activeV2OutPutDto)
        {
            if (activeV2OutPutDto == null)
            {
                return;
            }
            List<string> notActivateProductIds = SystemContext.Product.GetActivateProductIds;
            if (activeV2OutPutDto.success)
            {
                foreach (ActiveData activeData in activeV2OutPutDto.ActiveInfos)
                {
                    if (activeData.success)
                    {
                        // RemoveAll drops every copy of a duplicated id, so a product listed twice
                        // does not also appear in the null pass.
                        notActivateProductIds.RemoveAll(t => t == activeData.productId);

                        MessageEventBus.Instance.Publish(MessageTokens.UpdateActivateInfo, null, new MessageEventArgs()
                        {
                            Argument = new List<object> { activeData.code, activeData.productId }
                        });
                    }
                }
            }

            foreach (string proId in notActivateProductIds)
            {
                MessageEventBus.Instance.Publish(MessageTokens.UpdateActivateInfo, null, new MessageEventArgs()
                {
                    Argument = new List<object> { null, proId }
                });
            }
        }

        /// <summary>
        /// Same flow as Login, but with no password. A failure inside the callback is handled as
        /// in Login. The outer try block catches everything without logout, state events or a
        /// message.
        /// </summary>
        public void LoginForWeChat(string rediskey)
        {
            // This catch only sees exceptions thrown while the request is being started.
            // Exceptions inside the callback have their own handler.
            try
            {

                WebApiClient.PasswordLoginForWeChat(rediskey, delegate (UserToken logintoken, Exception error)
                {
                    try
                    {
                        if (error != null)
                        {
                            throw error;
                        }
                        if (this.DisposeState)
                        {
                            return;
                        }
                        // No password is stored, and when an existing user object is updated its
                        // Password keeps its earlier value.
                        AppUserInfo userInfo = new AppUserInfo() { UserAccount = logintoken.UserAccount, AccessToken = logintoken.AccessToken, UserName = "赵明", };
                        this.ViewContent = null;
                        if (SystemContext.User != null)
                        {
                            SystemContext.User.AccessToken = userInfo.AccessToken;
                            SystemContext.User.UserAccount = userInfo.UserAccount;
                            SystemContext.User.UserID = logintoken.UserId;
                            SystemContext.User.RefreshToken = logintoken.RefreshToken;
                            SystemContext.User.AccessTokenExpiration = logintoken.AccessTokenExpiration;
                            SystemContext.User.UserName = userInfo.UserName;
                            SystemContext.User.Phone = userInfo.Phone;
                            if (SystemContext.User.Data.ContainsKey("LoginToken"))
                            {
                                SystemContext.User.Data["LoginToken"] = logintoken;
                            }
                            else
                            {
                                SystemContext.User.Data.Add("LoginToken", logintoken);
                            }
                        }
                        else
                        {
                            SystemContext.User = userInfo;
                            SystemContext.User.Data.Add("LoginToken", logintoken);
                        }

                        Dictionary<string, object> parameters = new Dictionary<string, object>();
                        Dictionary<string, string> headers = new Dictionary<string, string>();
                        headers.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(logintoken.AccessToken));
                        // Same profile read as in Login. A failure here ends in SignInFailed after
                        // the new token has already been stored.
                        dynamic userinfoObject = WebApiClient.Request<object>(WebApiUrl.GetUserInfoForPC, null, headers, "");
                        userInfo.UserName = userinfoObject.nickName;
                        SystemContext.User.UserName = userInfo.UserName;
                        userInfo.Phone = userinfoObject.mobile;
                        SystemContext.User.Phone = userInfo.Phone;
                        string iconUrl = userinfoObject.picETag;


                        SystemContext.AppDataChanged(UserStatueExecuteEnum.UserLoginViewOk);

                        var machinecode = SystemContext.MachineCode;

                        SystemContext.Product.IsProfession();

                        // Set before the window closes below, for the same reason as in Login.
                        SystemContext.IsLogined = true;

                        MessageEventBus.Instance.Publish(MessageTokens.ShowMainWindowView);

                        //为了刷新激活状态
                        UserAccountManager.Instance.GetNewUserStatu();


                        this.Windowbase?.ConfirmCommand?.Execute(SystemContext.User);
                        // Closing here runs ClosedCommandExecute, which now sees IsLogined as true
                        // and leaves the application running.
                        this.Windowbase?.Close();

                    }
                    catch (Exception ex)
                    {
                        SignInFailed(logintoken, ex);
                    }
                });
            }
            catch (Exception)
            {
            }

        }
    }
}
