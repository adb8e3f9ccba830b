/*
 * Wraps an Aliyun OSS client that uses temporary STS credentials for one bucket, and offers folder
 * creation, single-file uploads (hand-rolled multipart or the SDK's resumable upload), resumable
 * downloads and existence checks. The client is created lazily on first use and shared by every
 * operation of the instance. The two upload methods share a working flag, an upload id and byte
 * counters: StartUpload fills the upload id that StopUpload needs to abort a running multipart
 * upload. StreamProgressCallback turns the SDK's byte increments into FileUploadProgressEvent with
 * a per-second speed. Downloads report through FileDownloadProgressEvent and never touch the
 * working flag.
 */
using Aliyun.OSS;
using Miverio.IA.Client.Common;
using Miverio.IA.Infrastructure.Core.Exceptions;
using Miverio.IA.WebApiClient.Model;
using System;
using System.Collections.Generic;
using System.IO;
using EvroNix.Web.Contract;

namespace Miverio.IA.WebApiClient
{
    public class OSSManager
    {
        /// <summary>
        /// True while StartUpload or UploadFileResumable runs; a second upload call on the same
        /// instance throws instead of starting, and each upload's finally block clears it.
        /// </summary>
        private bool working;
        private OssClient _ossStsClient;

        public string AccessKeyId { get; private set; }
        public string AccessKeySecret { get; private set; }
        public string SecurityToken { get; private set; }
        public string EndPoint { get; private set; }
        public string BucketName { get; private set; }
        public DateTime DeadlineTime { get; private set; }
        /// <summary>
        /// Multipart upload id of the StartUpload in progress; it is null before OSS issues one and
        /// during UploadFileResumable, so StopUpload does nothing in those cases.
        /// </summary>
        private string uploadId { get; set; }



        /// <summary>
        /// Static, so one lock guards client creation across all instances, though each instance
        /// still builds its own client from its own credentials.
        /// </summary>
        private static object lockobj = new object();
        private OssClient ossStsClient
        {
            get
            {
                // Double-checked: the unlocked test skips the lock once the client exists, and the
                // second test inside the lock stops two first callers from both building a client.
                if (_ossStsClient == null)
                {
                    lock (lockobj)
                    {
                        if (_ossStsClient == null)
                        {
                            InitOSSClient();
                        }
                    }
                }
                return _ossStsClient;
            }
        }

        #region 事件
        public event EventHandler<FileProgressArgs> FileUploadProgressEvent;
        public event EventHandler<FileProgressArgs> FileDownloadProgressEvent;
        #endregion

        /// <summary>
        /// Names reported in progress events; they are set at the start of each upload or download
        /// because the callbacks only receive SDK byte counts and cannot tell which file they
        /// belong to.
        /// </summary>
        private string currentUploadFileName = string.Empty;
        private string currentDownLoadFileName = string.Empty;

        private OSSManager()
        {
        }

        /// <summary>
        /// Every credential string and the bucket name must be non-empty, or a plain Exception
        /// naming the argument is thrown; deadlineTime is stored without a check, and no connection
        /// is made here.
        /// </summary>
        public OSSManager(string accessKeyId,string accessKeySecret,string securityToken,string endPoint,string bucketName,DateTime deadlineTime)
        {
            if (string.IsNullOrEmpty(accessKeyId))
            {
                throw new Exception("accessKeyId参数异常");
            }
            if(string.IsNullOrEmpty(accessKeySecret))
            {
                throw new Exception("accessKeySecret参数异常");
            }
            if(string.IsNullOrEmpty(securityToken))
            {
                throw new Exception("securityToken参数异常");
            }
            if(string.IsNullOrEmpty(endPoint))
            {
                throw new Exception("endPoint参数异常");
            }
            if(string.IsNullOrEmpty(bucketName))
            {
                throw new Exception("bucketName参数异常");
            }
            AccessKeyId = accessKeyId;
            AccessKeySecret = accessKeySecret;
            SecurityToken = securityToken;
            EndPoint = endPoint;
            BucketName = bucketName;
            DeadlineTime = deadlineTime;
            working = false;
        }

        /// <summary>
        /// Uses the STS overload, so the key pair is only usable together with SecurityToken.
        /// </summary>
        private void InitOSSClient()
        {
            _ossStsClient = new OssClient(EndPoint, AccessKeyId, AccessKeySecret, SecurityToken);
        }


        /// <summary>
        /// 创建oss文件夹，并返回真实路径
        /// </summary>
        /// <param name="dirs">目录集合</param>
        /// <returns></returns>
        public string UpLoadDir(List<string> dirs)
        {
            if (dirs == null)
            {
                throw new Exception("osswen文件夹创建失败：目录为空");
            }

            // dir holds the deepest prefix confirmed so far and is the return value; an empty list
            // returns an empty string.
            string dir = "";
            string path = "";
            for (int i = 0; i < dirs.Count; i++)
            {
                if (string.IsNullOrEmpty(dirs[i]))
                {
                    throw new Exception("osswen文件夹创建失败：" + dirs[i]);
                }
                // Prefixes accumulate, e.g. ["realationlog", "1.0"] checks "realationlog/" and
                // then "realationlog/1.0/", so each level exists before its child is handled.
                path = path + dirs[i];
                if (!path.EndsWith("/"))
                {
                    path += @"/";
                }

                if (ossStsClient.DoesObjectExist(BucketName, path))
                {
                    dir = path;
                }
                else
                {
                    // A missing level is created as a zero-byte object whose key ends in '/'; if
                    // the reply has no ETag, dir stays at the previous level.
                    using (Stream stream = new MemoryStream(new byte[0]))
                    {
                        try
                        {
                            PutObjectResult result = ossStsClient.PutObject(BucketName, path, stream);
                            if (result != null && !string.IsNullOrEmpty(result.ETag))
                            {
                                dir = path;
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("文件夹：" + path + "创建失败", ex);
                        }
                    }
                }
            }
            return dir;
        }

        /// <summary>
        /// 开始上传，并返回ETag值，和上传到OSS的路径
        /// </summary>
        /// <param name="localFileName"></param>
        /// <param name="OssPath">上传到OSS服务器的路径</param>
        /// <returns></returns>
        public Tuple<string,string> StartUpload(string localFileName, string OssPath)
        {
            try
            {
                if (working == false)
                {
                    working = true;
                }
                else
                {
                    throw new MiverioException("有文件正在上传");
                }

                // Cleared before any request so that StopUpload cannot abort using a previous
                // upload's id.
                uploadId = null;

                // An object already at OssPath is not overwritten: its stored ETag is returned and
                // no progress events fire.
                if (ossStsClient.DoesObjectExist(BucketName,OssPath))
                {
                    return new Tuple<string, string>(ossStsClient.GetObjectMetadata(BucketName,OssPath).ETag, OssPath);
                }

                currentUploadFileName = localFileName;

                // 创建InitiateMultipartUploadRequest对象。
                InitiateMultipartUploadRequest initiateRequest = new InitiateMultipartUploadRequest(BucketName, OssPath);

                // 初始化分片。
                InitiateMultipartUploadResult initResult = ossStsClient.InitiateMultipartUpload(initiateRequest);
                // Stored on the instance so that StopUpload, called while parts are uploading, can
                // abort this upload.
                uploadId = initResult.UploadId;

                // 指定分片大小。
                int partSize = 100 * 1024;

                // Parts are 102,400 bytes: a 250,000-byte file gives 250000 / 102400 = 2 with a
                // remainder of 45,200, so partCount is 3; a zero-length file gives no parts at
                // all.
                FileInfo fileInfo = new FileInfo(localFileName);
                long fileSize = fileInfo.Length;
                long partCount = fileSize / partSize;
                if (fileSize % partSize != 0)
                {
                    partCount++;
                }

                //初始化处理
                tranferedBytes = 0;
                // Counters are reset before the first part so that StreamProgressCallback reports
                // bytes of this file only.
                totalBytes = fileSize;

                // 分片上传。
                List<PartETag> partETags = new List<PartETag>();
                // FileShare.ReadWrite lets the file be opened even while another handle has it
                // open for writing.
                using (var fs = File.Open(localFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    for (var i = 0; i < partCount; i++)
                    {
                        // 定位到本次上传片的起始位置
                        var startPos = partSize * (long)i;
                        // Every part request reads from the same stream, so it is repositioned to
                        // partSize * i before each part; the long cast keeps the offset from
                        // overflowing int on large files.
                        fs.Seek(startPos, SeekOrigin.Begin);

                        // 计算本次上传片的大小，最后一片为剩余的数据大小
                        var size = (partSize < fileSize - startPos) ? partSize : (fileSize - startPos);

                        // The last part carries the remainder (45,200 bytes in the example above);
                        // PartNumber is 1-based.
                        var uploadPartRequest = new UploadPartRequest(BucketName, OssPath, uploadId)
                        {
                            InputStream = fs,
                            PartSize = size,
                            PartNumber = i + 1
                        };
                        // Subscribed on each part request; increments from all parts add up in
                        // tranferedBytes.
                        uploadPartRequest.StreamTransferProgress += StreamProgressCallback;

                        UploadPartResult uploadPartResult = ossStsClient.UploadPart(uploadPartRequest);
                        // ETags are collected in part order because completion needs each part's
                        // number and ETag.
                        partETags.Add(uploadPartResult.PartETag);
                    }
                }

                // 创建CompleteMultipartUploadRequest对象。
                CompleteMultipartUploadRequest completeMultipartUploadRequest = new CompleteMultipartUploadRequest(BucketName, OssPath, uploadId);
                foreach (var partETag in partETags)
                {
                    completeMultipartUploadRequest.PartETags.Add(partETag);
                }

                return new Tuple<string, string>((ossStsClient.CompleteMultipartUpload(completeMultipartUploadRequest) as PutObjectResult).ETag, OssPath);
            }
            catch (Exception ex)
            {
                OssException ossEx = ex as OssException;
                // NoSuchUpload, which OSS reports for an upload id that no longer exists (for
                // example one aborted by StopUpload), ends the call with null; any other error is
                // rethrown.
                if (ossEx != null && ossEx.ErrorCode == "NoSuchUpload")
                {
                    return null;
                }
                else
                {
                    throw ex;
                }
            }
            finally
            {
                // Runs on every exit, including the early return for an existing object.
                working = false;
            }
            
        }

        /// <summary>
        /// 中断上传
        /// </summary>
        /// <param name="OssPath"></param>
        public void StopUpload(string OssPath)
        {
            // Does nothing unless a multipart upload with an upload id is running, so calling it
            // when idle is harmless.
            if (working == false || uploadId == null)
            {
                return;
            }
            try
            {
                // The abort uses a newly built client rather than the shared lazy one; once the
                // abort succeeds, StartUpload's next part request fails with NoSuchUpload and
                // StartUpload returns null.
                OssClient ossClient = new OssClient(EndPoint, AccessKeyId, AccessKeySecret, SecurityToken);
                var request = new  AbortMultipartUploadRequest(BucketName, OssPath, uploadId);
                ossClient.AbortMultipartUpload(request);

                // The Cancel event with zero counts is raised only after the abort request
                // returns; if the abort throws, the exception propagates and working is still
                // cleared.
                FileUploadProgressEvent?.Invoke(this, new FileProgressArgs { FileName = currentUploadFileName, TransferredBytes = 0, TotalBytes = 0, Speed = 0 ,FileFinishState = FileFinishStates.Cancel});
            }
            finally
            {
                working = false;
            }
        }

        /// <summary>
        /// Uploads one file through the SDK's resumable upload with 8 MB parts on 3 threads, or
        /// returns the existing object's ETag and OssPath without uploading.
        /// </summary>
        public Tuple<string, string> UploadFileResumable(string localFileName, string OssPath)
        {
            currentUploadFileName = localFileName;
            if (working == false)
            {
                working = true;
            }
            else
            {
                throw new MiverioException("有文件正在上传");
            }

            uploadId = null;
            UploadObjectRequest request = null;
            try
            {
                // An existing object is returned without uploading; working is cleared here and
                // again by the finally block.
                if (ossStsClient.DoesObjectExist(BucketName, OssPath))
                {
                    working = false;
                    return new Tuple<string, string>(ossStsClient.GetObjectMetadata(BucketName, OssPath).ETag, OssPath);
                }

                // The checkpoint folder is the file's own folder, taken up to the last backslash,
                // so localFileName must contain a backslash; without one, LastIndexOf returns -1
                // and Substring throws.
                var checkpointDir = localFileName.Substring(0, localFileName.LastIndexOf('\\'));
                request = new UploadObjectRequest(BucketName, OssPath, localFileName)
                {
                    PartSize = 8 * 1024 * 1024,
                    ParallelThreadCount = 3,
                    CheckpointDir = checkpointDir
                };

                tranferedBytes = 0;
                // The total for progress events comes from the local file length, and the counter
                // starts from zero.
                totalBytes = new FileInfo(localFileName).Length;
                request.StreamTransferProgress += StreamProgressCallback;
                // 断点续传上传。
                return new Tuple<string, string>(ossStsClient.ResumableUploadObject(request).ETag, OssPath);
            }
            catch (OssException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                working = false;

                if (request != null)
                {
                    // Unsubscribing means the request no longer holds this instance's callback
                    // after the call.
                    request.StreamTransferProgress -= StreamProgressCallback;
                }
            }
        }

        // 获取上传进度。
        private long tranferedBytes = 0;
        private long totalBytes = 0;
        /// <summary>
        /// lastDt, lastTransferred and speed are not reset between uploads, so speed keeps its last
        /// value until a new one-second window closes.
        /// </summary>
        private DateTime? lastDt = null;
        private long lastTransferred = 0;
        private long speed = 0;
        /// <summary>
        /// Called for every SDK progress tick of both upload methods; bytes are always counted, but
        /// speed is computed and an event raised only when someone is subscribed.
        /// </summary>
        private void StreamProgressCallback(object sender, StreamTransferProgressArgs args)
        {
            tranferedBytes += args.IncrementTransferred;

            if (FileUploadProgressEvent != null)
            {
                DateTime current = DateTime.Now;
                if (lastDt == null)
                {
                    lastDt = current;
                }
                else
                {
                    // Speed is the bytes moved over a window of at least one second: 300,000 bytes
                    // at one sample and 500,000 bytes 1.2 s later gives 200,000. The very first
                    // tick only records the time.
                    if (current - lastDt >= new TimeSpan(0,0,1))
                    {
                        speed = this.tranferedBytes - this.lastTransferred;
                        lastDt = current;
                        lastTransferred = this.tranferedBytes;
                    }
                }

                // 进度条。
                FileUploadProgressEvent(this, new FileProgressArgs { FileName = currentUploadFileName, TransferredBytes = this.tranferedBytes, TotalBytes = this.totalBytes, Speed = speed });
            }
        }


        /// <summary>
        /// Downloads ossPath to downloadFilename with the SDK's resumable download, using 8 MB
        /// parts on 3 threads; it neither checks nor sets working, so it can run during an upload.
        /// </summary>
        public void DownloadFileFromOss(string downloadFilename, string ossPath)
        {
            currentDownLoadFileName = downloadFilename;

            // 设置断点续传时用于记录断点信息的文件夹路径，使用文件路径和文件名+".dcp"的文件夹。
            var checkpointDir = downloadFilename + ".dcp";

            DownloadObjectRequest request = null;
            try
            {
                request = new DownloadObjectRequest(BucketName, ossPath, downloadFilename)
                {
                    PartSize = 8 * 1024 * 1024,
                    ParallelThreadCount = 3,
                    CheckpointDir = checkpointDir
                };
                request.StreamTransferProgress += DownLoadStreamTransferProgress;
                //断点续传下载
                ossStsClient.ResumableDownloadObject(request);
            }
            catch (OssException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (request != null)
                {
                    request.StreamTransferProgress -= DownLoadStreamTransferProgress;
                }
            }
        }

        private void DownLoadStreamTransferProgress(object sender, StreamTransferProgressArgs e)
        {
            // Passes through the SDK's own running and total byte counts; Speed is not set here.
            FileDownloadProgressEvent?.Invoke(this, new FileProgressArgs { FileName = currentDownLoadFileName, TransferredBytes = e.TransferredBytes, TotalBytes = e.TotalBytes, });
        }


        /// <summary>
        /// 指定的OSS文件是否存在
        /// </summary>
        /// <param name="OssPath">OSS文件路径</param>
        /// <returns></returns>
        public bool FileExist(string OssPath)
        {
            // 判断OSS文件是否存在
            return ossStsClient.DoesObjectExist(BucketName, OssPath);
        }

        /// <summary>
        /// Lets callers see whether an upload is in progress before starting another, since a
        /// second upload call throws.
        /// </summary>
        public bool IsWorking()
        {
            return working;
        }

    }
}
