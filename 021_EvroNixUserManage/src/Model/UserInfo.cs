/*
 * Holds the current account's login data and its online flag. Each setter raises PropertyChanged
 * on every assignment, even when the value is unchanged, so bound views refresh.
 */
using Miverio.IA.Client.Common;

namespace EvroNix.UserManage.Model
{
    /// <summary>
    /// 当前账户：登录信息（与 SystemContext.User 同一对象）及是否在线登录
    /// </summary>
    public class UserInfo : ViewModelBase
    {
        private AppUserInfo _Login;
        public AppUserInfo Login
        {
            get => _Login;
            set { _Login = value; OnPropertyChanged(nameof(Login)); }
        }

        private bool _IsLogin;
        public bool IsLogin
        {
            get => _IsLogin;
            set { _IsLogin = value; OnPropertyChanged(nameof(IsLogin)); }
        }
    }
}
