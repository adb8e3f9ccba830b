/*
 * Backs the password-reset dialog: the code-behind only loads the XAML, and ResetPasswordViewModel
 * holds the state. InitParm reads the optional "type" and "data" entries and makes sure a
 * TaskInfoModel exists. Initialized then blanks both new-password fields. ConfirmCommand runs
 * ValidateInput first and, if every check passes, sends the task Id and new password through
 * RelationshipDepictProxy. The dialog closes after a successful update or on Cancel, and IsBusy is
 * raised while a confirmation is being handled.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.LogService.LogLocal;
using RelationshipDepict.ServiceProxy;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using EvroNix.Windows;

namespace RelationshipDepict.View
{
    /// <summary>
    /// ResetPasswordView.xaml 的交互逻辑
    /// </summary>
    public partial class ResetPasswordView : UserControl
    {
        #region 构造方法
        public ResetPasswordView()
        {
            InitializeComponent();
        }
        #endregion
    }

    /// <summary>
    /// 重设密码界面
    /// </summary>
    [RegisterViewModelUrl(typeof(ResetPasswordView), "ResetPasswordViewModel")]
    public class ResetPasswordViewModel : HViewModelBase
    {
        #region 私有变量

        private string _SuperPassword;
        private TaskInfoModel _TaskModel;

        #endregion

        #region 构造方法
        public ResetPasswordViewModel()
        {
            Width = 380;
            Height = 330;
            CancelCommand = new HCommand(CancelExecute);
            ConfirmCommand = new HCommand(ConfirmExecute);
        }
        #endregion

        #region 属性

        /// <summary>
        /// 打开窗口传过来的类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 系统超级密码
        /// </summary>
        public string SysSuperPassword { get; set; }

        /// <summary>
        /// 超级密码
        /// </summary>
        public string SuperPassword
        {
            get { return _SuperPassword; }
            set
            {
                _SuperPassword = value;
                OnPropertyChanged("SuperPassword");
            }
        }

        /// <summary>
        /// Target of the reset: its Id selects the record passed to UpdatePassword, and Password
        /// and Password2 carry the new password and its confirmation.
        /// </summary>
        public TaskInfoModel TaskModel
        {
            get { return _TaskModel; }
            set
            {
                _TaskModel = value;
                RaisePropertyChanged("TaskModel");
            }
        }
        #endregion

        #region 重写
        public override void InitParm(Dictionary<string, object> param = null)
        {
            // With a null dictionary nothing is read, and only the fallback model and Name below
            // apply.
            if (param != null)
            {
                // Unlike "data", "type" is read through the indexer without ContainsKey, so any
                // non-null dictionary must hold that key or a KeyNotFoundException is thrown.
                if (param["type"] != null)
                {
                    Type = param["type"].ToString();
                }
                if (param.ContainsKey("data")&&param["data"] != null)
                {
                    // The value must be a TaskInfoModel; any other type makes the cast throw.
                    this.TaskModel = (TaskInfoModel)param["data"];
                }
            }
            // Guarantees a model for Initialized and ValidateInput, which dereference TaskModel
            // without checking it.
            if (this.TaskModel == null)
            {
                this.TaskModel = new TaskInfoModel();
            }
            // Name is reused in the failure message, which then reads "重设密码失败！".
            this.Name = "重设密码";
        }
        public override void Initialized()
        {
            base.Initialized();
            this.SysSuperPassword = "SUPER_PASSWORD_PLACEHOLDER";
            // Both entries are cleared, so any password already on a model passed in through
            // "data" is discarded before the user types.
            this.TaskModel.Password = null;
            this.TaskModel.Password2 = null;
        }
        #endregion

        #region 命令

        /// <summary>
        /// 取消命令
        /// </summary>
        public HCommand CancelCommand { get; set; }

        /// <summary>
        /// 确认命令
        /// </summary>
        public HCommand ConfirmCommand { get; set; }

        private void ConfirmExecute(object obj)
        {
            try
            {
                // Set before validation; the failure branch clears it itself, and on the success
                // path UpdatePasswordComplated clears it once the proxy call returns or throws.
                IsBusy = true;
                string result = ValidateInput();
                // An empty string means every check passed; any other text is the message from the
                // first check that failed.
                if (result.Length > 0)
                {
                    IsBusy = false;
                    VTAMessageBox.ShowInfo(result, EvroNix.Windows.DialogInfoTypes.Warning);
                    return;
                }
                else
                {
                    UpdatePasswordComplated();
                }
            }
            catch (Exception ex)
            {
                LogLocalFactory.LogError("MainViewModel的Compalted异常：", ex);
            }
        }

        private void UpdatePasswordComplated()
        {
            bool result;
            try
            {
                // The proxy call runs on the calling thread and must return before continuing;
                // only the message boxes and Close are marshalled to the UI thread.
                result = RelationshipDepictProxy.Instance.UpdatePassword(this.TaskModel.Id, this.TaskModel.Password);
                ViewModelBase.InvokeOnUIThread(() =>
                {
                    if (result)
                    {
                        VTAMessageBox.ShowInfo("重设密码成功！", EvroNix.Windows.DialogInfoTypes.Info);
                        // Closes only on success; after a failure the dialog stays open so the
                        // user can try again.
                        Windowbase.Close();
                    }
                    else
                    {
                        VTAMessageBox.ShowInfo(Name + "失败！", EvroNix.Windows.DialogInfoTypes.Warning);
                    }
                });

            }
            catch (Exception ex)
            {
                // Proxy exceptions are shown to the user here instead of reaching the logging
                // catch in ConfirmExecute.
                ExceptionHelper.Show(ex, null);
        
            }
            // Reached both after success and after a caught exception, ending the busy state
            // raised in ConfirmExecute.
            IsBusy = false;
        }
        /// <summary>
        /// Checks run in a fixed order and return at the first failure: super password length (1 to
        /// 40), super password match, new password length (6 to 20), confirmation length (6 to 20),
        /// then equality. It returns "" when all of them pass.
        /// </summary>
        private string ValidateInput()
        {
            string validateStr = "";
            validateStr = ValidateHelper.ValidateStringLength(this.SuperPassword, "超级密码", new int[] { 1, 40 });
            if (validateStr.Length > 0)
            {
                return validateStr;
            }
            // String.Equals compares ordinally and case-sensitively; with no super password (the
            // licence service makes none) every entry is refused here.
            if (!string.Equals(SystemContext.SuperPassword, this.SuperPassword))
            {
                validateStr = "超级密码不正确!";
                return validateStr;
            }

            validateStr = ValidateHelper.ValidateStringLength(this.TaskModel.Password, "密码", new int[] { 6, 20 });
            if (validateStr.Length > 0)
            {
                return validateStr;
            }

            validateStr = ValidateHelper.ValidateStringLength(this.TaskModel.Password2, "确认密码", new int[] { 6, 20 });
            if (validateStr.Length > 0)
            {
                return validateStr;
            }

            // Example: "abc123" and "abc124" both pass the length checks but differ here, so the
            // mismatch message is returned; the comparison is ordinal and case-sensitive.
            if (!this.TaskModel.Password.Equals(this.TaskModel.Password2))
            {
                validateStr = "两次输入的密码不一致！";
                return validateStr;
            }

            return validateStr;
        }
        /// <summary>
        /// Closes without calling the proxy, so nothing entered in the dialog is saved.
        /// </summary>
        private void CancelExecute(object obj)
        {
            Windowbase.Close();
        }

        #endregion
    }
}
