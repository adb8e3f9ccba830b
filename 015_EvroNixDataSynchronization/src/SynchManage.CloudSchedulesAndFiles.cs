/*
 * Moves schedule items between the local store and the cloud, and reaches cloud-side files.
 * Outgoing, a ScheduleDto is flattened into a ScheduleRequestDto. Incoming, the newest cloud
 * record for each item is matched to a local item, turned back into a ScheduleDto, saved, has its
 * reminders replaced, and then updates the cache and listeners. Items with an operation still
 * waiting in ScheduleConsumeQueue are left alone, so local edits are not overwritten before they
 * reach the cloud. The file helpers send an Authorization header built from the user's access
 * token, and return null, false or an empty list when signed out or when the request throws.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.WebApiClient;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using EvroNix.Web.Contract;
using EvroNix.Web.Contract.Dto;

namespace EvroNix.DataSynchronization
{
    public partial class SynchManage
    {
        #region 事项与云端
        /// <summary>
        /// 把一条事项的当前状态交给云端（新增或修改都走 ScheduleImport；云端以 LocalSId 认出已有的事项）
        /// </summary>
        public JudgeResultDto PushScheduleChangedToCloud(ScheduleDto dto, ScheduleOperateEnum operateEnum)
        {
            // A null dto still goes on to ScheduleImport as a null request, and its result is
            // returned.
            if (dto == null)
            {
                return ScheduleImport(null);
            }
            // IsNewSchedule is true while the item has no cloud Id. Times go out as hh:mm:ss
            // strings, so 9:05 becomes 09:05:00, and a StateChangeTime of DateTime.MinValue is
            // sent as null. Only files that already have a cloud Id are listed, and a reminder
            // with no local reminder Id is sent under its own Id.
            var request = new ScheduleRequestDto()
            {
                ScheduleId = dto.CloudScheduleId,
                TargetId = dto.MasterDiagramId,
                NodeId = dto.NodeId,
                Name = dto.Name,
                ScheduleState = (sbyte)dto.State,
                LastState = (sbyte)dto.LastState,
                Percentage = dto.Percentage,
                IsNewSchedule = string.IsNullOrEmpty(dto.CloudScheduleId),
                StartDate = dto.StartDate,
                StartTime = dto.StartTime?.ToString(@"hh\:mm\:ss"),
                EndDate = dto.EndDate,
                EndTime = dto.EndTime?.ToString(@"hh\:mm\:ss"),
                OneDate = dto.OneDate,
                LocalSId = dto.Id,
                TargetQuote = dto.TargetQuote,
                IsDelay = dto.IsDelay,
                DetailAddress = dto.Position,
                Describe = dto.Description,
                IsOfflineOperation = dto.IsOfflineOperation,
                IsDeleted = dto.IsDeleted,
                IconsData = dto.IconsData,
                LastClientModifyTime = dto.LocalModifyTime,
                IsRevertFromDeleted = dto.IsRevertFromDeleted,
                StateChangeTime = dto.StateChangeTime == DateTime.MinValue ? (DateTime?)null : dto.StateChangeTime,
                scheduleParticipants = (dto.Participants ?? new List<ScheduleParticipantDto>()).Select(t => new ScheduleParticipantsDto()
                {
                    AccountId = t.UserId,
                    ScheduleRoleType = (sbyte)t.UserRoleType,
                    Creator = t.Creator,
                    CreateTime = t.CreateTime
                }).ToList(),
                ScheduleFiles = (dto.ScheduleFiles ?? new List<FileInfoDTO>()).Where(t => !string.IsNullOrEmpty(t.CloudFileId)).Select(t => new ScheduleFileDto()
                {
                    CloudFileId = t.CloudFileId,
                    ClientLocalFileId = t.Id,
                    Creator = t.UploadUserId,
                    CreateTime = t.Uploadtime
                }).ToList(),
                RemindTimeDatas = (dto.RemindTimeDtos ?? new List<RemindTimeDto>()).Select(t => new BrainRemindTimeDto()
                {
                    Id = t.CloudRemindId,
                    TargetId = t.MasterDiagramId,
                    VersionId = t.DiagramId,
                    ObjectId = t.ObjectId,
                    ObjectType = t.ObjectType,
                    ActionStatus = t.ActionStatus,
                    RemindTime = t.RemindTime,
                    DelayTime = t.DelayTime,
                    LocalTId = t.LocalRemindId ?? t.Id,
                    IsReminded = t.AlreadyReminded
                }).ToList()
            };
            return ScheduleImport(request);
        }

        /// <summary>
        /// 写入云端拉下来的事项：按 LocalSIds 或云端 Id 对上本地事项，存库、换提醒、放入缓存并通知。
        /// 本地还有未上传改动的事项不被覆盖（以后上传的为准）。
        /// </summary>
        public void ReceiveScheduleChangedFromCloud(List<BrainScheduleResultDto> scheduleList)
        {
            // Local Ids of every operation still waiting to upload; a missing queue counts as
            // empty.
            var pending = new HashSet<string>((ScheduleConsumeQueue ?? new System.Collections.Concurrent.ConcurrentQueue<ScheduleOperationQueue>()).Select(t => t.Schedule?.Id));
            var proxy = ThinkingMapServiceProxy.Instance;
            var dtos = new List<ScheduleDto>();
            // Records that share a cloud Id collapse to the one with the latest OperationTime:
            // updates at 10:00 and 10:03 keep only the 10:03 one.
            foreach (BrainScheduleResultDto cloud in scheduleList.GroupBy(t => t.Id).Select(g => g.OrderBy(t => t.OperationTime).Last()))
            {
                SyncScheduleModel local = FindLocalSchedule(cloud, proxy);
                // The local Id is picked in this order: the matched local item, then the first
                // local Id the cloud reports, then the cloud Id itself for an item never seen
                // locally.
                string localId = local?.SyncId ?? cloud.LocalSIds?.FirstOrDefault() ?? cloud.Id;
                // An item with a pending upload is skipped, so the upload decides its state.
                if (!pending.Contains(localId))
                {
                    dtos.Add(ToScheduleDto(cloud, localId, local));
                }
            }
            if (dtos.Count == 0)
            {
                return;
            }
            // Saved to the store before reminders and the cache are touched.
            proxy.SynchSchedule(dtos);
            string userId = SystemContext.User?.UserID;
            var remindChanged = new List<string>();
            foreach (ScheduleDto dto in dtos)
            {
                // Each item's reminders are synced on their own, tagged with this machine's code.
                var reminds = proxy.SynchRemindTimes(userId, SystemContext.MachineCode, new List<string>() { dto.Id }, dto.RemindTimeDtos);
                // Participants is never null here, because ToScheduleDto always builds a list. An
                // item that is deleted or no longer includes this user gets a RemindTimeDeleted
                // message; otherwise any reminder result other than the default operation marks
                // the item as changed.
                if (dto.IsDeleted || dto.Participants.All(t => t.UserId != userId))
                {
                    MessageEventBus.Instance.Publish(MessageTokens.RemindTimeDeleted, this, new MessageEventArgs() { Argument = dto.Id, EventType = "schedule" });
                }
                else if (reminds.Any(t => t.RemindTimeOperationEnum != (sbyte)RemindTimeOperateEnum.默认))
                {
                    remindChanged.Add(dto.Id);
                }
            }
            // The cache and list refresh happen before the change messages, so handlers see the
            // new models.
            ScheduleDataSync(dtos.Select(t => (ISyncModelBase)new SyncScheduleModel(t)).ToList());
            if (remindChanged.Count > 0)
            {
                MessageEventBus.Instance.Publish(MessageTokens.RemindTimeChanged, this, new MessageEventArgs() { Argument = remindChanged, EventType = "schedule" });
            }
            MessageEventBus.Instance.Publish(MessageTokens.LocalScheduleChanged, this, new MessageEventArgs()
            {
                Argument = dtos,
                EventType = "Cloud",
                Source = this
            });
        }

        private SyncScheduleModel FindLocalSchedule(BrainScheduleResultDto cloud, IRelationshipDepict proxy)
        {
            List<string> ids = (cloud.LocalSIds ?? new List<string>()).ToList();
            // Matching order: a cached item under any reported local Id, then a cached item that
            // carries this cloud Id, then the store searched by each local Id and finally by the
            // cloud Id.
            SyncScheduleModel local = ids.Select(t => (object)FindBySyncId(t)).OfType<SyncScheduleModel>().FirstOrDefault()
                ?? GetSyncDatas<SyncScheduleModel>(null).FirstOrDefault(t => t.CloudScheduleId == cloud.Id);
            if (local != null)
            {
                return local;
            }
            ScheduleDto dto = ids.Append(cloud.Id).Select(proxy.GetScheduleDtoByScheduleId).FirstOrDefault(t => t != null);
            // A match from the store is wrapped but not cached here; the caller caches the model
            // built from the cloud record.
            return dto == null ? null : new SyncScheduleModel(dto);
        }

        private static ScheduleDto ToScheduleDto(BrainScheduleResultDto cloud, string localId, SyncScheduleModel local)
        {
            // Every field comes from the cloud record except DiagramId and participant row Ids,
            // which come from the matched local item. A participant keeps its existing row Id,
            // found by user, or gets a new Guid; a file keeps its client Id or gets a new Guid.
            // Reminders point ObjectId at the local item. A null Percentage becomes 0, a null
            // StateChangeTime becomes DateTime.MinValue, and start and end times keep only the
            // time of day, so 14:30 on any date becomes 14:30:00.
            return new ScheduleDto()
            {
                Id = localId,
                CloudScheduleId = cloud.Id,
                MasterDiagramId = cloud.TargetId,
                DiagramId = local?.DiagramId,
                NodeId = cloud.NodeId,
                Name = cloud.Name,
                Description = cloud.Describe,
                Position = cloud.DetailAddress,
                OneDate = cloud.OneDate,
                StartDate = cloud.StartDate,
                EndDate = cloud.EndDate,
                StartTime = cloud.StartTime?.TimeOfDay,
                EndTime = cloud.EndTime?.TimeOfDay,
                State = cloud.ScheduleState,
                LastState = cloud.LastState,
                Percentage = (int)(cloud.Percentage ?? 0),
                StateChangeTime = cloud.StateChangeTime ?? DateTime.MinValue,
                IconsData = cloud.IconsData,
                TargetQuote = cloud.TargetQuote,
                IsDelay = cloud.IsDelay,
                IsDeleted = cloud.IsDeleted,
                IsSynced = 1,
                Creator = cloud.Creator,
                CreateTime = cloud.CreateTime,
                Modifier = cloud.LastModifier,
                ModifyTime = cloud.OperationTime,
                LocalModifyTime = cloud.LastClientModifyTime,
                IsChangedByOther = cloud.IsChangedByOther,
                Participants = (cloud.ScheduleParticipants ?? new List<ScheduleParticipantsDto>()).Select(t => new ScheduleParticipantDto()
                {
                    Id = local?.Participants?.FirstOrDefault(p => p.UserId == t.AccountId)?.Id ?? Guid.NewGuid().ToString(),
                    UserId = t.AccountId,
                    UserRoleType = t.ScheduleRoleType,
                    Creator = t.Creator,
                    CreateTime = t.CreateTime
                }).ToList(),
                ScheduleFiles = (cloud.ScheduleFileDtos ?? new List<ScheduleFileDto>()).Select(t => new FileInfoDTO()
                {
                    Id = t.ClientLocalFileId ?? Guid.NewGuid().ToString(),
                    CloudFileId = t.CloudFileId,
                    MasterDiagramId = cloud.TargetId,
                    NodeId = cloud.NodeId,
                    UploadUserId = t.Creator,
                    Uploadtime = t.CreateTime
                }).ToList(),
                RemindTimeDtos = (cloud.RemindTimeDtos ?? new List<BrainRemindTimeDto>()).Select(t => new RemindTimeDto()
                {
                    Id = t.LocalTId ?? t.Id,
                    CloudRemindId = t.Id,
                    LocalRemindId = t.LocalTId,
                    IsSynced = true,
                    MasterDiagramId = t.TargetId,
                    DiagramId = t.VersionId,
                    ObjectId = localId,
                    ObjectType = t.ObjectType,
                    ActionStatus = t.ActionStatus,
                    RemindTime = t.RemindTime,
                    DelayTime = t.DelayTime,
                    CloudModifyTime = cloud.OperationTime,
                    AlreadyReminded = t.IsReminded
                }).ToList()
            };
        }

        /// <summary>
        /// 删除目标时：本地把它的事项标为删除，云端整批删除
        /// </summary>
        public void DeleteSchedulesByMasterId(string masterId)
        {
            if (string.IsNullOrEmpty(masterId) || SystemContext.User == null)
            {
                return;
            }
            var proxy = ThinkingMapServiceProxy.Instance;
            // Works from the store, not the cache, and only on this target's items that are not
            // yet deleted.
            List<ScheduleDto> dtos = proxy.GetSchedulesByUserId(SystemContext.User.UserID).Where(t => t.MasterDiagramId == masterId && !t.IsDeleted).ToList();
            if (dtos.Count == 0)
            {
                return;
            }
            // One timestamp is shared by every item and by the queued batch delete.
            DateTime now = DateTime.Now;
            foreach (ScheduleDto dto in dtos)
            {
                dto.IsDeleted = true;
                dto.LocalModifyTime = now;
            }
            // Order: store first, then cache, then queue the cloud batch delete, then notify.
            proxy.SynchSchedule(dtos);
            ScheduleDataSync(dtos.Select(t => (ISyncModelBase)new SyncScheduleModel(t)).ToList());
            ScheduleDeleteByTargetIdEnqueue(masterId, now);
            MessageEventBus.Instance.Publish(MessageTokens.LocalScheduleChanged, this, new MessageEventArgs()
            {
                Argument = dtos,
                EventType = ScheduleOperateEnum.DeleteBySchedules.ToString(),
                Source = this
            });
        }

        /// <summary>
        /// 事项参与人加入目标（已是参与人或是自己时不动）
        /// </summary>
        private void AddParner(string userId, string masterDiagramId)
        {
            // Skips empty input, the current user, and anyone who already holds a role on the
            // target.
            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(masterDiagramId) || userId == SystemContext.User?.UserID
                || ThinkingMapServiceProxy.Instance.GetSynergyRole(masterDiagramId).Any(t => t.SynergyUserId == userId))
            {
                return;
            }
            // On success with a returned time, that time is recorded through
            // SetTargetAuthSnycDateTime as a self change; a failed add records nothing.
            AuthorityAddResultDto result = AuthortityAdd(masterDiagramId, userId, TargetAuthorityEnum.协作者);
            if (result.IsSuccess && result.ModifyTime.HasValue)
            {
                SetTargetAuthSnycDateTime(result.ModifyTime.Value, SystemContext.User.UserID, true);
            }
        }
        #endregion

        #region 文件与加密
        /// <summary>
        /// 云端文件信息；未登录或请求失败时为 null
        /// </summary>
        public List<BrainFileStorageDto> GetFileInfo(List<string> cloudFileIds)
        {
            // The Count check is false for a null or empty list, so no request is sent and null is
            // returned.
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken) && cloudFileIds?.Count > 0)
            {
                try
                {
                    Dictionary<string, string> httpHeaders = new Dictionary<string, string>() {
                { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) } };
                    // The Ids go in the request body as an array.
                    return WebApiClient.Post<List<BrainFileStorageDto>>(WebApiUrl.GetFileInfo, null, cloudFileIds.ToArray(), httpHeaders);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex, "获取文件信息失败");
                }
            }
            return null;
        }

        /// <summary>
        /// Maps a cloud file record to a local FileInfoDTO: Hash goes into SHA1, and the source is
        /// stored as its int value.
        /// </summary>
        private static FileInfoDTO ConvertToFileInfoDto(BrainFileStorageDto file, AttachFileSourceEnum source)
        {
            return new FileInfoDTO()
            {
                Name = file.FileName,
                Md5 = file.MD5,
                SHA1 = file.Hash,
                Size = file.FileSize,
                CloudFileId = file.Id,
                Source = (int)source
            };
        }

        /// <summary>
        /// 删除目标时删除它在云端的附件
        /// </summary>
        public bool DeleteAttachFile(string masterId)
        {
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken) && !string.IsNullOrEmpty(masterId))
            {
                try
                {
                    // Asks the local attach-file service for the target's files (second argument
                    // true) and keeps their distinct, non-empty cloud Ids.
                    List<string> cloudFileIds = SystemContext.ProxyFactory.CreateProxy<IAttachFileService>().GetAttachFilesByMasterId(masterId, true)
                        .Select(t => t.CloudFileId).Where(t => !string.IsNullOrEmpty(t)).Distinct().ToList();
                    if (cloudFileIds.Count == 0)
                    {
                        // Nothing to delete counts as success, and no request is sent.
                        return true;
                    }
                    Dictionary<string, string> httpHeaders = new Dictionary<string, string>() {
                { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) } };
                    return WebApiClient.Post<bool>(WebApiUrl.FileDelete, null, cloudFileIds, httpHeaders);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex, "删除云端附件失败");
                }
            }
            // Reached when signed out, when masterId is empty, or after an exception.
            return false;
        }

        /// <summary>
        /// 时间段内变更过的目标密码；失败时为空
        /// </summary>
        public List<BrainREncryptionStateModelDto> GetModifyDataEncryptionIds(DateTime StartEncryptionModifyTime, DateTime EndEncryptionModifyTime)
        {
            if (SystemContext.User != null && !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                try
                {
                    Dictionary<string, string> httpHeaders = new Dictionary<string, string>() {
                { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken) } };
                    // The two times go as named parameters with no body. A null reply becomes an
                    // empty list, so callers never get null.
                    return WebApiClient.Post<List<BrainREncryptionStateModelDto>>(WebApiUrl.GetModifyDataEncryptionIds, new Dictionary<string, object>() { { "StartEncryptionModifyTime", StartEncryptionModifyTime }, { "EndEncryptionModifyTime", EndEncryptionModifyTime } }, null, httpHeaders)
                        ?? new List<BrainREncryptionStateModelDto>();
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex, "获取目标密码失败");
                }
            }
            return new List<BrainREncryptionStateModelDto>();
        }
        #endregion
    }
}
