/*
 * Downloads one cloud-stored file to a local path and reports progress and the outcome through two
 * events. DownloadFile resets the per-download fields, asks the Web API for the file's download
 * URL, then DownFile starts an asynchronous WebClient download into a temporary name. That name is
 * the target path plus ".downloading" plus a timestamp. WebClient progress runs through
 * ProgressAction, which works out a bytes-per-second speed. Completion runs through
 * CompletedAction, which renames the temporary file on success, raises Success, Fail or Cancel,
 * and deletes any leftover temporary file. The fields hold the state of a single download, so a
 * new DownloadFile call replaces them.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.WebApiClient;
using Miverio.IA.WebApiClient.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using EvroNix.Web.Contract.Dto;

namespace EvroNix.AttachFileManage
{
    /// <summary>
    /// 下载文件
    /// </summary>
    public class DownLoadFile
    {
        private const string Suffix = ".downloading";
        private string currentDownloadFileName = string.Empty;
        /// <summary>
        /// Set to seconds resolution on each DownloadFile call. The temp-file path is rebuilt in
        /// DownFile and CompletedAction from the current values of this field and
        /// currentDownloadFileName, so both must stay unchanged while a download runs.
        /// </summary>
        private string TimeStamp = string.Empty;
        /// <summary>
        /// 文件下载独立时间戳 上一次时间
        /// </summary>
        DateTime? lastDt = null;
        /// <summary>
        /// 文件下载时间记时器   上一次进度集合
        /// </summary>
        long lastTransferred = 0;
        /// <summary>
        /// 文件传输速度
        /// </summary>
        long speed = 0;

        public event EventHandler<FileProgressArgs> FileDownloadProgressEvent;

        public event EventHandler<FileProgressArgs> CompletedActionEvent;


        /// <summary>
        /// Kept so CancelDownLoadFile can cancel the download that DownFile started most recently.
        /// </summary>
        private WebClient client;

        public void DownloadFile(string localFileName, string couldFileId)
        {
            try
            {
                TimeStamp = DateTime.Now.ToString("yyyyMMddHHmmss");
                lastDt = null;
                lastTransferred = 0;
                speed = 0;
                //获取下载url
                var info = GetFileInfo(new List<string> { couldFileId })?.FirstOrDefault();
                // GetFileInfo returns an empty list when there is no user or token, or when the
                // request fails. FirstOrDefault is then null, and this throws.
                if (info == null)
                {
                    throw new Exception("文件信息获取失败");
                }
                var url = info.OSSDownloadUrl;
                //记录文件名
                currentDownloadFileName = localFileName;
                DownFile(url, localFileName, ProgressAction, CompletedAction);
            }
            catch (WebException we)
            {
                throw we;
            }
            catch (Exception ec)
            {//下载异常
                throw ec;
            }
        }

        public void CancelDownLoadFile()
        {
            // Listeners see a full 100/100 bar marked Cancel right away. Later, CancelAsync makes
            // WebClient report Cancelled, so CompletedAction also raises CompletedActionEvent with
            // Cancel and deletes the temp file. When no download was ever started, only this
            // progress event fires.
            var args = new FileProgressArgs()
            {
                FileFinishState = FileFinishStates.Cancel,
                FileName = currentDownloadFileName,
                TransferredBytes = 100,
                TotalBytes = 100,
                Speed = speed
            };
            FileDownloadProgressEvent?.Invoke(this, args);

            client?.CancelAsync();
        }

        /// <summary>
        /// 下载成功取消等过后动作
        /// </summary>
        /// <param name="isCanceled"></param>
        /// <param name="arg2"></param>
        private void CompletedAction(bool isCanceled, Exception arg2)
        {

            try
            {
                if (isCanceled)
                {
                    //成功取消过后的操作
                    var arg = new FileProgressArgs
                    {
                        FileFinishState = FileFinishStates.Cancel,//取消下载
                        FileName = currentDownloadFileName
                    };
                    CompletedActionEvent?.Invoke(this, arg);
                }
                else
                {
                    //删除掉 末尾的 .downloading时间戳字段 文件
                    if (isCanceled == false && arg2 == null && !string.IsNullOrEmpty(currentDownloadFileName) && File.Exists(currentDownloadFileName + Suffix + TimeStamp))
                    {
                        // Reached only for a completion without error or cancel whose temp file
                        // exists. A missing temp file falls through to Fail.
                        FileInfo fileInfo = new FileInfo(currentDownloadFileName + Suffix + TimeStamp);
                        // An existing file at the final name is replaced once the download is
                        // complete; if the rename fails, the catch returns and the finally deletes
                        // the temp file.
                        fileInfo.MoveTo(currentDownloadFileName, true);
                        var args = new FileProgressArgs { FileFinishState = FileFinishStates.Success, FileName = currentDownloadFileName };
                        CompletedActionEvent?.Invoke(this, args);
                        Miverio.IA.Client.Common.MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent,
                            new LightMessageArgs()
                            {
                                Message = "下载成功",
                                MessageImage = MessageImages.Success,
                            }, new MessageEventArgs());
                    }
                    else
                    {
                        // A failed download (arg2 carries the network or server error) ends as Fail.
                        CompletedActionEvent?.Invoke(this, new FileProgressArgs { FileFinishState = FileFinishStates.Fail, FileName = currentDownloadFileName });
                    }
                }
            }
            catch (Exception)
            {
                return;
            }
            finally//释放完成时，如果文件存在，删除
            {
                // Runs on every path, including the catch return. After a successful rename the
                // temp file no longer exists, so this only cleans up after cancel, failure or a
                // failed rename.
                try
                {
                    if (File.Exists(currentDownloadFileName + Suffix + TimeStamp))
                    {
                        File.Delete(currentDownloadFileName + Suffix + TimeStamp);
                    }
                }
                catch(Exception)
                {
                }
            }
        }

        private void ProgressAction(long transferredBytes, long totalBytes)
        {
            if (FileDownloadProgressEvent == null)
                return;
            var currentDt = DateTime.Now;
            // The first callback only records the time. Speed stays 0 until at least one second
            // has passed.
            if (lastDt == null)
            {
                lastDt = currentDt;
            }
            else
            {
                if (currentDt - lastDt >= new TimeSpan(0, 0, 1))
                {
                    // Speed is the bytes received since the last one-second sample.
                    // lastTransferred starts at 0, so the first sample counts from the start. For
                    // example, 500,000 bytes at 1.2 s after the first callback gives a speed of
                    // 500000.
                    speed = transferredBytes - lastTransferred;
                    lastDt = currentDt;
                    lastTransferred = transferredBytes;
                }
            }

            var args = new FileProgressArgs
            {
                FileName = currentDownloadFileName,
                TransferredBytes = transferredBytes,
                TotalBytes = totalBytes,
                Speed = speed
            };
            // The handler runs on the thread-pool thread chosen in DownFile, not the UI thread.
            FileDownloadProgressEvent(this, args);
        }

        /// <summary>
        /// 获取文件信息
        /// </summary>
        /// <param name="cloudFileIds"></param>
        /// <returns></returns>
        public List<BrainFileStorageDto> GetFileInfo(List<string> cloudFileIds)
        {
            // Without a logged-in user that has a non-blank access token, no request is made, and
            // the empty list below is returned.
            if (SystemContext.User != null &&
                        !string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
            {
                try
                {
                    var _BriefHeaders = new Dictionary<string, string>();
                    _BriefHeaders.Add("Authorization",
                        AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken));
                    // The ids are posted as an array, with a bearer-style Authorization header
                    // built from the user's token.
                    return WebApiClient.Post<List<BrainFileStorageDto>>(WebApiUrl.GetFileInfo, null,
                        cloudFileIds.ToArray(), _BriefHeaders, "");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex, "获取文件信息失败");
                }
            }
            return new List<BrainFileStorageDto>();
        }

        public void DownFile(string url, string fileName, Action<long, long> progressAction, Action<bool, Exception> completed)
        {
            client = new WebClient();//实例化WebClient
            client.DownloadProgressChanged += (sender, e) =>
            {
                // Each progress report is queued to the thread pool, so reports can run at the
                // same time or out of order. They also share the lastDt, lastTransferred and speed
                // fields.
                Task.Run(() =>
                      {
                          progressAction(e.BytesReceived, e.TotalBytesToReceive);
                      });
            };
            // Passes WebClient's Cancelled flag and Error straight to the completion callback,
            // which is CompletedAction when called from DownloadFile.
            client.DownloadFileCompleted += (sender, e) =>
            {
                completed?.Invoke(e.Cancelled, e.Error);
            };
            // Writes to the temporary name, not the final path. The final path is only created by
            // the rename in CompletedAction.
            client.DownloadFileAsync(new Uri(url), fileName + Suffix + TimeStamp);//开始下载
        }
    }

}
