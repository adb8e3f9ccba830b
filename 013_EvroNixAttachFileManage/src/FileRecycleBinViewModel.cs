/*
 * Backs the recycle-bin list: RefreshFileList loads the bin for a master diagram id, remembers
 * that id, fills in deleter display names and exposes the entries sorted by delete time. The
 * delete, recover and clear commands each run inside NetConnectCommandHelper.Execute and call
 * AttachFileManage on the server side. Each command changes RecycleFiles only after that call
 * returns true. The remembered id is shared state used by the delete and recover commands and by
 * the DeleteAttachFileEvent reload, so RefreshFileList must run before them. The constructor
 * subscribes to the message bus and Dispose unsubscribes.
 */
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using EvroNix.Web.Contract.Dto;
using System.Windows.Input;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using EvroNix.Windows;
using EvroNix.DataSynchronization;

namespace EvroNix.AttachFileManage
{
    /// <summary>
    /// 附件文件操作类
    /// </summary>
    [RegisterViewModelUrl(typeof(FileRecycleBinView))]
    public class FileRecycleBinViewModel : HViewModelBase
    {

        /// <summary>
        /// 构造函数，订阅类事件
        /// </summary>
        public FileRecycleBinViewModel()
        {
            DeleteFileCommand = new HCommand(DeleteFileCommandExecute);
            RecoverCommand = new HCommand(RecoverCommandExecute);
            ClearFilesCommand = new HCommand(ClearFilesCommandExecute);
            // The subscription is removed only in Dispose; until then each DeleteAttachFileEvent
            // reloads the list for the remembered id.
            MessageEventBus.Instance.Subscribe(MessageTokens.DeleteAttachFileEvent, DeleteAttachFileEvent);
        }
        public ICommand DeleteFileCommand { get; set; }
        public ICommand RecoverCommand { get; set; }
        public ICommand ClearFilesCommand { get; set; }

        private ObservableCollection<RecycleFileModel> _RecycleFiles = new ObservableCollection<RecycleFileModel>();
        /// <summary>
        /// 文件列表
        /// </summary>
        public ObservableCollection<RecycleFileModel> RecycleFiles
        {
            get { return _RecycleFiles; }
            set
            {
                _RecycleFiles = value;
                this.OnPropertyChanged("RecycleFiles");
            }
        }

        /// <summary>
        /// Empty until RefreshFileList sets it; the commands and the event handler pass it to the
        /// server calls, so they act on the last loaded diagram.
        /// </summary>
        private string currentMasterDiagramId = string.Empty;

        /// <summary>
        /// 其它地方删除文件后消息不更新回收站，需在此处重新刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void DeleteAttachFileEvent(object sender, MessageEventArgs args)
        {
            RefreshFileList(currentMasterDiagramId);
        }


        /// <summary>
        /// 清空回收站
        /// </summary>
        /// <param name="obj"></param>
        private void ClearFilesCommandExecute(object obj)
        {
            NetConnectCommandHelper.Execute((sender) =>
            {
                bool? result = VTAMessageBox.ShowConfirm("确认清空回收站？", DialogInfoTypes.确认, "确认", "取消", true);
                if (result != true)
                {
                    return;
                }
                // An empty or null list skips the server call and the usage event.
                if (RecycleFiles?.Count > 0)
                {
                    // All shown entries are cleared in one call by their recycle ids; on a false
                    // result the list stays as shown, but the usage event is still published.
                    if (AttachFileManage.Instance.ClearRecycleByRecycleIds(RecycleFiles.Select(a => a.RecycleId).ToList()))
                    {
                        RecycleFiles = new ObservableCollection<RecycleFileModel>();
                    }

                    MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new HCommandTracking() { ModuleType = "附件面板", EventOpera = "清空", OperaType = "清空回收站" } });//记录埋点
                }
            });
        }

        /// <summary>
        /// 删除回收站中文件
        /// </summary>
        /// <param name="obj"></param>
        private void DeleteFileCommandExecute(object obj)
        {
            try
            {
                NetConnectCommandHelper.Execute((sender) =>
                {
                    // Any parameter that is not a RecycleFileModel makes the command do nothing.
                    RecycleFileModel recycleFile = obj as RecycleFileModel;

                    if (recycleFile != null)
                    {
                        bool? result = VTAMessageBox.ShowConfirm("确认删除该文件？", DialogInfoTypes.确认, "确认", "取消", true);
                        if (result != true)
                        {
                            return;
                        }
                        // If the server refuses the removal, nothing is removed locally and no usage
                        // event is recorded.
                        if (!AttachFileManage.Instance.ClearRecycleByRecycleIds(new List<string>() { recycleFile.RecycleId }))
                        {
                            return;
                        }
                        // Once the bin entry is gone, the matching attachment record is looked up
                        // by cloud id and name and also removed from the file list manager for the
                        // current diagram.
                        FileInfoDTO fileInfo = AttachFileServiceProxy.Instance.GetAttachFileByCloudIdAndName(recycleFile.CloudFileId, recycleFile.Name);
                        if (fileInfo != null)
                        {
                            AttachFileServiceProxy.Instance.DeleteFileFromFileListManage(currentMasterDiagramId, fileInfo, false);
                        }
                        RecycleFiles.Remove(recycleFile);
                        MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new HCommandTracking() { ModuleType = "附件面板", EventOpera = "删除", OperaType = "删除回收站附件" } });//记录埋点
                    }
                });
            }
            catch(Exception ex)
            {
                ExceptionHelper.Show(ex, "删除文件失败");
            }
        }

        /// <summary>
        /// 从回收站中恢复附件
        /// </summary>
        /// <param name="obj"></param>
        private void RecoverCommandExecute(object obj)
        {
            try
            {
                NetConnectCommandHelper.Execute((sender) =>
                {
                    // The cast throws InvalidCastException for a non-null parameter of another
                    // type; a null parameter just returns.
                    RecycleFileModel recycleFile = (RecycleFileModel)obj;
                    if (recycleFile == null)
                    {
                        return;
                    }
                    // Recovery is requested for the current diagram with a single recycle id; a
                    // false result leaves the list unchanged.
                    if (!AttachFileManage.Instance.RecoveryTargetFile(currentMasterDiagramId, (sbyte)1, new List<string>() { recycleFile.RecycleId }))
                    {
                        return;
                    }
                    FileInfoDTO fileInfo = AttachFileServiceProxy.Instance.GetAttachFileByCloudIdAndName(recycleFile.CloudFileId, recycleFile.Name);
                    if (fileInfo != null)
                    {
                        // The local attachment entry is deleted and then added again from the
                        // fetched record, now tagged with the current diagram id.
                        fileInfo.MasterDiagramId = currentMasterDiagramId;
                        AttachFileManage.Instance.DeleteAttachFile(new AttachFileInfoModel(fileInfo));
                        AttachFileManage.Instance.AddAttachFile(new AttachFileInfoModel(fileInfo));
                    }
                    // The entry leaves the bin list even when no attachment record was found.
                    RecycleFiles.Remove(recycleFile);
                    MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new HCommandTracking() { ModuleType = "附件面板", EventOpera = "恢复", OperaType = "恢复附件" } });//记录埋点
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "恢复文件失败");
            }
        }


        /// <summary>
        /// 刷新回收站显示
        /// </summary>
        /// <param name="masterDiagramId">主脑图Id</param>
        public void RefreshFileList(String masterDiagramId)
        {
            try
            {
                currentMasterDiagramId = masterDiagramId;
                // If this throws, the error is shown and RecycleFiles keeps its old contents,
                // though currentMasterDiagramId already holds the new id.
                List<RecycleFileDto> recycleFiles = AttachFileManage.Instance.GetTargetFileRecycleList(masterDiagramId);
                List<RecycleFileModel> recycleFileModels = new List<RecycleFileModel>();
                foreach (var recycleFile in recycleFiles)
                {
                    RecycleFileModel recycleFileModel = new RecycleFileModel(recycleFile);
                    // Deleter is a sync id; when no user matches it, DeleterName keeps whatever
                    // RecycleFileModel set, and a match that is not a SyncUserModel makes the cast
                    // throw.
                    var deleter = (SyncUserModel)SynchManage.Instance.FindBySyncId(recycleFile.Deleter);
                    if (deleter != null)
                        recycleFileModel.DeleterName = deleter.DisplayName;
                    recycleFileModels.Add(recycleFileModel);
                }
                // A new collection is assigned rather than filled in place, so the setter raises
                // RecycleFiles and the bound list is rebuilt in ascending DeleteTime order.
                RecycleFiles = new ObservableCollection<RecycleFileModel>(recycleFileModels.OrderBy(x => x.DeleteTime));
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex);
            }
        }


        protected override void Dispose(bool disposing)
        {
            // Unsubscribing stops the bus from reloading this view model after disposal.
            base.Dispose(disposing);
            //取消事件订阅
            MessageEventBus.Instance.UnSubscribe(MessageTokens.DeleteAttachFileEvent, DeleteAttachFileEvent);
        }
    }
}
