/*
 * Shared base for a chart tab: it owns a diagram editor and a style panel wired to the editor's
 * style command. It relays the editor's IsChanged and HasSelect notifications as HasChanged and
 * SelectedNode. Subclasses decide only IsEditable, which gates both the unsaved flag and Save. The
 * tab host calls Closing, Save and Open through ITabControlVM, while OpenDiagram and BuildFromXml
 * fill the editor and InitRoleData sets the current target for permission checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using BrainMap.DependencyViewModel;
using EvroNix.DataSynchronization;
using EvroNix.Windows;
using Miverio.IA.Client.Auth;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Dto;
using RelationshipDepict.ReadOnly;
using RelationshipDepict.ServiceProxy;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 主界面中一个图表选项卡的内容：一个目标的图，由图编辑器（R_OrgDiagramViewModel）显示，
    /// 经本地数据服务打开与保存。可编辑与只读两种由子类决定。
    /// </summary>
    public abstract class DiagramTabViewModel : HViewModelBase, ITabControlVM
    {
        private bool _HasBindUser;
        private bool _IsSynergyModelShow;

        protected DiagramTabViewModel()
        {
            Diagram = new R_OrgDiagramViewModel();
            StylePanel = new R_StylePanelViewModel { StyleApplyCommand = Diagram.StyleApplyCommand };
            // This handler is the only path by which HasChanged and SelectedNode raise change
            // notifications, since both are computed from or copied out of the editor.
            Diagram.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(R_OrgDiagramViewModel.IsChanged))
                {
                    OnPropertyChanged(nameof(HasChanged));
                }
                else if (e.PropertyName == nameof(R_OrgDiagramViewModel.HasSelect))
                {
                    // 编辑器每次选择改变都重设 HasSelect
                    SelectedNode = Diagram.DiagramSource?.SelectedItems.FirstOrDefault();
                    OnPropertyChanged(nameof(SelectedNode));
                }
            };
        }

        /// <summary>图编辑器</summary>
        public R_OrgDiagramViewModel Diagram { get; }

        /// <summary>样式栏：点选风格应用到选中的节点（没有选中时整张图）</summary>
        public R_StylePanelViewModel StylePanel { get; }

        /// <summary>伙伴：拖到节点上即加为该目标的协作者</summary>
        public List<SyncUserModel> Partners => SynchManage.Instance.GetSyncDatas<SyncUserModel>(null).Where(t => t.SyncId != SystemContext.User?.UserID).ToList();

        /// <summary>选中的第一个节点（事项、时间面板的数据上下文）</summary>
        public OrgTeamViewModel SelectedNode { get; private set; }

        /// <summary>修改是否保存（只读时不保存）</summary>
        public abstract bool IsEditable { get; }

        /// <summary>目标 Id（附件列表按它列出目标的附件）</summary>
        public string MasterId { get; private set; }

        /// <summary>目标已绑定用户（协同）</summary>
        public bool HasBindUser
        {
            get { return _HasBindUser; }
            set { _HasBindUser = value; OnPropertyChanged(nameof(HasBindUser)); }
        }

        /// <summary>显示协同面板</summary>
        public bool IsSynergyModelShow
        {
            get { return _IsSynergyModelShow; }
            set { _IsSynergyModelShow = value; OnPropertyChanged(nameof(IsSynergyModelShow)); }
        }

        /// <summary>
        /// A read-only tab never reports unsaved changes, whatever the editor's flag says.
        /// </summary>
        public bool HasChanged => IsEditable && Diagram.IsChanged;

        /// <summary>
        /// 该目标成为当前目标，并重新读取当前用户在其中的角色
        /// </summary>
        public void InitRoleData(string masterId)
        {
            MasterId = masterId;
            OnPropertyChanged(nameof(MasterId));
            ClientFuncAuth.Instance.SetCurrentMasterId(masterId);
            ClientFuncAuth.Instance.UpdateCurrentRole(masterId);
        }

        /// <summary>
        /// 打开图表，返回其图 Id。已打开同一张图时不重新读取，未保存的修改保留。
        /// </summary>
        public string OpenDiagram(OpenChartDto chart)
        {
            Name = chart.Name;
            // Reloads only for a different diagram or an editor that has no chart yet, so
            // reopening the same one keeps its edits and style list.
            if (Diagram.Id != chart.DiagramId || Diagram.chartDto == null)
            {
                Diagram.LoadChart(chart);
                LoadStylePanel();
            }
            return chart.DiagramId;
        }

        /// <summary>
        /// 样式栏读出当前图的风格列表
        /// </summary>
        protected void LoadStylePanel()
        {
            StylePanel.DiagramId = Diagram.Id;
            StylePanel.StyleListFresh(null, null);
        }

        public bool Save()
        {
            // A read-only tab reports success here, so closing it is never blocked.
            if (!IsEditable)
            {
                return true;
            }
            try
            {
                // Blocks until the editor's asynchronous save finishes. Success is judged by the
                // editor clearing IsChanged, not by the task completing.
                Diagram.Save(true).Wait();
                return !Diagram.IsChanged;
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "保存失败");
                return false;
            }
        }

        public bool? Closing()
        {
            // Nothing unsaved maps to false, meaning close without saving.
            if (!HasChanged)
            {
                return false;
            }
            bool? choice = VTAMessageBox.ShowConfirm($"图表【{Name}】未保存，是否保存？", DialogInfoTypes.Question, "保存", "不保存");
            if (choice == true)
            {
                // A failed save turns the answer into null, which cancels the close so edits are
                // kept. Any other answer is returned as given.
                return Save() ? true : (bool?)null;
            }
            return choice;
        }

        /// <summary>
        /// 再次打开：initData 是另一张图（版本）的 Id 时打开那张图
        /// </summary>
        public void Open(string initData)
        {
            // An empty id, or the diagram already shown, needs no work.
            if (string.IsNullOrEmpty(initData) || initData == Diagram.Id)
            {
                return;
            }
            // initData is a diagram id. It is mapped to its chart id before the open record is
            // fetched, and an unknown one is ignored.
            var chart = RelationshipDepictProxy.Instance.GetOpenChartDto(RelationshipDepictProxy.Instance.GetChartId(initData));
            if (chart != null)
            {
                OpenDiagram(chart);
            }
        }

        /// <summary>
        /// 由导入得到的 Xml（root 的 Name、LayoutType，其下嵌套的 Node 的 Text）建图：
        /// 第一个顶层节点即中心主题，其余顶层节点为自由主题；每个下级节点与其上级连线。
        /// </summary>
        protected void BuildFromXml(XmlDocument xml)
        {
            XmlElement root = xml.DocumentElement;
            // An unknown or missing LayoutType leaves the editor's current layout unchanged.
            if (Enum.TryParse(root.GetAttribute("LayoutType"), out TreeLayoutType layout))
            {
                Diagram.CurrentTreeLayoutType = layout;
            }
            // A freshly created chart may already hold a root node; if so, the first top-level XML
            // node reuses it instead of adding another.
            OrgTeamViewModel center = Diagram.DiagramSource.InternalItems.FirstOrDefault(t => t.Level == NodeLevelEnum.Root);
            bool first = true;
            foreach (XmlElement node in root.ChildNodes.OfType<XmlElement>())
            {
                // Example: with top-level nodes A and B and a root present, A renames the root and
                // B becomes a free node with no parent.
                OrgTeamViewModel item = first && center != null ? center : Diagram.DiagramSource.AddNodeItem(null, new TextInfoModel { SubjectText = node.GetAttribute("Text") });
                if (first && center?.Content is TextInfoModel centerText)
                {
                    centerText.SubjectText = node.GetAttribute("Text");
                }
                first = false;
                AddChildren(item, node);
            }
            // Marks the editor dirty so the following Save, or the close prompt, persists the
            // built nodes.
            Diagram.IsChanged = true;
        }

        private void AddChildren(OrgTeamViewModel parent, XmlElement node)
        {
            foreach (XmlElement child in node.ChildNodes.OfType<XmlElement>())
            {
                OrgTeamViewModel item = Diagram.DiagramSource.AddNodeItem(parent, new TextInfoModel { SubjectText = child.GetAttribute("Text") });
                // Each child gets a manual link from its parent and then recurses, so nesting
                // depth in the XML becomes tree depth.
                Diagram.DiagramSource.AddLinkItem(new ManualRelationLink(), parent, item);
                AddChildren(item, child);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the style panel and the editor this tab created, then runs the base
            // clean-up.
            StylePanel.Dispose();
            Diagram.Dispose();
            base.Dispose(disposing);
        }
    }
}
