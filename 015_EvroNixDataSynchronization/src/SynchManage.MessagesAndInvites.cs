/*
 * Wraps authenticated calls to the server's web API for version downloads, client function
 * permissions, target archiving and renaming, messages and friend requests, schedule items and
 * their logs, and invite codes. Every method follows one pattern: it requires a non-null
 * SystemContext.User with a non-blank AccessToken, builds an Authorization header from that token,
 * and posts query parameters, a request body or neither through WebApiClient.Post, returning the
 * typed result. Exceptions never reach the caller: they are caught and, in every method but
 * GetVersionReadData, logged through ExceptionHelper, and the method then returns a fallback of
 * false, an empty list, null or a failed result object. Apart from reading SystemContext.User, the
 * only state touched is JoinWaitDown, which JoinBrainByInviteCode adds to after a successful join.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.WebApiClient;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using EvroNix.Web.Contract;

namespace EvroNix.DataSynchronization
{
    public partial class SynchManage
    {
        /// <summary>
        /// 版本下载完成
        /// </summary>
        /// <returns></returns>
        public bool SetVersionDownloadComplete(string versionId)
        {
            // The guard reads SystemContext.User before its AccessToken, so a logged-out client
            // never dereferences a null user. A null, empty or whitespace-only versionId such as "
            // " also skips the request and returns false without logging anything.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken) && !string.IsNullOrWhiteSpace(versionId))
            {
                try
                {
                    // The header is rebuilt on every call from the current AccessToken, so a token
                    // that changes between calls is used without any cached state.
                    Dictionary<string, string> postHeader = new Dictionary<string, string>
                    {
                        { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) }
                    };
                    // Sent as query parameters, the second argument to Post, with no body; the key
                    // "versionId" is the name the server receives.
                    var queryParaDic = new Dictionary<string, object>
                        {
                            { "versionId",versionId},
                        };
                    // Any exception thrown by Post is handled by the catch below rather than
                    // reaching the caller.
                    bool result = WebApiClient.Post<bool>(WebApiUrl.SetVersionDownloadComplete, queryParaDic, null, postHeader);
                    return result;
                }
                catch (Exception e)
                {
                    // The exception is logged under a fixed label and not rethrown, so control
                    // falls through to the return false below.
                    ExceptionHelper.CatchAndLog(e, "版本下载完成");
                }
            }
            // Reached when the guard fails or after a logged exception, so callers cannot tell a
            // missing login from a failed request by this value alone.
            return false;
        }

        /// <summary>
        /// 获取版本的数据库路径
        /// </summary>
        /// <param name="versionId"></param>
        /// <returns></returns>
        public VersionDataRead GetVersionReadData(string targetId, string versionId)
        {
            // Unlike SetVersionDownloadComplete, these ids are checked with IsNullOrEmpty, so a
            // whitespace-only id such as " " passes the guard and is sent to the server.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken) && !string.IsNullOrEmpty(targetId)
                && !string.IsNullOrEmpty(versionId))

            {
                try
                {
                    Dictionary<string, string> postHeader = new Dictionary<string, string>
                    {
                        { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) }
                    };
                    // The second key is spelled "VersionId" with a capital V while the first is
                    // "targetId"; the keys are sent exactly as written, so changing their case
                    // changes the request.
                    var queryParaDic = new Dictionary<string, object>
                        {
                            { "targetId",targetId},
                            { "VersionId",versionId},
                        };
                    VersionDataRead result = WebApiClient.Post<VersionDataRead>(WebApiUrl.GetVersionReadData, queryParaDic, null, postHeader);
                    return result;
                }
                catch (Exception)
                {

                }
            }
            // The catch above is empty and logs nothing, so null here covers no login, an empty id
            // and a failed request alike; callers must check for null before using the result.
            return null;
        }

        #region 人员功能权限

        /// <summary>
        /// 获取客户端功能权限
        /// </summary>
        /// <returns></returns>
        public List<TargetFuncAuthDto> GetClientAuth()
        {
            // Only the login is required. The request carries no parameters, so the only per-user
            // input the server receives is the token in the Authorization header.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                try
                {
                    Dictionary<string, string> postHeader = new Dictionary<string, string>
                    {
                        { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) }
                    };
                    // Passing null for both the query dictionary and the body sends the POST with
                    // only the header.
                    var result = WebApiClient.Post<List<TargetFuncAuthDto>>(WebApiUrl.GetClientAuth, null, null, postHeader);
                    return result;
                }
                catch (Exception e)
                {
                    ExceptionHelper.CatchAndLog(e, "获取客户端功能权限");
                }
            }
            // A fresh empty list rather than null, so callers can iterate the result without a
            // null check when not logged in or after a logged exception; the server's own list is
            // returned unchanged.
            return new List<TargetFuncAuthDto>();
        }
        #endregion
        #region 目标本体

        /// <summary>
        /// 目标归档
        /// </summary>
        /// <param name="targetId"></param>
        /// <returns></returns>
        public JudgeResultDto TargetPlaceOnFile(string targetId)
        {
            // targetId is checked with IsNullOrEmpty, so a null or "" id returns the failed result
            // below without calling the server.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken) && !string.IsNullOrEmpty(targetId))

            {
                try
                {
                    Dictionary<string, string> postHeader = new Dictionary<string, string>
                    {
                        { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) }
                    };
                    var queryParaDic = new Dictionary<string, object>
                        {
                            { "targetId",targetId},
                        };
                    // The server's JudgeResultDto is returned as is, with its own IsSuccess and
                    // Msg; the local failure object below is built only when the guard fails or
                    // the call throws.
                    JudgeResultDto result = WebApiClient.Post<JudgeResultDto>(WebApiUrl.TargetPlaceOnFile, queryParaDic, null, postHeader);
                    return result;
                }
                catch (Exception e)
                {
                    ExceptionHelper.CatchAndLog(e, "目标归档");
                }
            }
            // Returned both for a failed guard and after a logged exception, always with IsSuccess
            // false and the fixed message "目标归档异常", so callers should read IsSuccess rather than
            // compare messages.
            return new JudgeResultDto()
            {
                IsSuccess = false,
                Msg = "目标归档异常"
            };
        }
        /// <summary>
        /// 目标取消归档
        /// </summary>
        /// <param name="targetId"></param>
        /// <returns></returns>
        public JudgeResultDto TargetCancelFile(string targetId)
        {
            // Same guard and flow as TargetPlaceOnFile; only the endpoint
            // WebApiUrl.TargetCancelFile, the log label and the failure message differ, and the
            // query still carries just targetId.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken) && !string.IsNullOrEmpty(targetId))

            {
                try
                {
                    Dictionary<string, string> postHeader = new Dictionary<string, string>
                    {
                        { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) }
                    };
                    var queryParaDic = new Dictionary<string, object>
                        {
                            { "targetId",targetId},
                        };
                    JudgeResultDto result = WebApiClient.Post<JudgeResultDto>(WebApiUrl.TargetCancelFile, queryParaDic, null, postHeader);
                    return result;
                }
                catch (Exception e)
                {
                    ExceptionHelper.CatchAndLog(e, "目标取消归档");
                }
            }
            return new JudgeResultDto()
            {
                IsSuccess = false,
                Msg = "目标取消归档异常"
            };
        }
        /// <summary>
        /// 目标修改目标名称
        /// </summary>
        /// <returns></returns>
        public JudgeResultDto TargetChangeName(string targetId, string name)
        {
            // Both targetId and name must be non-empty, but IsNullOrEmpty lets a whitespace-only
            // name such as " " through, and it is sent as given.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken) && !string.IsNullOrEmpty(targetId) && !string.IsNullOrEmpty(name))
            {
                try
                {
                    Dictionary<string, string> postHeader = new Dictionary<string, string>
                    {
                        { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) }
                    };

                    // Unlike the archive calls, the id and new name travel in a
                    // TargetChangeNameDto passed as the request body, the third argument to Post,
                    // with no query parameters.
                    var dto = new TargetChangeNameDto()
                    {
                        TargetId = targetId,
                        Name = name
                    };

                    JudgeResultDto result = WebApiClient.Post<JudgeResultDto>(WebApiUrl.TargetChangeName, null, dto, postHeader);
                    return result;
                }
                catch (Exception e)
                {
                    ExceptionHelper.CatchAndLog(e, "目标修改名称");
                }
            }
            return new JudgeResultDto()
            {
                IsSuccess = false,
                Msg = "目标修改名称异常"
            };
        }

        #endregion

        #region 消息
        /// <summary>
        /// Fetches the message list with nothing but the Authorization header; an empty list is
        /// returned when not logged in or after a logged exception.
        /// </summary>
        public List<BrainMessageDto> GetBrainMessageDtos()
        {
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                try
                {
                    Dictionary<string, string> postHeader = new Dictionary<string, string>
                    {
                        { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) }
                    };

                    var result = WebApiClient.Post<List<BrainMessageDto>>(WebApiUrl.GetBrainMessageDtos, null, null, postHeader);

                    return result;
                }
                catch (Exception e)
                {
                    ExceptionHelper.CatchAndLog(e, "获取所有消息");
                }
            }

            return new List<BrainMessageDto>();
        }

        /// <summary>
        /// Same request shape as GetBrainMessageDtos, differing only in the endpoint
        /// WebApiUrl.GetBrainMessageDtoByMsgState; no state value is sent from the client, so the
        /// caller has no say in which messages are selected.
        /// </summary>
        public List<BrainMessageDto> GetBrainMessageDtoByMsgState()
        {
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                try
                {
                    Dictionary<string, string> postHeader = new Dictionary<string, string>
                    {
                        { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) }
                    };

                    var result = WebApiClient.Post<List<BrainMessageDto>>(WebApiUrl.GetBrainMessageDtoByMsgState, null, null, postHeader);

                    return result;
                }
                catch (Exception e)
                {
                    ExceptionHelper.CatchAndLog(e, "获取所有消息");
                }
            }
            return new List<BrainMessageDto>();
        }

        /// <summary>
        /// Only the login is checked: messageId is not validated, so a null or empty id is placed
        /// in the query as is.
        /// </summary>
        public bool SetMessageState(string messageId, int state)
        {
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                try
                {
                    Dictionary<string, string> postHeader = new Dictionary<string, string>
                    {
                        { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) }
                    };

                    // The keys "id" and "msgState" differ from the parameter names messageId and
                    // state; the server sees only the keys, and state is sent as the raw int with
                    // no range check here.
                    var queryParaDic = new Dictionary<string, object>
                    {
                        { "id",messageId},
                        { "msgState",state},
                    };
                    var result = WebApiClient.Post<bool>(WebApiUrl.SetMessageState,
                        queryParaDic, null, postHeader);

                    return result;
                }
                catch (Exception e)
                {
                    ExceptionHelper.CatchAndLog(e, "设置消息状态");
                }
            }
            return false;
        }

        /// <summary>
        /// Sends both friendId and messageId as query parameters, neither validated on the client.
        /// false comes back for no login or a logged exception as well as when the server itself
        /// returns false.
        /// </summary>
        public bool AgreeFriend(string friendId, string messageId)
        {
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                try
                {
                    Dictionary<string, string> postHeader = new Dictionary<string, string>
                    {
                        { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) }
                    };

                    var queryParaDic = new Dictionary<string, object>
                    {
                        { "friendId",friendId},
                        { "messageId",messageId},

                    };
                    var result = WebApiClient.Post<bool>(WebApiUrl.AgreeFriend,
                        queryParaDic, null, postHeader);

                    return result;
                }
                catch (Exception e)
                {
                    ExceptionHelper.CatchAndLog(e, "同意添加好友");
                }
            }
            return false;
        }

        /// <summary>
        /// Mirrors AgreeFriend with the same two query keys, differing only in the endpoint
        /// WebApiUrl.RefuseFriend and the log label.
        /// </summary>
        public bool RefuseFriend(string friendId, string messageId)
        {
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                try
                {
                    Dictionary<string, string> postHeader = new Dictionary<string, string>
                    {
                        { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) }
                    };

                    var queryParaDic = new Dictionary<string, object>
                    {
                        { "friendId",friendId},
                        { "messageId",messageId},

                    };
                    var result = WebApiClient.Post<bool>(WebApiUrl.RefuseFriend,
                        queryParaDic, null, postHeader);

                    return result;
                }
                catch (Exception e)
                {
                    ExceptionHelper.CatchAndLog(e, "拒绝添加好友");
                }
            }
            return false;

        }

        /// <summary>
        /// accountId and dataState are passed through unchecked; dataState is sent as an int under
        /// the key "dataState".
        /// </summary>
        public bool SetAllMessageReadState(string accountId, int dataState)
        {
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                try
                {
                    Dictionary<string, string> postHeader = new Dictionary<string, string>
                    {
                        { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) }
                    };

                    var queryParaDic = new Dictionary<string, object>
                    {
                        { "accountId",accountId},
                        { "dataState",dataState},

                    };
                    var result = WebApiClient.Post<bool>(WebApiUrl.SetAllMessageReadState,
                        queryParaDic, null, postHeader);

                    return result;
                }
                catch (Exception e)
                {
                    ExceptionHelper.CatchAndLog(e, "设置指定类型的所有消息为已读状态");
                }
            }
            return false;
        }

        /// <summary>
        /// Sends the id under the key "messageId"; a null or empty id is not filtered out before
        /// the request.
        /// </summary>
        public bool DeleteMessageById(string messageId)
        {
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                try
                {
                    Dictionary<string, string> postHeader = new Dictionary<string, string>
                    {
                        { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) }
                    };

                    var queryParaDic = new Dictionary<string, object>
                    {
                        { "messageId",messageId},
                    };
                    var result = WebApiClient.Post<bool>(WebApiUrl.DeleteMessageById,
                        queryParaDic, null, postHeader);

                    return result;
                }
                catch (Exception e)
                {
                    ExceptionHelper.CatchAndLog(e, "根据ID删除消息");
                }
            }
            return false;
        }
        #endregion

        #region 事项


        /// <summary>
        /// Checks the login first and then requestDto, returning a distinct failure for each:
        /// "用户未登录" when there is no user or token, "事项数据未定义" for a null dto.
        /// </summary>
        public JudgeResultDto ScheduleImport(ScheduleRequestDto requestDto)
        {
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                if (requestDto!=null)
                {
                    try
                    {
                        Dictionary<string, string> postHeader = new Dictionary<string, string>
                    {
                        { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) }
                    };

                        // requestDto is sent whole as the request body, and the server's
                        // JudgeResultDto is returned directly.
                        var result = WebApiClient.Post<JudgeResultDto>(WebApiUrl.ScheduleImport, null, requestDto, postHeader);

                        return result;
                    }
                    catch (Exception e)
                    {
                        ExceptionHelper.CatchAndLog(e, "新增事项内容");
                        // The exception path returns its own result with Msg "服务错误", so a caller
                        // can tell a failed request from missing input or a missing login.
                        return new JudgeResultDto()
                        {
                            IsSuccess=false,
                            Msg="服务错误"
                        };
                    }
                }
                else
                {
                    return new JudgeResultDto()
                    {
                        IsSuccess = false,
                        Msg = "事项数据未定义"
                    };
                }
                
            }
            else
            {
                return new JudgeResultDto()
                {
                    IsSuccess = false,
                    Msg = "用户未登录"
                };
            }

        }


        /// <summary>
        /// Neither the time range nor snergyTargetIds is validated: a startTime later than endTime,
        /// or a null id list, is packed into the request as given.
        /// </summary>
        public List<BrainScheduleResultDto> GetSchedule(DateTime startTime,DateTime endTime,List<string> snergyTargetIds)
        {
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                try
                {
                    Dictionary<string, string> postHeader = new Dictionary<string, string>
                    {
                        { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) }
                    };
                    // The range and target ids go in a GetScheduleRequestDto request body, with
                    // snergyTargetIds set as its TargetIds.
                    var dto = new GetScheduleRequestDto()
                    {
                        StartTime = startTime,
                        EndTime = endTime,
                        TargetIds= snergyTargetIds
                    };
                    var result = WebApiClient.Post<List<BrainScheduleResultDto>>(WebApiUrl.GetSchedule, null, dto, postHeader);

                    return result;
                }
                catch (Exception e)
                {
                    ExceptionHelper.CatchAndLog(e, "事项获取");
                }
            }

            return new List<BrainScheduleResultDto>();
        }

        /// <summary>
        /// Same login-then-dto checks as ScheduleImport, but the catch does not return: after a
        /// logged exception, control falls through to the result below, so a failed request and a
        /// null importDto both yield "事项日志数据未定义".
        /// </summary>
        public JudgeResultDto ScheduleLogImport(BrainScheduleLogImportDto importDto)
        {
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                if (importDto != null)
                {
                    try
                    {
                        Dictionary<string, string> postHeader = new Dictionary<string, string>
                    {
                        { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) }
                    };

                        var result = WebApiClient.Post<JudgeResultDto>(WebApiUrl.ScheduleLogImport, null, importDto, postHeader);

                        return result;
                    }
                    catch (Exception e)
                    {
                        ExceptionHelper.CatchAndLog(e, "新增事项日志");
                    }
                }
                return new JudgeResultDto()
                {
                    IsSuccess = false,
                    Msg = "事项日志数据未定义"
                };
            }
            else
            {
                return new JudgeResultDto()
                {
                    IsSuccess = false,
                    Msg = "用户未登录"
                };
            }

        }



        /// <summary>
        /// All conditions must hold: a logged-in user and two non-null, non-empty lists. For
        /// example, scheduleIds with two ids and an empty operationTypes list skip the request and
        /// return an empty list.
        /// </summary>
        public List<BrainScheduleLogDto> GetScheduleLogByStatus(List<string> scheduleIds, List<SByte> operationTypes)
        {
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken) && scheduleIds != null && scheduleIds.Count > 0 && operationTypes != null && operationTypes.Count > 0)
            {
                try
                {
                    Dictionary<string, string> postHeader = new Dictionary<string, string>
                    {
                        { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) }
                    };
                    // The two lists go in a BrainScheduleLogRequest body; operationTypes carries
                    // SByte values and is set as OperationTypes unchanged.
                    var dto = new BrainScheduleLogRequest()
                    {
                        ScheduleIds = scheduleIds,
                        OperationTypes = operationTypes
                    };
                    var result = WebApiClient.Post<List<BrainScheduleLogDto>>(WebApiUrl.GetScheduleLogByStatus, null, dto, postHeader);

                    return result;
                }
                catch (Exception e)
                {
                    ExceptionHelper.CatchAndLog(e, "事项操作日志获取");
                }
            }

            return new List<BrainScheduleLogDto>();
        }

        /// <summary>
        /// scheduleId is checked with IsNullOrWhiteSpace, so " " is rejected here, and the id
        /// travels as a query parameter rather than in a body as in GetScheduleLogByStatus.
        /// </summary>
        public List<BrainScheduleLogDto> GetScheduleLog(string scheduleId)
        {
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken) &&
                !string.IsNullOrWhiteSpace(scheduleId))
            {
                try
                {
                    Dictionary<string, string> postHeader = new Dictionary<string, string>
                    {
                        { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) }
                    };
                    var queryParaDic = new Dictionary<string, object>
                        {
                            { "scheduleId",scheduleId},
                        };
                    var result = WebApiClient.Post<List<BrainScheduleLogDto>>(WebApiUrl.GetScheduleLog, queryParaDic, null, postHeader);

                    return result;
                }
                catch (Exception e)
                {
                    ExceptionHelper.CatchAndLog(e, "事项日志获取");
                }
            }

            return new List<BrainScheduleLogDto>();
        }



        /// <summary>
        /// Rejects a blank targetId with IsNullOrWhiteSpace; LastClientModifyTime is sent alongside
        /// it as a query parameter with no check of its value, so a default DateTime goes out as
        /// is.
        /// </summary>
        public JudgeResultDto ScheduleDeleteByTargetIdEnqueue(string targetId, DateTime LastClientModifyTime)
        {
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                if (!string.IsNullOrWhiteSpace(targetId)) 
                {
                    try
                    {
                        Dictionary<string, string> postHeader = new Dictionary<string, string>
                    {
                        { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) }
                    };
                        var queryParaDic = new Dictionary<string, object>
                        {
                            { "targetId",targetId},
                            { "LastClientModifyTime",LastClientModifyTime}
                        };
                        var result = WebApiClient.Post<JudgeResultDto>(WebApiUrl.ScheduleDeleteByTargetIdEnqueue,queryParaDic,null, postHeader);

                        return result;
                    }
                    catch (Exception e)
                    {
                        ExceptionHelper.CatchAndLog(e, "通过目标愿景删除事项");
                    }
                }
                // Reached both when targetId is blank and after a logged exception in the catch
                // above, so "目标愿景数据未定义" does not by itself mean the input was missing.
                return new JudgeResultDto()
                {
                    IsSuccess = false,
                    Msg = "目标愿景数据未定义"
                };
            }
            else
            {
                return new JudgeResultDto()
                {
                    IsSuccess = false,
                    Msg = "用户未登录"
                };
            }

        }


        #endregion

        #region 脑图邀请

        /// <summary>
        /// role is sent as a raw int alongside versionId; only versionId is checked, with
        /// IsNullOrEmpty.
        /// </summary>
        public BrainInviteResultDto GetNewInviteCode(string versionId, int role)
        {
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken) && !string.IsNullOrEmpty(versionId))
            {
                try
                {
                    Dictionary<string, string> postHeader = new Dictionary<string, string>
                    {
                        { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) }
                    };
                    var queryParaDic = new Dictionary<string, object>
                        {
                            { "versionId",versionId},
                            { "role",role},
                        };
                    BrainInviteResultDto result = WebApiClient.Post<BrainInviteResultDto>(WebApiUrl.GetNewInviteCode, queryParaDic, null, postHeader);
                    return result;
                }
                catch (Exception e)
                {
                    ExceptionHelper.CatchAndLog(e, "获取新的邀请码");
                }
            }
            // null rather than an empty object for no login, an empty versionId or a logged
            // exception, so callers must null-check before reading the invite.
            return null;
        }

        /// <summary>
        /// Looks up an invite through the query key "code"; like GetNewInviteCode it returns null
        /// for a failed precondition or a logged exception.
        /// </summary>
        public BrainInviteResultDto GetInviteInfoByCode(string code)
        {
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken) && !string.IsNullOrEmpty(code))
            {
                try
                {
                    Dictionary<string, string> postHeader = new Dictionary<string, string>
                    {
                        { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) }
                    };
                    var queryParaDic = new Dictionary<string, object>
                        {
                            { "code",code},
                        };
                    var result = WebApiClient.Post<BrainInviteResultDto>(WebApiUrl.GetInviteInfoByCode, queryParaDic, null, postHeader);

                    return result;
                }
                catch (Exception e)
                {
                    ExceptionHelper.CatchAndLog(e, "根据邀请码获取邀请信息");
                }
            }
            return null;
        }

        /// <summary>
        /// Needs a non-empty code and userId besides the login. It is the only method here that
        /// changes client state, through JoinWaitDown, and it never returns null.
        /// </summary>
        public JoinBrainInviteResultDto JoinBrainByInviteCode(string code, string userId)
        {
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken) && !string.IsNullOrEmpty(code) && !string.IsNullOrEmpty(userId))
            {
                try
                {
                    Dictionary<string, string> postHeader = new Dictionary<string, string>
                    {
                        { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) }
                    };
                    var queryParaDic = new Dictionary<string, object>
                        {
                            { "code",code},
                            { "userId",userId},
                        };
                    var result = WebApiClient.Post<JoinBrainInviteResultDto>(WebApiUrl.JoinBrainByInviteCode, queryParaDic, null, postHeader);
                    // Records the joined version ID in JoinWaitDown only after a successful join
                    // with invite data. A failed join adds nothing; the server's result is returned,
                    // or the "邀请码无效" result from the end when no result comes back.
                    if (result != null && result.IsSuccess && result.InviteInfoData != null)
                        JoinWaitDown.Add(result.InviteInfoData.VersionID);
                    if (result != null)
                        return result;
                }
                catch (Exception e)
                {
                    ExceptionHelper.CatchAndLog(e, "根据邀请码参入加入愿景");
                }


            }
            // Also reached when the guard fails or after a logged exception, so "邀请码无效" covers a
            // missing login or an empty argument as well as a rejected code.
            return new JoinBrainInviteResultDto() { IsSuccess=false,Msg="邀请码无效"};
        }

        #endregion

        /// <summary>
        /// Sends three query keys, with id sent as "messageId"; isPopuped goes as a bool, and no
        /// argument is checked beyond the login.
        /// </summary>
        public bool SetMessagePopupState(string id, string accountId, bool isPopuped)
        {
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                try
                {
                    Dictionary<string, string> postHeader = new Dictionary<string, string>
                    {
                        { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) }
                    };

                    var queryParaDic = new Dictionary<string, object>
                    {
                        { "messageId",id},
                        { "accountId",accountId},
                        { "isPopuped",isPopuped},

                    };
                    var result = WebApiClient.Post<bool>(WebApiUrl.SetMessagePopupState,
                        queryParaDic, null, postHeader);

                    return result;
                }
                catch (Exception e)
                {
                    ExceptionHelper.CatchAndLog(e, "设置指定类型的所有消息为已读状态");
                }
            }
            return false;
        }
    }
}
