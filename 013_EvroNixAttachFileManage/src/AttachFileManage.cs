/*
 * A single shared instance that coordinates attachment files. It keeps their local records through
 * the attachment service, copies chosen files into the cache folder under free names, and uploads
 * them to OSS with short-lived credentials fetched from the web API. It then registers each upload
 * with the cloud, downloads files back, and manages the cloud recycle bin. Two concurrent maps,
 * both keyed by local path, hold the transfers in progress so the cancel methods can find them.
 * Each entry leaves its map when its upload task ends or its download completes. Cloud calls
 * return null, false or an empty list when the user is not signed in.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EvroNix.DataSynchronization;
using EvroNix.Web.Contract;
using EvroNix.Web.Contract.Dto;
using Miverio.IA.Client.Common;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Security;
using Miverio.IA.WebApiClient;
using Miverio.IA.WebApiClient.Model;
using RelationshipDepict.Dto;

namespace EvroNix.AttachFileManage
{
    /// <summary>
    /// 附件管理：本地记录（IAttachFileService）、附件缓存文件夹、OSS 上传、云端下载与回收站。
    /// </summary>
    public class AttachFileManage
    {
        /// <summary>
        /// 事项附件的大小上限（MB），它们都要上传到云端
        /// </summary>
        private const int MaxUploadSize = 100;
        /// <summary>
        /// 目标（主脑图）的对象类型
        /// </summary>
        private const sbyte TargetObjectType = 1;

        /// <summary>
        /// Lazy&lt;T&gt; by default builds the instance once, even if several threads read Instance
        /// at the same time.
        /// </summary>
        private static readonly Lazy<AttachFileManage> _Instance = new Lazy<AttachFileManage>(() => new AttachFileManage());
        public static AttachFileManage Instance => _Instance.Value;

        /// <summary>
        /// 本地路径 -> 进行中的下载
        /// </summary>
        private readonly ConcurrentDictionary<string, DownLoadFile> downloads = new ConcurrentDictionary<string, DownLoadFile>();
        /// <summary>
        /// 本地路径 -> 进行中的上传及其 OSS 路径
        /// </summary>
        private readonly ConcurrentDictionary<string, Tuple<OSSManager, string>> uploads = new ConcurrentDictionary<string, Tuple<OSSManager, string>>();

        /// <summary>
        /// 一个附件上传结束（成功或失败）
        /// </summary>
        public event EventHandler<FileProgressArgs> FileUploadFinishEvent;

        /// <summary>
        /// The private constructor leaves Instance as the only way to get the manager.
        /// </summary>
        private AttachFileManage()
        {
        }

        #region 本地记录
        /// <summary>
        /// The attachment service is created from SystemContext.ProxyFactory on each call, so the
        /// factory must be set before any record method runs.
        /// </summary>
        public void AddAttachFile(AttachFileInfoModel file)
        {
            if (string.IsNullOrEmpty(file.Id))
            {
                file.Id = Guid.NewGuid().ToString();
            }
            // DateTime.MinValue is default(DateTime), so it marks a creation time that was never
            // set.
            if (file.CreateTime == DateTime.MinValue)
            {
                file.CreateTime = DateTime.Now;
            }
            // Adding always clears IsDeleted, even when the model came in marked deleted.
            file.IsDeleted = false;
            AttachFileServiceProxy.Instance.AddAttachFile(file.GetDto());
        }

        public void UpdateAttachFile(AttachFileInfoModel file)
        {
            AttachFileServiceProxy.Instance.UpdateAttachFile(file.GetDto());
        }

        public void DeleteAttachFile(AttachFileInfoModel file)
        {
            AttachFileServiceProxy.Instance.DeleteAttachFile(file.Id);
        }

        /// <summary>
        /// 附件从节点移除（true）或复原（false）：移除的不再出现在目标的附件列表
        /// </summary>
        public void UpdateNodeAttachFileState(AttachFileInfoModel file, bool isRemoved)
        {
            // The flag is saved first, so listeners reloading the target's list for this
            // MasterDiagramId see the new state.
            file.IsDeleted = isRemoved;
            UpdateAttachFile(file);
            MessageEventBus.Instance.Publish(MessageTokens.RefreshTargetAttachFileList, this, new MessageEventArgs { Argument = file.MasterDiagramId });
        }

        public List<FileInfoDTO> GetAttachFilesByIds(List<string> ids)
        {
            return AttachFileServiceProxy.Instance.GetAttachFilesByIds(ids);
        }
        #endregion

        #region 本地文件
        /// <summary>
        /// 选择附件，复制到附件缓存文件夹。forUpload：要上传到云端的（事项附件）限制大小。
        /// </summary>
        public List<AttachFileInfoModel> SelectFiles(bool forUpload)
        {
            var files = new List<AttachFileInfoModel>();
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "文件|*.*", Multiselect = true };
            // ShowDialog returns a nullable bool; Cancel or a closed dialog gives an empty list.
            if (dialog.ShowDialog() != true)
            {
                return files;
            }
            foreach (string fileName in dialog.FileNames)
            {
                var fileInfo = new FileInfo(fileName);
                // The check ignores case, so ".EXE" is rejected too; a rejected file is skipped
                // with a warning and the others are still processed.
                if (fileInfo.Extension?.ToLower() == ".exe")
                {
                    LightMessage("不允许上传exe可执行文件！");
                    continue;
                }
                // 100 * 1024 * 1024 = 104,857,600 bytes; the L suffix keeps the product in long
                // arithmetic, and the limit applies only when forUpload is true.
                if (forUpload && fileInfo.Length > MaxUploadSize * 1024L * 1024L)
                {
                    LightMessage($"文件大小超过{MaxUploadSize}M限制，请选择较小的文件");
                    continue;
                }
                files.Add(CopyToCache(fileInfo));
            }
            return files;
        }

        /// <summary>
        /// 把文件复制进附件缓存文件夹，得到它的附件
        /// </summary>
        private AttachFileInfoModel CopyToCache(FileInfo fileInfo)
        {
            string localFileName = GetLocalFileName(fileInfo.Name, fileInfo.Extension);
            // The overwrite flag is false; the name was just chosen as unused, so the copy goes to
            // a fresh path.
            File.Copy(fileInfo.FullName, localFileName, false);
            // Both hashes are taken from the cached copy, and MD5 later names the object in OSS.
            return new AttachFileInfoModel
            {
                Id = Guid.NewGuid().ToString(),
                Name = Path.GetFileNameWithoutExtension(fileInfo.Name),
                Extension = fileInfo.Extension,
                FilePath = localFileName,
                FileSize = fileInfo.Length,
                MD5 = Md5Helper.GetFileMd5Hash(localFileName),
                SHA1 = HashCodeHelper.FileHashCode(localFileName, HashCodeHelper.HashType.SHA1),
                CreateTime = DateTime.Now,
                ShowTime = DateTime.Now,
                CreateUserId = SystemContext.User?.UserID
            };
        }

        /// <summary>
        /// 缓存文件夹里未被占用的文件名：plan.docx、plan(1).docx、plan(2).docx ...
        /// </summary>
        private static string GetLocalFileName(string fileName, string extension)
        {
            // CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(FileAndFolderConstants.LocalApplicationAttachFilesPath);
            // For "plan.docx" with ".docx" the base is "plan"; the loop then tries "plan(1).docx",
            // "plan(2).docx" and so on until a name is free.
            string baseName = string.IsNullOrEmpty(extension) ? fileName : fileName.Substring(0, fileName.Length - extension.Length);
            string localFileName = Path.Combine(FileAndFolderConstants.LocalApplicationAttachFilesPath, fileName);
            for (int index = 1; File.Exists(localFileName); index++)
            {
                localFileName = Path.Combine(FileAndFolderConstants.LocalApplicationAttachFilesPath, baseName) + $"({index})" + extension;
            }
            return localFileName;
        }

        public void OpenFile(string filePath)
        {
            // Shell execution opens the file with the application registered for its type.
            Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
        }

        public void OpenDirectory(string filePath)
        {
            // The /select switch opens the folder with the file highlighted.
            Process.Start("explorer.exe", $"/select,\"{filePath}\"");
        }

        public void DeleteFile(string filePath)
        {
            // An empty or missing path is ignored without an error.
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }
        #endregion

        #region 上传
        /// <summary>
        /// 上传到 OSS（按内容摘要命名，已在的不再传）；本地文件不在时不传
        /// </summary>
        public Task<OssUploadResult> UploadFileToOSS(AttachFileInfoModel file)
        {
            // A missing local file returns a non-success result right away, without starting a
            // task.
            if (string.IsNullOrEmpty(file.FilePath) || !File.Exists(file.FilePath))
            {
                return Task.FromResult(new OssUploadResult());
            }
            return Task.Run(() =>
            {
                try
                {
                    // This resets progress to 0 and shows the uploading state before the
                    // credentials are fetched.
                    file.FileLoaded(FileLoadStates.Uploading);
                    // Fresh STS credentials are requested for each upload.
                    var sts = WebApiClient.Request<OssStsClientDto>(WebApiUrl.QueryOSSInfo, new Dictionary<string, object>(), Headers());
                    var oss = new OSSManager(sts.AccessKeyId, sts.AccessKeySecret, sts.SecurityToken, sts.EndPoint, sts.BucketName, sts.DeadlineTime);
                    // The object name is the content MD5 plus the extension under a per-user
                    // folder, so identical content maps to the same OSS path; without a user the
                    // folder is "anonymous".
                    string ossPath = oss.UpLoadDir(new List<string> { "attachfile", SystemContext.User?.UserID ?? "anonymous" }) + file.MD5 + file.Extension;
                    // The upload is registered under its local path so CancelUpLoad can stop it; a
                    // second upload of the same path replaces the entry.
                    uploads[file.FilePath] = Tuple.Create(oss, ossPath);
                    oss.FileUploadProgressEvent += (s, e) =>
                    {
                        if (e.TotalBytes > 0)
                        {
                            file.Progress = e.TransferredBytes * 100.0 / e.TotalBytes;
                        }
                    };
                    // StartUpload returns a tuple of ETag and OSS path, or null when the upload
                    // was stopped.
                    var uploaded = oss.StartUpload(file.FilePath, ossPath);
                    // null：上传被中断
                    return uploaded == null ? new OssUploadResult() : new OssUploadResult { IsSuccess = true, ETag = uploaded.Item1, OSSPath = uploaded.Item2 };
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex, "附件上传失败");
                    return new OssUploadResult();
                }
                finally
                {
                    // The entry is removed on success, failure, exception and cancel alike;
                    // TryRemove does nothing if CancelUpLoad already took it.
                    uploads.TryRemove(file.FilePath, out _);
                }
            });
        }

        /// <summary>
        /// 云端登记上传完成的文件
        /// </summary>
        public UploadFinishResultDto SetUploadFinish(BrainFileStorageDto dto)
        {
            // Returning null lets the caller's null-conditional chain treat this as a failed
            // registration.
            if (!SynchManage.IsSignedIn)
            {
                return null;
            }
            return WebApiClient.Post<UploadFinishResultDto>(WebApiUrl.SetUploadFinish, null, dto, Headers());
        }

        /// <summary>
        /// 上传到 OSS、在云端登记、把云端 Id 记到本地记录；结束时发出 FileUploadFinishEvent
        /// </summary>
        public async Task<bool> UploadFileToCloudAsync(AttachFileInfoModel file)
        {
            bool isSuccess = false;
            var ret = await UploadFileToOSS(file);
            if (ret.IsSuccess)
            {
                try
                {
                    var finish = SetUploadFinish(new BrainFileStorageDto
                    {
                        MD5 = file.MD5,
                        Hash = file.SHA1,
                        FileName = file.Name,
                        FilePath = ret.OSSPath,
                        FilePathType = 2,
                        FileSize = file.FileSize,
                        OSSETag = ret.ETag,
                        Extensions = file.Extension,
                        ClientCreateTime = file.CreateTime
                    });
                    // A missing response or inner DTO leaves CloudFileId null, which counts as
                    // failure.
                    file.CloudFileId = finish?.fileStorageDto?.Id;
                    isSuccess = !string.IsNullOrEmpty(file.CloudFileId);
                    if (isSuccess)
                    {
                        // The local record is updated only once a cloud id exists.
                        UpdateAttachFile(file);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex, "附件上传失败");
                }
            }
            // This sets Progress to 100 on success and to 0 on failure before listeners are told.
            file.FileLoaded(isSuccess ? FileLoadStates.UploadSuccess : FileLoadStates.UploadFail);
            // FileName carries the local file path, which is the same key the upload map uses.
            FileUploadFinishEvent?.Invoke(this, new FileProgressArgs
            {
                FileName = file.FilePath,
                FileFinishState = isSuccess ? FileFinishStates.Success : FileFinishStates.Fail
            });
            return isSuccess;
        }

        public void CancelUpLoad(string filePath)
        {
            // TryRemove both finds and unregisters the upload, so a second cancel or one for an
            // unknown path does nothing.
            if (!string.IsNullOrEmpty(filePath) && uploads.TryRemove(filePath, out var upload))
            {
                upload.Item1.StopUpload(upload.Item2);
            }
        }
        #endregion

        #region 下载
        /// <summary>
        /// 从云端下载到 filePath；listen 在下载开始前挂上，所以很快完成的下载也不会漏掉完成事件
        /// </summary>
        public DownLoadFile DownloadFile(string filePath, string cloudFileId, Action<DownLoadFile> listen = null)
        {
            // The target folder is created first, because the download writes straight to
            // filePath.
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            var download = new DownLoadFile();
            // The download is registered before it starts, so CancleDownLoad can reach it at once.
            downloads[filePath] = download;
            // This handler is added before the listener's, so the map entry is removed before the
            // listener's completion handlers run.
            download.CompletedActionEvent += (s, e) => downloads.TryRemove(filePath, out _);
            listen?.Invoke(download);
            download.DownloadFile(filePath, cloudFileId);
            return download;
        }

        /// <summary>
        /// 下载附件到缓存文件夹（没有本地路径时取一个），进度记在附件上；listen 同样在下载开始前挂上
        /// </summary>
        public DownLoadFile DownloadFile(AttachFileInfoModel file, Action<DownLoadFile> listen = null)
        {
            if (string.IsNullOrEmpty(file.FilePath))
            {
                // A record with no path gets a free cache name, such as "plan" plus ".docx", and
                // that path is saved so later opens can find the file.
                file.FilePath = GetLocalFileName(file.Name + file.Extension, file.Extension);
                UpdateAttachFile(file);
            }
            // The Downloading state also resets progress to 0 before the first progress event.
            file.FileLoaded(FileLoadStates.Downloading);
            return DownloadFile(file.FilePath, file.CloudFileId, download =>
            {
                // The model follows this download's progress and completion, then any extra
                // listener is attached.
                file.ListenTo(download);
                listen?.Invoke(download);
            });
        }

        /// <summary>
        /// 本地有就打开，没有就先下载、下载完成后打开
        /// </summary>
        public void DownloadAndOpenFile(AttachFileInfoModel file)
        {
            // A file already on disk is opened without touching the network.
            if (!string.IsNullOrEmpty(file.FilePath) && File.Exists(file.FilePath))
            {
                OpenFile(file.FilePath);
                return;
            }
            DownloadFile(file, download => download.CompletedActionEvent += (s, e) =>
            {
                // The file opens only after a successful download; a failed one is left in
                // DownloadFail by the model.
                if (e.FileFinishState == FileFinishStates.Success)
                {
                    OpenFile(file.FilePath);
                }
            });
        }

        public void CancleDownLoad(string filePath, string cloudFileId)
        {
            // The download is looked up by local path alone, and removing it here means its
            // completion handler later finds nothing.
            if (!string.IsNullOrEmpty(filePath) && downloads.TryRemove(filePath, out var download))
            {
                download.CancelDownLoadFile();
            }
        }
        #endregion

        #region 云端与回收站
        /// <summary>
        /// 从云端的目标附件里删除（进回收站）
        /// </summary>
        public bool DeleteFileFromCould(string masterDiagramId, string cloudFileId)
        {
            // Without a cloud id or a sign-in, no request is made.
            if (string.IsNullOrEmpty(cloudFileId) || !SynchManage.IsSignedIn)
            {
                return false;
            }
            return WebApiClient.Post<bool>(WebApiUrl.FileDelete, TargetParameters(masterDiagramId, new Dictionary<string, object> { { "fileId", cloudFileId } }), null, Headers());
        }

        public List<RecycleFileDto> GetTargetFileRecycleList(string masterDiagramId)
        {
            if (!SynchManage.IsSignedIn)
            {
                return new List<RecycleFileDto>();
            }
            // A null response is turned into an empty list, so callers can enumerate the result
            // directly.
            return WebApiClient.Post<List<RecycleFileDto>>(WebApiUrl.GetTargetFileRecycleList, TargetParameters(masterDiagramId), null, Headers()) ?? new List<RecycleFileDto>();
        }

        public bool ClearRecycleByRecycleIds(List<string> recycleIds)
        {
            if (!SynchManage.IsSignedIn)
            {
                return false;
            }
            return WebApiClient.Post<bool>(WebApiUrl.ClearRecycleByRecycleIds, null, recycleIds, Headers());
        }

        public bool RecoveryTargetFile(string masterDiagramId, sbyte objectType, List<string> recycleIds)
        {
            if (!SynchManage.IsSignedIn)
            {
                return false;
            }
            var dto = new RecoveryTargetFileDto { objectId = masterDiagramId, objectType = objectType, recycleIds = recycleIds };
            return WebApiClient.Post<bool>(WebApiUrl.RecoveryTargetFile, null, dto, Headers());
        }

        private static Dictionary<string, object> TargetParameters(string masterDiagramId, Dictionary<string, object> more = null)
        {
            // Every target call identifies the master diagram with object type 1; the extra
            // entries are appended with Add, so a repeated key throws ArgumentException.
            var parameters = new Dictionary<string, object> { { "objectId", masterDiagramId }, { "objectType", TargetObjectType } };
            more?.ToList().ForEach(p => parameters.Add(p.Key, p.Value));
            return parameters;
        }
        #endregion

        private static Dictionary<string, string> Headers()
        {
            var headers = new Dictionary<string, string>();
            // Unsigned requests go out with no Authorization header at all.
            if (SynchManage.IsSignedIn)
            {
                headers.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken));
            }
            return headers;
        }

        private static void LightMessage(string message)
        {
            // Warnings go out on the message bus rather than through a dialog, so selection
            // continues with the remaining files.
            MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent, new LightMessageArgs { Message = message, MessageImage = MessageImages.Warning }, new MessageEventArgs());
        }
    }

    /// <summary>
    /// OSS 上传结果
    /// </summary>
    public class OssUploadResult
    {
        /// <summary>
        /// A result created with no values has IsSuccess false, which is how every failure path
        /// reports.
        /// </summary>
        public bool IsSuccess { get; set; }
        public string ETag { get; set; }
        public string OSSPath { get; set; }
    }
}
