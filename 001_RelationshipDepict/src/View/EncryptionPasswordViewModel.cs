/*
 * Sets a new password for a target after checking its length and that both entries agree, then
 * asks the archive list to refresh.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core;

namespace RelationshipDepict.View
{
    /// <summary>
    /// 为目标设置密码：6 到 20 位，两次输入一致
    /// </summary>
    [RegisterViewModelUrl(typeof(ChartPasswordView))]
    public class EncryptionPasswordViewModel : ChartPasswordViewModel
    {
        public EncryptionPasswordViewModel()
        {
            Name = "加密";
        }

        public override bool NeedsConfirmation => true;

        protected override bool Apply()
        {
            string error = ValidateHelper.ValidateStringLength(Password, "密码", new int[] { 6, 20 });
            // The mismatch check runs only when the length check passed, so only one message is
            // shown at a time.
            if (error.Length == 0 && Password != Password2)
            {
                error = "两次输入的密码不一致！";
            }
            if (error.Length > 0)
            {
                Message = error;
                return false;
            }
            // On success, the base class's Confirm closes the dialog.
            if (!ChartService.UpdatePassword(MasterChartId, Password))
            {
                Message = "加密失败！";
                return false;
            }
            MessageEventBus.Instance.Publish(MessageTokens.RefreshSurveyArchiveListEvent);
            return true;
        }
    }
}
