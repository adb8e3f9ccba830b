// Stand-in for the Aliyun OSS SDK (Aliyun.OSS): a local replacement that keeps each bucket as a folder
// under the folder named by AppContext data "osslocalfolder" (else the environment variable
// OSS_LOCAL_FOLDER, else LocalApplicationData/BrainMap/OssLocal). Only the members the client calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Aliyun.OSS
{
    public class OssClient
    {
        private const string UploadsFolder = ".uploads";

        public string Endpoint { get; }
        public string AccessKeyId { get; }

        /// <summary>
        /// Unlike the SDK, which signs each request with the secret or the token, this stub ignores
        /// accessKeySecret and securityToken, and it only stores Endpoint and AccessKeyId without
        /// using them for any access.
        /// </summary>
        public OssClient(string endpoint, string accessKeyId, string accessKeySecret, string securityToken)
        {
            Endpoint = endpoint;
            AccessKeyId = accessKeyId;
        }

        /// <summary>
        /// The folder that holds the buckets, read on every call so a changed setting takes effect.
        /// </summary>
        public static string RootFolder
        {
            get
            {
                var root = AppContext.GetData("osslocalfolder") as string;
                if (string.IsNullOrEmpty(root))
                {
                    root = Environment.GetEnvironmentVariable("OSS_LOCAL_FOLDER");
                }
                if (string.IsNullOrEmpty(root))
                {
                    root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BrainMap", "OssLocal");
                }
                return root;
            }
        }

        /// <summary>
        /// A key ending in '/' is a folder object and maps to a directory; any other key to a file.
        /// </summary>
        private static string ObjectPath(string bucketName, string key)
        {
            if (string.IsNullOrEmpty(bucketName) || string.IsNullOrEmpty(key) || key.StartsWith("/") || key.Split('/').Any(p => p == ".." || p == UploadsFolder))
            {
                throw new OssException("InvalidObjectName", "对象名无效：" + key);
            }
            return Path.Combine(RootFolder, bucketName, key.Replace('/', Path.DirectorySeparatorChar));
        }

        private static bool IsFolderKey(string key) => key.EndsWith("/");

        private static string UploadPath(string bucketName, string uploadId)
        {
            var path = Path.Combine(RootFolder, bucketName, UploadsFolder, uploadId ?? "");
            if (string.IsNullOrEmpty(uploadId) || !Directory.Exists(path))
            {
                throw new OssException("NoSuchUpload", "分片上传不存在：" + uploadId);
            }
            return path;
        }

        internal static string ETagOf(Stream stream)
        {
            using (var md5 = MD5.Create())
            {
                return Convert.ToHexString(md5.ComputeHash(stream));
            }
        }

        private static string ETagOfFile(string path)
        {
            using (var fs = File.OpenRead(path))
            {
                return ETagOf(fs);
            }
        }

        public bool DoesObjectExist(string bucketName, string key)
        {
            var path = ObjectPath(bucketName, key);
            // Here a folder key exists whenever its directory does, so writing "a/b" makes "a/"
            // exist too; in OSS a folder key exists only as its own zero-byte object.
            return IsFolderKey(key) ? Directory.Exists(path) : File.Exists(path);
        }

        public PutObjectResult PutObject(string bucketName, string key, Stream content)
        {
            var path = ObjectPath(bucketName, key);
            if (IsFolderKey(key))
            {
                Directory.CreateDirectory(path);
                return new PutObjectResult { ETag = ETagOf(new MemoryStream(new byte[0])) };
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var fs = File.Create(path))
            {
                content.CopyTo(fs);
            }
            return new PutObjectResult { ETag = ETagOfFile(path) };
        }

        public ObjectMetadata GetObjectMetadata(string bucketName, string key)
        {
            if (!DoesObjectExist(bucketName, key))
            {
                throw new OssException("NoSuchKey", "对象不存在：" + key);
            }
            var path = ObjectPath(bucketName, key);
            if (IsFolderKey(key))
            {
                return new ObjectMetadata { ETag = ETagOf(new MemoryStream(new byte[0])), ContentLength = 0 };
            }
            return new ObjectMetadata { ETag = ETagOfFile(path), ContentLength = new FileInfo(path).Length };
        }

        #region 分片上传

        public InitiateMultipartUploadResult InitiateMultipartUpload(InitiateMultipartUploadRequest request)
        {
            ObjectPath(request.BucketName, request.Key);
            var uploadId = Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.Combine(RootFolder, request.BucketName, UploadsFolder, uploadId));
            return new InitiateMultipartUploadResult { BucketName = request.BucketName, Key = request.Key, UploadId = uploadId };
        }

        /// <summary>
        /// Reads PartSize bytes (or to the end) from the stream's current position into the part.
        /// </summary>
        public UploadPartResult UploadPart(UploadPartRequest request)
        {
            var folder = UploadPath(request.BucketName, request.UploadId);
            if (request.PartNumber == null || request.PartNumber < 1)
            {
                throw new OssException("InvalidArgument", "分片号无效");
            }
            var partFile = Path.Combine(folder, request.PartNumber.Value.ToString());
            long left = request.PartSize ?? long.MaxValue;
            long copied = 0;
            var buffer = new byte[81920];
            using (var fs = File.Create(partFile))
            {
                int read;
                while (left > 0 && (read = request.InputStream.Read(buffer, 0, (int)Math.Min(buffer.Length, left))) > 0)
                {
                    fs.Write(buffer, 0, read);
                    left -= read;
                    copied += read;
                }
            }
            request.OnProgress(copied, copied, copied);
            return new UploadPartResult { PartETag = new PartETag(request.PartNumber.Value, ETagOfFile(partFile)) };
        }

        /// <summary>
        /// Joins the listed parts in part-number order; each part's ETag must match what was uploaded.
        /// </summary>
        public CompleteMultipartUploadResult CompleteMultipartUpload(CompleteMultipartUploadRequest request)
        {
            var folder = UploadPath(request.BucketName, request.UploadId);
            var path = ObjectPath(request.BucketName, request.Key);
            var parts = request.PartETags.OrderBy(p => p.PartNumber).ToList();
            foreach (var part in parts)
            {
                var partFile = Path.Combine(folder, part.PartNumber.ToString());
                if (!File.Exists(partFile) || ETagOfFile(partFile) != part.ETag)
                {
                    throw new OssException("InvalidPart", "分片无效：" + part.PartNumber);
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var target = File.Create(path))
            {
                foreach (var part in parts)
                {
                    using (var fs = File.OpenRead(Path.Combine(folder, part.PartNumber.ToString())))
                    {
                        fs.CopyTo(target);
                    }
                }
            }
            Directory.Delete(folder, true);
            // Here the ETag is the MD5 of the whole joined file, whereas OSS gives a multipart
            // object an ETag that is not the MD5 of its content.
            return new CompleteMultipartUploadResult { BucketName = request.BucketName, Key = request.Key, ETag = ETagOfFile(path) };
        }

        public void AbortMultipartUpload(AbortMultipartUploadRequest request)
        {
            Directory.Delete(UploadPath(request.BucketName, request.UploadId), true);
        }

        #endregion

        #region 断点续传

        /// <summary>
        /// Unlike the SDK's resumable upload, this ignores PartSize, ParallelThreadCount and
        /// CheckpointDir: the file goes in one PutObject, and progress is raised once, after the
        /// upload ends.
        /// </summary>
        public PutObjectResult ResumableUploadObject(UploadObjectRequest request)
        {
            if (!File.Exists(request.UploadFile))
            {
                throw new FileNotFoundException("本地文件不存在", request.UploadFile);
            }
            PutObjectResult result;
            using (var fs = File.OpenRead(request.UploadFile))
            {
                result = PutObject(request.BucketName, request.Key, fs);
            }
            var length = new FileInfo(request.UploadFile).Length;
            request.OnProgress(length, length, length);
            return result;
        }

        /// <summary>
        /// Likewise there are no parts, threads or checkpoint here: the object file is copied whole
        /// over DownloadFile, and progress is raised once, after the copy.
        /// </summary>
        public ObjectMetadata ResumableDownloadObject(DownloadObjectRequest request)
        {
            var metadata = GetObjectMetadata(request.BucketName, request.Key);
            var directory = Path.GetDirectoryName(Path.GetFullPath(request.DownloadFile));
            Directory.CreateDirectory(directory);
            File.Copy(ObjectPath(request.BucketName, request.Key), request.DownloadFile, true);
            request.OnProgress(metadata.ContentLength, metadata.ContentLength, metadata.ContentLength);
            return metadata;
        }

        #endregion
    }
}
