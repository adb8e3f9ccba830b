/*
 * Runs attachment handling for one diagram from start to end. Each test instance signs up and
 * signs in a fresh account. It then adds or uploads attachment records tied to its own master id
 * and checks what the attachment list and recycle bin view models show. Uploaded writes a local
 * file and pushes it to the cloud, while Add only stores the record, so each test chooses whether
 * a cloud copy exists. Listed builds a new list view model on every call, so each assertion reads
 * the state at that moment. Sharing the Cloud fixture and the SystemContext.User collection keeps
 * these tests from running in parallel with others in that collection.
 */
using System;
using System.Collections.Generic;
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
    /// the temporary BrainMap.db, against the cloud stand-in and its object storage.
    /// </summary>
    [Collection("SystemContext.User")]
    public class AttachFileTests : IClassFixture<Cloud>
    {
        private readonly Cloud cloud;
        /// <summary>
        /// xUnit builds a new instance for every test, so each test signs up a separate account
        /// under a new mobile.
        /// </summary>
        private readonly string mobile = Cloud.NewMobile();
        private readonly string user;
        /// <summary>
        /// A fresh diagram id per test scopes every Add and Listed call, so one test's attachments
        /// do not show up in another's list.
        /// </summary>
        private readonly string master = LocalData.NewId();

        public AttachFileTests(Cloud cloud)
        {
            this.cloud = cloud;
            cloud.Server.AddAccount(mobile, "pw", "Ann");
            // The returned id goes into the sync model passed to DataSync in the recycle test.
            user = Cloud.SignIn(mobile, "pw").UserId;
        }

        private AttachFileInfoModel Uploaded(string name, string content)
        {
            var local = Path.Combine(Cloud.OssFolder, "local", Guid.NewGuid() + ".docx");
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            File.WriteAllText(local, content);
            // A random md5 keeps each upload distinct from other records, because records sharing
            // name and md5 are listed once, as the first test shows.
            var file = Add(name, Guid.NewGuid().ToString("N"));
            file.FilePath = local;
            // Result blocks until the upload ends, so callers can read CloudFileId and
            // FileLoadState straight away.
            Assert.True(AttachFileManage.Instance.UploadFileToCloudAsync(file).Result);
            return file;
        }

        private AttachFileInfoModel Add(string name, string md5, string cloudFileId = null)
        {
            // SHA1 is built from md5, so two records added with the same md5 also match on SHA1;
            // the size is fixed at 10 and never checked.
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
            // Two records share name and md5, and only the second carries a cloud id; the list
            // must show one "plan" entry holding cloud-1, plus "notes".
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
            var file = Uploaded("plan", "plan");
            // The sync runs before the delete; the recycle entry checked below reports the deleter
            // name given here.
            SynchManage.Instance.DataSync(new SyncUserModel { SyncId = user, NikeName = "Ann" });

            // What AttachFileListViewModel's delete does for a file with a cloud copy.
            AttachFileServiceProxy.Instance.DeleteFileFromFileListManage(master, file.GetDto(), true);
            // Both the list removal and the cloud deletion must succeed before the list for master
            // is empty.
            Assert.True(AttachFileManage.Instance.DeleteFileFromCould(master, file.CloudFileId));
            Assert.Empty(Listed());

            using (var bin = new FileRecycleBinViewModel())
            {
                bin.RefreshFileList(master);
                var recycled = Assert.Single(bin.RecycleFiles);
                Assert.Equal(("plan", "Ann"), (recycled.Name, recycled.DeleterName));

                // Recovery drops the entry from the bin view model at once; the second refresh
                // confirms the bin is still empty after reloading.
                bin.RecoverCommand.Execute(recycled);

                Assert.Empty(bin.RecycleFiles);
                bin.RefreshFileList(master);
                Assert.Empty(bin.RecycleFiles);
            }
            // The recovered attachment is listed again with the same CloudFileId as the upload.
            Assert.Equal(file.CloudFileId, Assert.Single(Listed()).CloudFileId);
        }

        [Fact]
        public void AFileUploadedByOneClientIsDownloadedByAnother()
        {
            var file = Uploaded("plan", "the plan " + Guid.NewGuid());
            Assert.Equal(FileLoadStates.UploadSuccess, file.FileLoadState);
            Assert.Equal(file.CloudFileId, Assert.Single(Listed()).CloudFileId);

            string other = Cloud.NewMobile();
            cloud.Server.AddAccount(other, "pw", "Bob");
            // The download runs after a second account has signed in, so it fetches an object
            // uploaded under the first account.
            Cloud.SignIn(other, "pw");
            var target = Path.Combine(Cloud.OssFolder, "bob", "plan.docx");
            AttachFileManage.Instance.DownloadFile(target, file.CloudFileId);

            // The download lands under a temporary name and is moved to target when complete.
            Assert.True(Cloud.Eventually(() => File.Exists(target)));
            Assert.Equal(File.ReadAllText(file.FilePath), File.ReadAllText(target));
        }

        /// <summary>
        /// The list's 下载 for an attachment whose local copy is there but out of date.
        /// </summary>
        [Fact]
        public void DownloadReplacesAnOutdatedLocalCopy()
        {
            var file = Uploaded("plan", "the plan " + Guid.NewGuid());
            string uploaded = File.ReadAllText(file.FilePath);
            // Overwriting the local file makes it differ from the uploaded object, so the download
            // must replace it.
            File.WriteAllText(file.FilePath, "an older plan");

            AttachFileManage.Instance.DownloadFile(file);

            // The download finishes asynchronously, so the test waits for the state to leave
            // Downloading before comparing content.
            Assert.True(Cloud.Eventually(() => file.FileLoadState != FileLoadStates.Downloading));
            Assert.Equal(uploaded, File.ReadAllText(file.FilePath));
        }

        [Fact]
        public void ADownloadThatFailsIsShownAsFailed()
        {
            var file = Uploaded("plan", "the plan " + Guid.NewGuid());
            // The stored object goes, so the object store answers 404.
            string url = new DownLoadFile().GetFileInfo(new List<string> { file.CloudFileId }).Single().OSSDownloadUrl;
            // The part of the URL after "/oss/" (its index plus 5 characters) is the object's path
            // under the brainmap folder, so deleting that file removes the stored object.
            File.Delete(Path.Combine(Cloud.OssFolder, "brainmap", url.Substring(url.IndexOf("/oss/") + 5)));

            AttachFileManage.Instance.DownloadFile(file);

            Assert.True(Cloud.Eventually(() => file.FileLoadState == FileLoadStates.DownloadFail));
        }

        [Fact]
        public void OfflineRecoveryAsksForTheNetworkAndChangesNothing()
        {
            // The record is only added, never uploaded, and is then sent to the recycle bin.
            var file = Add("plan", "m1", "cloud-1");
            AttachFileServiceProxy.Instance.DeleteFileFromFileListManage(master, file.GetDto(), true);
            LightMessageArgs shown = null;
            // The handler keeps the last light message so its text can be checked after the
            // command runs.
            MessageEventHandler showLight = (s, e) => shown = s as LightMessageArgs;
            MessageEventBus.Instance.Subscribe(MessageTokens.LightMessageEvent, showLight);
            // The network flag and the bus subscription are static state, so the finally block
            // restores both even if recovery throws.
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

            // The shown message must contain the network wording, and the list must stay empty,
            // showing the recovery changed nothing.
            Assert.Contains("网络", shown.Message);
            Assert.Empty(Listed());
        }
    }
}
