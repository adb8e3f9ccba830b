/*
 * Dialog model for joining a shared target by invite code. The trimmed code and the current user
 * id go to the sync manager. Only on success is the archive list refreshed and the dialog closed.
 */
using EvroNix.DataSynchronization;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;

namespace RelationshipDepict.View
{
    /// <summary>
    /// 凭邀请码加入协同目标；加入后由同步下载该目标
    /// </summary>
    [RegisterViewModelUrl(typeof(JoinInviteView))]
    public class JoinInviteViewModel : HViewModelBase
    {
        private string _InviteCode;
        private string _Message;

        public JoinInviteViewModel()
        {
            Name = "加入协同";
            Width = 380;
            Height = 240;
            ConfirmCommand = new HCommand(ConfirmCommandExecute);
            CancelCommand = new HCommand(o => Windowbase.Close());
        }

        public string InviteCode
        {
            get { return _InviteCode; }
            set { _InviteCode = value; OnPropertyChanged("InviteCode"); }
        }

        public string Message
        {
            get { return _Message; }
            set { _Message = value; OnPropertyChanged("Message"); }
        }

        public HCommand ConfirmCommand { get; set; }

        public HCommand CancelCommand { get; set; }

        private void ConfirmCommandExecute(object obj)
        {
            // Trimming makes a code of only spaces count as empty, so it gets the prompt.
            string code = InviteCode?.Trim();
            if (string.IsNullOrEmpty(code))
            {
                Message = "请输入邀请码";
                return;
            }
            var result = SynchManage.Instance.JoinBrainByInviteCode(code, SystemContext.User?.UserID);
            // A null result and a failure both keep the dialog open. The service's message is
            // shown when it gives one, otherwise a generic invalid-code text.
            if (result == null || !result.IsSuccess)
            {
                Message = result?.Msg ?? "邀请码无效";
                return;
            }
            MessageEventBus.Instance.Publish(MessageTokens.RefreshSurveyArchiveListEvent);
            Windowbase.Close();
        }
    }
}
