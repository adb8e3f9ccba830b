using System.Collections.Concurrent;
using Miverio.IA.Infrastructure.Core.Exceptions;
using Miverio.IA.LogService.LogLocal;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Net.Http;
using Aliyun.OSS;



namespace Miverio.IA.WebApiClient.Model
{
    /// <summary>
    /// 文件下载监听封装类
    /// </summary>
    public class FileProgressArgs
    {

        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 已经传输包括服务端和客户端
        /// </summary>
        public long TransferredBytes { get; set; }

        /// <summary>
        ///  总的待传输的大小
        /// </summary>
        public long TotalBytes { get; set; }

        /// <summary>
        /// 下载速度
        /// 单位：b/s
        /// </summary>
        public long Speed { get; set; }



        /// <summary>
        /// Outcome of the transfer; the default value is Success, so it reads Success until
        /// assigned.
        /// </summary>
        public FileFinishStates FileFinishState { get; set; }
    }
    /// <summary>
    /// 文件完成状态
    /// </summary>
    public enum FileFinishStates
    {
        /// <summary>
        /// The order fixes the numeric values 0, 1, 2, so reordering changes what serialised
        /// numbers mean.
        /// </summary>
        Success, Fail, Cancel,
    }
}
