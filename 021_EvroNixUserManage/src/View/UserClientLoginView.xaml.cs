/*
 * Collects a login in one of two ways: mobile and password, handed to the host through LoginAct,
 * or a WeChat QR code. FlashQRCode requests a QR ticket under a fresh sign and opens a SignalR
 * client for it. The static state event then posts that sign when the connection succeeds, and
 * raises LoginActForWeChat with the key after a scan. Unloading detaches the static handler and
 * disposes the client.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Miverio.IA.Client.Common;
using Miverio.IA.Infrastructure.Core.Configuration;
using Miverio.IA.WebApiClient;
using EvroNix.Web.Contract;

namespace EvroNix.UserManage.View
{
    /// <summary>
    /// 登录页：手机号密码登录，或微信扫码登录
    /// </summary>
    public partial class UserClientLoginView : UserControl
    {
        /// <summary>
        /// SignalR client for the current QR code; FlashQRCode disposes and replaces it.
        /// </summary>
        private WechatLoinSignalRClient wechatClient;
        /// <summary>
        /// Random sign for the current QR code, sent both with the ticket request and on the
        /// connection.
        /// </summary>
        private string wechatSign;

        public UserClientLoginView()
        {
            InitializeComponent();
            // The event is static, so it holds this view through the handler until Unloaded
            // removes it.
            WechatLoinSignalRClient.SignalRStateChangedEvent += WechatStateChanged;
            Unloaded += (s, e) =>
            {
                WechatLoinSignalRClient.SignalRStateChangedEvent -= WechatStateChanged;
                wechatClient?.Dispose();
            };
        }

        /// <summary>
        /// 手机号与密码
        /// </summary>
        public event Action<UserLoginDto> LoginAct;

        /// <summary>
        /// 扫码成功后服务端给的登录 key
        /// </summary>
        public event Action<string> LoginActForWeChat;

        public ICommand RegisterCommand
        {
            get => btnRegister.Command;
            set => btnRegister.Command = value;
        }

        public ICommand ForgetPasswordCommand
        {
            get => btnForgetPassword.Command;
            set => btnForgetPassword.Command = value;
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            string mobile = txtMobile.Text.Trim();
            if (string.IsNullOrEmpty(mobile) || string.IsNullOrEmpty(txtPassword.Password))
            {
                // SetCurrentValue keeps txtMessage bound to the view model's Message.
                txtMessage.SetCurrentValue(TextBlock.TextProperty, "请填写手机号和密码");
                return;
            }
            LoginAct?.Invoke(new UserLoginDto() { Mobile = mobile, Password = txtPassword.Password });
        }

        /// <summary>
        /// 取新的登录二维码，并在登录通道上等扫码结果
        /// </summary>
        public void FlashQRCode()
        {
            // Each refresh gets a new sign of 32 hex digits with no hyphens, so the connection
            // posts the sign of the newest code.
            wechatSign = Guid.NewGuid().ToString("N");
            WechatQRStrSceneOutPutDto qrCode = UserAccountManager.Instance.LoginQRCode(wechatSign, 300);
            txtQRCode.Text = qrCode?.ticket;
            // When no ticket comes back, the shown text is cleared and any existing client is
            // kept.
            if (qrCode == null)
            {
                return;
            }
            wechatClient?.Dispose();
            string mainWebSite = ApplicationSettingsFactory.GetApplicationSettings().MainWebSite;
            wechatClient = new WechatLoinSignalRClient(mainWebSite + WebApiUrl.privilegeSingalRAddress, wechatSign, "WechatLogin");
        }

        private void WechatStateChanged(WechatLoinSignalRStatue state, object arg, Exception error)
        {
            // The key is handed over once the connection stands (it is started, and after each reconnect).
            if (state == WechatLoinSignalRStatue.ConnectSuccess)
            {
                wechatClient?.PostServiceAddAccount(wechatSign);
            }
            if (state == WechatLoinSignalRStatue.WechatLogin && arg is string key && !string.IsNullOrEmpty(key))
            {
                ViewModelBase.InvokeOnUIThread(() => LoginActForWeChat?.Invoke(key));
            }
        }
    }
}
