/*
 * Runs the chart library's client-side jobs against the local data service: .brain export and
 * import, XMind conversion, list filtering and search, chart passwords, and the upgrade check
 * against the Cloud fixture's server. Non-public view-model methods are reached through Call,
 * which finds them by name with reflection and unwraps TargetInvocationException so asserts see
 * the method's own exception. NewPage supplies an instance for those calls. Every test creates its
 * charts with fresh ids from LocalData.NewId, so tests share one database and narrow results to
 * their own ids. Tests in one named xUnit collection run one after another, which matters because
 * some set process-wide statics on SystemContext.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using Miverio.IA.Client.Common;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Security;
using Miverio.XMindAPI;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using RelationshipDepict.ServiceProxy;
using RelationshipDepict.View;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// 001's jobs on paths that touch no WPF type. The chart library's view model (BrainMapPageViewModel)
    /// needs WPF from its constructor and its statics on, so its own methods are called on an
    /// instance made without running either, and its constants are read from metadata.
    /// </summary>
    [Collection("SystemContext.User")]
    public class ClientTests : IClassFixture<Cloud>
    {
        /// <summary>
        /// Every test reads and writes through this one shared service, so rows made by other tests
        /// are present too.
        /// </summary>
        private readonly IRelationshipDepict service = LocalData.Service;
        /// <summary>
        /// xUnit creates the fixture once for all tests in the class and hands it to each instance;
        /// only the upgrade test uses its Server.
        /// </summary>
        private readonly Cloud cloud;

        public ClientTests(Cloud cloud)
        {
            this.cloud = cloud;
        }

        /// <summary>
        /// typeof runs no static constructor, so reflection on this handle does not by itself start
        /// the class's statics.
        /// </summary>
        private static readonly Type Page = typeof(BrainMapPageViewModel);

        /// <summary>
        /// GetRawConstantValue reads a const field's value from metadata and works only on literal
        /// fields. If the name is missing, GetField returns null and the call throws
        /// NullReferenceException.
        /// </summary>
        private static string PageConstant(string name) => (string)Page.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();

        /// <summary>
        /// Calls a non-public instance method, rethrowing what it throws.
        /// </summary>
        internal static T Call<T>(object target, string method, params object[] args)
        {
            try
            {
                // GetMethod with these flags throws AmbiguousMatchException when more than one
                // overload has the name. args must match the method's parameters in count and
                // type.
                return (T)target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                // Reflection wraps whatever the method throws in TargetInvocationException, so
                // rethrowing the inner one lets asserts such as Assert.Throws match the real type.
                throw ex.InnerException;
            }
        }

        /// <summary>
        /// The chart library's view model made without its constructor (which needs WPF).
        /// </summary>
        internal static BrainMapPageViewModel NewPage() => (BrainMapPageViewModel)RuntimeHelpers.GetUninitializedObject(Page);

        /// <summary>
        /// Each call makes a new folder under the system temp path, named with a Guid in N format
        /// (32 hex digits), and returns its full path.
        /// </summary>
        private static string TempFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rd-client-" + Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>
        /// Export as ExportTask writes a .brain file (ExportInfo.json and the chart zipped with the
        /// page's zip password, then AES-encrypted with its key), import as ImportBrainFile reads it.
        /// </summary>
        [Fact]
        public void ChartExportedToABrainFileAndImportedBackIsTheSameChart()
        {
            // Both values come from the page class, so the file is built with the same zip
            // password and AES key the page uses. A new user id keeps the imported chart apart
            // from other tests' data.
            string key = PageConstant("FileCryptKey"), zipPassword = PageConstant("ZipPassword"), user = LocalData.NewId();
            var chart = LocalData.Chart(user, name: "旅行计划");
            // The saved content gives the round trip something to compare: the diagram JSON, and a
            // three-byte thumbnail that is checked at the end.
            service.SaveChartData(new ThinkingChartDto { Id = chart.Id, DiagramData = "{\"Nodes\":[{\"Id\":\"n1\"}]}", Subject = "旅行计划", Modifytime = DateTime.Now, Thumbnail = new byte[] { 1, 2, 3 } });
            string work = TempFolder(), exportDir = Path.Combine(work, "ExportTempFiles"), brain = Path.Combine(work, "chart.brain");
            Directory.CreateDirectory(exportDir);
            // The manifest is written before ExportChart fills the folder. Its IsOnlyExportDiagram
            // flag is read back after unzipping to show it survived the zip and the encryption.
            File.WriteAllText(Path.Combine(exportDir, "ExportInfo.json"), JsonConvert.SerializeObject(new DiagramExportInfo { TaskId = chart.Id, IsOnlyExportDiagram = true, Version = "1.0.0.0" }));
            // The test relies on this call writing a thumbnail.jpg into the folder, because that
            // file is read back after the import.
            Assert.True(RelationshipDepictProxy.Instance.ExportChart(chart.Id, exportDir));
            // The using block must close before the encryption step. Disposing ZipOutputStream
            // finishes the archive and closes the file, which is then read whole and overwritten.
            using (var zip = new ZipOutputStream(File.Create(brain)) { Password = zipPassword })
            {
                // Level 9 is the strongest Deflate compression.
                zip.SetLevel(9);
                FileHelper.ZipMultiFiles(exportDir, zip, "");
            }
            // Encryption covers the finished zip bytes, so the file is a zip inside AES, and the
            // import must undo the two layers in reverse order.
            File.WriteAllBytes(brain, AESHelper.Encrypt(key, File.ReadAllBytes(brain)));

            // A fresh id makes the import a second chart instead of overwriting the source, so
            // before and after can be compared.
            string importDir = Path.Combine(work, "ImportTempFiles"), newId = LocalData.NewId();
            // The whole file is decrypted into memory and unzipped from there, so no decrypted
            // copy is written to disk.
            using (var decrypted = new MemoryStream(AESHelper.Decrypt(key, File.ReadAllBytes(brain))))
            using (var zip = new ZipInputStream(decrypted) { Password = zipPassword })
            {
                FileHelper.UnZipMultiFiles(brain, zip, importDir);
            }
            // The test expects the unzipped files under a subfolder named after the export folder,
            // ExportTempFiles.
            string imported = Path.Combine(importDir, "ExportTempFiles");
            Assert.True(JsonConvert.DeserializeObject<DiagramExportInfo>(File.ReadAllText(Path.Combine(imported, "ExportInfo.json"))).IsOnlyExportDiagram);
            RelationshipDepictProxy.Instance.ImportChart(newId, imported, user);
            // Import and thumbnail update are two separate calls, and the final thumbnail assert
            // depends on the second one.
            RelationshipDepictProxy.Instance.UpdateThumbnail(newId, File.ReadAllBytes(Path.Combine(imported, "thumbnail.jpg")));

            OpenChartDto before = service.GetOpenChartDto(chart.Id), after = service.GetOpenChartDto(newId);
            // Name and diagram data must match, but DiagramId must differ: the import gets its own
            // diagram and does not point at the source's.
            Assert.Equal((before.Name, before.DiagramData), (after.Name, after.DiagramData));
            Assert.NotEqual(before.DiagramId, after.DiagramId);
            // The bytes 1, 2, 3 went through ExportChart to thumbnail.jpg, then through the zip
            // and AES, and back through UpdateThumbnail unchanged.
            Assert.Equal(new byte[] { 1, 2, 3 }, service.GetThinkingChartImages(new List<string> { newId }).Single().Thumbnail);
        }

        /// <summary>
        /// ImportXMindFile: one Xml per sheet from GetXMindXml, nodes nested under their parents;
        /// detached topics are left out.
        /// </summary>
        [Fact]
        public void XMindSheetBecomesTheDiagramXmlOfItsAttachedTopics()
        {
            var rows = new XMindFactory(XMindTests.MakeXMind(XMindTests.Sheet)).XMindData();

            // The call runs on an instance whose constructor never ran, so it shows that
            // GetXMindXml works from its argument alone.
            var xml = Call<XmlDocument>(NewPage(), "GetXMindXml", rows);

            // The document element carries the root topic's name. Its first Node child is the root
            // topic itself, and children are nested Node elements in the order the sheet gives
            // them.
            Assert.Equal("Root", xml.DocumentElement.GetAttribute("Name"));
            XmlElement root = (XmlElement)xml.DocumentElement.SelectSingleNode("Node");
            Assert.Equal("Root", root.GetAttribute("Text"));
            Assert.Equal(new[] { "A", "B" }, root.SelectNodes("Node").Cast<XmlElement>().Select(n => n.GetAttribute("Text")));
            Assert.Equal("A1", ((XmlElement)root.SelectSingleNode("Node/Node")).GetAttribute("Text"));
            // The XPath searches the whole document, so a Floating node at any depth would fail
            // this check.
            Assert.Null(xml.SelectSingleNode("//Node[@Text='Floating']"));
            // An empty row list yields null, not an empty document.
            Assert.Null(Call<XmlDocument>(NewPage(), "GetXMindXml", new List<XMindNode>()));
        }

        /// <summary>
        /// GetHandling/GetHandled/filter, which the page's list applies: in progress or archived,
        /// own, unbound or shared with the user, and the search by name. (Sorting and the pages of 25
        /// run in the page's UI-thread step and are not reachable here.)
        /// </summary>
        [Fact]
        public void ChartLibraryListsInProgressAndArchivedChartsForTheUserAndSearchesByName()
        {
            string user = LocalData.NewId(), other = LocalData.NewId();
            var own = LocalData.Chart(user, name: "Own plan", bindUser: user);
            var unbound = LocalData.Chart(user, name: "Loose 旅行");
            var archived = LocalData.Chart(user, name: "Done", state: 1, bindUser: user);
            var shared = LocalData.Chart(user, name: "Shared 旅行", bindUser: other, hasSynergy: true);
            var notShared = LocalData.Chart(user, name: "Foreign", bindUser: other, hasSynergy: true);
            var archivedUnbound = LocalData.Chart(user, name: "Old", state: 1);
            // Only shared gets a role for user, and the role is keyed by the chart's DiagramId as
            // MasterDiagramId. notShared, also bound to other and flagged hasSynergy, gets none,
            // and that is the one difference between them.
            service.AddSynergyRole(new SynergyRoleDto { Id = LocalData.NewId(), MasterDiagramId = shared.DiagramId, SynergyUserId = user, Role = (int)SynergyRoleType.GeneralUser });
            var all = service.GetAllChartByUserId(user);
            // The filters take the user's shared diagrams as a dictionary keyed by diagram id.
            // Distinct is needed because ToDictionary throws ArgumentException on a duplicate key,
            // which two roles on one diagram would produce.
            var roles = service.GetSynergyRoleByUserId(user).Select(r => r.MasterDiagramId).Distinct().ToDictionary(t => t, t => t);
            var page = NewPage();
            // This local function binds page, all and roles, so each assert names only the filter
            // method and the user. It returns the ids of the charts the filter keeps.
            IEnumerable<string> Ids(string method, string userId) => Call<List<ThinkingChartDto>>(page, method, all, userId, roles).Select(c => c.Id);
            // The shared database also holds other tests' charts, so every result is intersected
            // with these six ids. The filters' output order is not under test, so both sides are
            // sorted where more than one id is expected.
            var mine = new[] { own.Id, unbound.Id, archived.Id, shared.Id, notShared.Id, archivedUnbound.Id };

            Assert.Equal(new[] { own.Id, unbound.Id, shared.Id }.OrderBy(i => i), Ids("GetHandling", user).Intersect(mine).OrderBy(i => i));
            Assert.Equal(new[] { archived.Id, archivedUnbound.Id }.OrderBy(i => i), Ids("GetHandled", user).Intersect(mine).OrderBy(i => i));
            // The shared chart reads StateType 1 although it was created without a state argument,
            // yet GetHandling still lists it.
            Assert.Equal(1, all.Single(c => c.Id == shared.Id).StateType);
            // Signed out: only charts bound to nobody and shared with nobody.
            Assert.Equal(new[] { unbound.Id }, Ids("GetHandling", "").Intersect(mine));
            Assert.Equal(new[] { archivedUnbound.Id }, Ids("GetHandled", "").Intersect(mine));

            // Keywords lives on the page instance, so it applies to later filter calls through the
            // same page. unbound and shared have the term in their names; own does not.
            page.Keywords = "旅行";
            Assert.Equal(new[] { unbound.Id, shared.Id }.OrderBy(i => i), Ids("GetHandling", user).Intersect(mine).OrderBy(i => i));
            // The chart is named Done and the keyword is DONE, so the name search ignores case.
            page.Keywords = "DONE";
            Assert.Equal(new[] { archived.Id }, Ids("GetHandled", user).Intersect(mine));
        }

        /// <summary>
        /// The chart's password is set through the service. The check dialog then confirms it by
        /// chart, and the input dialog confirms it by master chart id.
        /// </summary>
        [Fact]
        public void EncryptedChartOpensOnlyWithItsPassword()
        {
            var chart = LocalData.Chart(LocalData.NewId());
            Assert.True(service.UpdatePassword(chart.Id, "abc123"));
            var check = new CheckPasswordViewModel();
            // Type 0 with the chart as a TaskInfoModel. The Password set here is not kept: the
            // null assert after Initialized shows it is cleared.
            check.InitParm(new Dictionary<string, object> { { "type", "0" }, { "data", new TaskInfoModel { Id = chart.Id, Password = "abc123" } } });
            check.Initialized();
            bool? confirmed = null;
            // The callback is set after Initialized. A wrong password leaves it uncalled rather
            // than calling it with false, which is why confirmed stays null.
            check.ConfirmComplated = ok => confirmed = ok;
            Assert.Null(check.TaskModel.Password);

            check.TaskModel.Password = "abc124";
            check.ConfirmCommand.Execute(null);
            Assert.Null(confirmed);
            check.TaskModel.Password = "abc123";
            check.ConfirmCommand.Execute(null);
            Assert.True(confirmed);

            var input = new InputPasswordViewModel();
            input.InitParm(new Dictionary<string, object> { { "masterchartid", service.GetMasterChartId(chart.Id) } });
            object result = null;
            // HCommand wraps the lambda, so the dialog's result reaches the test through
            // ConfirmResultCommand.
            input.ConfirmResultCommand = new HCommand(o => result = o);
            input.Password = "nope";
            input.ConfirmCommand.Execute(null);
            // A wrong password sets the message and does not run the result command.
            Assert.Equal(("密码不正确！", null), (input.Message, result));
            input.Password = "abc123";
            input.ConfirmCommand.Execute(null);
            // The result arrives boxed as object, so it is compared with Equal rather than True.
            Assert.Equal(true, result);
        }

        /// <summary>
        /// Length is checked before the match: five characters fail on length even though both
        /// fields agree.
        /// </summary>
        [Fact]
        public void ChartPasswordIsSetWithSixToTwentyMatchingCharactersAndRemovedWithTheCurrentOne()
        {
            var chart = LocalData.Chart(LocalData.NewId());
            string master = service.GetMasterChartId(chart.Id);
            var args = new Dictionary<string, object> { { "masterchartid", master } };
            var set = new EncryptionPasswordViewModel();
            set.InitParm(args);
            (set.Password, set.Password2) = ("12345", "12345");
            set.ConfirmCommand.Execute(null);
            Assert.Equal("密码长度应为6到20个字符", set.Message);
            (set.Password, set.Password2) = ("123456", "123457");
            // 123456 and 123457 pass the length rule (6 to 20) and fail only the match.
            set.ConfirmCommand.Execute(null);
            Assert.Equal("两次输入的密码不一致！", set.Message);
            // Only Password2 changes; Password keeps 123456 from the previous step.
            set.Password2 = "123456";
            set.ConfirmCommand.Execute(null);
            Assert.True(service.GetOpenChartDto(chart.Id).IsEncryption);

            var remove = new DeletePasswordViewModel();
            remove.InitParm(args);
            object removed = null;
            remove.ConfirResultCommand = new HCommand(o => removed = o);
            remove.Password = "654321";
            // A wrong current password leaves the chart encrypted.
            remove.ConfirmCommand.Execute(null);
            Assert.True(service.GetOpenChartDto(chart.Id).IsEncryption);
            remove.Password = "123456";
            remove.ConfirmCommand.Execute(null);
            Assert.Equal(true, removed);
            Assert.False(service.GetOpenChartDto(chart.Id).IsEncryption);
        }

        /// <summary>
        /// Resetting a forgotten password needs the super password: none is issued on this client
        /// (SecurityHelper refuses), so the reset is refused; with one in the context the remaining
        /// rules apply in order.
        /// </summary>
        [Fact]
        public void PasswordResetNeedsTheSuperPasswordThenANewPasswordTypedTwice()
        {
            var chart = LocalData.Chart(LocalData.NewId());
            service.UpdatePassword(chart.Id, "old-pass");
            // Each case gets a fresh dialog, so the checks share no state. Each passes type 0 and
            // the chart as data, and sets the three fields after Initialized.
            ResetPasswordViewModel Reset(string super, string password, string password2)
            {
                var reset = new ResetPasswordViewModel();
                reset.InitParm(new Dictionary<string, object> { { "type", "0" }, { "data", new TaskInfoModel { Id = chart.Id } } });
                reset.Initialized();
                (reset.SuperPassword, reset.TaskModel.Password, reset.TaskModel.Password2) = (super, password, password2);
                return reset;
            }
            Assert.Null(SystemContext.SuperPassword);
            // With no super password in the context, the reset does not go through, and old-pass
            // still opens the chart.
            Reset("anything", "new-pass", "new-pass").ConfirmCommand.Execute(null);
            Assert.True(service.CheckPassword(chart.Id, "old-pass"));

            // This sets a process-wide static; the finally block resets it to null so later tests
            // see the starting state.
            SystemContext.SuperPassword = "super-1";
            try
            {
                // Each case passes every rule ahead of the one it breaks: an empty super password,
                // a wrong one, a three-character new password, then two that differ.
                Assert.Equal("超级密码长度应为1到40个字符", Call<string>(Reset("", "new-pass", "new-pass"), "ValidateInput"));
                Assert.Equal("超级密码不正确!", Call<string>(Reset("super-2", "new-pass", "new-pass"), "ValidateInput"));
                Assert.Equal("密码长度应为6到20个字符", Call<string>(Reset("super-1", "new", "new"), "ValidateInput"));
                Assert.Equal("两次输入的密码不一致！", Call<string>(Reset("super-1", "new-pass", "new-pas2"), "ValidateInput"));
                // All rules pass, so the confirm stores new-pass, which CheckPassword then
                // accepts.
                Reset("super-1", "new-pass", "new-pass").ConfirmCommand.Execute(null);
                Assert.True(service.CheckPassword(chart.Id, "new-pass"));
            }
            finally
            {
                SystemContext.SuperPassword = null;
            }
        }

        /// <summary>
        /// VersionInfoViewModel.CheckedUpdate (run at start and from the version dialog) against the
        /// cloud stand-in's GetNewVersion: a newer release is offered with its notes and force flag,
        /// the installed one is the newest, and no release leaves the check as it was.
        /// </summary>
        [Fact]
        public void UpgradeCheckOffersANewerReleaseOfTheServer()
        {
            SystemContext.Product.InstalledVersion = new Version(1, 0, 0, 0);
            // Each check gets a fresh model built without its constructor, so no state from one
            // check carries into the next.
            VersionInfoViewModel Check() => (VersionInfoViewModel)RuntimeHelpers.GetUninitializedObject(typeof(VersionInfoViewModel));

            cloud.Server.NewestClientVersion = cloud.Release("1.2.0.0", true);
            var newer = Check();
            // .Result blocks until the check finishes. True means an update is offered, with State
            // Updated and the offered version in MaxVersion.
            Assert.True(newer.CheckedUpdate().Result);
            Assert.Equal((VersionInfoViewModel.VesionState.Updated, "1.2.0.0"), (newer.State, newer.MaxVersion));
            // UpdateInfoText carries the release's updateContent text that Cloud.Release puts into
            // every release.
            Assert.Contains("新增模板中心", newer.UpdateInfoText);

            cloud.Server.NewestClientVersion = cloud.Release("1.0.0.0", true);
            var same = Check();
            // An equal version is not an update, but MaxVersion still reports the version the
            // server returned.
            Assert.False(same.CheckedUpdate().Result);
            Assert.Equal((VersionInfoViewModel.VesionState.MaxVersion, "1.0.0.0"), (same.State, same.MaxVersion));

            cloud.Server.NewestClientVersion = null;
            var none = Check();
            Assert.False(none.CheckedUpdate().Result);
            // With no release, State stays Checking and MaxVersion stays null.
            Assert.Equal((VersionInfoViewModel.VesionState.Checking, null), (none.State, none.MaxVersion));
        }
    }
}
