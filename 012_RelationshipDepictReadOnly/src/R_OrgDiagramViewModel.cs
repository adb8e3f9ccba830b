/*
 * Handles attachments and declares the commands of a read-only org-chart diagram view model built
 * on Telerik diagram types. An attachment is a file in the Files collection of a TextInfoModel,
 * which is held as the content of a diagram item. Some commands take the file alone; others take a
 * two-element array of the OrgTeamViewModel item and the file. Adding and removing run as undoable
 * delegate commands through the undo/redo service, so undo restores the node's Files and HasFile
 * values. Nodes with a schedule also get a cloud upload and a schedule-change push. InitAttachFile
 * creates the commands and the delete-message subscription, so it must run before views bind them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows.Diagrams.Core;
using System.Windows;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Controls;
using System.Windows.Media;
using System.IO;
using RelationshipDepict.ReadOnly;
using EvroNix.DataSynchronization;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Common;
using EvroNix.Web.Contract.Dto;
using Miverio.IA.WebApiClient;
using EvroNix.Web.Contract;
using EvroNix.Windows;
using EvroNix.AttachFileManage;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Security;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using EvroNix.Schedules.ReadOnly;

namespace RelationshipDepict.ReadOnly
{
    [RegisterViewModelUrl(typeof(R_OrgDiagramView), "ThinkingMap/R_OrgDiagramViewModel", false)]
    public partial class R_OrgDiagramViewModel : HViewModelBase
    {
        private const string NODETEXT_DATAFORMAT = "Node";
        private DiagramGraphSource _diagramSource;
        private Telerik.Windows.Diagrams.Core.TreeLayoutSettings currentLayoutSetting;
        private Font _FontSource;
        private Appearance _AppearanceSource;
        private LineStyles _LineStylesSource;
        private Outline _OutlineSource;
        private DiagramStyle _DiagramStyleSource;
        private DataEnum _StyleDataEnum;
        public ThinkingChartDto chartDto;

        private bool _HasSelect;

        /// <summary>
        /// 导出最大子节点数,
        /// </summary>
        private const int NodeNumber = 80;
        private bool isSelected;

        private bool hasChangedToRelease;
        private string tabHead;
        private string releaseDateTime;
        public string _subjectNameAndTabHead;

        #region 附件相关
        /// <summary>
        /// 打开附件命令
        /// </summary>
        public ICommand OpenAttachFileCommand { get; set; }

        /// <summary>
        /// 移除附件命令
        /// </summary>
        public ICommand RemoveAttachFileCommand { get; set; }

        /// <summary>
        /// 附件传输命令
        /// </summary>
        public ICommand StopLoadCommand { get; set; }

        /// <summary>
        /// 附件加载失败后命令
        /// </summary>
        public ICommand LoadFailCommand { get; set; }

        /// <summary>
        /// 初始化附件信息
        /// </summary>
        private void InitAttachFile()
        {
            // Each command wraps one private handler below. The handler casts the raw parameter
            // itself and returns early when it has the wrong shape.
            OpenAttachFileCommand = new HCommand(OpenAttachFileCommandExecute);
            RemoveAttachFileCommand = new HCommand(RemoveAttachFileCommandExecute);
            StopLoadCommand = new HCommand(StopLoadCommandExecute);
            LoadFailCommand = new HCommand(LoadFailCommandExecute);

            // Messages on this token carry the removed file as their Argument. The handler below
            // finds the node that holds a file with the same Id and drops that file from it.
            MessageEventBus.Instance.Subscribe(MessageTokens.DeleteAttachFileEvent, DeleteAttachFileEvent);
        }

        /// <summary>
        /// 删除附件事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void DeleteAttachFileEvent(object sender, MessageEventArgs args)
        {
            try
            {
                object context = args.Argument;
                AttachFileInfoModel file = context as AttachFileInfoModel;
                if (file != null)
                {
                    // Only the first item whose TextInfoModel content holds a file with a matching
                    // Id is updated. Matching is by Id, not by reference.
                    var node = DiagramSource.InternalItems
                        .FirstOrDefault(x => x.Content is TextInfoModel content && content.Files != null && content.Files.Any(d => d.Id == file.Id))?.Content as TextInfoModel;
                    if (node != null)
                    {
                        // The node's own instance is looked up again by Id because the message
                        // argument can be a different object. OpenAttachFileCommandExecute, for
                        // example, publishes file.Clone() on the add token.
                        var files = node.Files.FirstOrDefault(a => a.Id == file.Id);
                        node.Files.Remove(files);
                        if (node.HasSchedule)
                        {
                            // Nodes linked to a schedule push an UpdateScheduleName change after
                            // the removal, the same change RemoveAttachFileCommandExecute pushes.
                            PushScheduleChanged(node, ScheduleOperateEnum.UpdateScheduleName);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Failures here are only logged. The command handlers below show theirs to the
                // user through ExceptionHelper.Show.
                ExceptionHelper.CatchAndLog(ex);
            }
        }

        /// <summary>
        /// 停止加载命令
        /// </summary>
        /// <param name="obj"></param>
        private void StopLoadCommandExecute(object obj)
        {
            try
            {
                Array array = obj as Array;
                // The parameter must be an array of exactly two elements, the diagram item first
                // and the file second. Any other shape is ignored.
                if (array == null || array.Length != 2)
                {
                    return;
                }
                OrgTeamViewModel org = array.GetValue(0) as OrgTeamViewModel;
                FileInfoModel file = array.GetValue(1) as FileInfoModel;
                // Both casts must succeed and the item's content must be a TextInfoModel;
                // otherwise nothing happens.
                if (org?.Content is TextInfoModel node && file != null)
                {
                    bool isLoad = false;
                    switch (file.FileLoadState)
                    {
                        // Cancelling an upload discards the attachment completely. The transfer is
                        // stopped and the file is detached from the node. DeleteFile then removes
                        // it from the service, the cloud and the local cache, and the delete
                        // message is published so other holders drop it as well.
                        case FileLoadStates.Uploading:
                            AttachFileManage.Instance.CancelUpLoad(file.FilePath);
                            node.Files.Remove(file);
                            DeleteFile(file);
                            MessageEventBus.Instance.Publish(MessageTokens.DeleteAttachFileEvent, this, new MessageEventArgs { Argument = file });
                            MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent,
                                new LightMessageArgs { Message = "已取消上传附件", MessageImage = MessageImages.Information },
                                new MessageEventArgs());
                            isLoad = true;
                            break;
                        case FileLoadStates.Downloading:
                            // Cancelling a download keeps the attachment on the item. Only the
                            // transfer stops and the file's event handlers are detached. The file
                            // then goes back to None, so it can be opened or downloaded again.
                            AttachFileManage.Instance.CancleDownLoad(file.FilePath, file.CloudFileId);
                            file.RemoveEvents();
                            MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent,
                                new LightMessageArgs { Message = "已取消下载", MessageImage = MessageImages.Information },
                                new MessageEventArgs());
                            isLoad = true;
                            break;
                        // Finished, failed and idle files are left as they are, and their state is
                        // not reset.
                        default:
                            break;
                    }
                    // Only a cancelled upload or download resets the file to None.
                    if (isLoad)
                    {
                        file.FileLoaded(FileLoadStates.None);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex);
            }
        }

        /// <summary>
        /// 附件加载失败执行命令
        /// </summary>
        /// <param name="obj"></param>
        private void LoadFailCommandExecute(object obj)
        {
            try
            {
                // The file's current FileLoadState decides the recovery step. A parameter that is
                // not a FileInfoModel is ignored.
                FileInfoModel file = obj as FileInfoModel;
                if (file != null)
                {
                    switch (file.FileLoadState)
                    {

                        // A failed upload is cleared back to None. The file stays attached to its
                        // node.
                        case FileLoadStates.UploadFail:
                            file.FileLoaded(FileLoadStates.None);
                            break;
                        // Transfers still running and idle files are left unchanged.
                        case FileLoadStates.Uploading:
                        case FileLoadStates.Downloading:
                        case FileLoadStates.None:
                            break;
                        case FileLoadStates.OpenFail:
                            // After a failed open, the local copy is deleted. The next
                            // OpenAttachFileCommandExecute then finds no local file and, when
                            // CloudFileId and FilePath are both set, starts a fresh download
                            // instead of opening the same file again.
                            File.Delete(file.FilePath);
                            file.FileLoaded(FileLoadStates.None);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }

        /// <summary>
        /// 删除云端和数据库附件
        /// </summary>
        /// <param name="file"></param>
        private void DeleteFile(AttachFileInfoModel file)
        {
            // The three removals run in order: service record by Id, cloud copy under
            // MasterDiagramId and CloudFileId, then the local file. They share one try block, so
            // an exception in an earlier step skips the later ones and is only logged.
            try
            {
                ((IAttachFileService)AttachFileServiceProxy.Instance).DeleteAttachFile(file.Id);
                AttachFileManage.Instance.DeleteFileFromCould(file.MasterDiagramId, file.CloudFileId);
                AttachFileManage.Instance.DeleteFile(file.FilePath);
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }

        /// <summary>
        /// 移除附件
        /// </summary>
        /// <param name="obj"></param>
        private void RemoveAttachFileCommandExecute(object obj)
        {
            try
            {
                // The user is asked before anything else. Any result other than true, including
                // null when the dialog is closed, aborts before the parameter is inspected.
                var result = VTAMessageBox.ShowConfirm("是否移除附件？", EvroNix.Windows.DialogInfoTypes.Question, "是", "否");
                if (result != true)
                {
                    return;
                }
                // Unlike StopLoadCommandExecute, this handler requires an object[] of length two,
                // not any Array.
                var values = obj as object[];
                if (values == null || values.Count() != 2) { return; }
                var org = values[0] as OrgTeamViewModel;
                var file = values[1] as FileInfoModel;
                if (org == null || file == null) { return; }
                TextInfoModel node = org.Content as TextInfoModel;
                if (node == null) { return; }
                // The execute delegate removes the file and clears HasFile once the list is empty.
                // The undo delegate adds it back and sets HasFile again. UpdateNodeAttachFileState
                // is called with true on removal and false on undo, so the attachment manager's
                // record follows the node.
                UndoableDelegateCommand command = new UndoableDelegateCommand(UpdateItem,
                    r =>
                    {
                        node.Files?.Remove(file);
                        if (node.Files.Count == 0)
                        {
                            node.HasFile = false;
                        }
                        if (node.HasSchedule)
                        {
                            PushScheduleChanged(node, ScheduleOperateEnum.UpdateScheduleName);
                        }
                        AttachFileManage.Instance.UpdateNodeAttachFileState(file, true);
                    },
                    u =>
                    {
                        node.Files.Add(file);
                        node.HasFile = true;
                        if (node.HasSchedule)
                        {
                            // Undo pushes AddSchedule, while the removal pushes
                            // UpdateScheduleName.
                            PushScheduleChanged(node, ScheduleOperateEnum.AddSchedule);
                        }

                        //复原
                        AttachFileManage.Instance.UpdateNodeAttachFileState(file, false);
                    });
                // The Telerik undo/redo service runs the execute delegate at once and records the
                // command under the UpdateItem name for undo.
                GetUndoRedoService.ExecuteCommand(command);
                // A tracking event with fixed module, event and operation labels is published
                // after the command has run.
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs { Argument = new HCommandTracking() { ModuleType = ("目标愿景"), EventOpera = ("附件"), OperaType = ("移除附件") } });
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex);
            }
        }

        /// <summary>
        /// 打开附件
        /// </summary>
        /// <param name="obj"></param>
        private void OpenAttachFileCommandExecute(object obj)
        {
            try
            {
                // There are three routes. The first is for a file with both a cloud id and a local
                // path. The second is for a file with a cloud id but no path. The third is for a
                // local-only file, handled by the checks at the end.
                var file = obj as FileInfoModel;
                if (file == null) { return; }
                if (!string.IsNullOrEmpty(file.CloudFileId) && !string.IsNullOrEmpty(file.FilePath))
                {
                    // When the cached copy is missing, a clone is announced on AddAttachFileEvent
                    // and a download starts. The method returns without opening, so the user opens
                    // the file again once it has arrived. When the copy exists, control falls
                    // through to the final checks and opens it.
                    if (!File.Exists(file.FilePath))
                    {
                        MessageEventBus.Instance.Publish(MessageTokens.AddAttachFileEvent, this, new MessageEventArgs { Argument = file.Clone() });
                        AttachFileManage.Instance.DownloadFile(file.FilePath, file.CloudFileId);
                        return;
                    }
                }
                else if (!string.IsNullOrEmpty(file.CloudFileId) && string.IsNullOrEmpty(file.FilePath))//导入过来的
                {
                    // The stored record is fetched by Id to learn whether a local path was already
                    // assigned earlier.
                    var res = AttachFileManage.Instance.GetAttachFilesByIds(new List<string>() { file.Id })?.FirstOrDefault();
                    if (string.IsNullOrEmpty(res?.FilePath))
                    {
                        // Without a stored path, a free name in the cache folder is built from
                        // Name plus Extension, assigned to the file and downloaded.
                        var path = GetLocalFileName(file.Name + file.Extension, file.Extension);
                        file.FilePath = path;
                        MessageEventBus.Instance.Publish(MessageTokens.AddAttachFileEvent, this, new MessageEventArgs { Argument = file.Clone() });
                        AttachFileManage.Instance.DownloadFile(file.FilePath, file.CloudFileId);
                    }
                    else
                    {
                        // With a stored path, that path is reused and opened only if the file
                        // exists there. No message is shown when it does not.
                        file.FilePath = res.FilePath;
                        if (File.Exists(file.FilePath))
                        {
                            AttachFileManage.Instance.OpenFile(file.FilePath);
                        }
                    }
                    // On both branches the record is saved with the path it now has. A later open
                    // therefore takes the first route.
                    AttachFileManage.Instance.UpdateAttachFile(file);
                    return;
                }

                // For local-only files, an empty path and a path whose file is gone show different
                // warnings.
                if (string.IsNullOrEmpty(file.FilePath))
                {
                    VTAMessageBox.ShowInfo("文件不存在！", EvroNix.Windows.DialogInfoTypes.Warning);
                    return;
                }
                if (!File.Exists(file.FilePath))
                {
                    VTAMessageBox.ShowInfo("打开失败，文件已被移动或删除！", EvroNix.Windows.DialogInfoTypes.Warning);
                    return;
                }
                AttachFileManage.Instance.OpenFile(file.FilePath);
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "打开文件失败");
            }
        }

        /// <summary>
        /// 判断添加附件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CanAddAttachFileCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var diagram = (sender as OrgChartDiagram);
            DiagramGraphSource diagramSource = (diagram.DataContext as DiagramGraphSource);
            // Adding is allowed only with exactly one selected item whose content is a
            // TextInfoModel. The execute handler repeats the count check.
            if (diagramSource != null && diagramSource.SelectedItems.Count() == 1 && (diagramSource.SelectedItems.FirstOrDefault()?.Content is TextInfoModel))
            {
                e.CanExecute = true;
                return;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// 添加附件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void AddAttachFileCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            var diagram = (sender as OrgChartDiagram);
            DiagramGraphSource diagramSource = (diagram.DataContext as DiagramGraphSource);
            if (diagramSource != null && diagramSource.SelectedItems.Count() == 1)
            {
                var content = diagramSource.SelectedItems.FirstOrDefault()?.Content;
                if (content is TextInfoModel node)
                {
                    try
                    {
                        // Schedule-linked nodes refuse new attachments while the network is
                        // reported as disconnected.
                        if (node.HasSchedule && NetWorkDetection.IsNetDisconnected)
                        {
                            MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent, new Miverio.IA.Client.Common.LightMessageArgs { Message = "离线状态下，事项不允许上传附件" }, new MessageEventArgs());
                            return;
                        }
                        Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                        dialog.Filter = "文件|*.*";
                        if (dialog.ShowDialog() != true) { return; }

                        FileInfo fileInfo = new FileInfo(dialog.FileName);
                        if (fileInfo == null) { return; }
                        var size = 100;
                        // The size limit applies only to schedule-linked nodes: 100 * 1024 * 1024
                        // = 104,857,600 bytes. A 150 MB file is refused for a scheduled node but
                        // accepted for a plain one.
                        if (node.HasSchedule && fileInfo.Length > size * 1024 * 1024)
                        {
                            MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent, new LightMessageArgs { Message = $"文件大小超过{size}M限制，请选择较小的文件", }, new MessageEventArgs());
                            return;
                        }
                        // The extension is compared in lower case, so ".EXE" is refused as well.
                        if (fileInfo.Extension?.ToLower() == ".exe")
                        {
                            MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent, new LightMessageArgs { Message = $"不允许上传exe可执行文件！", }, new MessageEventArgs());
                            return;
                        }
                        // A free name in the cache folder is chosen first; a clash adds a "(n)"
                        // suffix, as GetLocalFileName shows.
                        var localFileName = GetLocalFileName(fileInfo.Name, fileInfo.Extension);
                        // The copy into the cache runs in the background, and the method waits
                        // for it before going on. The file record is built from the user's original
                        // file. Overwrite is false, but GetLocalFileName picked a path that did
                        // not exist when it was checked.
                        await Task.Run(() =>
                        {
                            File.Copy(dialog.FileName, localFileName, false);
                        });
                        // The record gets a new GUID as Id, the size and both hashes of the
                        // original file, and Source 0. Schedule-linked nodes switch it to Source 2
                        // and carry the node's ScheduleId.
                        var file = new FileInfoModel
                        {
                            Id = Guid.NewGuid().ToString(),
                            Name = Path.GetFileNameWithoutExtension(dialog.FileName),
                            FilePath = localFileName,
                            FileSize = fileInfo.Length,
                            MD5 = Md5Helper.GetFileMd5Hash(dialog.FileName),
                            SHA1 = HashCodeHelper.FileHashCode(dialog.FileName, HashCodeHelper.HashType.SHA1),
                            Source = 0,
                            Extension = fileInfo.Extension,
                            MasterDiagramId = MasterId,
                            DiagramId = this.SelectDiagramId,
                            NodeId = node.SyncId,
                            CreateTime = DateTime.Now,
                            CreateUserId = SystemContext.User?.UserID
                        };
                        if (node.HasSchedule)
                        {
                            file.ScheduleId = node.ScheduleId;
                            file.Source = 2;
                        }
                        // The record is registered and announced before the undoable command runs.
                        // Undo does not delete this registration; it only calls
                        // UpdateNodeAttachFileState with true.
                        AttachFileManage.Instance.AddAttachFile(file);
                        MessageEventBus.Instance.Publish(MessageTokens.AddAttachFileEvent, this, new MessageEventArgs { Argument = file.Clone() });
                        // The execute delegate is an async lambda passed as a plain delegate.
                        // ExecuteCommand therefore returns at its first await, and the cloud
                        // upload for scheduled nodes finishes later. AddSchedule is pushed only
                        // when the upload reports success. An upload exception is shown and
                        // counted as failure, and the file stays on the node.
                        UndoableDelegateCommand command = new UndoableDelegateCommand(UpdateItem,
                            async r =>
                            {
                                // Files may be null on a node that has never had an attachment, so
                                // the collection is created before the first Add.
                                if (node.Files == null)
                                {
                                    node.Files = new ObservableCollection<FileInfoModel>();
                                }
                                node.Files.Add(file);
                                node.HasFile = true;
                                if (node.HasSchedule)
                                {
                                    bool isSuccess;
                                    try
                                    {
                                        isSuccess = await UploadFileToCloudAsync(file, node);
                                    }
                                    catch (Exception ex)
                                    {
                                        ExceptionHelper.Show(ex, "上传附件失败!");
                                        isSuccess = false;
                                    }
                                    if (isSuccess)
                                    {
                                        PushScheduleChanged(node, ScheduleOperateEnum.AddSchedule);
                                    }
                                }
                            },
                            u =>
                            {
                                // Undo mirrors removal: the file is dropped, HasFile is cleared
                                // when none remain, and the manager state is set with true.
                                node.Files.Remove(file);
                                if (node.Files.Count == 0)
                                {
                                    node.HasFile = false;
                                }
                                AttachFileManage.Instance.UpdateNodeAttachFileState(file, true);
                                if (node.HasSchedule)
                                {
                                    PushScheduleChanged(node, ScheduleOperateEnum.UpdateScheduleName);
                                }
                            });
                        GetUndoRedoService.ExecuteCommand(command);
                        MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs { Argument = new HCommandTracking() { ModuleType = ("目标愿景"), EventOpera = ("附件"), OperaType = ("插入附件") } });
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.Show(ex, "插入附件失败!");
                    }
                    finally
                    {
                        // This finally block also runs after the early returns inside the try, so
                        // IsBusy is cleared on every path that reaches the try.
                        IsBusy = false;
                    }
                }
            }
        }

        /// <summary>
        /// 上传附件到云端
        /// </summary>
        /// <param name="file"></param>
        /// <param name="node"></param>
        private async Task<bool> UploadFileToCloudAsync(FileInfoModel file, TextInfoModel node)
        {
            // The upload runs on a thread-pool thread. Task.Run unwraps the async lambda, so the
            // returned task completes with the lambda's bool.
            return await Task.Run(async () =>
             {
                 var result = await AttachFileManage.Instance.UploadFileToOSS(file);
                 // A failed upload returns false and leaves the file without a CloudFileId.
                 if (result.IsSuccess)
                 {
                     // The storage record combines the local MD5 and SHA1 with the uploaded path
                     // and ETag; FilePathType is fixed at 2.
                     BrainFileStorageDto brainFileStorageDto = new BrainFileStorageDto
                     {
                         MD5 = file.MD5,
                         Hash = file.SHA1,
                         FileName = file.Name,
                         FilePath = result.OSSPath,
                         FilePathType = 2,
                         FileSize = file.FileSize,
                         OSSETag = result.ETag,
                         Extensions = file.Extension
                     };
                     var uploadFinishResultDto = AttachFileManage.Instance.SetUploadFinish(brainFileStorageDto);
                     // CloudFileId becomes null if SetUploadFinish returns null or its
                     // fileStorageDto is null. The record is then saved, its node state is set
                     // with false and a clone is announced, all from the background thread.
                     file.CloudFileId = uploadFinishResultDto?.fileStorageDto?.Id;
                     AttachFileManage.Instance.UpdateAttachFile(file);
                     AttachFileManage.Instance.UpdateNodeAttachFileState(file, false);
                     MessageEventBus.Instance.Publish(MessageTokens.AddAttachFileEvent, this, new MessageEventArgs { Argument = file.Clone() });
                     return true;
                 }
                 return false;
             });
        }

        /// <summary>
        /// 在缓存文件夹获取文件名
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="extension"></param>
        /// <returns></returns>
        private string GetLocalFileName(string fileName, string extension)
        {
            // The name is tried as given first. For "a.txt" with ".txt", an existing "a.txt" leads
            // to "a(1).txt", then "a(2).txt", and so on until a free name is found.
            var localFileName = Path.Combine(FileAndFolderConstants.LocalApplicationAttachFilesPath, fileName);
            int index = 0;
            while (File.Exists(localFileName))
            {
                index++;
                // Replace removes every occurrence of the extension text from the name, not only
                // the trailing one. With an empty extension, the suffix is appended after the
                // whole name.
                var baseName = string.IsNullOrEmpty(extension) ? fileName : fileName.Replace(extension, "");
                localFileName = Path.Combine(FileAndFolderConstants.LocalApplicationAttachFilesPath, baseName) + $"({index})" + extension;
            }

            // Existence is checked only at this moment. The caller copies with overwrite set to
            // false, so a file created at this path in the meantime makes the copy throw.
            return localFileName;
        }

        /// <summary>
        /// 获取全部附件
        /// </summary>
        public List<FileInfoModel> GetAllAttachFiles()
        {
            List<FileInfoModel> fileInfos = new List<FileInfoModel>();
            // Only nodes with HasFile set and no schedule are collected. An item without
            // TextInfoModel content is skipped, and a null InternalItems yields the empty list.
            var nodes = DiagramSource.InternalItems?.Where((a) =>
            {
                TextInfoModel node = a.Content as TextInfoModel;
                return node != null && node.HasFile && !node.HasSchedule;
            }).Select((a => a.Content as TextInfoModel));
            // Nodes flagged HasFile but with a null Files collection are skipped before
            // flattening.
            var nodesHasFile = nodes?.Where((a) => { return a.Files != null; });
            fileInfos = nodesHasFile?.SelectMany((a => a.Files)).ToList() ?? fileInfos;
            // Every returned file has IsVisible set to true on the node's own instances, not on
            // copies.
            fileInfos?.ForEach((a) => a.IsVisible = true);
            return fileInfos;
        }


        #endregion
        

        /// <summary>
        /// These routed commands are static and shared by all instances. Handlers such as
        /// SaveDiagramStyleCommandExecute find the view model through the command parameter.
        /// </summary>
        public static RoutedUICommand SaveCommand { get; set; }
        public static RoutedUICommand ExportCommand { get; set; }
        public static RoutedUICommand ExportPDFCommand { get; set; }
        public static RoutedUICommand UndoCommand { get; set; }
        public static RoutedUICommand RedoCommand { get; set; }
        public static RoutedCommand AddMainSubjectCommand { get; set; }
        public static RoutedCommand AddChildSubjectCommand { get; set; }
        public static RoutedCommand AddQuoteCommand { get; set; }
        public static RoutedCommand AddOutlineCommand { get; set; }
        public static RoutedCommand DuplicateCommand { get; set; }
        public static RoutedCommand HighlightCommand { get; set; }
        /// <summary>
        /// 保存样式命令
        /// </summary>
        public static RoutedCommand SaveDiagramStyleCommand { get; set; }

        private static void RegisterUICommand()
        {
            RegisterRoutedCommands();
        }
        /// <summary>
        /// 判断是否可以保存样式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void CanSaveDiagramStyleCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Saving the style is always allowed.
            e.CanExecute = true;
        }
        /// <summary>
        /// 保存样式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void SaveDiagramStyleCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            (e.Parameter as R_OrgDiagramViewModel).SaveDiagramStyle();
        }

        /// <summary>
        /// These strings name undoable commands and transactions for the undo/redo service.
        /// UpdateItem is the name the attachment add and remove commands above are recorded under.
        /// </summary>
        public const string HideItems = "Hide Items";
        public const string ShowItems = "Show Items";
        public const string UpdateItem = "Update Item";
        private const string DeleteObject = "Delete Object";
        private const string UpdateLink = "Update Link";
        private const string PasteItems = "Paste Items";
        private const string ExpandMembers = "Expand Members";
        private const string UpdateLineStyle = "Update LineStyle";
        private const string UpdateDisplayItem = "Update DisplayItem";
        private const string UpdateFonts = "Update Fonts";
        private const string UpdateAppearance = "Update Appearance";
        private const string UpdateLineStyles = "Update LineStyles";
        private const string UpdateDiagramStyles = "Update DiagramStyles";
        private const string ContainerCollapsed = "container collapsed";
        public const string DiagramLayout = "ThinkingMap Diagram Layout";
        private const string MoveItems = "Move Items";
        private const string AddNode = "Add Node";
        private const string AddOutlineNode = "AddOutline Node";
        private const string ChangeNode = "Change Node";
        private const string AddLink = "Add Link";
        private const string DeleteItems = "Delete Items";
        private const string TransactionScope = "TransactionScope";
        private const string DeleteLink = "Delete Link";
        public const string CreateOrUpdateTags = "CreateOrUpdate Tags";
        public bool HasUpdateThumbnail;
        private DiagramInfo _Info;

        private int index;
    }
}
