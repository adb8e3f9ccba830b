/*
 * Resets a password by mobile code. The send button requests a code; the reset button submits
 * mobile, code and new password through UserAccountForms. An empty message from UserAccountForms
 * counts as success.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Miverio.IA.WebApiClient;
using EvroNix.Web.Contract;

namespace EvroNix.UserManage.View
{
    /// <summary>
    /// 找回密码：手机验证码重置密码，成功后回到登录页
    /// </summary>
    public partial class ForgetPasswordView : UserControl
    {
        public ForgetPasswordView()
        {
            InitializeComponent();
        }

        public ICommand BackToLoginCommand
        {
            get => btnBack.Command;
            set => btnBack.Command = value;
        }

        public ICommand ResetPasswordSuccessCommand { get; set; }

        private void btnSendCode_Click(object sender, RoutedEventArgs e)
        {
            txtMessage.Text = UserAccountForms.SendNoteMessage(txtMobile.Text.Trim(), "找回密码");
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            var dto = new UserResetPasswordDto() { Mobile = txtMobile.Text.Trim(), Code = txtCode.Text.Trim(), Password = txtPassword.Password };
            txtMessage.Text = UserAccountForms.Submit(WebApiUrl.ResetPassword, dto, dto.Mobile, dto.Password, dto.Code);
            // UserAccountForms returns an empty string only when the request succeeded, so the
            // shown message doubles as the result. Any error text keeps the user on this page.
            if (string.IsNullOrEmpty(txtMessage.Text))
            {
                ResetPasswordSuccessCommand?.Execute(null);
            }
        }
    }
}
