/*
 * Removes a target's password. After the current password is verified, it stores an empty one,
 * asks the archive list to refresh, and reports true through ConfirResultCommand.
 */
using System.Windows.Input;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;

namespace RelationshipDepict.View
{
    /// <summary>
    /// 取消目标的密码：先输入当前密码；ConfirResultCommand 收到 true 表示已取消
    /// </summary>
    [RegisterViewModelUrl(typeof(ChartPasswordView))]
    public class DeletePasswordViewModel : ChartPasswordViewModel
    {
        public DeletePasswordViewModel()
        {
            Name = "取消加密";
        }

        public ICommand ConfirResultCommand { get; set; }

        protected override bool Apply()
        {
            if (!PasswordMatches())
            {
                return false;
            }
            // An empty string is what clears the password. A failed update keeps the dialog open
            // with an error.
            if (!ChartService.UpdatePassword(MasterChartId, string.Empty))
            {
                Message = "取消加密失败！";
                return false;
            }
            MessageEventBus.Instance.Publish(MessageTokens.RefreshSurveyArchiveListEvent);
            ConfirResultCommand?.Execute(true);
            return true;
        }
    }
}
