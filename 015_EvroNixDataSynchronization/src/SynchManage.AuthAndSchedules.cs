/*
 * Keeps a user's per-target permissions and their schedule items in step between the cloud
 * service, local storage behind ThinkingMapServiceProxy and the in-memory ClientFuncAuth cache.
 * Permission data comes either from participant lists (AuthSync) or from GetClientAuth
 * (UpdateTargetCache), and InitTargetCache rebuilds the cache from stored rows. Schedule pulls are
 * driven by heartbeat modify times checked against two shared timestamps: ScheduleSnycDateTime,
 * the last pulled cloud time, and ScheduleSnycSelfDateTime, the time of the user's own last
 * accepted push. Local edits go into ScheduleConsumeQueue, are mirrored to storage and are
 * signalled through scheduleConsumeEvent for ScheduleConsume to send.
 */
using Miverio.IA.Client.Auth;
using Miverio.IA.Client.Common;
using Miverio.IA.LogService.LogLocal;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvroNix.Web.Contract;

namespace EvroNix.DataSynchronization
{
    public partial class SynchManage
    {
        /// <summary>
        /// Builds one SynergyRoleDto per participant of each target and sends all of them in one
        /// batch. Only after that batch call returns are each target's current role and
        /// RefreshSnerypData handled. A person listed under several targets gets a role row, a
        /// DataSync call and a MasterRoleDataSyne call for each target. That person still appears
        /// only once in the final SynchronUserInfos call, because the ids are collected in a
        /// HashSet.
        /// </summary>
        internal void AuthSync(List<string> targetIds)
        {
            var targetAuthData = GetTargetAuthData(targetIds);
            // A null result ends the sync without touching roles, the cache or user data.
            if (targetAuthData == null)
            {
                return;
            }

            HashSet<string> allpartentionId = new HashSet<string>();
            List<SynergyRoleDto> synergyRoles = new List<SynergyRoleDto>();
            foreach (var targetAuthdata in targetAuthData.targetAuthDatas)
            {
                foreach (var participant in targetAuthdata.participants)
                {
                    // Each row gets a fresh Guid, so syncing the same person and target again
                    // produces a row with a different Id.
                    synergyRoles.Add(new SynergyRoleDto()
                    {
                        Id=Guid.NewGuid().ToString(),
                        MasterDiagramId=targetAuthdata.TargetId,
                        Role=(int)participant.authority,
                        SynergyUserId=participant.personId
                    });
                    //添加当前人员缓存
                    SyncUserModel syncUserModel = new SyncUserModel();
                    syncUserModel.SyncId = participant.personId;
                    DataSync(syncUserModel);

                    MasterRoleDataSyne(targetAuthdata.TargetId, syncUserModel);
                    allpartentionId.Add(participant.personId);
                }
            }
            ThinkingMapServiceProxy.Instance.SynchSynergyRole(synergyRoles);
            // Runs once for every target in the result, even one with no participants, and
            // publishes RefreshSnerypData with the target id as its argument.
            foreach (var targetId in targetAuthData.targetAuthDatas.Select(T => T.TargetId))
            {
                ClientFuncAuth.Instance.UpdateCurrentRole(targetId);
                MessageEventBus.Instance.Publish(MessageTokens.RefreshSnerypData, null, new MessageEventArgs()
                {
                    Argument = targetId
                });
            }
            //拉取这些人员的信息
            SynchronUserInfos(allpartentionId.ToList());
        }
        /// <summary>
        /// Event handler that hands UpdateTargetCache to the thread pool and returns at once, so
        /// the publisher does not wait for the service call or the cache rebuild.
        /// </summary>
        private void ReleaseCompleteRefresh(object sender, MessageEventArgs args)
        {
            Task.Run(() =>
            {
                UpdateTargetCache();
            });
        }


        public void TargetClear()
        {
            ClientFuncAuth.Instance.Clear();
        }

        /// <summary>
        /// Rebuilds ClientFuncAuth from the rows stored for the current user, grouped by masterId
        /// into one TargetFuncAuthModel per target. With no logged-in user nothing is touched. With
        /// no stored rows the cache is updated with an empty list.
        /// </summary>
        public void InitTargetCache()
        {
            if (SystemContext.User != null)
            {
                var existing = ThinkingMapServiceProxy.Instance.GetMasterAuthByUserId(SystemContext.User.UserID);
                var ret = new List<TargetFuncAuthModel>();
                if (existing.Count > 0)
                {
                    foreach (var targetAuthGroup in existing.GroupBy(t => t.masterId))
                    {
                        List<ClientAuthModel> clientAuth = new List<ClientAuthModel>();

                        foreach (var targetAuth in targetAuthGroup.ToList())
                        {
                            // Each stored row becomes one ClientAuthModel, with cloudId as its Id,
                            // the same field UpdateTargetCache fills from the client auth Id.
                            clientAuth.Add(new ClientAuthModel()
                            {
                                Id = targetAuth.cloudId,
                                Self = targetAuth.AuthorityType,
                                AuthKey = targetAuth.AuthKey,
                                AuthName = targetAuth.AuthName,
                                Condition = targetAuth.Condition,
                                PropertyName = targetAuth.PropertyName,
                                PropertyValue = targetAuth.PropertyValue
                            });
                        }
                        // The target's authority type is taken from the first row's Self; GroupBy
                        // never yields an empty group, so First() cannot throw here.
                        sbyte authorityType = -1;
                        sbyte.TryParse(clientAuth.First().Self.ToString(), out authorityType);

                        ret.Add(new TargetFuncAuthModel()
                        {
                            targetId = targetAuthGroup.Key,
                            AuthorityType = authorityType,
                            ClientAuths = clientAuth
                        });
                    }
                }
                ClientFuncAuth.Instance.UpdateCache(ret);
            }
        }



        /// <summary>
        /// 更新权限缓存
        /// </summary>
        public void UpdateTargetCache()
        {
            // This one result feeds both the stored copy and the in-memory cache, so both receive
            // the same targets.
            List<TargetFuncAuthDto> dtos = GetClientAuth();
            // The result is written to storage only for a logged-in user with a non-blank access
            // token; the cache below is updated either way.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                List<ThinkingChartAuthCacheDto> serviceDtos = new List<ThinkingChartAuthCacheDto>();
                foreach (var dto in dtos)
                {
                    foreach (var client in dto.ClientAuths)
                    {
                        // Flattens each target into one row per client auth and copies the
                        // target's AuthorityType into every row; a target with no client auths
                        // writes no rows. Example: two targets with three and two client auths
                        // give five rows, each with a new Guid Id.
                        serviceDtos.Add(new ThinkingChartAuthCacheDto()
                        {
                            Id = Guid.NewGuid().ToString(),
                            AuthKey = client.AuthKey,
                            AuthName = client.AuthName,
                            AuthorityType = (byte)dto.AuthorityType,
                            cloudId = client.Id,
                            Condition = client.Condition,
                            masterId = dto.targetId,
                            PropertyName = client.PropertyName,
                            PropertyValue = client.PropertyValue,
                            userId = SystemContext.User.UserID
                        });
                    }
                }
                ThinkingMapServiceProxy.Instance.SetMasterAuth(SystemContext.User.UserID, serviceDtos);
            }
           List<TargetFuncAuthModel> modelDtos= GetClientAuthModel(dtos);
            ClientFuncAuth.Instance.UpdateCache(modelDtos);
        }

        /// <summary>
        /// Maps DTOs to cache models one to one and stamps every ClientAuthModel's Self with its
        /// target's AuthorityType. A target with no client auths still gets a model, holding an
        /// empty list.
        /// </summary>
        List<TargetFuncAuthModel> GetClientAuthModel(List<TargetFuncAuthDto> dtos)
        {
            List<TargetFuncAuthModel> modelDtos = new List<TargetFuncAuthModel>();
            foreach (TargetFuncAuthDto auth in dtos)
            {
                List<ClientAuthModel> clientAuthModels = new List<ClientAuthModel>();
                foreach (ClientAuthDto clientAuthDto in auth.ClientAuths)
                {
                    clientAuthModels.Add(new ClientAuthModel()
                    {
                        Id = clientAuthDto.Id,
                        AuthKey = clientAuthDto.AuthKey,
                        AuthName = clientAuthDto.AuthName,
                        Condition = clientAuthDto.Condition,
                        PropertyName = clientAuthDto.PropertyName,
                        PropertyValue = clientAuthDto.PropertyValue,
                        Self = auth.AuthorityType
                    });
                }
                modelDtos.Add(new TargetFuncAuthModel()
                {
                    AuthorityType = auth.AuthorityType,
                    targetId = auth.targetId,
                    ClientAuths = clientAuthModels
                });
            }
            return modelDtos;
        }

        /// <summary>
        /// 设置当前时间戳
        /// </summary>
        public void SetScheduleSnycDateTime(DateTime ScheduleSnycDateTime, string userId,bool selfChange)
        {
            if (selfChange)//自己设置 不更新本地 心跳也不会更新 当把收到的推送排除完再更新 这样心跳才能触发最新的同步数据
            {
                this.ScheduleSnycSelfDateTime = ScheduleSnycDateTime;
                return;
            }
            // A pulled cloud time replaces ScheduleSnycDateTime and clears the self time once the
            // pull has reached it. Example: a self time of 10:00:05 and a pulled time of 10:00:07
            // clear it. A pulled time of 10:00:03 keeps it, so a later heartbeat at or after
            // 10:00:05 can still trigger a pull.
            this.ScheduleSnycDateTime = ScheduleSnycDateTime;
            if (this.ScheduleSnycSelfDateTime.HasValue&& this.ScheduleSnycSelfDateTime<= ScheduleSnycDateTime)
            {
                this.ScheduleSnycSelfDateTime = null;
            }

            // Only cloud-pulled times reach storage; self times are kept in memory only.
            ThinkingMapServiceProxy.Instance.UpdateScheduleSnycTime(ScheduleSnycDateTime);
        }
        /// <summary>
        /// Decides whether a heartbeat or a list of target ids calls for a pull, runs the pull, and
        /// advances the pull time to the value ScheduleHandle returns.
        /// </summary>
        public void SyncScheduleInfo(UserHeartBeatResultDto syncTimeData, List<string> snergyTargetIds)
        {
            try
            {
                /*收到云端的推送*/
                msgConsumeEvent.WaitOne();
                // A pull happens when target ids are given, when the heartbeat modify time is at
                // or after the self time, or when it is later than the last pull (a null last pull
                // counts as DateTime.MinValue). Example: last pull 10:00:05, self time 10:00:05,
                // heartbeat 10:00:05. The later-than test fails but the self-time test passes, so
                // the user's own accepted push is pulled back.
                if ((snergyTargetIds != null && snergyTargetIds.Count > 0)
                    || (syncTimeData != null && (syncTimeData.ScheduleModifyTime != null && ((ScheduleSnycSelfDateTime != null && syncTimeData.ScheduleModifyTime >= ScheduleSnycSelfDateTime.Value) || (syncTimeData.ScheduleModifyTime > (this.ScheduleSnycDateTime == null ? DateTime.MinValue : this.ScheduleSnycDateTime)))
                    )))
                {
                    // If ScheduleHandle throws, the returned time stays at the last pull value, or
                    // DateTime.MinValue when there was none. The pull time is then rewritten
                    // unchanged, so the failed window is not skipped.
                    var scheduleSnycDateTime = this.ScheduleSnycDateTime == null ? DateTime.MinValue : this.ScheduleSnycDateTime;
                    DateTime maxScheduleSnycDateTime = scheduleSnycDateTime.Value;
                    try
                    {
                        maxScheduleSnycDateTime = ScheduleHandle(scheduleSnycDateTime, syncTimeData, snergyTargetIds);

                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.CatchAndLog(ex,"同步事项异常");
                    }
                    finally
                    {
                        // Released in finally so that code waiting on msgConsumeEvent is not held
                        // when ScheduleHandle throws; the timestamp update below runs after the
                        // release.
                        msgConsumeEvent.Set();
                    }

                    // Passing false marks this as a pulled time: it is persisted and may clear the
                    // self time.
                    SetScheduleSnycDateTime(maxScheduleSnycDateTime, SystemContext.User.UserID,false);
                }
                else
                {
                    // Nothing to pull, so the event is released without touching either timestamp.
                    msgConsumeEvent.Set();
                }

            }
            catch (Exception er)
            {
                // Also catches failures in the timestamp update, such as a null
                // SystemContext.User.
                LogLocalFactory.LogError("同步事项出错", er);
            }
        }
        /// <summary>
        /// Fetches schedule changes from the start time up to one second past the heartbeat modify
        /// time, applies them, and returns the time to store as the next pull start.
        /// </summary>
        public DateTime ScheduleHandle(DateTime? scheduleSnycDateTime, UserHeartBeatResultDto syncTimeData, List<string> snergyTargetIds)
        {
            DateTime dateTime = scheduleSnycDateTime == null ? DateTime.MinValue : scheduleSnycDateTime.Value;
            // A null heartbeat, or a null heartbeat modify time, keeps the last pulled time and
            // fetches the named targets up to now.
            DateTime? modifyTime = syncTimeData?.ScheduleModifyTime;
            DateTime maxScheduleSnycDateTime = modifyTime ?? dateTime;
            // Example: a modify time of 10:05:00 gives a window end of 10:05:01. Without a modify
            // time the window ends at the current local time.
            var dateTimeEnd = modifyTime == null ? DateTime.Now : maxScheduleSnycDateTime.AddSeconds(1);
            var scheduleList = GetSchedule(dateTime, dateTimeEnd, snergyTargetIds);
            if (scheduleList.Count > 0)
            {
                // A non-empty result moves the candidate to the latest OperationTime before the
                // changes are applied locally.
                maxScheduleSnycDateTime = scheduleList.Max(t => t.OperationTime);
                ReceiveScheduleChangedFromCloud(scheduleList);
            }

            // Returns the later of the modify time and the latest OperationTime. Example: start
            // 10:00:00, modify 10:05:00 and rows at 10:02 and 10:04 return 10:05:00, while a row
            // at 10:05:00.5 returns 10:05:00.5. With no modify time and no rows the start time
            // comes back unchanged.
            return modifyTime != null && maxScheduleSnycDateTime <= modifyTime.Value ? modifyTime.Value : maxScheduleSnycDateTime;
        }
        /// <summary>
        /// Applies a local edit to the sync models at once. When the consume queue exists, it also
        /// queues the edit for the cloud, mirrors the entry to storage, and writes the schedule and
        /// its remind times locally on a background task.
        /// </summary>
        public void PushScheduleToQueue(ScheduleDto dto, ScheduleOperateEnum operateEnum)
        {
            SyncScheduleModel syncScheduleModel = new SyncScheduleModel(dto);
            syncScheduleModel.IsChangedByOther = true;
            ScheduleDataSync(new List<ISyncModelBase>() { syncScheduleModel });
            // Runs before the queue entry is built because it may rewrite operateEnum; the queued
            // entry and the LocalScheduleChanged event carry the rewritten value.
            BuyPoint(ref operateEnum);
            // Without a consume queue only the sync model update and the tracking event happen;
            // nothing is queued, stored or signalled.
            if (this.ScheduleConsumeQueue != null)
            {
                //云端
                ScheduleOperationQueue scheduleOperationQueue = new ScheduleOperationQueue()
                {
                    Id = Guid.NewGuid().ToString(),
                    Schedule = dto,
                    OperationEnum = operateEnum
                };
                this.ScheduleConsumeQueue.Enqueue(scheduleOperationQueue);
                // The stored copy shares the in-memory entry's Id and holds it as JSON.
                // ScheduleConsume removes a stored entry by the queue id it is given, once the
                // cloud accepts the change.
                ThinkingMapServiceProxy.Instance.AddScheduleQueue(new ScheduleOperationQueueDto()
                {
                    Id = scheduleOperationQueue.Id,
                    UserId = SystemContext.User?.UserID,
                    ScheduleJson = Newtonsoft.Json.JsonConvert.SerializeObject(scheduleOperationQueue),
                    ModifyTime = DateTime.Now
                });
                // The task is not awaited and the consumer event is set right after it starts, so
                // queue consumption can begin before these local writes finish.
                Task.Run(() =>
                {
                    ThinkingMapServiceProxy.Instance.SynchSchedule(new List<ScheduleDto>() { dto });
                    if (dto.IsDeleted)
                    {
                        MessageEventBus.Instance.Publish(MessageTokens.RemindTimeDeleted, this, new MessageEventArgs()
                        {
                            Argument = dto.Id,
                            EventType = "schedule",
                        });
                    }
                    // Checked independently of IsDeleted, so a deleted item the user no longer
                    // takes part in publishes RemindTimeDeleted twice.
                    if (dto.Participants.All(t => t.UserId != SystemContext.User.UserID))
                    {
                        MessageEventBus.Instance.Publish(MessageTokens.RemindTimeDeleted, this, new MessageEventArgs()
                        {
                            Argument = dto.Id,
                            EventType = "schedule",
                        });
                    }
                    List<RemindTimeDto> remindTimeDtos = new List<RemindTimeDto>();
                    // Both branches sync remind times for this item; an empty list is passed when
                    // it has none.
                    if (dto.RemindTimeDtos != null && dto.RemindTimeDtos.Count > 0)
                    {
                        remindTimeDtos = ThinkingMapServiceProxy.Instance.SynchRemindTimes(SystemContext.User.UserID, SystemContext.MachineCode, new List<string>() { dto.Id }, dto.RemindTimeDtos);
                    }
                    else
                    {
                        remindTimeDtos = ThinkingMapServiceProxy.Instance.SynchRemindTimes(SystemContext.User.UserID, SystemContext.MachineCode, new List<string>() { dto.Id }, new List<RemindTimeDto>());
                    }
                    // RemindTimeChanged is published only if at least one returned remind time has
                    // an operation other than 默认.
                    if (remindTimeDtos.Count(t => (RemindTimeOperateEnum)t.RemindTimeOperationEnum != RemindTimeOperateEnum.默认) > 0)
                    {
                        MessageEventBus.Instance.Publish(MessageTokens.RemindTimeChanged, this, new MessageEventArgs()
                        {
                            Argument = dto.Id,
                            EventType = "schedule"
                        });
                    }
                    MessageEventBus.Instance.Publish(MessageTokens.LocalScheduleChanged, this, new MessageEventArgs()
                    {
                        Argument = new List<ScheduleDto>() { dto },
                        EventType = operateEnum.ToString(),
                        Source = this
                    });
                });
                //启动一个线程处理，以免阻塞其他队列。
                scheduleConsumeEvent.Set();
            }
        }

        /// <summary>
        /// Bulk variant with a different order. Storage is written synchronously for all items
        /// first, and each item is queued and signalled separately. The sync models and a single
        /// LocalScheduleChanged event then cover the whole list at the end. An empty list queues
        /// nothing but still syncs and publishes with empty lists.
        /// </summary>
        public void PushDeleteScheduleToQueue(List<ScheduleDto> dtos, ScheduleOperateEnum operateEnum = ScheduleOperateEnum.删除事项)
        {
            // The default 删除事项 has no case in BuyPoint, so it neither publishes a tracking event
            // nor is rewritten.
            BuyPoint(ref operateEnum);
            ThinkingMapServiceProxy.Instance.SynchSchedule(dtos);
            List<ISyncModelBase> syncModelBases = new List<ISyncModelBase>();
            foreach (var dto in dtos)
            {
                SyncScheduleModel syncScheduleModel = new SyncScheduleModel(dto);
                syncScheduleModel.IsChangedByOther = true;
                syncModelBases.Add(syncScheduleModel);
                if (this.ScheduleConsumeQueue != null)
                {
                    //云端
                    ScheduleOperationQueue scheduleOperationQueue = new ScheduleOperationQueue()
                    {
                        Id = Guid.NewGuid().ToString(),
                        Schedule = dto,
                        OperationEnum = operateEnum
                    };
                    this.ScheduleConsumeQueue.Enqueue(scheduleOperationQueue);
                    ThinkingMapServiceProxy.Instance.AddScheduleQueue(new ScheduleOperationQueueDto()
                    {
                        Id = scheduleOperationQueue.Id,
                        UserId = SystemContext.User?.UserID,
                        ScheduleJson = Newtonsoft.Json.JsonConvert.SerializeObject(scheduleOperationQueue),
                        ModifyTime = DateTime.Now
                    });
                    // Since C# 5 each foreach iteration has its own dto variable, so every task
                    // sees its own item. Unlike the single-item path, these tasks only publish
                    // deletion events.
                    Task.Run(() =>
                    {
                        if (dto.IsDeleted)
                        {
                            MessageEventBus.Instance.Publish(MessageTokens.RemindTimeDeleted, this, new MessageEventArgs()
                            {
                                Argument = dto.Id,
                                EventType = "schedule",
                            });
                        }
                        if (dto.Participants.All(t => t.UserId != SystemContext.User.UserID))
                        {
                            MessageEventBus.Instance.Publish(MessageTokens.RemindTimeDeleted, this, new MessageEventArgs()
                            {
                                Argument = dto.Id,
                                EventType = "schedule",
                            });
                        }
                    });
                    //启动一个线程处理，以免阻塞其他队列。
                    scheduleConsumeEvent.Set();
                }
            }
            ScheduleDataSync(syncModelBases);
            MessageEventBus.Instance.Publish(MessageTokens.LocalScheduleChanged, this, new MessageEventArgs()
            {
                Argument = dtos,
                EventType = operateEnum.ToString(),
                Source = this
            });
        }

        /// <summary>
        /// 埋点
        /// </summary>
        void BuyPoint(ref ScheduleOperateEnum operateEnum)
        {
            // Publishes a tracking event with its own labels for five operations. 退出事项 is
            // rewritten to 移除事项参与人 without an event. 添加其他参与人并添加事项 is rewritten to 添加事项待办 and
            // publishes its own event with ModuleType 组件面板. Because the parameter is ref, the
            // caller's variable changes as well.
            switch (operateEnum)
            {
                case ScheduleOperateEnum.标记为未完成:
                    MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                    {
                        Argument = new HCommandTracking()
                        {
                            ModuleType = "事项",
                            EventOpera = "事项节点",
                            OperaType = "事项标记为未完成"
                        }
                    });
                    break;
                case ScheduleOperateEnum.标记为已完成:
                    MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                    {
                        Argument = new HCommandTracking()
                        {
                            ModuleType = "事项",
                            EventOpera = "事项节点",
                            OperaType = "事项标记为已完成"
                        }
                    });
                    break;
                case ScheduleOperateEnum.添加事项:
                    MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                    {
                        Argument = new HCommandTracking()
                        {
                            ModuleType = "事项",
                            EventOpera = "添加事项",
                            OperaType = "添加事项完成"
                        }
                    });
                    break;
                case ScheduleOperateEnum.添加事项待办:
                    MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                    {
                        Argument = new HCommandTracking()
                        {
                            ModuleType = "事项",
                            EventOpera = "添加待办",
                            OperaType = "添加待办完成"
                        }
                    });
                    break;
                case ScheduleOperateEnum.移除事项参与人:
                    MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                    {
                        Argument = new HCommandTracking()
                        {
                            ModuleType = "事项",
                            EventOpera = "事项详情",
                            OperaType = "移除参与人"
                        }
                    });
                    break;
                case ScheduleOperateEnum.退出事项:
                    operateEnum= ScheduleOperateEnum.移除事项参与人;
                    break;
                case ScheduleOperateEnum.添加其他参与人并添加事项:
                    operateEnum = ScheduleOperateEnum.添加事项待办;
                    MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                    {
                        Argument = new HCommandTracking()
                        {
                            ModuleType = "组件面板",
                            EventOpera = "添加事项",
                            OperaType = "添加事项完成"
                        }
                    });
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// 在线情况下消费缓存的消息
        /// </summary>
        private bool ScheduleConsume(string queueId, ScheduleDto dto, ScheduleOperateEnum operateEnum)
        {
            // A blank creator or modifier, or one equal to the machine code, is replaced with the
            // user id before the push, so the payload carries a user id.
            if (string.IsNullOrEmpty(dto.Modifier) || dto.Modifier == SystemContext.MachineCode)
            {
                dto.Modifier = SystemContext.User.UserID;
            }
            if (string.IsNullOrEmpty(dto.Creator) || dto.Creator == SystemContext.MachineCode)
            {
                dto.Creator = SystemContext.User.UserID;
            }

            // Starts as a failure, so an exception in the push leads to the failure branch below.
            JudgeResultDto judgeResult = new JudgeResultDto() { IsSuccess = false };
            try
            {
                judgeResult = PushScheduleChangedToCloud(dto, operateEnum);

            }
            catch (Exception er)
            {
                ExceptionHelper.CatchAndLog(er, null);
            }
            finally
            {
                if (judgeResult.IsSuccess)
                {
                    if (judgeResult.ModifyTime != null)
                    {
                        // Stored as a self time only. It is not persisted and does not move the
                        // pulled time, so a later heartbeat at or after it makes SyncScheduleInfo
                        // pull.
                        SetScheduleSnycDateTime(judgeResult.ModifyTime.Value,dto.Modifier,true);
                    }
                    // Overwritten even when the result has no ModifyTime; dto.ModifyTime is then
                    // null and the remind time update below is skipped.
                    dto.ModifyTime = judgeResult.ModifyTime;
                    ThinkingMapServiceProxy.Instance.SynchSchedule(new List<ScheduleDto>() { dto });

                    if (dto.RemindTimeDtos != null && dto.RemindTimeDtos.Count > 0)
                    {
                        if (dto.ModifyTime != null)
                        {
                            ThinkingMapServiceProxy.Instance.UpdateRemindTimeCloudTime(SystemContext.User.UserID
                            , SystemContext.MachineCode, new List<string>() { dto.Id }, dto.ModifyTime.Value);
                        }
                    }
                    // The stored queue entry is removed only on success. On failure it stays
                    // stored, and the item is republished locally with the same operation.
                    ThinkingMapServiceProxy.Instance.RemoveScheduleQueue(queueId);
                }
                else
                {
                    MessageEventBus.Instance.Publish(MessageTokens.LocalScheduleChanged, this, new MessageEventArgs()
                    {
                        Argument = new List<ScheduleDto>() { dto },
                        EventType = operateEnum.ToString(),
                        Source = this
                    });
                }
            }
            // Returns whether the push reported success; a thrown exception counts as failure.
            return judgeResult.IsSuccess;
        }

        private void AddScheduleParners(ScheduleDto schedule)
        {
            // Adds each participant to the schedule's MasterDiagramId one at a time with a 300 ms
            // pause, blocking the caller; five participants take at least 1.5 seconds. A null
            // schedule or null participant list does nothing.
            if (schedule?.Participants == null) { return; }
            foreach (var item in schedule.Participants)
            {
                AddParner(item.UserId, schedule.MasterDiagramId);
                System.Threading.Thread.Sleep(300);
            }
        }
    }
}
