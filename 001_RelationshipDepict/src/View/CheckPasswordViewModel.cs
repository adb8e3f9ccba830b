/*
 * Drives a dialog that checks a task's password with the service before the caller may go on.
 * InitParm reads the type and the task from the navigation parameters and makes sure a task object
 * exists, and Initialized then clears its password. Confirm sends the task Id and the entered
 * password to the proxy. On success it reports through ConfirmComplated, and on a wrong password
 * it shows a message instead. Forget-password passes the same type and task to a reset dialog and
 * closes this one.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Common;
using RelationshipDepict.ServiceProxy;
using System;
using System.Collections.Generic;
using EvroNix.Windows;


namespace RelationshipDepict.View
{
    [RegisterViewModelUrl(typeof(CheckPasswordView), "CheckPasswordViewModel", false)]
    public class CheckPasswordViewModel : HViewModelBase
    {
        /// <summary>
        /// Set by the opener and invoked with true only after the service accepts the password;
        /// this dialog does not close itself at that point.
        /// </summary>
        public Action<bool> ConfirmComplated;
       
        public CheckPasswordViewModel()
        {
            this.Width = 390;
            this.Height = 360;

            CancelCommand = new HCommand(CancelExecute);
            ConfirmCommand = new HCommand(ConfirmExecute);
            ForgetPasswordCommand = new HCommand(ForgetPasswordCommandExecute);
        }
        public string Type { get; set; }
        TaskInfoModel _TaskModel;
        public TaskInfoModel TaskModel
        {
            get
            {
                return _TaskModel;
            }
            set
            {
                _TaskModel = value;
                RaisePropertyChanged("TaskModel");
            }
        }
        public override void InitParm(Dictionary<string, object> param = null)
        {
            if (param != null)
            {
                // A non-null param must contain the "type" key, because the indexer is read here
                // without a ContainsKey check.
                if (param["type"] != null)
                {
                    Type = param["type"].ToString();
                }
                if (param.ContainsKey("data") && param["data"] != null)
                {
                    TaskModel = (TaskInfoModel)param["data"];
                }
            }

            // Makes sure a task exists, so Initialized and the password check can use it without
            // null checks.
            if (TaskModel == null)
            {
                TaskModel = new TaskInfoModel();
            }
            Name = "档案密码校验";
        }

        public override void Initialized()
        {
            base.Initialized();
            // Clears any password that came in with the task, so the user must type it each time.
            TaskModel.Password = null;
        }
        public HCommand CancelCommand { get; set; }
        public HCommand ConfirmCommand { get; set; }
        public HCommand ForgetPasswordCommand { get; set; }
        //确定校验密码
        private void ConfirmExecute(object obj)
        {
            this.IsBusy = true;
            CheckPasswordComplated();
            
        }

        private void CheckPasswordComplated()
        {
            try
            {
                bool flag = RelationshipDepictProxy.Instance.CheckPassword(TaskModel.Id, TaskModel.Password);
                if (flag)
                {
                    ConfirmComplated?.Invoke(flag);

                }
                else
                {
                    InvokeOnUIThread(() =>
                    {
                            VTAMessageBox.ShowInfo("密码不正确！");
                    });
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex);
            }
            // Reached after success, a wrong password or a caught exception, so the busy flag is
            // reset in each case.
            this.IsBusy = false;
        }


        private void ForgetPasswordCommandExecute(object obj)
        {
            // The type travels in the query string and the task as data, so the reset dialog works
            // on the same task.
            NavigationService.OpenWindow<DialogWindow>(new Uri("vta://ResetPasswordViewModel?type=" + Type), null, TaskModel);
            Windowbase.Close();
        }
        private void CancelExecute(object obj)
        {
            Windowbase.Close();
        }
    }
}
