/*
 * Password prompt before acting on a protected target. A correct password signals true through
 * ConfirmResultCommand and the base class then closes the dialog. A wrong or empty one only sets
 * Message.
 */
using System.Windows.Input;
using Miverio.IA.Client.Navigation;

namespace RelationshipDepict.View
{
    /// <summary>
    /// 打开、导出或删除加密的目标前输入密码；ConfirmResultCommand 收到 true 表示密码正确
    /// </summary>
    [RegisterViewModelUrl(typeof(ChartPasswordView))]
    public class InputPasswordViewModel : ChartPasswordViewModel
    {
        public InputPasswordViewModel()
        {
            Name = "输入密码";
        }

        public ICommand ConfirmResultCommand { get; set; }

        protected override bool Apply()
        {
            bool ok = PasswordMatches();
            if (ok)
            {
                ConfirmResultCommand?.Execute(true);
            }
            return ok;
        }
    }
}
