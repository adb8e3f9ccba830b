/*
 * Dialog model for changing the account nickname. It starts from the current user name, validates
 * the trimmed entry, and submits it to the account manager. On success it updates the in-memory
 * user and raises an app-wide user-status refresh before closing.
 */
using EvroNix.UserManage;
using EvroNix.Web.Contract;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;

namespace RelationshipDepict.View.UserInfo
{
    /// <summary>
    /// 修改账户资料（昵称），经账户服务提交；未登录时不能修改
    /// </summary>
    [RegisterViewModelUrl(typeof(UserInfoView))]
    public class UserInfoViewModel : HViewModelBase
    {
        private string _NickName;
        private string _Message;

        public UserInfoViewModel()
        {
            Name = "修改资料";
            Width = 380;
            Height = 240;
            NickName = SystemContext.User?.UserName;
            ConfirmCommand = new HCommand(ConfirmCommandExecute);
            CancelCommand = new HCommand(o => Windowbase.Close());
        }

        public string NickName
        {
            get { return _NickName; }
            set { _NickName = value; OnPropertyChanged(nameof(NickName)); }
        }

        public string Message
        {
            get { return _Message; }
            set { _Message = value; OnPropertyChanged(nameof(Message)); }
        }

        public HCommand ConfirmCommand { get; set; }

        public HCommand CancelCommand { get; set; }

        private void ConfirmCommandExecute(object obj)
        {
            string name = NickName?.Trim();
            // The limit counts characters after trimming: 20 Chinese characters pass, 21 fail, and
            // blanks alone count as empty.
            if (string.IsNullOrEmpty(name) || name.Length > 20)
            {
                Message = "昵称长度应为1到20个字符";
                return;
            }
            JudgeResultDto result = UserAccountManager.Instance.ChangeUserInfo(new ChangeUserDto { nickName = name }, false);
            if (!result.IsSuccess)
            {
                // A failure without a message is shown as a request to log in.
                Message = string.IsNullOrEmpty(result.Msg) ? "请登录后修改资料" : result.Msg;
                return;
            }
            // The local user object is updated only after the service has accepted the name.
            SystemContext.User.UserName = name;
            SystemContext.AppDataChanged(UserStatueExecuteEnum.RefreshUserStatue);
            Windowbase.Close();
        }
    }
}
