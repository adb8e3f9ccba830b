// Stand-in for the Aliyun OSS SDK (Aliyun.OSS): the requests, results and arguments the client uses.
using System;
using System.Collections.Generic;
using System.IO;

namespace Aliyun.OSS
{
    public class OssException : Exception
    {
        /// <summary>
        /// Only the error code is kept here. The real OssException also carries RequestId and
        /// HostId.
        /// </summary>
        public string ErrorCode { get; }

        public OssException(string errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }
    }

    public class StreamTransferProgressArgs : EventArgs
    {
        public long IncrementTransferred { get; }
        public long TransferredBytes { get; }
        public long TotalBytes { get; }

        public StreamTransferProgressArgs(long incrementTransferred, long transferredBytes, long totalBytes)
        {
            IncrementTransferred = incrementTransferred;
            TransferredBytes = transferredBytes;
            TotalBytes = totalBytes;
        }
    }

    /// <summary>
    /// Base of the requests that report progress: one event when the transfer completes.
    /// </summary>
    public abstract class ObjectTransferRequest
    {
        public string BucketName { get; }
        public string Key { get; }

        public event EventHandler<StreamTransferProgressArgs> StreamTransferProgress;

        protected ObjectTransferRequest(string bucketName, string key)
        {
            BucketName = bucketName;
            Key = key;
        }

        /// <summary>
        /// In this stub the event is raised once per call, with increment, transferred and total
        /// all equal. The real SDK raises it repeatedly as bytes move.
        /// </summary>
        internal void OnProgress(long increment, long transferred, long total)
        {
            StreamTransferProgress?.Invoke(this, new StreamTransferProgressArgs(increment, transferred, total));
        }
    }

    public class PutObjectResult
    {
        public string ETag { get; set; }
    }

    public class ObjectMetadata
    {
        public string ETag { get; set; }
        public long ContentLength { get; set; }
    }

    public class InitiateMultipartUploadRequest
    {
        public string BucketName { get; }
        public string Key { get; }

        public InitiateMultipartUploadRequest(string bucketName, string key)
        {
            BucketName = bucketName;
            Key = key;
        }
    }

    public class InitiateMultipartUploadResult
    {
        public string BucketName { get; set; }
        public string Key { get; set; }
        public string UploadId { get; set; }
    }

    public class UploadPartRequest : ObjectTransferRequest
    {
        public string UploadId { get; }
        public Stream InputStream { get; set; }
        public long? PartSize { get; set; }
        public int? PartNumber { get; set; }

        public UploadPartRequest(string bucketName, string key, string uploadId) : base(bucketName, key)
        {
            UploadId = uploadId;
        }
    }

    public class PartETag
    {
        public int PartNumber { get; set; }
        public string ETag { get; set; }

        public PartETag(int partNumber, string eTag)
        {
            PartNumber = partNumber;
            ETag = eTag;
        }
    }

    public class UploadPartResult
    {
        public PartETag PartETag { get; set; }
    }

    public class CompleteMultipartUploadRequest
    {
        public string BucketName { get; }
        public string Key { get; }
        public string UploadId { get; }
        public IList<PartETag> PartETags { get; } = new List<PartETag>();

        public CompleteMultipartUploadRequest(string bucketName, string key, string uploadId)
        {
            BucketName = bucketName;
            Key = key;
            UploadId = uploadId;
        }
    }

    /// <summary>
    /// A completed multipart upload is a stored object, so its result reads like PutObject's.
    /// </summary>
    public class CompleteMultipartUploadResult : PutObjectResult
    {
        public string BucketName { get; set; }
        public string Key { get; set; }
    }

    public class AbortMultipartUploadRequest
    {
        public string BucketName { get; }
        public string Key { get; }
        public string UploadId { get; }

        public AbortMultipartUploadRequest(string bucketName, string key, string uploadId)
        {
            BucketName = bucketName;
            Key = key;
            UploadId = uploadId;
        }
    }

    public class UploadObjectRequest : ObjectTransferRequest
    {
        public string UploadFile { get; }
        public long? PartSize { get; set; }
        public int ParallelThreadCount { get; set; }
        public string CheckpointDir { get; set; }

        public UploadObjectRequest(string bucketName, string key, string uploadFile) : base(bucketName, key)
        {
            UploadFile = uploadFile;
        }
    }

    public class DownloadObjectRequest : ObjectTransferRequest
    {
        public string DownloadFile { get; }
        public long? PartSize { get; set; }
        public int ParallelThreadCount { get; set; }
        public string CheckpointDir { get; set; }

        public DownloadObjectRequest(string bucketName, string key, string downloadFile) : base(bucketName, key)
        {
            DownloadFile = downloadFile;
        }
    }
}
