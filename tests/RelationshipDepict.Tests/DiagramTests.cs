using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Miverio.IA.Infrastructure.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using RelationshipDepict.ReadOnly;
using RelationshipDepict.View;
using Telerik.Windows.Diagrams.Core;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// The diagram editor (012) on the paths that touch no WPF type. The editor's node, link and
    /// diagram models (NodeModel, LinkModel, DiagramInfo, the style models) carry WPF value types
    /// (Point, Visibility, Color), so building, serialising or pasting a diagram through them, the
    /// template and attachment handlers and the theme cache need the WPF runtime and are not run here.
    /// </summary>
    public class DiagramTests
    {
        private static readonly object AllowGate = new object();

        private static HUndoRedoService UndoService(params string[] allowed)
        {
            lock (AllowGate)
            {
                foreach (string name in allowed)
                {
                    HUndoRedoService.AllowOperater.Add(name);
                }
            }
            return new HUndoRedoService();
        }

        [Fact]
        public void AnAddIsUndoneAndRedone()
        {
            var service = UndoService("Add Node");
            var nodes = new List<string>();
            service.ExecuteCommand(new UndoableDelegateCommand("Add Node", r => nodes.Add("child"), u => nodes.Remove("child")));
            Assert.Equal(new[] { "child" }, nodes);

            service.Undo();
            Assert.Empty(nodes);
            Assert.True(service.CanRedo());

            service.Redo();
            Assert.Equal(new[] { "child" }, nodes);
            Assert.False(service.CanRedo());
        }

        [Fact]
        public void ATransactionIsOneUndoStepAndANewActionDropsTheRedoStack()
        {
            var service = UndoService("Add Node", "Add Link");
            var log = new List<string>();
            using (service.BeginTransaction("Paste Items"))
            {
                service.ExecuteCommand(new UndoableDelegateCommand("Add Node", r => log.Add("node"), u => log.Remove("node")));
                using (service.BeginTransaction())
                {
                    service.ExecuteCommand(new UndoableDelegateCommand("Add Link", r => log.Add("link"), u => log.Remove("link")));
                }
                // The inner scope closing does not record anything yet.
                Assert.False(service.CanUndo());
            }
            Assert.Single(service.UndoStack);

            service.Undo();
            Assert.Empty(log);
            service.ExecuteCommand(new UndoableDelegateCommand("Add Node", r => log.Add("other"), u => log.Remove("other")));
            Assert.False(service.CanRedo());
        }

        [Fact]
        public void IgnoredAndUnregisteredCommandsRunButAreNotRecorded()
        {
            var service = UndoService("Add Node");
            int runs = 0;
            using (service.Ignore())
            {
                service.ExecuteCommand(new UndoableDelegateCommand("Add Node", r => runs++, u => runs--));
            }
            service.ExecuteCommand(new UndoableDelegateCommand("Not Registered", r => runs++, u => runs--));
            Assert.Equal(2, runs);
            Assert.False(service.CanUndo());
        }

        [Fact]
        public void AnIgnoredCommandInsideATransactionIsNotRecorded()
        {
            var service = UndoService("Add Node");
            var log = new List<string>();
            using (service.BeginTransaction("Paste Items"))
            {
                service.ExecuteCommand(new UndoableDelegateCommand("Add Node", r => log.Add("node"), u => log.Remove("node")));
                using (service.Ignore())
                {
                    service.ExecuteCommand(new UndoableDelegateCommand("Add Node", r => log.Add("placeholder"), u => log.Remove("placeholder")));
                }
            }
            Assert.Single(service.UndoStack);

            service.Undo();
            Assert.Equal(new[] { "placeholder" }, log);
        }

        [Fact]
        public void TheUndoBufferKeepsTheNewestSteps()
        {
            var service = UndoService("Add Node");
            service.UndoBufferSize = 2;
            var nodes = new List<int>();
            for (int i = 0; i < 3; i++)
            {
                int n = i;
                service.ExecuteCommand(new UndoableDelegateCommand("Add Node", r => nodes.Add(n), u => nodes.Remove(n)));
            }
            service.Undo();
            service.Undo();
            service.Undo();
            Assert.Equal(new[] { 0 }, nodes);
        }

        /// <summary>
        /// Copy data as the editor writes it (CopyCommandExecute): a CopyData whose NodeData and
        /// LinkData are JSON strings; the paste renews every id before the nodes are built.
        /// </summary>
        [Fact]
        public void PastedCopyDataOfTwoNodesGetsNewIdsAndKeepsItsLink()
        {
            string parent = Guid.NewGuid().ToString(), child = Guid.NewGuid().ToString();
            object Node(string id, string parentId) => new { Id = id, ParentNodeId = parentId, Content = new { type = "RelationshipDepict.ReadOnly.TextInfoModel", dto = new { Id = id, SubjectText = "n" } } };
            var nodes = new[] { Node(parent, null), Node(child, parent) };
            var links = new[] { new { SourceId = parent, TargetId = child, Content = new { type = "RelationshipDepict.ReadOnly.ManualRelationLink", dto = new { Id = Guid.NewGuid().ToString(), SourceId = parent, TargetId = child } } } };
            string copied = JsonConvert.SerializeObject(new CopyData { NodeData = JsonConvert.SerializeObject(nodes), LinkData = JsonConvert.SerializeObject(links) });

            var data = JsonConvert.DeserializeObject<CopyData>(copied.GetPasteCopyDateStr());
            var pastedNodes = JArray.Parse(data.NodeData);
            var pastedLink = JArray.Parse(data.LinkData).Single();
            string newParent = (string)pastedNodes[0]["Id"], newChild = (string)pastedNodes[1]["Id"];

            Assert.DoesNotContain(newParent, new[] { parent, child });
            Assert.DoesNotContain(newChild, new[] { parent, child });
            Assert.Equal(newParent, (string)pastedNodes[1]["ParentNodeId"]);
            Assert.Equal(newChild, (string)pastedNodes[1]["Content"]["dto"]["Id"]);
            Assert.Equal((newParent, newChild), ((string)pastedLink["SourceId"], (string)pastedLink["TargetId"]));
            Assert.Equal((newParent, newChild), ((string)pastedLink["Content"]["dto"]["SourceId"], (string)pastedLink["Content"]["dto"]["TargetId"]));
            // A second paste of the same copy gets yet other ids.
            Assert.NotEqual(newParent, (string)JArray.Parse(JsonConvert.DeserializeObject<CopyData>(copied.GetPasteCopyDateStr()).NodeData)[0]["Id"]);
        }

        /// <summary>
        /// The system template that ships in the program's Template folder, listed as the template
        /// center lists it and read as TemplateApplyCommandexecute reads it (GetTemplateDateStr, then
        /// DiagramInfo, whose WPF types are read here as JSON): one central topic whose appearance
        /// and font carry the colours the apply moves into their H* copies.
        /// </summary>
        [Fact]
        public void TheShippedTemplateGivesACentralTopicWithItsStyles()
        {
            var load = typeof(TemplateCenterViewModel).GetMethod("LoadTemplates", BindingFlags.NonPublic | BindingFlags.Static);
            var template = Assert.Single((List<TemplateModel>)load.Invoke(null, new object[] { FileAndFolderConstants.LocalApplicationSystemTemplatePath, true }));
            var node = Assert.Single(JObject.Parse(template.DiagramData.GetTemplateDateStr())["Nodes"]);
            Assert.Equal("中心主题", (string)node["Content"]["dto"]["SubjectText"]);
            foreach (string color in new[] { "AppearanceStyle.IconBackground", "AppearanceStyle.IconStroke", "FontStyle.Background", "FontStyle.Foreground" })
            {
                Assert.NotNull((string)node.SelectToken(color));
            }
        }

        /// <summary>
        /// The editor's Save writes the DiagramInfo JSON through SaveChartData; opening the chart
        /// reads it back. Saving changes only the content columns of the chart.
        /// </summary>
        [Fact]
        public void ASavedDiagramIsReadBackAndTheChartKeepsItsOtherColumns()
        {
            IRelationshipDepict service = LocalData.Service;
            var chart = LocalData.Chart(LocalData.NewId());
            service.UpdatePassword(chart.Id, "secret");
            string diagram = "{\"Zoom\":1.5,\"Nodes\":[{\"Id\":\"root\"}],\"Links\":[]}";

            service.SaveChartData(new ThinkingChartDto { Id = chart.Id, DiagramId = chart.DiagramId, DiagramData = diagram, Subject = "root", Modifyerid = "u", Modifytime = DateTime.Now });

            var open = service.GetOpenChartDto(chart.Id);
            Assert.Equal(diagram, open.DiagramData);
            Assert.True(open.IsEncryption);
            Assert.Equal(chart.Name, open.Name);
        }

        [Fact]
        public void SavingAChartThatIsNotStoredYetAddsIt()
        {
            IRelationshipDepict service = LocalData.Service;
            var chart = new ThinkingChartDto { Id = LocalData.NewId(), DiagramId = LocalData.NewId(), Name = "new", DiagramData = "{}", Createtime = DateTime.Now, Modifytime = DateTime.Now };
            service.SaveChartData(chart);
            Assert.Equal("{}", service.GetOpenChartDto(chart.Id).DiagramData);
        }

        [Fact]
        public void ThemesAndEachDiagramsDefaultThemeAreStored()
        {
            IRelationshipDepict service = LocalData.Service;
            string diagram = LocalData.NewId();
            var style = new ThinkingMapStyleDto { Id = LocalData.NewId(), Name = "mine", StyleType = 1, Ico = new byte[] { 1, 2 }, StyleData = "{}", CreateTime = DateTime.Now };
            service.SaveStyle(style);
            service.SetDiagramDefaultStyle(diagram, 1, style.Id);

            var stored = service.GetAllStyles().Single(s => s.Id == style.Id);
            Assert.Equal(new byte[] { 1, 2 }, stored.Ico);
            Assert.Equal(style.Id, service.GetDiagramDefaultStyle(diagram, 1));

            // Deleting a theme also drops it as a default.
            service.DeleteStyle(style.Id);
            Assert.DoesNotContain(service.GetAllStyles(), s => s.Id == style.Id);
            Assert.Null(service.GetDiagramDefaultStyle(diagram, 1));
        }
    }
}
