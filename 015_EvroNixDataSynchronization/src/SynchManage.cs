/*
 * Downloads the versions of subscribed targets from the server into the local store and keeps
 * related local state up to date. DownLoadReleases updates each target's local releases,
 * attachments and name, records each pending download with a deadline, and passes each missing
 * version to DownLoadVersion. DownLoadVersion fetches and deserializes the version, queues it in
 * waitSyncReleases (tracked per user in complete) and signals ResetEvent. The loop started by
 * BackgroudSyncRelease empties that queue through SyncRelease, then clears the pending record and
 * publishes UI refresh events. The remaining members keep per-master role data in dictMasterRole
 * and the target authorization sync time.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.LogService.LogLocal;
using Miverio.IA.WebApiClient;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvroNix.Web.Contract;
using EvroNix.Web.Contract.Dto;

namespace EvroNix.DataSynchronization
{
    /// <summary>
    /// 订阅信息管理
    /// </summary>
    public partial class SynchManage
    {
        /// <summary>
        /// 下载订阅的发布档案
        /// </summary>
        /// <param name="targetIds"></param>
        internal void DownLoadReleases(List<string> targetIds)
        {
            #region 更新本地未及时更新字段信息
            // The pending-download merge below runs only for a logged-in user; without one, only
            // the passed-in targetIds are processed.
            string userId = SystemContext.User?.UserID;
            DateTime curDate = DateTime.Now;
            List<string> localNoUpdateFileVersionIds = new List<string>();
            if (!string.IsNullOrEmpty(userId))
            {
                // Fetches the persisted download records of object type 0 for the current time.
                // Their ObjectKey has the form VersionId_TargetId, the same form written further
                // down when a download is recorded.
                List<string> allDeadLineList = ThinkingMapServiceProxy.Instance.GetDeadLineDownloadData(0, curDate).Select(t => { return t.ObjectKey; }).ToList();

                HashSet<string> versionIds = new HashSet<string>();
                foreach (var item in allDeadLineList)
                {
                    // The target id is the part after the last underscore, e.g. key "v7_t3" yields
                    // "t3".
                    string[] parts = item.Split('_');
                    string targetId = parts.Last();
                    versionIds.Add(targetId);

                }
                // Union drops duplicates, so a target that was both requested and pending is
                // processed once.
                targetIds = targetIds.Union(versionIds).ToList();
            }

            #endregion

            // A null result ends the whole call: nothing is updated and no refresh event is sent.
            var targetAllVersionData = GetAllVersionDataByTargetId(targetIds);
            if (targetAllVersionData == null)
            {
                return;
            }
            bool needUpdate = false;
            foreach (var target in targetAllVersionData.targetDatas)
            {
                //获取目标源所有同步过的版本数据            
                List<ThinkingMapRelease> maps = ThinkingMapServiceProxy.Instance.GetMapReleases(target.TargetId).ToList();
                // These are the version ids already stored locally for this target. They decide
                // which remote versions still need downloading and which pending records can be
                // dropped.
                List<string> localExistVersionId = maps.Select(T => T.DiagramId).ToList();
                foreach (var item in maps)
                {
                    // Each locally known release is passed to DataSync as a synergy model,
                    // carrying its master id and unread count.
                    DataSync(new SyncSnergyModel { SyncId = item.DiagramId, MasterDiagramId = item.MasterDiagramId, Unread = item.Unread });
                }
                // A finished target (IsEnd) maps to state 1, otherwise 0, the same mapping
                // SyncRelease uses for new charts.
                int status = target.IsEnd ? 1 : 0;
                if (ThinkingMapServiceProxy.Instance.UpdateFileState(localExistVersionId, status))
                {
                    needUpdate = true;
                }
                ThinkingMapRelease local = maps.FirstOrDefault();
                // The first local release is a sample of the stored master name. A rename happens
                // only when some release exists and its MasterName differs from the server name.
                if (local != null && local.MasterName != target.Name)
                {
                    if (ThinkingMapServiceProxy.Instance.ReNameChartByMasterDiagramId(target.TargetId, target.Name))
                    {
                        needUpdate = true;
                    }
                }
                List<FileInfoDTO> fileInfos = new List<FileInfoDTO>();
                // Without current files, fileInfos stays empty and is still passed to
                // UpdateTargetAttachFiles below.
                if (target?.CurrentFileDtos?.Count > 0)
                {
                    List<string> fileIds = target?.CurrentFileDtos?.Select(a => a.CloudFileId)?.ToList();
                    // A null result from GetFileInfo leaves fileInfos empty, the same as having no
                    // files.
                    List<BrainFileStorageDto> cloudFiles = GetFileInfo(fileIds);
                    if (cloudFiles != null)
                    {
                        foreach (var item in cloudFiles)
                        {

                            FileInfoDTO newFile = new FileInfoDTO();
                            {
                                newFile.MasterDiagramId = target.TargetId;
                                newFile.Name = item.FileName;
                                newFile.Md5 = item.MD5;
                                newFile.SHA1 = item.Hash;

                            }
                            fileInfos.Add(newFile);
                        }
                    }


                }
                // The attach-file list refresh is published only when the update reports a change,
                // with the target id as argument.
                if (ThinkingMapServiceProxy.Instance.UpdateTargetAttachFiles(target.TargetId, fileInfos))
                {
                    MessageEventBus.Instance.Publish(MessageTokens.RefreshTargetAttachFileList, null, new MessageEventArgs { Argument = target.TargetId });
                }
                // Only versions that are not yet stored locally are requested for download URLs.
                List<string> willDownLoadIds = target.versionDatas.Where(T => !localExistVersionId.Contains(T.VersionId)).Select(K => K.VersionId).ToList();
                List<VersionDownloadDto> urls = GetVersionDownload(willDownLoadIds);
                // With no URL list at all, every persisted download record for this target's
                // versions is deleted, including records for versions that are not local.
                if (urls == null)
                {
                    List<string> explicitKeys = new List<string>();
                    foreach (var item in target.versionDatas)
                    {
                        explicitKeys.Add(string.Format(item.VersionId + "_" + target.TargetId));
                    }
                    ThinkingMapServiceProxy.Instance.DeleteDownloadPersistence(explicitKeys);
                }
                else
                {
                    List<VersionData> curList = new List<VersionData>();
                    List<VersionDownloadDto> curDtos = new List<VersionDownloadDto>();
                    foreach (var version in target.versionDatas)
                    {
                        // A version that is already local no longer needs its pending record, so
                        // that record is deleted one key at a time.
                        if (localExistVersionId.Contains(version.VersionId))   //本地已存在
                        {
                            string explicitKey = string.Format(version.VersionId + "_" + target.TargetId);
                            ThinkingMapServiceProxy.Instance.DeleteDownloadPersistence(new List<string>() { explicitKey });
                            continue;
                        }
                        var downLoadUrl = urls.FirstOrDefault(t => t.versionId == version.VersionId);
                        // Versions with a missing entry or an empty OSSUrl are skipped without
                        // changes, so their persisted record, if any, stays in place.
                        if (downLoadUrl != null && !String.IsNullOrEmpty(downLoadUrl.OSSUrl))
                        {
                            curList.Add(version);
                            curDtos.Add(downLoadUrl);
                            // Queuing a download clears the flag. An earlier change in this pass
                            // then does not trigger the final refresh by itself; the background
                            // loop publishes RefreshSurveyArchiveListEvent after it syncs queued
                            // releases.
                            needUpdate = false;
                        }
                    }
                    List<DownloadPersistenceDto> dps = new List<DownloadPersistenceDto>();
                    foreach (var version in curList)
                    {
                        // First() cannot fail here, because curList and curDtos were filled
                        // together in the loop above.
                        var downLoadUrl = curDtos.First(t => t.versionId == version.VersionId);

                        #region 过期数据
                        // Each record expires OverTimeStamp after curDate. The next
                        // DownLoadReleases call reads these keys back through
                        // GetDeadLineDownloadData, so an unfinished download is retried for that
                        // target.
                        dps.Add(new DownloadPersistenceDto
                        {
                            Id = Guid.NewGuid().ToString(),
                            CreateTime = curDate,
                            Deadline = curDate.Add(OverTimeStamp),
                            DownloadUrl = downLoadUrl.OSSUrl,
                            ObjectKey = string.Format(version.VersionId + "_" + target.TargetId),
                            ObjectType = 0,
                            UserId = userId,
                        });
                        #endregion
                    }
                    // Records are saved before any download starts. The background loop deletes
                    // each record once its release has been synced.
                    ThinkingMapServiceProxy.Instance.AddOrUpdateDownloadPersistences(dps);
                    foreach (var version in curList)
                    {
                        var downLoadUrl = curDtos.First(t => t.versionId == version.VersionId);
                        // DownLoadVersion runs the fetch asynchronously through a callback, so
                        // this loop returns before the data arrives.
                        DownLoadVersion(downLoadUrl.OSSUrl, target, version);
                    }
                }
            }
            //UI刷新档案库
            if (needUpdate)
            {
                MessageEventBus.Instance.Publish(MessageTokens.RefreshSurveyArchiveListEvent, null, new MessageEventArgs());

            }

        }
        /// <summary>
        /// Starts one background task that runs for the life of the object. It empties
        /// waitSyncReleases, then blocks on ResetEvent until DownLoadVersion signals that more work
        /// was queued.
        /// </summary>
        private void BackgroudSyncRelease()
        {            
            Task.Factory.StartNew(() =>
            {
                do
                {
                    // chanage marks items processed since the last refresh event, so a final
                    // refresh is sent only for items not yet covered.
                    bool chanage = false;
                    int i = 0;
                   
                    while (waitSyncReleases.Count > 0)
                    {                        
                        chanage = true;
                        WaitSyncRelease release = waitSyncReleases.Dequeue();
                        // SyncRelease catches its own exceptions, so a failed release still has
                        // its persisted record deleted and the loop keeps going.
                        SyncRelease(release);
                        if (SystemContext.User != null && release!=null)
                        {
                            //同步完成后清除持久化的数据
                            string explicitKey = string.Format(release.Version.VersionId + "_" + release.Target.TargetId);
                            ThinkingMapServiceProxy.Instance.DeleteDownloadPersistence(new List<string>() { explicitKey });
                        }
                        // A refresh is published when i is 0, 10, 20 and so on, i.e. after items
                        // 1, 11, 21. With 3 items: refresh after item 1, then items 2 and 3 set
                        // chanage and cause the final refresh. With 1 item: only the refresh after
                        // it.
                        if ((i % 10) == 0)
                        {                          
                            chanage = false;
                            MessageEventBus.Instance.Publish(MessageTokens.RefreshSurveyArchiveListEvent, null, new MessageEventArgs());
                          
                        }
                        i++;

                        //打开目标源所有版本
                        if (JoinWaitDown.Contains(release.Version.VersionId))
                        {
                            // All entries for this version are removed, so the open request is
                            // published once for this version.
                            JoinWaitDown.RemoveAll(t => t == release.Version.VersionId);
                            MessageEventBus.Instance.Publish(MessageTokens.OpenSurveryArchive, null, new MessageEventArgs { Argument = release.Target.TargetId });
                        }


                    }
                    if (chanage)
                    {                        
                        MessageEventBus.Instance.Publish(MessageTokens.RefreshSurveyArchiveListEvent, null, new MessageEventArgs());
                        
                    }
                } while (ResetEvent.WaitOne()); //等待信号（队列中有未处理数据）
            });
        }

        /// <summary>
        /// 移除下载订阅完成的信息
        /// </summary>
        /// <param name="ids"></param>
        public void RemoveRelease(List<string> ids)
        {
            // Removes the current user from each version's entry in complete and drops entries
            // left empty. After that, DownLoadVersion will queue that version again for this user.
            // Ids that are not present are ignored.
            foreach (var item in ids)
            {
                if (complete.ContainsKey(item))
                {
                    complete[item].Remove(SystemContext.User.UserID);
                    if (complete[item].Count == 0)
                    {
                        complete.Remove(item);
                    }
                }
            }
        }

        /// <summary>
        /// 同步订阅的版本
        /// </summary>
        /// <param name="syncRelease"></param>
        private void SyncRelease(WaitSyncRelease syncRelease)
        {
            // All failures, including a null ThinkingChart or participants, are logged and not
            // thrown, so the background loop keeps running.
            try
            {
                if (syncRelease == null)
                {
                    return;
                }
                // The existing local chart for this target and user supplies IsTop and Password,
                // so they carry over to the new version's chart.
                ThinkingChartDto stateChart = ThinkingMapServiceProxy.Instance.GetChartBaseInfoByMasterChartid(syncRelease.Target.TargetId, SystemContext.User.UserID);

                ThinkingChartDto dto = new ThinkingChartDto();
                dto.Id = Guid.NewGuid().ToString();
                // The chart's DiagramId is the version id, which links it to the
                // ThinkingMapRelease written below.
                dto.DiagramId = syncRelease.Version.VersionId;
                dto.Name = syncRelease.Target.Name;
                dto.DiagramData = syncRelease.ThinkingChart.DiagramData;
                dto.Creatorid = syncRelease.Version.Creator;
                dto.Createtime = syncRelease.Version.CreateTime;
                dto.Modifytime = syncRelease.Version.ModifyTime;
                dto.Modifyerid = syncRelease.Version.Modifier;
                dto.State = syncRelease.Target.IsEnd ? 1 : 0;
                dto.Subject = syncRelease.ThinkingChart.Subject;
                dto.Thumbnail = syncRelease.ThinkingChart.Thumbnail;
                dto.HasSynergy = true;
                dto.BindUser = syncRelease.Target.Creator;
                dto.UserId = SystemContext.User.UserID;
                dto.IsRename = true;
                if (stateChart != null)
                {
                    dto.IsTop = stateChart.IsTop;
                    dto.Password = stateChart.Password;
                    // When the stored chart has no password, the first encryption record for this
                    // target is used. The query covers everything from DateTime.MinValue up to one
                    // second past now.
                    if (string.IsNullOrEmpty(dto.Password))
                    {
                        var datas = GetModifyDataEncryptionIds(DateTime.MinValue, DateTime.Now.AddSeconds(1)).Distinct().ToList();
                        if (datas != null && datas.Count > 0)
                        {
                            var curpass = datas.FirstOrDefault(t => t.TargetId == syncRelease.Target.TargetId);
                            if (curpass != null)
                            {
                                dto.Password = curpass.Password;
                            }
                        }
                    }
                }
                else
                {
                    // Without a stored chart, the password comes only from the encryption records,
                    // and IsTop keeps its default.
                    var datas = GetModifyDataEncryptionIds(DateTime.MinValue, DateTime.Now.AddSeconds(1)).Distinct().ToList();
                    if (datas != null && datas.Count > 0)
                    {
                        var curpass = datas.FirstOrDefault(t => t.TargetId == syncRelease.Target.TargetId);
                        if (curpass != null)
                        {
                            dto.Password = curpass.Password;
                        }
                    }
                }

                // 如果是发布还要判断自己是否下载同步过该版本
                if (syncRelease.Version.alreadyReceive || (syncRelease.Target.Creator == SystemContext.User.UserID && syncRelease.Version.Creator == SystemContext.User.UserID))
                {
                    dto.OpenTime = new DateTime(1911, 1, 1);
                }
                ThinkingMapServiceProxy.Instance.AddChart(dto);

                var release = new ThinkingMapRelease
                {
                    Id = Guid.NewGuid().ToString(),
                    DiagramId = syncRelease.Version.VersionId,
                    MasterDiagramId = syncRelease.Target.TargetId,
                    ReleaseUserId = syncRelease.Version.Creator,
                    CreateTime = syncRelease.Version.CreateTime,
                    IsMaster = syncRelease.Version.VersionEnum == 0,
                    Versions = syncRelease.Version.Name,
                    Unread = syncRelease.Target.participants.Count,
                    ParentDiagramId = syncRelease.Version.FromVersionID,
                    ParentReleaseId = syncRelease.Version.FromReleaseVersionID,
                    MasterName = syncRelease.Target.Name,
                    VersionName = syncRelease.Version.Name,
                    Remark = syncRelease.Version.VersionRemark,
                    UserId = SystemContext.User.UserID,

                };
                ThinkingMapServiceProxy.Instance.AddRelease(release);

                //发布中用户信息
                List<SynergyRoleDto> roleDtos = new List<SynergyRoleDto>();
                foreach (var item in syncRelease.Target.participants)
                {
                    // Each participant becomes a role row for the target, with authority cast to
                    // an int. The person is also passed to DataSync as a user model.
                    roleDtos.Add(new SynergyRoleDto { Id = Guid.NewGuid().ToString(), MasterDiagramId = syncRelease.Target.TargetId, Role = (int)item.authority, SynergyUserId = item.personId });

                    SyncUserModel syncModel = new SyncUserModel();
                    syncModel.SyncId = item.personId;
                    DataSync(syncModel);
                }
                // The role rows are written in one call after the loop, including when the list is
                // empty.
                ThinkingMapServiceProxy.Instance.SynchSynergyRole(roleDtos);


                #region 修复附件信息
                if (syncRelease.Version?.NodeFileDtos?.Count > 0)
                {
                    // Node files without a CloudFileId are dropped before the cloud lookup. When
                    // none remain, attachments are not updated.
                    List<string> fileIds = syncRelease.Version?.NodeFileDtos?.Where(a => !string.IsNullOrEmpty(a.CloudFileId))?.Select(a => a.CloudFileId)?.ToList();
                    if (fileIds?.Count > 0)
                    {
                        List<FileInfoDTO> fileInfos = new List<FileInfoDTO>();
                        List<BrainFileStorageDto> cloudFiles = GetFileInfo(fileIds);
                        if (cloudFiles != null)
                        {
                            foreach (var file in syncRelease.Version?.NodeFileDtos)
                            {
                                var existFile = cloudFiles != null ? cloudFiles.FirstOrDefault(a => a.Id == file.CloudFileId) : null;
                                if (existFile != null)
                                {

                                    FileInfoDTO fileInfo = ConvertToFileInfoDto(existFile, AttachFileSourceEnum.协同版本);
                                    // A client-side local file id is kept when present, so the
                                    // attachment keeps its local id; otherwise a new GUID is used.
                                    fileInfo.Id = string.IsNullOrEmpty(file.ClientLocalFileId) ? Guid.NewGuid().ToString() : file.ClientLocalFileId;
                                    fileInfo.NodeId = file.NodeId;
                                    fileInfo.MasterDiagramId = release.MasterDiagramId;
                                    fileInfo.DiagramId = release.DiagramId;
                                    fileInfo.UploadUserId = file.Creator;
                                    fileInfo.Uploadtime = file.CreateTime;
                                    fileInfos.Add(fileInfo);
                                }
                            }
                            // Only node files found in the cloud lookup are written. The call runs
                            // even when none matched, with an empty list.
                            ThinkingMapServiceProxy.Instance.UpdateReleaseAttachFiles(release.MasterDiagramId, release.DiagramId, fileInfos);
                        }
                    }
                }
                #endregion
                //完成下载
                SetVersionDownloadComplete(syncRelease.Version.VersionId);
                //桌面弹窗及提示

                if (!syncRelease.Version.alreadyDownload && SystemContext.User!=null&& !syncRelease.Version.IsCreateBySelf && syncRelease.Version.Creator != SystemContext.User.UserID && syncRelease.Version.Creator != SystemContext.MachineCode && !string.IsNullOrEmpty(syncRelease.Version.Creator))
                {
                    var user = (SyncUserModel)FindBySyncId(release.ReleaseUserId);
                    DesktopAlertArgs args = new DesktopAlertArgs
                    {
                        Version = release.VersionName,
                        ProjectName = release.MasterName,
                        MessageDate = release.CreateTime
                    };
                    // An unknown publisher means no alert at all. For a known one, the name is
                    // DisplayName, then NikeName, then AvatarName.
                    if (user != null)
                    {
                        if (!string.IsNullOrEmpty(user.DisplayName))
                        {
                            args.UserName = user.DisplayName;
                        }
                        else if (!string.IsNullOrEmpty(user.NikeName))
                        {
                            args.UserName = user.NikeName;
                        }
                        else
                        {
                            args.UserName = user.AvatarName;
                        }

                        args.Avatar = user.Avatar;
                        if (user != null)
                        {
                            args.Avatar = user.Avatar;
                        }
                        if (release.IsMaster)
                        {
                            args.ActionName = "发布了";
                        }
                        else
                        {
                            args.ActionName = "提交了";
                        }
                        args.DiagramId = release.DiagramId;
                        MessageEventArgs messageEventArgs = new MessageEventArgs
                        {

                            Argument = args
                        };
                        MessageEventBus.Instance.Publish(MessageTokens.VersionDownLoadedEvent, null, messageEventArgs);
                    }
                }
            }
            catch (Exception ex)
            {
                LogLocalFactory.LogError("SyncRelease", ex);
            }

        }



        /// <summary>
        /// 下载版本数据
        /// </summary>
        public void DownLoadVersion(string downLoadUrl, TargetData target, VersionData version)
        {
            // An empty URL queues nothing and sends no signal to the background loop.
            if (string.IsNullOrEmpty(downLoadUrl))
            {
                return;
            }
            WebApiClient.DownBytes(downLoadUrl, null, (cannel, bytes, error) =>
            {
                // A cancelled or failed download is dropped here; only errors are logged. Its
                // persisted record stays, so a later DownLoadReleases retries it.
                if (cannel) { return; }
                if (error != null)
                {
                    LogLocalFactory.LogError("下载版本文件出错", error);
                    return;
                }
                try
                {
                    ThinkingChartSerializeDto dto = ThinkingMapServiceProxy.Instance.GetChartDeserializeByByte(bytes);
                    WaitSyncRelease releaseItem = new WaitSyncRelease();
                    releaseItem.Target = target;
                    releaseItem.Version = version;
                    releaseItem.ThinkingChart = dto;
                    List<string> completeUsers = new List<string>();
                    //版本下载完成
                    if (!complete.TryGetValue(version.VersionId, out completeUsers))
                    {
                        // When the version has no entry yet, it is queued once and recorded for
                        // the current user. The check below then finds the user and does not queue
                        // it a second time.
                        waitSyncReleases.Enqueue(releaseItem);
                        completeUsers = new List<string> { SystemContext.User.UserID };
                        complete.Add(version.VersionId, completeUsers);

                    }
                    // When another user already recorded this version, it is queued again for the
                    // current user. When the current user is already listed, nothing is queued.
                    if (!completeUsers.Contains(SystemContext.User.UserID))
                    {
                        waitSyncReleases.Enqueue(releaseItem);
                        completeUsers.Add(SystemContext.User.UserID);
                    }
                    // The signal is sent even when nothing was queued; the loop then finds an
                    // empty queue and waits again.
                    ResetEvent.Set(); //发出信号（队列中有未处理数据）           
                }
                catch (Exception ex)
                {
                    LogLocalFactory.LogError("DownBytes", ex);
                    return;
                }
            });
        }

        /// <summary>
        /// 获取远程项目角色数据
        /// </summary>
        public Dictionary<string, ISyncModelBase> FindMasterRoleDataByMasterId(string masterId)
        {
            // Blank ids and unknown masters both return null. For a known master, the stored inner
            // dictionary itself is returned, so changes made by the caller change the cache.
            if (string.IsNullOrWhiteSpace(masterId))
            {
                return null;
            }
            Dictionary<string, ISyncModelBase> datas;
            if (dictMasterRole.TryGetValue(masterId, out datas))
            {
                return datas;
            }
            return null;
        }

        /// <summary>
        /// Adds role data under a master id, keyed by the model's SyncId. When that SyncId is
        /// already present, the first entry is kept and the new model is ignored.
        /// </summary>
        public void MasterRoleDataSyne(string masterId, ISyncModelBase modelBase)
        {
            if (string.IsNullOrEmpty(masterId) || modelBase == null)
            {
                return;
            }
            Dictionary<string, ISyncModelBase> dics;
            if (dictMasterRole.TryGetValue(masterId, out dics))
            {
                if (!dics.ContainsKey(modelBase.SyncId))
                {
                    dics.Add(modelBase.SyncId, modelBase);
                }
            }
            else
            {
                Dictionary<string, ISyncModelBase> dics2 = new Dictionary<string, ISyncModelBase>();
                dics2.Add(modelBase.SyncId, modelBase);
                // The new inner dictionary holds only this model. TryAdd does not replace an entry
                // that already exists for the master id.
                dictMasterRole.TryAdd(masterId, dics2);
            }
        }

        public void ClearMasterRoleData()
        {
            dictMasterRole.Clear();
        }

        /// <summary>
        /// Drops all role data for one master. Blank ids and unknown masters are ignored.
        /// </summary>
        public void RemveMasterRoleData(string masterId)
        {
            if (string.IsNullOrWhiteSpace(masterId))
            {
                return;
            }
            Dictionary<string, ISyncModelBase> datas;
            dictMasterRole.TryRemove(masterId, out datas);
        }
        /// <summary>
        /// Removes one entry from a master's role data, looked up by userId, i.e. the SyncId used
        /// when adding. Blank or unknown master ids are ignored.
        /// </summary>
        public void RemveMasterRoleData(string masterId, string userId)
        {
            Dictionary<string, ISyncModelBase> datas;
            if (!string.IsNullOrWhiteSpace(masterId) && dictMasterRole.TryGetValue(masterId, out datas))
            {
                if (datas.ContainsKey(userId))
                {
                    datas.Remove(userId);
                }
            }
        }
        /// <summary>
        /// Records the target authorization sync time. msgConsumeEvent is waited on first and set
        /// again in finally, even on the early return or an exception.
        /// </summary>
        public void SetTargetAuthSnycDateTime(DateTime TargetAuthSnycDateTime, string userId, bool selfChange)
        {
            try
            {
                msgConsumeEvent.WaitOne();
                // A self-made change only records its own time; it is neither saved nor compared.
                if (selfChange)
                {
                    TargetAuthSnycSelfDateTime = TargetAuthSnycDateTime;
                    return;
                }
                this.TargetAuthSnycDateTime = TargetAuthSnycDateTime;
                // The self time is cleared once the incoming time reaches it. E.g. self 10:05 with
                // incoming 10:03 is kept; with incoming 10:06 it becomes null.
                if (TargetAuthSnycSelfDateTime != null)
                {
                    if (TargetAuthSnycSelfDateTime <= TargetAuthSnycDateTime)
                    {
                        TargetAuthSnycSelfDateTime = null;
                    }
                }
                // Only the non-self time is saved locally.
                ThinkingMapServiceProxy.Instance.UpdateMasterAuthSnycTime(TargetAuthSnycDateTime);
            }
            finally
            {
                msgConsumeEvent.Set();
            }
        }
    }
}
