using System;
using System.IO;
using System.Linq;
using EvroNix.AttachFileManage;
using EvroNix.DataSynchronization;
using Miverio.IA.Client.Common;
using Miverio.IA.WebApiClient;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// Attachments of a target through AttachFileManage and the list and recycle-bin view models, on
    /// the temporary BrainMap.db; the recycle-bin routes are answered by LocalApi.
    /// </summary>
    [Collection("SystemContext.User")]
    public class AttachFileTests : IClassFixture<LocalApi>
    {
        private readonly LocalApi api;
        private readonly string user = LocalData.NewId();
        private readonly string master = LocalData.NewId();

        public AttachFileTests(LocalApi api)
        {
            this.api = api;
            lock (api.Requests) api.Requests.Clear();
            _ = LocalData.Service;
            SystemContext.User = new AppUserInfo { UserID = user, AccessToken = "token" };
        }

        private AttachFileInfoModel Add(string name, string md5, string cloudFileId = null)
        {
            var file = new AttachFileInfoModel { Name = name, Extension = ".docx", MD5 = md5, SHA1 = md5 + "-sha1", FileSize = 10, CloudFileId = cloudFileId, MasterDiagramId = master };
            AttachFileManage.Instance.AddAttachFile(file);
            return file;
        }

        private AttachFileInfoModel[] Listed()
        {
            using (var list = new AttachFileListViewModel())
            {
                list.RefreshFileList(master);
                return list.AttachFiles.ToArray();
            }
        }

        [Fact]
        public void AFileAddedTwiceIsListedOnceKeepingItsCloudCopy()
        {
            Add("plan", "m1");
            Add("plan", "m1", "cloud-1");
            Add("notes", "m2");

            var listed = Listed();

            Assert.Equal(new[] { "notes", "plan" }, listed.Select(f => f.Name).OrderBy(n => n));
            Assert.Equal("cloud-1", listed.Single(f => f.Name == "plan").CloudFileId);
        }

        [Fact]
        public void ADeletedFileGoesToTheRecycleBinAndIsRecovered()
        {
            var file = Add("plan", "m1", "cloud-1");
            SynchManage.Instance.DataSync(new SyncUserModel { SyncId = user, NikeName = "Ann" });
            api.Reply = path =>
                path.EndsWith("/BrainFileRecycle/GetTargetFileRecycleList")
                    ? (200, "{\"success\":true,\"result\":[{\"RecycleId\":\"r1\",\"CloudFileId\":\"cloud-1\",\"Name\":\"plan\",\"Deleter\":\"" + user + "\",\"DeleteTime\":\"2030-01-01T08:00:00\"}]}")
                    : (200, "{\"success\":true,\"result\":true}");

            // What AttachFileListViewModel's delete does for a file with a cloud copy.
            AttachFileServiceProxy.Instance.DeleteFileFromFileListManage(master, file.GetDto(), true);
            Assert.True(AttachFileManage.Instance.DeleteFileFromCould(master, file.CloudFileId));
            Assert.Empty(Listed());

            using (var bin = new FileRecycleBinViewModel())
            {
                bin.RefreshFileList(master);
                var recycled = Assert.Single(bin.RecycleFiles);
                Assert.Equal("Ann", recycled.DeleterName);

                bin.RecoverCommand.Execute(recycled);

                Assert.Empty(bin.RecycleFiles);
            }
            Assert.Equal("cloud-1", Assert.Single(Listed()).CloudFileId);
            var paths = api.Requests.Select(r => r.Path.Substring(r.Path.LastIndexOf('/') + 1)).ToArray();
            Assert.Equal(new[] { "FileDelete", "GetTargetFileRecycleList", "RecoveryTargetFile" }, paths);
            Assert.Contains("fileId=cloud-1", api.Requests[0].Body);
            Assert.Contains("\"r1\"", api.Requests[2].Body);
        }

        [Fact]
        public void AnUploadedFileIsRegisteredInTheCloudAndKeepsItsCloudId()
        {
            var local = Path.Combine(api.OssFolder, "plan.docx");
            Directory.CreateDirectory(api.OssFolder);
            File.WriteAllText(local, "plan");
            var file = Add("plan", "m9");
            file.FilePath = local;
            api.Reply = path =>
                path.EndsWith("/SampleData/QueryOSSInfo")
                    ? (200, "{\"success\":true,\"result\":{\"accessKeyId\":\"id\",\"accessKeySecret\":\"secret\",\"securityToken\":\"sts\",\"endPoint\":\"oss.local\",\"bucketName\":\"files\",\"deadlineTime\":\"2030-01-01T00:00:00\"}}")
                    : (200, "{\"success\":true,\"result\":{\"IsSuccess\":true,\"fileStorageDto\":{\"Id\":\"cloud-9\"}}}");

            Assert.True(AttachFileManage.Instance.UploadFileToCloudAsync(file).Result);

            Assert.Equal(FileLoadStates.UploadSuccess, file.FileLoadState);
            Assert.Equal("cloud-9", Assert.Single(Listed()).CloudFileId);
            Assert.Equal("plan", File.ReadAllText(Path.Combine(api.OssFolder, "files", "attachfile", user, "m9.docx")));
            Assert.Contains("\"MD5\":\"m9\"", api.Requests.Single(r => r.Path.EndsWith("/SetUploadFinish")).Body);
        }

        [Fact]
        public void OfflineRecoveryAsksForTheNetworkAndChangesNothing()
        {
            var file = Add("plan", "m1", "cloud-1");
            AttachFileServiceProxy.Instance.DeleteFileFromFileListManage(master, file.GetDto(), true);
            LightMessageArgs shown = null;
            MessageEventHandler showLight = (s, e) => shown = s as LightMessageArgs;
            MessageEventBus.Instance.Subscribe(MessageTokens.LightMessageEvent, showLight);
            NetWorkDetection.IsNetDisconnected = true;
            try
            {
                using (var bin = new FileRecycleBinViewModel())
                {
                    bin.RecoverCommand.Execute(new RecycleFileModel(new EvroNix.Web.Contract.Dto.RecycleFileDto { RecycleId = "r1", CloudFileId = "cloud-1", Name = "plan" }));
                }
            }
            finally
            {
                NetWorkDetection.IsNetDisconnected = false;
                MessageEventBus.Instance.UnSubscribe(MessageTokens.LightMessageEvent, showLight);
            }

            Assert.Contains("网络", shown.Message);
            Assert.Empty(api.Requests);
            Assert.Empty(Listed());
        }
    }
}
