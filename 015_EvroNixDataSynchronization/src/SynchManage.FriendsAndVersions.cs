/*
 * Synchronizes the signed-in account's friend groups and friend profiles from the web service into
 * local storage, and wraps authenticated web API calls for friends, groups, versions, read state
 * and target authority. SynchronSvcFriends runs the friend path. It fetches the grouped friends
 * and passes the flattened friend IDs to SynchronUsers, which fetches profiles through
 * GetAllUserInfo and hands each one to DataSync. It then maps groups and items to local DTOs,
 * pushes them through ThinkingMapServiceProxy and publishes refresh messages if the push succeeds.
 * Every other method reads the access token from SystemContext.User, builds an Authorization
 * header and posts to one WebApiUrl endpoint. Most of them check for a user and token first and,
 * inside a try, turn an exception into null, an empty list, false or a failure result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RelationshipDepict.Dto;

using EvroNix.Web.Contract;
using Miverio.IA.WebApiClient;

using Miverio.IA.Client.Common;
using Miverio.IA.LogService.LogLocal;

namespace EvroNix.DataSynchronization
{
    public partial class SynchManage
    {
        /// <summary>
        /// 同步好友数据
        /// </summary>
        public void SynchronSvcFriends(DateTime? FriendSyncTime)
        {
            // The whole sync sits in one try, so a failure at any stage (fetch, profile sync,
            // mapping or local push) is logged and the remaining stages are skipped; nothing is
            // rethrown to the caller.
            try
            {
                // The stopwatch times the fetch and the profile sync separately and only writes to
                // the console; it has no effect on what is synced.
                Stopwatch watch = new Stopwatch();
                watch.Start();
                // Returns an empty list when there is no user or token or the request throws; the
                // steps below then run on empty collections.
                List<FriendGroupDto> allSvcFriends = GetAllFriendByAccount();  //获取好友数据
                watch.Stop();
                Console.WriteLine($"获取同步数据耗时{watch.ElapsedMilliseconds}");
                watch.Restart();
                // Flattens every group's friends into one ID list. A friend listed in two groups
                // appears twice, and a group whose Friends is null throws here, which ends the
                // sync through the outer catch.
                List<string> userIds = allSvcFriends.SelectMany(T => T.Friends.Select(K => K.FriendId)).ToList();  //好友ID集合
                // Runs to completion before any local friend rows are built. Its own failures are
                // logged inside it and do not stop this method.
                SynchronUsers(userIds); //同步好友资料数据
                watch.Stop();
                Console.WriteLine($"同步用户数据耗时{watch.ElapsedMilliseconds}");

                // Collects the local shapes: one FriendTypeDto per service group and one FriendDto
                // per friend item.
                List<FriendDto> friendItems = new List<FriendDto>();
                List<FriendTypeDto> friendGroups = new List<FriendTypeDto>();
                // Read once so every friend row carries the same owner. It is null-conditional
                // because SystemContext.User may be null; in that case the fetch above already
                // returned an empty list and no rows are built.
                string localAccountId = SystemContext.User?.UserID;
                foreach (FriendGroupDto group in allSvcFriends)
                {
                    // The service group Id is kept as the local id, and IsHide is inverted into
                    // CanEditAndDelete, so a hidden group becomes non-editable locally.
                    friendGroups.Add(new FriendTypeDto()
                    {
                        Id = group.Id,
                        FromUserId = group.AccountID,
                        Name = group.TeamName,
                        CanEditAndDelete = !group.IsHide,
                        Createtime = group.CreateTime,
                    });

                    // FriendTypeId and FriendType come from each item's own GroupId and GroupName,
                    // not from the enclosing group object.
                    foreach (FriendItemDto item in group.Friends)
                    {
                        // Each friend row gets a new GUID on every sync, so row ids are not stable
                        // between runs. The local account becomes the owner and the friend's nick
                        // becomes the remark.
                        friendItems.Add(new FriendDto()
                        {
                            Id = Guid.NewGuid().ToString(),
                            FriendTypeId = item.GroupId,
                            FriendType = item.GroupName,
                            FromUserId = localAccountId,
                            UserId = item.FriendId,
                            Remark = item.FriendNick,
                        });
                    }
                }
                // The push happens when either timestamp is missing, or when FriendSyncTime is not
                // earlier than UserSnycDateTime. For example, FriendSyncTime 10:05 with
                // UserSnycDateTime 10:00 pushes. FriendSyncTime 09:55 with 10:00 skips the push,
                // although the profile sync above has already run.
                if (!FriendSyncTime.HasValue || !UserSnycDateTime.HasValue || FriendSyncTime.HasValue && UserSnycDateTime.HasValue && FriendSyncTime.Value >= UserSnycDateTime.Value)
                {
                    // Refresh messages are published only when the proxy reports success. A false
                    // result leaves subscribers unnotified and writes no log entry.
                    if (ThinkingMapServiceProxy.Instance.SynchronFriends(friendGroups, friendItems, localAccountId))
                    {
                        MessageEventBus.Instance.Publish(MessageTokens.RefreshParnerData, null, new MessageEventArgs());
                        MessageEventBus.Instance.Publish(MessageTokens.RefreshSnerypData, null, new MessageEventArgs());
                    }
                }
            }
            catch (Exception ex)
            {
                // The method returns normally after logging, so callers cannot tell a completed
                // sync from a failed one.
                LogLocalFactory.LogError($"SynchronSvcFriends出错",ex);
            }
        }

        /// <summary>
        /// 同步用户
        /// </summary>
        /// <param name="userIds"></param>
        public void SynchronUsers(List<string> userIds)
        {
            // Any exception is logged and swallowed. Profiles passed to DataSync before the
            // failure stay synced.
            try
            {
                // An empty list comes back when there is no user or token or the request fails,
                // which makes the loop below do nothing.
                List<FriendInfoDto> svcFriends = GetAllUserInfo(userIds);

                List<UserDto> userdtos = new List<UserDto>();
                UserDto modeldto = null;
                // Each returned profile has its AccountId, NickName and Mobile copied into two
                // shapes. DataSync is called once per item, so an exception from it stops the rest
                // of the list.
                foreach (FriendInfoDto item in svcFriends)
                {
                    modeldto = new UserDto();
                    modeldto.Id = item.AccountId;
                    modeldto.Remark = item.NickName;
                    modeldto.Phone = item.Mobile;
                    userdtos.Add(modeldto);

                    // The account id becomes SyncId, and the mobile and nickname are copied across
                    // unchanged.
                    SyncUserModel user = new SyncUserModel();
                    user.SyncId = item.AccountId;
                    user.Phone = item.Mobile;
                    user.NikeName = item.NickName;
                    DataSync(user);
                }
            }
            catch (Exception ex)
            {
                LogLocalFactory.LogError($"SynchronUsers出错", ex);
            }
        }

        #region HeartBeat
        /// <summary>
        /// 获取用户关系
        /// </summary>
        /// <returns></returns>
        public BrainUserFriendsDto GetFriendsState(List<string> accountIds)
        {
            // Shared guard: without a signed-in user and a non-blank access token no request is
            // sent and the fallback value is returned.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                try
                {
                    // The header is rebuilt from SystemContext.User.AccessToken on every call, so
                    // a token replaced in SystemContext is used by the next request.
                    Dictionary<string, string> httpHeaders = new Dictionary<string, string>() {
                { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) } };

                    // Only accountIds is set here; targetIds and productKey keep their defaults,
                    // unlike the body built in GetUserState.
                    HeartBeatDto heartBeatDto = new HeartBeatDto()
                    {
                        accountIds = accountIds,                        
                    };

                    // The ids go in the request body object, and the name/value dictionary
                    // argument is null.
                    return WebApiClient.Post<BrainUserFriendsDto>(WebApiUrl.GetFriendsState, null, heartBeatDto, httpHeaders);
                }
                catch (Exception ex)
                {
                }
            }
            // Null covers both "not signed in" and "request threw". The catch above does not log,
            // so callers cannot tell the two apart.
            return null;
        }

        /// <summary>
        ///  获取所有用户
        /// </summary>
        /// <returns></returns>
        public List<FriendInfoDto> GetAllUserInfo(List<string> accountIds)
        {
            // Same user and token guard. accountIds itself is not checked, so a null or empty list
            // is posted as given.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                try
                {
                    Dictionary<string, string> httpHeaders = new Dictionary<string, string>() {
                { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) } };

                    // The caller's ids are wrapped in an AccountRequestDto body.
                    return WebApiClient.Post<List<FriendInfoDto>>(WebApiUrl.GetAllFriendInfo, null, new AccountRequestDto() { accountIds = accountIds}, httpHeaders);
                }
                catch (Exception ex)
                {
                }
            }
            // Returns an empty list rather than null, so callers such as SynchronUsers can iterate
            // without a null check.
            return new List<FriendInfoDto>();
        }

        /// <summary>
        /// 获取用户图片
        /// </summary>
        /// <param name="accountIds"></param>
        /// <returns></returns>
        public List<FriendPicDto> GetUserPicInfo(List<string> accountIds)
        {
            // Same guard and header pattern as GetAllUserInfo, posting the ids to the picture
            // endpoint.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                try
                {
                    Dictionary<string, string> httpHeaders = new Dictionary<string, string>() {
                { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) } };

                    // The body is an AccountRequestDto carrying the ids, the same body shape that
                    // GetAllUserInfo uses.
                    return WebApiClient.Post<List<FriendPicDto>>(WebApiUrl.GetFriendPicInfo, null, new AccountRequestDto() { accountIds = accountIds }, httpHeaders);
                }
                catch (Exception ex)
                {
                }
            }
            // An empty list is the fallback both when the guard fails and when the swallowed
            // exception occurs.
            return new List<FriendPicDto>();
        }


        /// <summary>
        ///  获取好友数据
        /// </summary>
        /// <returns></returns>
        public List<FriendGroupDto> GetAllFriendByAccount()
        {
            // Takes no arguments; the only account information sent is in the Authorization
            // header.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                try
                {
                    Dictionary<string, string> httpHeaders = new Dictionary<string, string>() {
                { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) } };

                    // Neither a dictionary nor a body is posted, only the headers.
                    return WebApiClient.Post<List<FriendGroupDto>>(WebApiUrl.GetAllFriendByAccount, null, null, httpHeaders);
                }
                catch (Exception ex)
                {
                }

            }

            // The empty fallback is what SynchronSvcFriends receives when it is not signed in or
            // the request fails.
            return new List<FriendGroupDto>();
        }

        /// <summary>
        /// 删除好友
        /// </summary>
        /// <param name="friendId"></param>
        public DateTime? DeleteFriend(string friendId)
        {
            // friendId must also be non-blank, or null is returned without a request.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken) && !string.IsNullOrWhiteSpace(friendId))
            {
                // There is no try here, so an exception from building the header or from the post
                // propagates to the caller.
                Dictionary<string, string> httpHeaders = new Dictionary<string, string>() {
                { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) } };

                // friendId is sent in the name/value dictionary. The Post<DateTime> result
                // converts to DateTime?, so a completed call always yields a value, and null means
                // only that the guard failed.
                return WebApiClient.Post<DateTime>(WebApiUrl.DeleteFriend, new Dictionary<string, object>() { { "friendId", friendId } }, null, httpHeaders);
            }
            return null;
        }


        /// <summary>
        /// 修改分组名称
        /// </summary>
        public bool UpdateGroupName(UpdateFriendGroupDto dto)
        {
            // There is no try here either: false means only that the guard failed, and exceptions
            // from the post reach the caller.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                Dictionary<string, string> httpHeaders = new Dictionary<string, string>() {
                { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) } };
                // The caller's dto is posted unchanged as the request body.
                return WebApiClient.Post<bool>(WebApiUrl.UpdateGroupName, null, dto, httpHeaders);
            }
            return false;
        }

        /// <summary>
        /// 新建分组
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public FriendGroupDto AddGroupName(string name = "新建分组")
        {
            // This method has no user or token guard and no try, so callers must ensure
            // SystemContext.User is non-null. Any exception reaches the caller. The default name
            // is used when no argument is passed.
            Dictionary<string, string> httpHeaders = new Dictionary<string, string>() {
                { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) } };

            // The group name travels in the name/value dictionary, and the created group is
            // returned as deserialized.
            return WebApiClient.Post<FriendGroupDto>(WebApiUrl.AddGroupGroup, new Dictionary<string, object>() { { "groupName", name } }, null, httpHeaders);
        }

        /// <summary>
        /// Private version heartbeat that posts with headers only. It returns null when there is no
        /// user or token or when the request throws.
        /// </summary>
        private VersionHeartBeatResultDto GetVersionState()
        {
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                try
                {
                    Dictionary<string, string> httpHeaders = new Dictionary<string, string>() {
                { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) } };

                   return WebApiClient.Post<VersionHeartBeatResultDto>(WebApiUrl.GetVersionState, null, null, httpHeaders);
                }
                catch (Exception ex)
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Private user heartbeat that sends account ids, target ids and a product key together. It
        /// returns null on guard failure or on any exception.
        /// </summary>
        private UserHeartBeatResultDto GetUserState(List<string> accountIds,List<string> targetIds)
        {
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                try
                {
                    Dictionary<string, string> httpHeaders = new Dictionary<string, string>() {
                { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) } };

                    // Unlike GetFriendsState, this heartbeat body also carries targetIds and
                    // productKey.
                    HeartBeatDto heartBeatDto = new HeartBeatDto()
                    {
                        accountIds = accountIds,
                        targetIds = targetIds,
                        productKey = SystemContext.Product.ProductId + ";Win_64_PC;官方",
                    };

                    // If SystemContext.Product is null, building the product key above throws
                    // inside the try, and the method returns null without sending anything.
                    return WebApiClient.Post<UserHeartBeatResultDto>(WebApiUrl.GetUserState, null, heartBeatDto, httpHeaders);
                }
                catch (Exception ex)
                {
                }
            }
            // Null fallback; the catch above does not log.
            return null;
        }

        /// <summary>
        /// 获取当前登录账号名下的所有基本目标授权信息
        /// </summary>
        /// <returns></returns>
        public AllVersionData GetAllVersions()
        {
            // Needs only a signed-in user and token; the request identifies the account through
            // the Authorization header.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                try
                {
                    Dictionary<string, string> httpHeaders = new Dictionary<string, string>() {
                { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) } };

                    // Neither a dictionary nor a body is posted.
                    return WebApiClient.Post<AllVersionData>(WebApiUrl.GetAllVersion, null, null, httpHeaders);
                }
                catch (Exception ex)
                {
                }
            }
            // Null both when not signed in and when the request threw.
            return null;
        }

        /// <summary>
        /// 获取制定目标的基本授权信息
        /// </summary>
        /// <param name="targetIds">目标愿景ID</param>
        /// <returns></returns>
        public AllVersionData GetAllVersionDataByTargetId(List<string> targetIds)
        {
            // Also requires a non-null, non-empty targetIds list; otherwise null is returned
            // without a request.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken)&&targetIds!=null&&targetIds.Count>0)
            {
                try
                {
                    Dictionary<string, string> httpHeaders = new Dictionary<string, string>() {
                { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) } };
                    // The ids are wrapped in a GetAllVersionDto body.
                    GetAllVersionDto getAllVersionDto = new GetAllVersionDto();
                    getAllVersionDto.TargetIds = targetIds;                  
                    return WebApiClient.Post<AllVersionData>(WebApiUrl.GetAllVersionByTargetId, null, getAllVersionDto, httpHeaders);
                }
                catch (Exception ex)
                {
                }
            }
            return null;
        }

        /// <summary>
        /// 获取目标授权数据（仅这三块数据，用于同步授权数据）
        /// </summary>
        /// <param name="targetIds"></param>
        /// <returns></returns>
        public AllTargetAuthData GetTargetAuthData(List<string> targetIds)
        {
            // Uses the same checks and the same GetAllVersionDto body as
            // GetAllVersionDataByTargetId, but posts to a different endpoint and result type.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken) && targetIds != null && targetIds.Count > 0)
            {
                try
                {
                    Dictionary<string, string> httpHeaders = new Dictionary<string, string>() {
                { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) } };
                    GetAllVersionDto getAllVersionDto = new GetAllVersionDto();
                    getAllVersionDto.TargetIds = targetIds;
                    return WebApiClient.Post<AllTargetAuthData>(WebApiUrl.GetTargetAuthData, null, getAllVersionDto, httpHeaders);
                }
                catch (Exception ex)
                {
                    // Unlike the silent catches above, this one logs through ExceptionHelper
                    // before falling through to null.
                    ExceptionHelper.CatchAndLog(ex, "获取版本下载失败");
                }
            }
            return null;
        }

        /// <summary>
        /// 获取目标愿景ID（仅参与人发生变更的）
        /// </summary>
        /// <param name="StartAuthorityModifyTime"></param>
        /// <param name="EndAuthorityModifyTime"></param>
        /// <returns></returns>
        public List<string> GetModifyAuthTargetIds(DateTime StartAuthorityModifyTime,DateTime EndAuthorityModifyTime)
        {
            // Only the user and token are checked; the order of the two times is not validated
            // before sending.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                try
                {
                    Dictionary<string, string> httpHeaders = new Dictionary<string, string>() {
                { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) } };

                    // Both bounds go in the name/value dictionary as DateTime values; how they are
                    // formatted on the wire is left to WebApiClient.
                    return WebApiClient.Post<List<string>>(WebApiUrl.GetModifyAuthTargetIds, new Dictionary<string, object>() { { "StartAuthorityModifyTime", StartAuthorityModifyTime },{ "EndAuthorityModifyTime", EndAuthorityModifyTime }}, null, httpHeaders);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex, "获取版本下载失败");
                }
            }
            // Returns an empty list on guard failure or after a logged exception, so callers can
            // iterate directly.
            return new List<string>();
        }

        /// <summary>
        /// 获取目标愿景ID（目标、次目标、思考路线中的画布）
        /// </summary>
        /// <param name="StartVersionModifyTime"></param>
        /// <param name="EndVersionModifyTime"></param>
        /// <returns></returns>
        public List<string> GetModifyDataTargetIds(DateTime StartVersionModifyTime, DateTime EndVersionModifyTime)
        {
            // Same shape as GetModifyAuthTargetIds, but with differently named time keys and a
            // different endpoint.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                try
                {
                    Dictionary<string, string> httpHeaders = new Dictionary<string, string>() {
                { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) } };

                    // The dictionary keys StartVersionModifyTime and EndVersionModifyTime are sent
                    // exactly as written here.
                    return WebApiClient.Post<List<string>>(WebApiUrl.GetModifyDataTargetIds, new Dictionary<string, object>() { { "StartVersionModifyTime", StartVersionModifyTime }, { "EndVersionModifyTime", EndVersionModifyTime } }, null, httpHeaders);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex, "获取版本下载失败");
                }
            }
            // An empty list is the fallback after guard failure or a logged exception.
            return new List<string>();
        }

        /// <summary>
        /// 获取版本下载
        /// </summary>
        /// <param name="versionIds"></param>
        /// <returns></returns>
        public List<VersionDownloadDto> GetVersionDownload(List<string> versionIds)
        {
            // Requires a non-empty versionIds list in addition to a user and token.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken)&&versionIds!=null&& versionIds.Count>0)
            {
                try
                {
                    Dictionary<string, string> httpHeaders = new Dictionary<string, string>() {
                { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) } };

                    // The ids are wrapped in a VersionDownloadRequestDto body.
                    var dto = new VersionDownloadRequestDto()
                    {
                        VersionIds = versionIds
                    };
                    return WebApiClient.Post<List<VersionDownloadDto>>(WebApiUrl.GetVersionDownload, null, dto, httpHeaders);
                }
                catch (Exception ex)
                {
                }
            }
            // Returns null rather than an empty list on guard failure or a swallowed exception, so
            // callers must null-check.
            return null;
        }

        /// <summary>
        /// 获取目标是否已读数据
        /// </summary>
        /// <param name="targetIds"></param>
        /// <returns></returns>
        public VersionReadDto GetVersionRead(List<string> targetIds)
        {
            // Requires a non-empty targetIds list; otherwise null is returned without a request.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken) && targetIds != null && targetIds.Count > 0)
            {
                try
                {
                    Dictionary<string, string> httpHeaders = new Dictionary<string, string>() {
                { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) } };

                    // The request type's property is lowercase targetIds, unlike the TargetIds
                    // used by GetAllVersionDto.
                    var dto = new VersionReadRequestDto()
                    {
                        targetIds = targetIds
                    };
                    return WebApiClient.Post<VersionReadDto>(WebApiUrl.GetVersionRead, null, dto, httpHeaders);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex, "获取版本下载失败");
                }
            }
            // Null after guard failure or after the exception is logged.
            return null;
        }

        /// <summary>
        /// 设置版本已读
        /// </summary>
        /// <param name="versionId"></param>
        /// <returns></returns>
        public bool SetVersionRead(string versionId)
        {
            // versionId must be non-blank in addition to the user and token.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken) && !string.IsNullOrWhiteSpace(versionId))
            {
                try
                {
                    Dictionary<string, string> httpHeaders = new Dictionary<string, string>() {
                { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) } };

                    // versionId travels in the name/value dictionary, and the server's bool is
                    // returned as is.
                    return WebApiClient.Post<bool>(WebApiUrl.SetVersionRead, new Dictionary<string, object>() { { "versionId", versionId } }, null, httpHeaders);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex, "设置版本已读异常");
                }
            }
            // False covers both a failed guard and a logged exception.
            return false;
        }

        /// <summary>
        /// 移除参与人
        /// </summary>
        /// <param name="targetId"></param>
        /// <param name="deleteAccountId"></param>
        /// <returns></returns>
        public AuthorityDeleteResultDto AuthortityDelete(string targetId, string deleteAccountId)
        {
            // Both targetId and deleteAccountId must be non-blank, or no request is sent.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken) && !string.IsNullOrWhiteSpace(targetId) && !string.IsNullOrWhiteSpace(deleteAccountId))
            {
                try
                {
                    Dictionary<string, string> httpHeaders = new Dictionary<string, string>() {
                { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) } };

                    // The account to remove and its target go together in an AuthorityDeleteDto
                    // body.
                    return WebApiClient.Post<AuthorityDeleteResultDto>(WebApiUrl.AuthortityDelete, null, new AuthorityDeleteDto() { AccountId = deleteAccountId,TargetId=targetId}, httpHeaders);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex, "移除人员异常");
                }
            }
            // A failure object is returned instead of null, so callers can always read IsSuccess
            // and Msg. The same message is used for the guard case and the exception case.
            return new AuthorityDeleteResultDto()
            {
                IsSuccess = false,
                Msg = "移除人员异常",
            };
        }

        /// <summary>
        /// 新增参与人
        /// </summary>
        /// <param name="targetId"></param>
        /// <param name="addAccountId"></param>
        /// <param name="authorityEnum"></param>
        /// <returns></returns>
        public AuthorityAddResultDto AuthortityAdd(string targetId, string addAccountId, TargetAuthorityEnum authorityEnum)
        {
            // Both targetId and addAccountId must be non-blank, or no request is sent.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken) && !string.IsNullOrWhiteSpace(targetId) && !string.IsNullOrWhiteSpace(addAccountId))
            {
                try
                {
                    Dictionary<string, string> httpHeaders = new Dictionary<string, string>() {
                { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) } };

                    // The enum's numeric value is sent as an sbyte AuthorityType alongside the
                    // account and target ids.
                    return WebApiClient.Post<AuthorityAddResultDto>(WebApiUrl.AuthorityAdd, null, new AuthorityAddDto() { AccountId = addAccountId, AuthorityType = (sbyte)authorityEnum, TargetId=targetId }, httpHeaders);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex, "新增参与人异常");
                }
            }
            // Same failure-object fallback as AuthortityDelete, with its own message.
            return new AuthorityAddResultDto()
            {
                IsSuccess = false,
                Msg = "新增参与人异常",
            };
        }

        /// <summary>
        /// 删除愿景目标
        /// </summary>
        /// <param name="targetId"></param>
        /// <returns></returns>
        public JudgeResultDto TargetDelete(string targetId)
        {
            // targetId must be non-blank in addition to the user and token.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken) && !string.IsNullOrWhiteSpace(targetId))
            {
                try
                {
                    Dictionary<string, string> httpHeaders = new Dictionary<string, string>() {
                { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) } };

                    // targetId travels in the name/value dictionary.
                    return WebApiClient.Post<JudgeResultDto>(WebApiUrl.TargetDelete, new Dictionary<string, object>() { { "targetId", targetId } }, null, httpHeaders);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex, "移除目标愿景异常");
                }
            }
            // IsSuccess is false with a fixed message both when the guard fails and when the
            // request threw.
            return new JudgeResultDto()
            {
                IsSuccess = false,
                Msg = "移除目标愿景异常",
            };
        }

        /// <summary>
        ///  判断登陆账号是否有目标授权
        /// </summary>
        /// <param name="targetId"></param>
        /// <returns></returns>
        public TargetAuthorityResultDto IsTargetAuthority(string targetId)
        {
            // targetId must be non-blank in addition to the user and token.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken) && !string.IsNullOrWhiteSpace(targetId))
            {
                try
                {
                    Dictionary<string, string> httpHeaders = new Dictionary<string, string>() {
                { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) } };

                    return WebApiClient.Post<TargetAuthorityResultDto>(WebApiUrl.IsTargetAuthority, new Dictionary<string, object>() { { "targetId", targetId} }, null, httpHeaders);
                }
                catch (Exception ex)
                {
                    // The exception's full text is appended to the log message as well as being
                    // passed in.
                    ExceptionHelper.CatchAndLog(ex, "判断目标是否授权异常" + ex.ToString());
                }
            }
            // Returns null here, unlike the failure object that IsTargetDelete returns, so callers
            // must null-check.
            return null;
        }

        /// <summary>
        /// 判断目标愿景是否已删除
        /// </summary>
        /// <param name="targetId"></param>
        /// <returns></returns>
        public JudgeResultDto IsTargetDelete(string targetId)
        {
            // Same guard as IsTargetAuthority.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken) && !string.IsNullOrWhiteSpace(targetId))
            {
                try
                {
                    Dictionary<string, string> httpHeaders = new Dictionary<string, string>() {
                { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) } };

                    // targetId travels in the name/value dictionary.
                    return WebApiClient.Post<JudgeResultDto>(WebApiUrl.IsTargetDelete, new Dictionary<string, object>() { { "targetId", targetId } }, null, httpHeaders);
                }
                catch (Exception ex)
                {
                    // Logs the exception without an extra message.
                    ExceptionHelper.CatchAndLog(ex);
                }
            }
            // IsSuccess false with this message is returned both when the guard fails and when the
            // request threw.
            return new JudgeResultDto()
            {
                IsSuccess = false,
                Msg = "判断目标状态异常",
            };
        }
        #endregion


    }
}
