/*
 * Keeps the current user's friend groups and friends in memory, read from the local store. Friend
 * and group changes go to the cloud friend API or SynchManage and are then followed by a resync
 * and reload. Groups and Partners are replaced as whole lists, never edited in place, and
 * DataChanged fires after each replacement. A RefreshParnerData bus message reloads the lists and
 * raises desktop alerts for friend requests not yet shown. Cloud calls build headers from
 * SystemContext.User, so they need a signed-in user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvroNix.DataSynchronization;
using EvroNix.Messages;
using EvroNix.Partner.Model;
using EvroNix.Web.Contract;
using Miverio.IA.Client.Common;
using Miverio.IA.WebApiClient;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;

namespace EvroNix.Partner
{
    /// <summary>
    /// 伙伴数据：分组与好友取自本地库（SynchManage 同步进去的），增删改走云端的好友接口，
    /// 改完重新同步好友到本地。
    /// </summary>
    public class PartnerDataManage
    {
        /// <summary>
        /// Created eagerly, so the bus subscription in the constructor is made once, when the type
        /// is first used.
        /// </summary>
        private static readonly PartnerDataManage _Instance = new PartnerDataManage();
        public static PartnerDataManage Instance => _Instance;

        /// <summary>
        /// Only LoadLocal and ClearData assign this and Partners; a caller that keeps an old
        /// reference keeps seeing the old contents.
        /// </summary>
        public List<PartnerGroupModel> Groups { get; private set; } = new List<PartnerGroupModel>();

        public List<PartnerListItemModel> Partners { get; private set; } = new List<PartnerListItemModel>();

        /// <summary>
        /// Groups 或 Partners 换了
        /// </summary>
        public event Action DataChanged;

        private PartnerDataManage()
        {
            // Each refresh rereads both lists and then checks for friend requests that have not
            // popped up yet.
            MessageEventBus.Instance.Subscribe(MessageTokens.RefreshParnerData, (s, e) =>
            {
                LoadLocal();
                AlertNewVerifies();
            });
        }

        /// <summary>
        /// Null while signed out; LoadLocal then returns without loading anything.
        /// </summary>
        private static string UserId => SystemContext.User?.UserID;

        private static Dictionary<string, string> Headers()
        {
            // SystemContext.User is dereferenced without a check, so a cloud call made while
            // signed out throws here instead of returning false.
            return new Dictionary<string, string> { { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) } };
        }

        /// <summary>
        /// 登录后：把云端好友同步到本地，再读出
        /// </summary>
        public void InitData()
        {
            // Syncing comes first so that the local store holds the cloud state that LoadLocal
            // reads next.
            SynchManage.Instance.SynchronSvcFriends(null);
            LoadLocal();
        }

        /// <summary>
        /// 登出：清空
        /// </summary>
        public void ClearData()
        {
            Groups = new List<PartnerGroupModel>();
            Partners = new List<PartnerListItemModel>();
            // Raised so that bound views drop the previous user's groups and friends.
            DataChanged?.Invoke();
        }

        /// <summary>
        /// 从本地库读出当前用户的分组与好友
        /// </summary>
        public void LoadLocal()
        {
            // This is a hard cast, so a proxy that is not an IFriend throws; service is null only
            // when Instance itself is null.
            var service = (IFriend)ThinkingMapServiceProxy.Instance;
            if (service == null || string.IsNullOrEmpty(UserId))
            {
                return;
            }
            List<FriendTypeDto> types = service.GetFriendTypes(UserId);
            List<FriendDto> friends = service.GetFriends(UserId);
            // SavedName starts equal to GroupName so that a failed rename can restore the stored
            // name.
            Groups = types.Select(t => new PartnerGroupModel { ID = t.Id, GroupName = t.Name, SavedName = t.Name, CanEditAndDelete = t.CanEditAndDelete }).ToList();
            // The group name is looked up by id among the types just read, and falls back to the
            // friend's own FriendType text when no id matches.
            Partners = friends.Select(f =>
            {
                // Nickname and phone come from the synced user record. A friend without a record
                // has only Remark, so Name is null unless a remark exists.
                var user = SynchManage.Instance.FindBySyncId(f.UserId) as SyncUserModel;
                return new PartnerListItemModel
                {
                    UserId = f.UserId,
                    Remark = f.Remark,
                    NickName = user?.NikeName,
                    Phone = user?.Phone,
                    GroupId = f.FriendTypeId,
                    GroupName = types.FirstOrDefault(t => t.Id == f.FriendTypeId)?.Name ?? f.FriendType,
                };
            }).ToList();
            // Fired only after both lists are rebuilt, so handlers see matching groups and
            // friends.
            DataChanged?.Invoke();
        }

        #region 好友接口
        /// <summary>
        /// 按账号或手机号查找用户
        /// </summary>
        public ResultModel<PartnerDetailModel> Search(string key)
        {
            // The empty-key and sign-in checks run before the request, so no call is made in those
            // cases.
            if (string.IsNullOrWhiteSpace(key))
            {
                return ResultModel<PartnerDetailModel>.Fail("请输入手机号或账号");
            }
            if (!SynchManage.IsSignedIn)
            {
                return ResultModel<PartnerDetailModel>.Fail("请先登录");
            }
            FriendInfoDto info;
            try
            {
                // The key is trimmed before sending; for example, " abc " is sent as "abc". Errors
                // are logged and turned into a failed result rather than thrown.
                info = WebApiClient.Post<FriendInfoDto>(WebApiUrl.SearchFriend, new Dictionary<string, object> { { "searchKey", key.Trim() } }, null, Headers());
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex, "查找用户失败");
                return ResultModel<PartnerDetailModel>.Fail("查找失败：" + ex.Message);
            }
            // A response that comes back without an AccountId is treated the same as no response.
            if (info == null || string.IsNullOrEmpty(info.AccountId))
            {
                return ResultModel<PartnerDetailModel>.Fail("未找到该用户");
            }
            return ResultModel<PartnerDetailModel>.Success(new PartnerDetailModel
            {
                AccountId = info.AccountId,
                NickName = info.NickName,
                LoginName = info.LoginName,
                Mobile = info.Mobile,
                Signature = info.Signature,
                IsSelf = info.AccountId == UserId,
                IsFriend = Partners.Any(p => p.UserId == info.AccountId),
            });
        }

        /// <summary>
        /// 直接加为好友，放进 groupId（空则为默认分组）
        /// </summary>
        public bool AddFriend(string friendId, string groupId = null)
        {
            // When groupId is null, the default is the first group that cannot be edited or
            // deleted, else the first group. With no groups loaded, groupId stays null.
            groupId = groupId ?? (Groups.FirstOrDefault(g => !g.CanEditAndDelete) ?? Groups.FirstOrDefault())?.ID;
            // Unlike Search, exceptions from this request are not caught here and reach the
            // caller.
            bool added = WebApiClient.Post<bool>(WebApiUrl.AddFriend, null, new AddFriendDto { FriendId = friendId, GroupId = groupId }, Headers());
            if (added)
            {
                // InitData resyncs from the cloud, reloads and raises DataChanged.
                InitData();
            }
            return added;
        }

        /// <summary>
        /// 修改备注
        /// </summary>
        public bool UpdateRemark(string friendId, string remark)
        {
            bool updated = WebApiClient.Post<bool>(WebApiUrl.UpdateFriendNickName, null, new UpdateFriendNickNameDto { FriendId = friendId, toNickName = remark }, Headers());
            if (updated)
            {
                InitData();
            }
            return updated;
        }

        /// <summary>
        /// 移到分组
        /// </summary>
        public bool MoveToGroup(List<string> friendIds, string groupId)
        {
            // The API call comes before "&& all", so a failure does not skip later ids; for
            // example, results true, false, true give false, yet all three moves are attempted.
            bool moved = friendIds.Aggregate(true, (all, id) =>
                WebApiClient.Post<bool>(WebApiUrl.UpdateFriendTeam, null, new UpdateFriendTeamDto { FriendId = id, toTeamId = groupId }, Headers()) && all);
            // The reload runs even after a partial failure, because some of the moves may have
            // gone through.
            InitData();
            return moved;
        }

        /// <summary>
        /// 删除好友
        /// </summary>
        public bool DeleteFriends(List<string> friendIds)
        {
            // A delete counts as done when DeleteFriend returns any value, and the same ordering
            // tries every id.
            bool deleted = friendIds.Aggregate(true, (all, id) => SynchManage.Instance.DeleteFriend(id).HasValue && all);
            InitData();
            return deleted;
        }

        /// <summary>
        /// 分组改名
        /// </summary>
        public bool RenameGroup(string groupId, string name)
        {
            // The rename goes through SynchManage, and the lists are reloaded only when it reports
            // success.
            bool renamed = SynchManage.Instance.UpdateGroupName(new UpdateFriendGroupDto { groupId = groupId, groupName = name });
            if (renamed)
            {
                InitData();
            }
            return renamed;
        }

        /// <summary>
        /// 新建分组（名为“新建分组”），返回其 Id
        /// </summary>
        public string AddGroup()
        {
            // A null result means no group was created, so nothing is reloaded and null is
            // returned.
            FriendGroupDto group = SynchManage.Instance.AddGroupName();
            if (group != null)
            {
                InitData();
            }
            return group?.Id;
        }
        #endregion

        #region 验证消息
        /// <summary>
        /// 加好友的验证消息，新的在前
        /// </summary>
        public List<VerifyModel> GetVerifyMessages()
        {
            // Only verification messages that carry a payload are kept, newest first; FromName is
            // null when the sender has no synced user record.
            return SynchManage.Instance.GetBrainMessageDtos()
                .Where(m => m.DataState == (int)MessageDataStateEnum.VerifyMessageData && m.messageDto != null)
                .OrderByDescending(m => m.CreateTime)
                .Select(m => new VerifyModel
                {
                    MessageId = m.Id,
                    FromAccountID = m.FromAccountID,
                    FromName = (SynchManage.Instance.FindBySyncId(m.FromAccountID) as SyncUserModel)?.DisplayName,
                    Msg = m.messageDto.Msg,
                    CreateTime = m.CreateTime,
                    MsgState = m.MsgState,
                    ActionState = m.messageDto.ActionState,
                }).ToList();
        }

        /// <summary>
        /// 好友同步后：未弹出过的加好友请求各弹一次桌面提醒（可同意），并告知有新的验证
        /// </summary>
        private void AlertNewVerifies()
        {
            // The "?." makes a message without a payload compare unequal to Default, so it is
            // dropped; that keeps the later m.messageDto reads from failing on null. Messages that
            // are handled or already popped up are dropped too.
            var verifies = SynchManage.Instance.GetBrainMessageDtoByMsgState()
                .Where(m => m.DataState == (int)MessageDataStateEnum.VerifyMessageData && m.messageDto?.ActionState == (int)MessageActionStateEnum.Default && !m.IsPopuped).ToList();
            foreach (var m in verifies)
            {
                MessageEventBus.Instance.Publish(MessageTokens.ShowMessageAlterEvent, this, new MessageEventArgs
                {
                    Argument = new MessageAlertShowDataModel
                    {
                        MessageId = m.Id, FromAccountID = m.FromAccountID, ToAccountID = m.ToAccountID, DataState = m.DataState, MsgState = m.MsgState,
                        ActionType = m.messageDto.ActionType, ActionState = m.messageDto.ActionState, Msg = m.messageDto.Msg, CreateTime = m.CreateTime,
                    }
                });
                // Marking the message as popped up right after publishing keeps the next refresh
                // from alerting the same request again.
                SynchManage.Instance.SetMessagePopupState(m.Id, UserId, true);
            }
            // One unread signal is sent for the whole batch, and none when nothing new was found.
            if (verifies.Count > 0)
            {
                MessageEventBus.Instance.Publish(MessageTokens.UnreadMsg, this, new MessageEventArgs { EventType = "Verify", Argument = true });
            }
        }

        public bool Agree(VerifyModel verify)
        {
            if (!SynchManage.Instance.AgreeFriend(verify.FromAccountID, verify.MessageId))
            {
                return false;
            }
            // Setting the state raises a change notification for the bound list. Only Agree
            // reloads friend data afterwards; Refuse just updates the model.
            verify.ActionState = (int)MessageActionStateEnum.Agree;
            InitData();
            return true;
        }

        public bool Refuse(VerifyModel verify)
        {
            if (!SynchManage.Instance.RefuseFriend(verify.FromAccountID, verify.MessageId))
            {
                return false;
            }
            verify.ActionState = (int)MessageActionStateEnum.Refuse;
            return true;
        }

        public bool DeleteVerify(VerifyModel verify)
        {
            // Returns the store's result and leaves the verify model's fields as they were.
            return SynchManage.Instance.DeleteMessageById(verify.MessageId);
        }

        /// <summary>
        /// 验证消息全部标为已读
        /// </summary>
        public bool SetVerifyRead()
        {
            // Passes the current user and the verification data-state code to SynchManage in one
            // call, rather than one call per message.
            return SynchManage.Instance.SetAllMessageReadState(UserId, (int)MessageDataStateEnum.VerifyMessageData);
        }
        #endregion
    }
}
