/*
 * Registers an account by mobile code. The send button requests a code, and the register button
 * submits the form through UserAccountForms. On an empty reply, RegisterSuccessCommand receives
 * the dto so the host can log in with it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Miverio.IA.WebApiClient;
using EvroNix.Web.Contract;

namespace EvroNix.UserManage.View
{
    /// <summary>
    /// 注册页：手机验证码注册，成功后以 RegisterSuccessCommand 交出注册信息（登录用）
    /// </summary>
    public partial class UserRegisterView : UserControl
    {
        public UserRegisterView()
        {
            InitializeComponent();
        }

        public ICommand BackToLoginCommand
        {
            get => btnBack.Command;
            set => btnBack.Command = value;
        }

        public ICommand RegisterSuccessCommand { get; set; }

        private void btnSendCode_Click(object sender, RoutedEventArgs e)
        {
            txtMessage.Text = UserAccountForms.SendNoteMessage(txtMobile.Text.Trim(), "注册");
        }

        private void btnRegister_Click(object sender, RoutedEventArgs e)
        {
            // NickName is trimmed but not required; Submit checks only mobile, password and code.
            var dto = new UserRegisterDto()
            {
                Mobile = txtMobile.Text.Trim(),
                Code = txtCode.Text.Trim(),
                NickName = txtNickName.Text.Trim(),
                Password = txtPassword.Password
            };
            txtMessage.Text = UserAccountForms.Submit(WebApiUrl.Register, dto, dto.Mobile, dto.Password, dto.Code);
            if (string.IsNullOrEmpty(txtMessage.Text))
            {
                // The dto, with the typed password, is passed as the command parameter.
                RegisterSuccessCommand?.Execute(dto);
            }
        }
    }
}
