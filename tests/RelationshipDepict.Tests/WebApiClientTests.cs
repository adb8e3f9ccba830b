using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Miverio.IA.Client.Common;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Exceptions;
using Miverio.IA.WebApiClient;
using Miverio.IA.WebApiClient.Model;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// A stand-in for the cloud API on 127.0.0.1 (a free port): every request is recorded and answered
    /// with Reply(path). The client's addresses and the object-storage folder are set here, before
    /// WebApiClient reads them once.
    /// </summary>
    public sealed class LocalApi : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly List<(string Path, string Body)> Requests = new List<(string Path, string Body)>();
        public Func<string, (int Status, string Json)> Reply = path => (404, "{}");
        public readonly string OssFolder = Path.Combine(Path.GetTempPath(), "oss-" + Guid.NewGuid().ToString("N"));

        // One port for the whole run: WebApiClient reads the addresses once, so every LocalApi answers there.
        internal static readonly int port = FreePort();

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var free = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return free;
        }

        public LocalApi()
        {
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            AppContext.SetData("mainwebsite", $"http://127.0.0.1:{port}/main");
            AppContext.SetData("brainwebsite", $"http://127.0.0.1:{port}/brain");
            AppContext.SetData("osslocalfolder", OssFolder);
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); } catch { return; }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream)) body = reader.ReadToEnd();
                var path = context.Request.Url.AbsolutePath;
                lock (Requests) Requests.Add((path, body));
                var (status, json) = Reply(path);
                var bytes = Encoding.UTF8.GetBytes(json);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
            if (Directory.Exists(OssFolder)) Directory.Delete(OssFolder, true);
        }
    }

    // Shares a collection with LogLocalTests, which reads the day's log file this class writes.
    [Collection("Day log")]
    public class WebApiClientTests : IClassFixture<LocalApi>
    {
        private readonly LocalApi api;

        public WebApiClientTests(LocalApi api)
        {
            this.api = api;
            lock (api.Requests) api.Requests.Clear();
        }

        private static string ETag(string file)
        {
            using (var md5 = MD5.Create())
            using (var fs = File.OpenRead(file)) return Convert.ToHexString(md5.ComputeHash(fs));
        }

        [Fact]
        public void SendInfoLogStoresTodaysLogWithTheIssuedCredentialsAndPostsItsAddress()
        {
            // The day's log where RealationLog looks for it.
            var date = DateTime.Now.ToString("yyyy\\\\yyyyMM\\\\yyyyMMdd");
            var log = Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Log", date + "_Log.txt");
            var created = !File.Exists(log);
            Directory.CreateDirectory(Path.GetDirectoryName(log));
            File.AppendAllText(log, "send log " + Guid.NewGuid() + Environment.NewLine);
            SystemContext.Product.InstalledVersion = new Version(2, 3, 4);
            api.Reply = path => path.EndsWith("/SampleData/QueryOSSInfo")
                ? (200, "{\"success\":true,\"result\":{\"accessKeyId\":\"id\",\"accessKeySecret\":\"secret\",\"securityToken\":\"sts\",\"endPoint\":\"oss.local\",\"bucketName\":\"logs\",\"deadlineTime\":\"2030-01-01T00:00:00\"}}")
                : (200, "{\"success\":true,\"result\":true}");
            try
            {
                Assert.True(RealationLog.SendInfoLog());

                var paths = api.Requests.Select(r => r.Path).ToList();
                Assert.Equal(new[] { "/main/Common/api/services/app/SampleData/QueryOSSInfo", "/main/Common/api/services/app/ErrorLog/AddErrorLog" }, paths);
                var posted = JObject.Parse(api.Requests[1].Body);
                Assert.Equal("2.3.4", (string)posted["ClientVersion"]);
                Assert.Equal($"realationlog/2.3.4/{posted["LogName"]}.txt", (string)posted["Logurl"]);
                var stored = Path.Combine(api.OssFolder, "logs", "realationlog", "2.3.4", posted["LogName"] + ".txt");
                Assert.Equal(File.ReadAllBytes(log), File.ReadAllBytes(stored));
                Assert.Equal(ETag(log), (string)posted["LogTag"]);
            }
            finally
            {
                if (created) File.Delete(log);
            }
        }

        [Fact]
        public void ErrorEnvelopeOfABrainRouteBecomesTheException()
        {
            api.Reply = path => (500, "{\"success\":false,\"error\":{\"code\":\"1001\",\"message\":\"亲友不存在\",\"details\":\"no friend\"}}");

            var ex = Assert.Throws<Exception>(() => WebApiClient.Request<string>(WebApiUrl.GetAllFriendInfo, new Dictionary<string, object>()));

            Assert.Equal("亲友不存在", ex.Message);
            Assert.Equal("1001", ex.InnerException.Message);
            Assert.Equal("/brain/Friend/api/services/app/Friend/GetAllFriendInfo", Assert.Single(api.Requests).Path);
        }

        [Fact]
        public void LostNetworkFailsBeforeAnyRequest()
        {
            NetWorkDetection.IsNetDisconnected = true;
            try
            {
                Assert.Throws<NetworkLostException>(() => WebApiClient.Post<bool>(WebApiUrl.AddErrorLog, null, new { }));
            }
            finally
            {
                NetWorkDetection.IsNetDisconnected = false;
            }
            Assert.Empty(api.Requests);
        }

        [Fact]
        public void OssManagerUploadsInPartsAndDownloadsTheSameFile()
        {
            var local = Path.Combine(api.OssFolder, "local.bin");
            Directory.CreateDirectory(api.OssFolder);
            var data = new byte[250 * 1024];
            new Random(7).NextBytes(data);
            File.WriteAllBytes(local, data);
            var oss = new OSSManager("id", "secret", "sts", "oss.local", "files", DateTime.Now.AddHours(1));
            long lastTransferred = 0;
            oss.FileUploadProgressEvent += (s, e) => lastTransferred = e.TransferredBytes;

            var dir = oss.UpLoadDir(new List<string> { "attach", "u1" });
            var uploaded = oss.StartUpload(local, dir + "local.bin");

            Assert.Equal("attach/u1/local.bin", uploaded.Item2);
            Assert.Equal(ETag(local), uploaded.Item1);
            Assert.Equal(data.Length, lastTransferred);
            Assert.True(oss.FileExist(uploaded.Item2));
            Assert.False(oss.FileExist(dir + "other.bin"));

            var back = Path.Combine(api.OssFolder, "back", "local.bin");
            oss.DownloadFileFromOss(back, uploaded.Item2);
            Assert.Equal(data, File.ReadAllBytes(back));
        }
    }
}
