using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Xml;
using EvroNix.Web.Contract;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.XMindAPI;
using RelationshipDepict.Dto;
using RelationshipDepict.ServiceProxy;
using RelationshipDepict.View.HomePage;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// The chart library (BrainMapPageViewModel) on paths that touch no WPF type: the views a chart opens
    /// in, the chart tab the "+" builds and NavigationService.Navigate (which names Window) are WPF,
    /// so the steps around them are taken as the program takes them, with the page's own methods.
    /// </summary>
    [Collection("SystemContext.User")]
    public class ChartLibraryTests
    {
        /// <summary>
        /// Roles as 012 gives partners (TargetAuthorityEnum) and sync stores them; the chart opened as
        /// OpenArchiveCommand opens it (GetLatelyOpenChartDto, IsAuthority); OpenChart puts
        /// SynergyRoleType.GeneralUser on the read-only board and every other role on the editable one.
        /// </summary>
        [Fact]
        public void CollaboratorOpensTheChartEditableAndOnlookerReadOnly()
        {
            string user = LocalData.NewId(), owner = LocalData.NewId();
            SynergyRoleType Opened(TargetAuthorityEnum role)
            {
                var chart = LocalData.Chart(owner);
                LocalData.Service.SynchSynergyRole(new List<SynergyRoleDto>
                {
                    new SynergyRoleDto { MasterDiagramId = chart.DiagramId, SynergyUserId = owner, Role = (int)TargetAuthorityEnum.Owner },
                    new SynergyRoleDto { MasterDiagramId = chart.DiagramId, SynergyUserId = user, Role = (int)role },
                });
                var open = RelationshipDepictProxy.Instance.GetLatelyOpenChartDto(RelationshipDepictProxy.Instance.GetMasterChartId(chart.Id));
                var args = new object[] { open, null };
                Assert.True(ClientTests.Call<bool>(ClientTests.NewPage(), "IsAuthority", args));
                return (SynergyRoleType)args[1];
            }
            SystemContext.User = new AppUserInfo { UserID = user };

            Assert.NotEqual(SynergyRoleType.GeneralUser, Opened(TargetAuthorityEnum.协作者));
            Assert.Equal(SynergyRoleType.GeneralUser, Opened(TargetAuthorityEnum.围观者));
        }

        private class CountingCommand : ICommand
        {
            public int Count;
            public event EventHandler CanExecuteChanged { add { } remove { } }
            public bool CanExecute(object parameter) => true;
            public void Execute(object parameter) => Count++;
        }

        /// <summary>
        /// Each visit of 脑力图 makes a new page model (ModelManager.RealUri, as Navigate does), and
        /// choosing 日程 disposes it (NavigationService.AddPageNode). With 日程 showing after two such
        /// visits, one click on the tab bar's "+" (MainViewModel) reaches the newest page model alone
        /// (its AddSurveyArchiveCommand builds a WPF chart tab, so each page's command is counted),
        /// and a version alert's 查看 (OpenChart, as MessageHelper publishes it) reaches OpenChart once:
        /// the WPF tab it builds cannot load here, so the one error it shows names PresentationFramework.
        /// </summary>
        [Fact]
        public void WithSchedulesShowingPlusMakesOneChartAndOpenChartOpensIt()
        {
            var types = new Dictionary<string, Type> { { nameof(BrainMapPageViewModel).ToLower(), typeof(BrainMapPageViewModel) } };
            var uri = new Uri("vta://" + nameof(BrainMapPageViewModel));
            BrainMapPageViewModel VisitAndChooseSchedules()
            {
                var page = (BrainMapPageViewModel)ModelManager.CreateModelManager(types, uri).RealUri(uri, null, out _, out _);
                page.Dispose();
                return page;
            }
            var first = VisitAndChooseSchedules();
            var second = VisitAndChooseSchedules();
            CountingCommand firstAdds = new CountingCommand(), secondAdds = new CountingCommand();
            (first.AddSurveyArchiveCommand, second.AddSurveyArchiveCommand) = (firstAdds, secondAdds);
            SystemContext.User = new AppUserInfo { UserID = LocalData.NewId() };
            var chart = LocalData.Chart(SystemContext.User.UserID);
            int thread = Environment.CurrentManagedThreadId;
            var errors = new List<string>();
            MessageEventHandler onError = (sender, args) => { if (Environment.CurrentManagedThreadId == thread) errors.Add(((Exception)args.Source).Message); };
            MessageEventBus.Instance.Subscribe(MessageTokens.ShowError, onError);
            try
            {
                ClientTests.Call<object>(RuntimeHelpers.GetUninitializedObject(typeof(MainViewModel)), "AddSurveyArchiveCommandExecute", new object[] { null });
                MessageEventBus.Instance.Publish(MessageTokens.OpenChart, null, new MessageEventArgs { Argument = chart.DiagramId });

                Assert.Equal((0, 1), (firstAdds.Count, secondAdds.Count));
                Assert.Contains("PresentationFramework", Assert.Single(errors));
            }
            finally
            {
                MessageEventBus.Instance.UnSubscribe(MessageTokens.ShowError, onError);
                ClientTests.Call<object>(second, "UnSubscribe");
            }
        }

        /// <summary>
        /// ImportXMindFile: a map holding only its central topic becomes a chart of that topic alone.
        /// </summary>
        [Fact]
        public void BlankXMindMapImportsAsItsCentralTopic()
        {
            var rows = new XMindFactory(XMindTests.MakeXMind(@"[{""id"":""s"",""title"":""Sheet"",""rootTopic"":{""id"":""r"",""title"":""Central""}}]")).XMindData();

            var xml = ClientTests.Call<XmlDocument>(ClientTests.NewPage(), "GetXMindXml", rows);

            Assert.Equal("Central", xml.DocumentElement.GetAttribute("Name"));
            Assert.Equal(new[] { "Central" }, xml.SelectNodes("//Node").Cast<XmlElement>().Select(n => n.GetAttribute("Text")));
        }
    }
}
