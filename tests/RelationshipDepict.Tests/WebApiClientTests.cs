using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using EvroNix.UserManage;
using EvroNix.Web.Contract;
using Miverio.IA.Client.Common;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Exceptions;
using Miverio.IA.WebApiClient;
using Miverio.IA.WebApiClient.Model;
using Xunit;

namespace RelationshipDepict.Tests
{
    // Shares a collection with LogLocalTests, which reads the day's log file this class writes.
    [Collection("Day log")]
    public class WebApiClientTests : IClassFixture<Cloud>
    {
        private readonly Cloud cloud;

        public WebApiClientTests(Cloud cloud)
        {
            this.cloud = cloud;
        }

        /// <summary>
        /// Returns the upper-case hex MD5 of the file's bytes, which the upload test expects as the
        /// first item of the pair StartUpload returns.
        /// </summary>
        private static string ETag(string file)
        {
            using (var md5 = MD5.Create())
            using (var fs = File.OpenRead(file)) return Convert.ToHexString(md5.ComputeHash(fs));
        }

        [Fact]
        public void SendInfoLogUploadsTodaysLogAndTheCloudRecordsIt()
        {
            // The day's log where RealationLog looks for it.
            var date = DateTime.Now.ToString("yyyy\\\\yyyyMM\\\\yyyyMMdd");
            // The doubled escaping leaves single backslashes in the format, so the path runs year
            // folder, year-month folder, then a full-date file name followed by "_Log.txt".
            var log = Path.Combine(FileAndFolderConstants.LocalApplicationDataPath, "Log", date + "_Log.txt");
            // Remembered so the finally block deletes only a log this test made, leaving an
            // existing day's log in place.
            var created = !File.Exists(log);
            Directory.CreateDirectory(Path.GetDirectoryName(log));
            File.AppendAllText(log, "send log " + Guid.NewGuid() + Environment.NewLine);
            SystemContext.Product.InstalledVersion = new Version(2, 3, 4);
            // The stored folder ends in the version set just above, so the upload is expected to
            // land under "2.3.4".
            string folder = Path.Combine(Cloud.OssFolder, "brainmap", "realationlog", "2.3.4");
            try
            {
                Assert.True(RealationLog.SendInfoLog());

                var stored = Assert.Single(Directory.GetFiles(folder));
                // The whole log, not just the appended line, must match the single stored file
                // byte for byte.
                Assert.Equal(File.ReadAllBytes(log), File.ReadAllBytes(stored));
            }
            finally
            {
                if (created) File.Delete(log);
            }
        }

        [Fact]
        public void ErrorEnvelopeOfABrainRouteBecomesTheException()
        {
            // The inner exception's message is expected to carry the envelope's code, "401", while
            // the outer one carries its text.
            var ex = Assert.Throws<Exception>(() => WebApiClient.Request<string>(WebApiUrl.GetAllFriendInfo, new Dictionary<string, object>()));

            Assert.Equal("未登录或登录已过期", ex.Message);
            Assert.Equal("401", ex.InnerException.Message);
        }

        [Fact]
        public void ASignedInClientComesOnlineOnTheFriendHub()
        {
            string mobile = Cloud.NewMobile();
            cloud.Server.AddAccount(mobile, "pw", "Dan");
            // Logging out first keeps an earlier test's session from being the one that comes
            // online.
            UserAccountManager.Instance.UserLogout();
            Cloud.SignIn(mobile, "pw");
            var states = new List<BrainSignalRStatue>();
            // Locked because the event may be raised on another thread while the test polls the
            // list.
            Action<BrainSignalRStatue, object, Exception> changed = (state, arg, error) => { lock (states) states.Add(state); };
            BrainSignalRClient.SignalRStateChangedEvent += changed;
            try
            {
                SystemContext.AppDataChanged(UserStatueExecuteEnum.Login);

                Assert.True(Cloud.Eventually(() => { lock (states) return states.Contains(BrainSignalRStatue.Online); }));
            }
            finally
            {
                // Undoing the login notification leaves the shared context logged out for later
                // tests.
                SystemContext.AppDataChanged(UserStatueExecuteEnum.LogOut);
                BrainSignalRClient.SignalRStateChangedEvent -= changed;
            }
        }

        [Fact]
        public void LostNetworkFailsBeforeAnyRequest()
        {
            // The flag is static, so it is reset in finally; otherwise every later request would
            // fail.
            NetWorkDetection.IsNetDisconnected = true;
            try
            {
                Assert.Throws<NetworkLostException>(() => WebApiClient.Post<bool>(WebApiUrl.AddErrorLog, null, new { }));
            }
            finally
            {
                NetWorkDetection.IsNetDisconnected = false;
            }
        }

        [Fact]
        public void OssManagerUploadsInPartsAndDownloadsTheSameFile()
        {
            var local = Path.Combine(Cloud.OssFolder, "local.bin");
            Directory.CreateDirectory(Cloud.OssFolder);
            // 250 × 1024 = 256,000 bytes, filled from a fixed seed so the content repeats run to
            // run.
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
            // The last progress report must equal the full 256,000 bytes.
            Assert.Equal(data.Length, lastTransferred);
            Assert.True(oss.FileExist(uploaded.Item2));
            Assert.False(oss.FileExist(dir + "other.bin"));

            var back = Path.Combine(Cloud.OssFolder, "back", "local.bin");
            oss.DownloadFileFromOss(back, uploaded.Item2);
            Assert.Equal(data, File.ReadAllBytes(back));
        }

        [Fact]
        public void AFailedByteDownloadReachesTheCallbackWithItsError()
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                // A fresh GUID names a file that cannot exist, so the download fails; the
                // ten-second wait turns a callback that never fires into a failed assertion
                // instead of a hang.
                WebApiClient.DownBytes(cloud.Server.BrainWebSite + "/files/" + Guid.NewGuid().ToString("N"), null, (cancelled, bytes, e) => { error = e; done.Set(); });
                Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            }
            Assert.IsType<System.Net.WebException>(error);
        }
    }
}
