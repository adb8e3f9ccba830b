/*
 * Uploads queued files one after another and keeps two bound lists. Each file leaves the uploading
 * list when its attempt ends, and the failed ones go to the failure list. That list can be opened
 * in a dialog that receives the same collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using EvroNix.Windows;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;

namespace EvroNix.AttachFileManage
{
    /// <summary>
    /// 上传中的附件：逐个上传到云端，失败的移到失败列表
    /// </summary>
    [RegisterViewModelUrl(typeof(UploadFileListView))]
    public class UploadFileListViewModel : HViewModelBase
    {
        private ObservableCollection<AttachFileInfoModel> _UploadingAttachFiles = new ObservableCollection<AttachFileInfoModel>();
        private ObservableCollection<AttachFileInfoModel> _FailAttachFiles = new ObservableCollection<AttachFileInfoModel>();

        public UploadFileListViewModel()
        {
            ShowFailFilesCommand = new HCommand(ShowFailFilesCommandExecute);
        }

        /// <summary>
        /// 打开上传失败列表（FailFileListViewModel，删除的行也从这里的列表去掉）
        /// </summary>
        public ICommand ShowFailFilesCommand { get; }

        public ObservableCollection<AttachFileInfoModel> UploadingAttachFiles
        {
            get { return _UploadingAttachFiles; }
            set { _UploadingAttachFiles = value; RaisePropertyChanged(); }
        }

        public ObservableCollection<AttachFileInfoModel> FailAttachFiles
        {
            get { return _FailAttachFiles; }
            set { _FailAttachFiles = value; RaisePropertyChanged(); }
        }

        private void ShowFailFilesCommandExecute(object obj)
        {
            // The dialog opens only when there are failures, and it is handed the collection
            // itself rather than a copy.
            if (FailAttachFiles?.Count > 0)
            {
                NavigationService.OpenWindow<DialogWindow>(new Uri("vta://FailFileListViewModel"), null, FailAttachFiles);
            }
        }

        /// <summary>
        /// 依次上传 UploadingAttachFiles 里尚未在传的附件
        /// </summary>
        public async void UploadFiles()
        {
            // ToList takes a snapshot, so removing files inside the loop doesn't disturb the
            // enumeration; files already uploading are skipped.
            foreach (var file in UploadingAttachFiles.Where(f => f.FileLoadState != FileLoadStates.Uploading).ToList())
            {
                // Each await finishes before the next upload starts, so files go up one at a time.
                bool isSuccess = await AttachFileManage.Instance.UploadFileToCloudAsync(file);
                // The file leaves the uploading list whether the upload succeeded or failed.
                UploadingAttachFiles.Remove(file);
                if (!isSuccess)
                {
                    // The setter is public and accepts null, so the failure list is rebuilt before
                    // adding to it.
                    if (FailAttachFiles == null)
                    {
                        FailAttachFiles = new ObservableCollection<AttachFileInfoModel>();
                    }
                    FailAttachFiles.Add(file);
                }
            }
        }
    }
}
