/*
 * Keeps the attachment list of one master diagram for display, sorted by time, size or type in
 * either direction. RefreshFileList sets the current diagram id and reloads the records from the
 * attachment service. Later adds, deletes and bus-driven reloads are tied to that id. Commands add
 * picked files, delete, open, download or stop transfers through AttachFileManage. Bus messages
 * either add or replace a single item or trigger a full reload. Each sort builds a new collection
 * and assigns it through AttachFiles, so bindings see a replaced list rather than moved items.
 */
using Microsoft.Win32;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Interface;
using Miverio.IA.Infrastructure.Core;
using EvroNix.Windows;
using System.IO;

namespace EvroNix.AttachFileManage
{
    /// <summary>
    /// 附加文件管理
    /// </summary>
    [RegisterViewModelUrl(typeof(AttachFileList))]
    public class AttachFileListViewModel : HViewModelBase
    {
        #region ICommand

        public ICommand SortCommand { get; set; }

        public ICommand DeleteFileCommand { get; set; }

        public ICommand OpenFileCommand { get; set; }
        public ICommand OpenFolderCommand { get; set; }

        public ICommand DownFileCommand { get; set; }

        /// <summary>
        /// Stops an upload or download of the file passed as parameter; a stopped upload is also
        /// deleted and removed from the list.
        /// </summary>
        public ICommand StopLoadCommand { get; set; }

        /// <summary>
        /// Adds files returned by AttachFileManage.SelectFiles to the current diagram, skipping
        /// ones already listed.
        /// </summary>
        public ICommand AddFilesCommand { get; set; }
        #endregion

        #region Public properties
        /// <summary>
        /// 文件列表
        /// </summary>
        public ObservableCollection<AttachFileInfoModel> AttachFiles
        {
            get { return _AttachFiles; }
            set
            {
                _AttachFiles = value;
                OnPropertyChanged("AttachFiles");
            }
        }

        /// <summary>
        /// RefreshFileList writes this field directly without notification and relies on the
        /// following Sort to raise the change.
        /// </summary>
        private ObservableCollection<AttachFileInfoModel> _AttachFiles = new ObservableCollection<AttachFileInfoModel>();

        /// <summary>
        /// 排序是否为升序？
        /// </summary>
        public bool IsAsc
        {
            get
            {
                return _IsAsc;
            }
            set
            {
                _IsAsc = value;
                RaisePropertyChanged("IsAsc");
                // Changing the direction re-sorts at once with the current OrderBy key.
                Sort();
            }
        }

        private bool _IsAsc;
        /// <summary>
        /// Id of the diagram whose attachments are shown. Only RefreshFileList sets it. The bus
        /// handlers use it as a filter, new files take it as their owner, and the service delete is
        /// issued under it.
        /// </summary>
        private string currentMasterDiagramId = string.Empty;

        /// <summary>
        /// 排序方式
        /// </summary>
        private SortEnum OrderBy { get; set; }
        #endregion

        #region Construction
        public AttachFileListViewModel()
        {
            DeleteFileCommand = new HCommand(DeleteFileCommandExecute);
            OpenFileCommand = new HCommand(OpenFileCommandExecute);
            OpenFolderCommand = new HCommand(OpenFolderCommandExecute);
            DownFileCommand = new HCommand(DownFileCommandExecute);
            StopLoadCommand = new HCommand(StopLoadCommandExecute);
            SortCommand = new HCommand(SortCommandExecute);
            AddFilesCommand = new HCommand(AddFilesCommandExecute);

            // Subscriptions stay until Dispose removes them. The delete token is also published by
            // this class itself, so its own deletes come back here as a full reload.
            MessageEventBus.Instance.Subscribe(MessageTokens.AddAttachFileEvent, AddAttachFileEvent);
            MessageEventBus.Instance.Subscribe(MessageTokens.DeleteAttachFileEvent, DeleteAttachFileEvent);
            MessageEventBus.Instance.Subscribe(MessageTokens.ReleaseComplete, ReleaseCompleteRefresh);
            MessageEventBus.Instance.Subscribe(MessageTokens.RefreshTargetAttachFileList, RefreshTargetAttachFileList);
        }
        #endregion

        #region Private

        private void RefreshTargetAttachFileList(object sender, MessageEventArgs args)
        {
            // A missing argument becomes empty text and is ignored, so only a reload request for
            // the diagram currently shown is acted on.
            var masterDiagramId = args.Argument?.ToString() ?? "";
            if (!string.IsNullOrEmpty(masterDiagramId) && masterDiagramId == currentMasterDiagramId)
            {
                RefreshFileList(masterDiagramId);
            }
        }

        private void ReleaseCompleteRefresh(object sender, MessageEventArgs args)
        {
            // A release of another diagram, or an argument that is not a ThinkingMapRelease, is
            // ignored.
            ThinkingMapRelease release = args.Argument as ThinkingMapRelease;
            if (!string.IsNullOrEmpty(release?.MasterDiagramId))
            {
                if (release?.MasterDiagramId == currentMasterDiagramId)
                {
                    RefreshFileList(release?.MasterDiagramId);
                }
            }
        }
        /// <summary>
        /// 添加文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void AddAttachFileEvent(object sender, MessageEventArgs args)
        {
            var data = args.Argument;
            var newModel = data as AttachFileInfoModel;
            if (newModel != null)
            {

                // The query is deferred, so it is evaluated inside the UI-thread callback against
                // the list as it is then. A match means equal MD5, SHA1 and name, not the same
                // object.
                var oldModel = AttachFiles.Where(x => x.MD5 == newModel.MD5 && x.SHA1 == newModel.SHA1 && x.Name == newModel.Name);

                BeginInvokeOnUIThread(() =>
                {
                    newModel.UiPropertyChanged();
                    // New content is appended and re-sorted. Known content is replaced in place:
                    // an old entry at index 2 gives the new model index 2, and the order is kept
                    // without a sort.
                    if (oldModel.Count() == 0)
                    {
                        AttachFiles.Add(newModel);
                        Sort();
                    }
                    else
                    {
                        var oldFileModel = oldModel.FirstOrDefault();
                        // Carries the old entry's CloudFileId over when the incoming model has
                        // none, so re-adding known content does not drop it.
                        if (string.IsNullOrEmpty(newModel.CloudFileId))
                        {
                            newModel.CloudFileId = oldFileModel.CloudFileId;
                            newModel.UiPropertyChanged();
                        }
                        var index = AttachFiles.IndexOf(oldFileModel);
                        if (index != -1)
                        {
                            AttachFiles.Remove(oldFileModel);
                            AttachFiles.Insert(index, newModel);
                        }
                    }
                });


            }
        }
        private void DeleteAttachFileEvent(object sender, MessageEventArgs args)
        {
            // Ignores the argument and reloads the whole list for the current diagram from the
            // service.
            RefreshFileList(currentMasterDiagramId);
        }

        /// <summary>
        /// 排序方法命令
        /// </summary>
        /// <param name="obj"></param>
        private void SortCommandExecute(object obj)
        {
            // An unknown key leaves OrderBy as it was, but the list is still re-sorted.
            switch (obj.ToString())
            {
                case "Time": OrderBy = SortEnum.Time; break;
                case "Size": OrderBy = SortEnum.Size; break;
                case "Type": OrderBy = SortEnum.Type; break;
                default: break;
            }
            Sort();
        }

        /// <summary>
        /// 添加附件
        /// </summary>
        /// <param name="obj"></param>
        private void AddFilesCommandExecute(object obj)
        {
            var files = AttachFileManage.Instance.SelectFiles(false);
            // An empty selection returns before any sort. Each new file is stamped with the
            // current diagram id, with its creation time as display time, and registered with
            // AttachFileManage before being appended. The list is sorted once after the loop.
            if (files.Count <= 0)
                return;
            foreach (var file in files)
            {
                if (_AttachFiles.Any(a => a.MD5 == file.MD5 && a.SHA1 == file.SHA1 && a.Name == file.Name))
                {
                    continue;
                }
                file.MasterDiagramId = currentMasterDiagramId;
                file.Source = 0;
                file.ShowTime = file.CreateTime;
                file.UiPropertyChanged();
                AttachFileManage.Instance.AddAttachFile(file);
                this.AttachFiles.Add(file);
            }
            Sort();

        }
        /// <summary>
        /// 删除附件命令
        /// </summary>
        /// <param name="obj"></param>
        private void DeleteFileCommandExecute(object obj)
        {
            try
            {
                var file = obj as AttachFileInfoModel;
                if (file != null)
                {
                    // A file without a CloudFileId gets a physical delete, which includes its
                    // local file, right away. A file with one runs through
                    // NetConnectCommandHelper.Execute and is deleted only logically, so the local
                    // file stays.
                    if (string.IsNullOrEmpty(file.CloudFileId))
                    {
                        DeleteFile(file, false);
                        MessageEventBus.Instance.Publish(MessageTokens.DeleteAttachFileEvent, this, new MessageEventArgs() { Argument = file, Source = this });
                        // ByryingPoint publishes an HCommandTracking record describing the delete
                        // action.
                        MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null,
                            new MessageEventArgs()
                            {
                                Argument = new HCommandTracking()
                                {
                                    ModuleType = "目标愿景",
                                    EventOpera = "附件",
                                    OperaType = "删除附件"
                                }
                            });
                    }
                    else
                    {
                        NetConnectCommandHelper.Execute(s =>
                        {
                            DeleteFile(file, true);
                            MessageEventBus.Instance.Publish(MessageTokens.DeleteAttachFileEvent, this, new MessageEventArgs() { Argument = file, Source = this });
                            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null,
                                new MessageEventArgs()
                                {
                                    Argument = new HCommandTracking()
                                    {
                                        ModuleType = "目标愿景",
                                        EventOpera = "附件",
                                        OperaType = "删除附件"
                                    }
                                });
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure in the direct branch, from the service or from the file deletion, is
                // shown as an error dialog.
                ExceptionHelper.Show(ex, "删除文件失败");
            }
        }

        /// <summary>
        /// Removes the record through the attachment service under the current diagram id and
        /// deletes the local file only when isLogicalDelete is false. It then always calls
        /// DeleteFileFromCould with the file's own MasterDiagramId and CloudFileId, and removes the
        /// item from the bound list on the UI thread.
        /// </summary>
        private void DeleteFile(AttachFileInfoModel file, bool isLogicalDelete)
        {
            ((IAttachFileService)AttachFileServiceProxy.Instance).DeleteFileFromFileListManage(currentMasterDiagramId, file.GetDto(), isLogicalDelete);
            if (!isLogicalDelete)
            {
                AttachFileManage.Instance.DeleteFile(file.FilePath);
            }
            AttachFileManage.Instance.DeleteFileFromCould(file.MasterDiagramId, file.CloudFileId);
            BeginInvokeOnUIThread(() =>
            {
                AttachFiles.Remove(file);
            });
        }

        /// <summary>
        /// 打开文件命令
        /// </summary>
        /// <param name="obj"></param>
        private void OpenFileCommandExecute(object obj)
        {
            var file = obj as AttachFileInfoModel;
            if (file != null)
            {
                // An existing path is opened. A non-empty but missing path shows a warning, and an
                // empty path shows nothing. In both missing cases UiPropertyChanged refreshes the
                // item's bound state.
                if (File.Exists(file.FilePath))
                {
                    AttachFileManage.Instance.OpenFile(file.FilePath);
                }
                else
                {
                    if (!string.IsNullOrEmpty(file.FilePath))
                    {
                        VTAMessageBox.ShowInfo("打开失败，文件已被移动或删除！", DialogInfoTypes.警告);
                    }
                    file.UiPropertyChanged();
                }
            }
        }

        private void OpenFolderCommandExecute(object obj)
        {
            var file = obj as AttachFileInfoModel;
            if (file != null)
            {
                // Unlike opening a file, an empty path returns silently, and a missing file shows
                // a warning and stops before OpenDirectory.
                if (String.IsNullOrEmpty(file.FilePath))
                {
                    return;
                }
                if (!String.IsNullOrEmpty(file.FilePath) && !File.Exists(file.FilePath))
                {
                    VTAMessageBox.ShowInfo("打开失败，文件已被移动或删除！", DialogInfoTypes.警告);
                    return;
                }
                AttachFileManage.Instance.OpenDirectory(file.FilePath);
            }
        }

        /// <summary>
        /// 下载文件命令
        /// </summary>
        /// <param name="obj"></param>
        private void DownFileCommandExecute(object obj)
        {
            // Exceptions from starting the download are caught and discarded.
            try
            {
                var file = obj as AttachFileInfoModel;
                if (file != null)
                {
                    AttachFileManage.Instance.DownloadFile(file);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 停止上传或者下载
        /// </summary>
        /// <param name="obj"></param>
        private void StopLoadCommandExecute(object obj)
        {
            try
            {
                var file = obj as AttachFileInfoModel;
                if (file != null)
                {
                    // Uploading cancels the transfer, then deletes the record and local file as a
                    // direct delete does and announces the removal. Downloading cancels the
                    // transfer and detaches the model's event handlers. Every state, None
                    // included, is then reset to None.
                    switch (file.FileLoadState)
                    {
                        case FileLoadStates.Uploading:
                            AttachFileManage.Instance.CancelUpLoad(file.FilePath);
                            DeleteFile(file, false);
                            MessageEventBus.Instance.Publish(MessageTokens.DeleteAttachFileEvent, this, new MessageEventArgs() { Argument = file, Source = this });
                            break;
                        case FileLoadStates.Downloading:
                            AttachFileManage.Instance.CancleDownLoad(file.FilePath, file.CloudFileId);
                            file.RemoveEvents();
                            break;
                        case FileLoadStates.None:
                            break;
                        default:
                            break;
                    }
                    file.FileLoaded(FileLoadStates.None);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 刷新附件管理列表
        /// </summary>
        /// <param name="masterDiagramId"></param>
        public void RefreshFileList(string masterDiagramId)
        {

            try
            {
                // The id is stored before the empty check, so an empty id also clears the current
                // diagram and shows an empty list.
                currentMasterDiagramId = masterDiagramId;
                if (string.IsNullOrEmpty(currentMasterDiagramId))
                {
                    AttachFiles = new ObservableCollection<AttachFileInfoModel>();
                    return;
                }
                var files = ((IAttachFileService)AttachFileServiceProxy.Instance).GetAttachFilesByMasterId(masterDiagramId, false);
                // Ordering by CloudFileId descending before grouping by MD5, SHA1 and name keeps
                // the record with the greatest cloud id in each group. The default string
                // comparison puts null lowest, so records with ids null and "abc" for one file
                // keep "abc".
                var list = files == null ? null : files.OrderByDescending(a => a.CloudFileId).GroupBy(a => new { MD5 = a.Md5, SHA1 = a.SHA1, Name = a.Name }).Select(a => a.FirstOrDefault())?.ToList();
                var res = new List<AttachFileInfoModel>();
                foreach (var file in list)
                {
                    res.Add(new AttachFileInfoModel(file));
                }
                // Sort reads this unnotified field and assigns the ordered copy through
                // AttachFiles, which raises the change once.
                _AttachFiles = new ObservableCollection<AttachFileInfoModel>(res);

                Sort();
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex);
            }
        }

        /// <summary>
        /// 排序方法
        /// </summary>
        private void Sort()
        {
            // Works on a copy and replaces the collection. OrderBy and OrderByDescending are
            // stable, so equal keys keep their prior order. Sizes 10, 300, 50 become 10, 50, 300
            // ascending and 300, 50, 10 descending.
            List<AttachFileInfoModel> data = AttachFiles.ToList();
            if (IsAsc)
            {
                switch (OrderBy)
                {
                    case SortEnum.Time:
                        data = data.OrderBy(x => x.ShowTime).ToList();
                        break;
                    case SortEnum.Size:
                        data = data.OrderBy(x => x.FileSize).ToList();
                        break;
                    case SortEnum.Type:
                        data = data.OrderBy(x => x.FileType).ToList();
                        break;
                }
            }
            else
            {
                switch (OrderBy)
                {
                    case SortEnum.Time:
                        data = data.OrderByDescending(x => x.ShowTime).ToList();
                        break;
                    case SortEnum.Size:
                        data = data.OrderByDescending(x => x.FileSize).ToList();
                        break;
                    case SortEnum.Type:
                        data = data.OrderByDescending(x => x.FileType).ToList();
                        break;
                }
            }

            AttachFiles = new ObservableCollection<AttachFileInfoModel>(data);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Removes the four bus handlers added in the constructor, so a disposed view model no
            // longer reacts to attachment messages.
            MessageEventBus.Instance.UnSubscribe(MessageTokens.AddAttachFileEvent, AddAttachFileEvent);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.DeleteAttachFileEvent, DeleteAttachFileEvent);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.ReleaseComplete, ReleaseCompleteRefresh);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.RefreshTargetAttachFileList, RefreshTargetAttachFileList);
        }
        #endregion
    }
}
