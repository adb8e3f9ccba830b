using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using EvroNix.Messages;
using EvroNix.Partner.Model;
using EvroNix.Partner.PartnerDataManager.Commands.PartnerCommands;
using EvroNix.Windows;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;

namespace EvroNix.Partner.View
{
    /// <summary>
    /// 伙伴页：分组、伙伴列表（全部或选中分组的）、新的伙伴（验证消息与查找用户）
    /// </summary>
    [RegisterViewModelUrl(typeof(PartnerView))]
    public class PartnerViewModel : HViewModelBase
    {
        private ObservableCollection<PartnerGroupModel> _GroupList = new ObservableCollection<PartnerGroupModel>();
        private ObservableCollection<PartnerListItemModel> _PartnerList = new ObservableCollection<PartnerListItemModel>();
        private ObservableCollection<VerifyModel> _VerifyMessageList = new ObservableCollection<VerifyModel>();
        private bool _HasUnread;

        public PartnerViewModel()
        {
            EditGroupNameCommand = new HCommand(EditGroupNameCommandExecute);
            AddGroupCommand = new HCommand(AddGroupCommandExecute);
            RemarkCommand = new HCommand(RemarkCommandExecute);
            MoveCommand = new HCommand(MoveCommandExecute);
            DeleteCommand = new HCommand(DeleteCommandExecute);
            AgreeCommand = new HCommand(AgreeCommandExecute);
            VerifyDelCommand = new HCommand(VerifyDelCommandExecute);
            var refuse = new RefuseCommand();
            refuse.Executed += RefuseExecuted;
            RejectCommand = refuse;
            var search = new UserSearchCommand { Function = key => PartnerDataManage.Instance.Search(key as string) };
            search.Completed += SearchCompleted;
            SearchCommand = search;
            var add = new AddPartnerDirectlyCommand();
            add.Executed += AddPartnerExecuted;
            AddPartnerCommand = add;
            PartnerDataManage.Instance.DataChanged += DataChanged;
        }

        #region 属性
        public ObservableCollection<PartnerGroupModel> GroupList
        {
            get { return _GroupList; }
            set { _GroupList = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// 全部伙伴，或选中分组的伙伴
        /// </summary>
        public ObservableCollection<PartnerListItemModel> PartnerList
        {
            get { return _PartnerList; }
            set { _PartnerList = value; RaisePropertyChanged(); }
        }

        public ObservableCollection<VerifyModel> VerifyMessageList
        {
            get { return _VerifyMessageList; }
            set { _VerifyMessageList = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// 选中的分组；null 为全部伙伴
        /// </summary>
        public string SelectedGroupId { get; set; }

        /// <summary>
        /// 有未读的验证消息（主界面的“新的验证”随之显示或隐藏）
        /// </summary>
        public bool HasUnread
        {
            get { return _HasUnread; }
            set
            {
                _HasUnread = value;
                RaisePropertyChanged();
                MessageEventBus.Instance.Publish(MessageTokens.UnreadMsg, this, new MessageEventArgs { EventType = "Verify", Argument = value });
            }
        }

        public ICommand EditGroupNameCommand { get; }
        public ICommand AddGroupCommand { get; }
        public ICommand RemarkCommand { get; }
        public ICommand MoveCommand { get; }
        public ICommand DeleteCommand { get; }
        public ICommand AgreeCommand { get; }
        public ICommand RejectCommand { get; }
        public ICommand VerifyDelCommand { get; }
        public ICommand SearchCommand { get; }
        public ICommand AddPartnerCommand { get; }
        #endregion

        public override void Initialized()
        {
            base.Initialized();
            // 读本地库；读完经 DataChanged 显示伙伴与验证消息
            PartnerDataManage.Instance.LoadLocal();
        }

        /// <summary>
        /// 按 SelectedGroupId 显示伙伴；分组未变时保留分组列表（和其中的选中项）
        /// </summary>
        public void LoadFriends()
        {
            var manage = PartnerDataManage.Instance;
            if (!GroupList.Select(g => g.ID + "|" + g.SavedName).SequenceEqual(manage.Groups.Select(g => g.ID + "|" + g.SavedName)))
            {
                GroupList = new ObservableCollection<PartnerGroupModel>(manage.Groups);
            }
            var partners = string.IsNullOrEmpty(SelectedGroupId) ? manage.Partners : manage.Partners.Where(p => p.GroupId == SelectedGroupId);
            PartnerList = new ObservableCollection<PartnerListItemModel>(partners);
        }

        /// <summary>
        /// 读取验证消息
        /// </summary>
        public async void LoadVerifyMessages()
        {
            var messages = await Task.Run(() => PartnerDataManage.Instance.GetVerifyMessages());
            VerifyMessageList = new ObservableCollection<VerifyModel>(messages);
            HasUnread = messages.Any(m => m.MsgState == (int)MessageReadStateEnum.UnRead);
        }

        /// <summary>
        /// 验证消息设为未读/已读（看过“新的伙伴”后为已读）
        /// </summary>
        public void SetUnread(bool unread)
        {
            if (HasUnread && !unread)
            {
                Task.Run(() => PartnerDataManage.Instance.SetVerifyRead());
            }
            HasUnread = unread;
        }

        /// <summary>
        /// 好友同步后：伙伴与验证消息（新的伙伴请求）都重新显示
        /// </summary>
        private void DataChanged()
        {
            InvokeOnUIThread(() =>
            {
                LoadFriends();
                LoadVerifyMessages();
            });
        }

        /// <summary>
        /// 在后台调用云端，失败时提示
        /// </summary>
        private static async Task<bool> RunAsync(Func<bool> action, string failMessage)
        {
            try
            {
                if (await Task.Run(action))
                {
                    return true;
                }
                VTAMessageBox.ShowInfo(failMessage, DialogInfoTypes.警告);
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, failMessage);
            }
            return false;
        }

        #region 命令
        /// <summary>
        /// 分组名编辑结束：名称有变就改名，失败恢复原名
        /// </summary>
        private async void EditGroupNameCommandExecute(object obj)
        {
            if (!(obj is PartnerGroupModel group))
            {
                return;
            }
            group.IsEdit = false;
            string name = group.GroupName?.Trim();
            if (string.IsNullOrEmpty(name) || name == group.SavedName)
            {
                group.GroupName = group.SavedName;
                return;
            }
            if (await RunAsync(() => PartnerDataManage.Instance.RenameGroup(group.ID, name), "分组改名失败"))
            {
                group.SavedName = name;
            }
            else
            {
                group.GroupName = group.SavedName;
            }
        }

        /// <summary>
        /// 新建分组，建好后进入改名
        /// </summary>
        private async void AddGroupCommandExecute(object obj)
        {
            string groupId = null;
            if (await RunAsync(() => (groupId = PartnerDataManage.Instance.AddGroup()) != null, "新建分组失败"))
            {
                LoadFriends();
                var group = GroupList.FirstOrDefault(g => g.ID == groupId);
                if (group != null)
                {
                    group.IsEdit = true;
                }
            }
        }

        private async void RemarkCommandExecute(object obj)
        {
            if (!(obj is PartnerListItemModel partner))
            {
                return;
            }
            string remark = PartnerDialog.AskText("修改备注", partner.Remark);
            if (remark != null && remark != partner.Remark)
            {
                await RunAsync(() => PartnerDataManage.Instance.UpdateRemark(partner.UserId, remark), "修改备注失败");
            }
        }

        private async void MoveCommandExecute(object obj)
        {
            if (!(obj is List<PartnerListItemModel> partners) || partners.Count == 0)
            {
                return;
            }
            var group = PartnerDialog.AskGroup("移动到分组", GroupList);
            if (group != null)
            {
                var ids = partners.Where(p => p.GroupId != group.ID).Select(p => p.UserId).ToList();
                await RunAsync(() => PartnerDataManage.Instance.MoveToGroup(ids, group.ID), "移动分组失败");
            }
        }

        private async void DeleteCommandExecute(object obj)
        {
            if (!(obj is List<PartnerListItemModel> partners) || partners.Count == 0)
            {
                return;
            }
            if (VTAMessageBox.ShowConfirm($"确认删除选中的{partners.Count}位伙伴？") != true)
            {
                return;
            }
            await RunAsync(() => PartnerDataManage.Instance.DeleteFriends(partners.Select(p => p.UserId).ToList()), "删除伙伴失败");
        }

        private async void AgreeCommandExecute(object obj)
        {
            if (obj is VerifyModel verify && verify.ActionState == (int)MessageActionStateEnum.Default)
            {
                await RunAsync(() => PartnerDataManage.Instance.Agree(verify), "同意失败");
            }
        }

        private async void RefuseExecuted(object obj)
        {
            if (obj is VerifyModel verify && verify.ActionState == (int)MessageActionStateEnum.Default)
            {
                await RunAsync(() => PartnerDataManage.Instance.Refuse(verify), "拒绝失败");
            }
        }

        private async void VerifyDelCommandExecute(object obj)
        {
            if (!(obj is List<VerifyModel> verifies) || verifies.Count == 0)
            {
                return;
            }
            foreach (var verify in verifies)
            {
                if (await RunAsync(() => PartnerDataManage.Instance.DeleteVerify(verify), "删除消息失败"))
                {
                    VerifyMessageList.Remove(verify);
                }
            }
        }

        private void SearchCompleted(ResultModel<PartnerDetailModel> result)
        {
            if (result == null || !result.IsSuccess)
            {
                VTAMessageBox.ShowInfo(result?.Msg ?? "查找失败");
                return;
            }
            result.Data.AddCommand = AddPartnerCommand;
            new PartnerDetailView(result.Data).ShowDialog();
        }

        private async void AddPartnerExecuted(object obj)
        {
            if (obj is PartnerDetailModel detail && detail.CanAdd)
            {
                if (await RunAsync(() => PartnerDataManage.Instance.AddFriend(detail.AccountId, SelectedGroupId), "添加伙伴失败"))
                {
                    MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent, new LightMessageArgs { Message = "已添加伙伴" }, new MessageEventArgs());
                }
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            PartnerDataManage.Instance.DataChanged -= DataChanged;
        }
    }
}
