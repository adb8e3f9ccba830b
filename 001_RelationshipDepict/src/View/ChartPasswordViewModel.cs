/*
 * Common base for the chart password dialogs. InitParm takes the target id from the
 * "masterchartid" entry. Confirm clears Message, asks the subclass's Apply to validate and act,
 * and closes the window only on success. PasswordMatches gives subclasses the shared check of the
 * entered password against the local store and sets Message when it fails. The forgot-password
 * path opens the reset dialog for the same target and closes this one.
 */
using System;
using System.Collections.Generic;
using EvroNix.Windows;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Interface;
using RelationshipDepict.ServiceProxy;

namespace RelationshipDepict.View
{
    /// <summary>
    /// 目标（masterchartid）密码对话框的共同部分：输入、提示、确定与取消。
    /// 密码存在本地库中目标的所有版本上（IThinkingMap）。
    /// </summary>
    public abstract class ChartPasswordViewModel : HViewModelBase
    {
        private string _Password;
        private string _Password2;
        private string _Message;

        protected ChartPasswordViewModel()
        {
            Width = 380;
            Height = 300;
            ConfirmCommand = new HCommand(o => Confirm());
            CancelCommand = new HCommand(o => Windowbase.Close());
            ForgetPasswordCommand = new HCommand(ForgetPasswordCommandExecute);
        }

        public string MasterChartId { get; set; }

        public string Password
        {
            get { return _Password; }
            set { _Password = value; OnPropertyChanged("Password"); }
        }

        /// <summary>确认密码（仅设置密码时显示）</summary>
        public string Password2
        {
            get { return _Password2; }
            set { _Password2 = value; OnPropertyChanged("Password2"); }
        }

        /// <summary>输入有误时的提示</summary>
        public string Message
        {
            get { return _Message; }
            set { _Message = value; OnPropertyChanged("Message"); }
        }

        public virtual bool NeedsConfirmation => false;

        public HCommand ConfirmCommand { get; set; }

        public HCommand CancelCommand { get; set; }

        /// <summary>忘记密码：用超级密码重设目标的密码（设置密码时不显示）</summary>
        public HCommand ForgetPasswordCommand { get; set; }

        protected IThinkingMap ChartService => (IThinkingMap)RelationshipDepictProxy.Instance;

        public override void InitParm(Dictionary<string, object> param = null)
        {
            // A missing entry leaves MasterChartId unchanged, while a null value sets it to null.
            if (param != null && param.TryGetValue("masterchartid", out object id))
            {
                MasterChartId = id?.ToString();
            }
        }

        private void ForgetPasswordCommandExecute(object obj)
        {
            // The reset dialog receives the target id through the task info before this dialog
            // closes.
            NavigationService.OpenWindow<DialogWindow>(new Uri("vta://ResetPasswordViewModel?type=0"), null, new TaskInfoModel { Id = MasterChartId });
            Windowbase.Close();
        }

        /// <summary>
        /// 校验输入并执行；返回 true 时关闭对话框，否则 Message 给出原因
        /// </summary>
        protected abstract bool Apply();

        private void Confirm()
        {
            // Clearing first keeps a stale error from an earlier attempt from showing when Apply
            // succeeds or sets a new one.
            Message = null;
            if (Apply())
            {
                Windowbase.Close();
            }
        }

        /// <summary>输入的是目标的当前密码</summary>
        protected bool PasswordMatches()
        {
            // An empty entry is rejected before the store is queried.
            if (string.IsNullOrEmpty(Password))
            {
                Message = "请输入密码";
                return false;
            }
            // The check runs against the target id set by InitParm or by whoever opened the
            // dialog.
            if (!ChartService.CheckPassword(MasterChartId, Password))
            {
                Message = "密码不正确！";
                return false;
            }
            return true;
        }
    }
}
