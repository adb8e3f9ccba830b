/*
 * A file record bound to the list, built from and turned back into a FileInfoDTO. It also tracks
 * transfer state and percentage progress, raising PropertyChanged for the bindings. While a
 * download runs, the model subscribes to that DownLoadFile's progress and completion events and
 * updates itself. It detaches when the download ends or when RemoveEvents is called.
 */
using System;
using System.ComponentModel;
using System.IO;
using Miverio.IA.WebApiClient.Model;
using RelationshipDepict.Dto;

namespace EvroNix.AttachFileManage
{
    /// <summary>
    /// 附件（列表与节点上显示的一项）。Name 不含扩展名，扩展名在 Extension。
    /// </summary>
    public class AttachFileInfoModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private FileLoadStates _FileLoadState;
        private double _Progress;
        private DownLoadFile downloader;

        public AttachFileInfoModel()
        {
        }

        /// <summary>
        /// 以传输数据对象，构造实体
        /// </summary>
        public AttachFileInfoModel(FileInfoDTO dto)
        {
            Id = dto.Id;
            Name = dto.Name;
            MD5 = dto.Md5;
            SHA1 = dto.SHA1;
            FileSize = dto.Size;
            FilePath = dto.FilePath;
            // Extension comes from FilePath, not from Name; a null path gives an empty extension,
            // and "C:\a\plan.docx" gives ".docx".
            Extension = Path.GetExtension(dto.FilePath ?? "");
            CloudFileId = dto.CloudFileId;
            MasterDiagramId = dto.MasterDiagramId;
            DiagramId = dto.DiagramId;
            NodeId = dto.NodeId;
            Source = dto.Source;
            CreateUserId = dto.UploadUserId;
            CreateTime = dto.Uploadtime;
            // ShowTime starts equal to the upload time; GetDto writes back neither ShowTime nor
            // ScheduleId.
            ShowTime = dto.Uploadtime;
            IsDeleted = dto.IsDeleted;
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public string Extension { get; set; }
        public string MD5 { get; set; }
        public string SHA1 { get; set; }
        public long FileSize { get; set; }
        public string FilePath { get; set; }
        public string CloudFileId { get; set; }
        public string MasterDiagramId { get; set; }
        public string DiagramId { get; set; }
        public string NodeId { get; set; }
        public string ScheduleId { get; set; }
        /// <summary>
        /// 0 本地添加，1 协同版本，2 事项附件；-999 为列表末尾的“添加”占位项
        /// </summary>
        public int Source { get; set; }
        public string CreateUserId { get; set; }
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 列表显示与按时间排序所用的时间
        /// </summary>
        public DateTime ShowTime { get; set; }
        /// <summary>
        /// 已从列表删除（进了回收站）或已从节点移除
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// 按类型排序所用：扩展名（小写、不含点）
        /// </summary>
        public string FileType => (Extension ?? "").TrimStart('.').ToLowerInvariant();

        public FileLoadStates FileLoadState
        {
            get { return _FileLoadState; }
            set { _FileLoadState = value; OnPropertyChanged(nameof(FileLoadState)); }
        }

        /// <summary>
        /// 传输进度（0-100）
        /// </summary>
        public double Progress
        {
            get { return _Progress; }
            set { _Progress = value; OnPropertyChanged(nameof(Progress)); }
        }

        /// <summary>
        /// Extension and FileType are not written either; the DTO rebuilds Extension from FilePath
        /// when read back.
        /// </summary>
        public FileInfoDTO GetDto()
        {
            return new FileInfoDTO
            {
                Id = Id,
                Name = Name,
                Md5 = MD5,
                SHA1 = SHA1,
                Size = FileSize,
                FilePath = FilePath,
                CloudFileId = CloudFileId,
                MasterDiagramId = MasterDiagramId,
                DiagramId = DiagramId,
                NodeId = NodeId,
                Source = Source,
                UploadUserId = CreateUserId,
                Uploadtime = CreateTime,
                IsDeleted = IsDeleted,
            };
        }

        /// <summary>
        /// 同类型的副本（消息里传递快照用），不带订阅者与下载器。
        /// </summary>
        public AttachFileInfoModel Clone()
        {
            // MemberwiseClone also copies the event's delegate field and the downloader reference.
            var copy = (AttachFileInfoModel)MemberwiseClone();
            // Without this, the copy would raise PropertyChanged to the original's subscribers.
            copy.PropertyChanged = null;
            // Without this, calling RemoveEvents on the copy would detach the original's download
            // handlers.
            copy.downloader = null;
            return copy;
        }

        /// <summary>
        /// 通知界面全部属性已变
        /// </summary>
        public void UiPropertyChanged()
        {
            // An empty property name tells WPF bindings that every property on the object has
            // changed.
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// 传输结束（或被取消），状态改为 state
        /// </summary>
        public void FileLoaded(FileLoadStates state)
        {
            FileLoadState = state;
            // Progress is 100 only for UploadSuccess; every other state, including Uploading and
            // Downloading, restarts it at 0.
            Progress = state == FileLoadStates.UploadSuccess ? 100 : 0;
            UiPropertyChanged();
        }

        /// <summary>
        /// 跟随下载器的进度
        /// </summary>
        internal void ListenTo(DownLoadFile download)
        {
            // Any earlier downloader is detached first, so a file follows only one download at a
            // time.
            RemoveEvents();
            downloader = download;
            download.FileDownloadProgressEvent += DownloadProgress;
            download.CompletedActionEvent += DownloadCompleted;
        }

        /// <summary>
        /// 不再跟随下载进度
        /// </summary>
        public void RemoveEvents()
        {
            if (downloader != null)
            {
                downloader.FileDownloadProgressEvent -= DownloadProgress;
                downloader.CompletedActionEvent -= DownloadCompleted;
                downloader = null;
            }
        }

        private void DownloadProgress(object sender, FileProgressArgs e)
        {
            // A zero or unknown total leaves Progress unchanged rather than dividing by zero; 512
            // of 2048 bytes gives 25.
            if (e.TotalBytes > 0)
            {
                Progress = e.TransferredBytes * 100.0 / e.TotalBytes;
            }
        }

        private void DownloadCompleted(object sender, FileProgressArgs e)
        {
            // The handlers are detached before the final state is set, so no further progress can
            // overwrite it.
            RemoveEvents();
            // A failed download becomes DownloadFail; any other finish state returns the file to
            // None, not to a success state.
            FileLoaded(e.FileFinishState == FileFinishStates.Fail ? FileLoadStates.DownloadFail : FileLoadStates.None);
        }

        protected void OnPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
    }
}
