/*
 * Handles pasting copied mind-map content and creating outline (summary) nodes in the organization
 * diagram, and registers the converters that turn stored models into diagram view models. Paste
 * deserializes the clipboard payload into nodes and links and rebuilds them under each selected
 * node inside one undo transaction. AddOutlineNodeExecute uses GetOutlineGroups to split the
 * selection into runs of adjacent siblings and adds one outline node per run as an undoable
 * command. The constructor creates DiagramSource before the Init methods run, because
 * InitConverters registers its node and link converters on that source. The converters are then
 * used by calls such as GetConverter and AddNodeItem.
 */
namespace RelationshipDepict.ReadOnly
{
    #region using
    using Miverio.IA.Client.Common;
    using Miverio.IA.Client.IconResource;
    using Miverio.IA.Client.Navigation;
    using Miverio.IA.Infrastructure.Core;
    using Miverio.IA.LogService;
    using Miverio.IA.WebApiClient;
    using Newtonsoft.Json;
    using RelationshipDepict.Dto;
    using RelationshipDepict.Interface;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using EvroNix.AttachFileManage;
    using EvroNix.Controls;
    using EvroNix.DataSynchronization;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.Diagrams;
    using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
    using Telerik.Windows.Diagrams.Core;
    #endregion

    public partial class R_OrgDiagramViewModel : HViewModelBase
    {
        /// <summary>
        /// Runs once per type, before the first instance or static member is used, so command and
        /// operator registration happens a single time for all diagram view models.
        /// </summary>
        static R_OrgDiagramViewModel()
        {
            RegisterUICommand();
            RegisterOperater();
        }

        private ObservableCollection<ContextMenuItem> _ContextMenuList = new ObservableCollection<ContextMenuItem>();

        /// <summary>
        /// Layout direction starts as top-to-bottom.
        /// </summary>
        private TreeLayoutType currentTreeLayoutType = TreeLayoutType.UpToDown;

        /// <summary>
        /// dataStr is the raw clipboard text, and GetPasteCopyDateStr extracts the CopyData JSON
        /// from it. The copied nodes and links are rebuilt under every selected node except outline
        /// nodes. Any exception is caught and logged, so targets that were already pasted before a
        /// failure stay in the diagram.
        /// </summary>
        private void Paste(string dataStr)
        {
            try
            {
                if (DiagramSource == null || DiagramSource.SelectedItems.Count() == 0)
                    return;

                // Copied into a list so the loop walks a fixed snapshot while nodes are being
                // added to the diagram.
                var selectedItems = DiagramSource?.SelectedItems.ToList();
                // The whole paste, across all targets, is one transaction, so a single undo
                // removes it.
                using (var _ = GetUndoRedoService.BeginTransaction(PasteItems))
                {
                    foreach (var selectItem in selectedItems)
                    {
                        if (selectItem.Content is OutlineNodeInfoModel)
                            // 主线概要结构不允许添加节点
                            continue;
                        // Deserialized again for each target so every target gets its own fresh
                        // node and link objects instead of sharing instances. A payload that
                        // deserializes to null skips that target.
                        var data = this.Deserialize<CopyData>(dataStr.GetPasteCopyDateStr());
                        if (data == null)
                            continue;

                        var nodes = this.Deserialize<List<NodeModel>>(data.NodeData);

                        // 粘贴后，删除附件相关
                        foreach (var item in nodes)
                        {
                            // A pasted scheduled node becomes a new schedule owned by the current
                            // user: it gets a new local ScheduleId, an empty cloud id, a reset
                            // state and no participants, so it is not tied to the source node's
                            // schedule.
                            if (item.Content is TextInfoModel txt && txt.HasSchedule)
                            {
                                // 粘贴在普通主线的思维图中，日程信息 Copy
                                txt.HasSchedule = true;
                                txt.ScheduleId = Guid.NewGuid().ToString();
                                txt.CloudScheduleId = string.Empty;

                                txt.CreateTime = DateTime.Now;
                                txt.CreatorId = Miverio.IA.Client.Common.SystemContext.User.UserID;
                                txt.IsSendByMe = true;
                                txt.Operator = (SyncUserModel)SynchManage.Instance.FindBySyncId(txt.CreatorId);

                                ScheduleOperateEnum copyAddAction = ScheduleOperateEnum.NewCreate1;
                                txt.ScheduleState = ScheduleStates.None;
                                txt.Participants = new ObservableCollection<SyncScheduleParticipant>();
                                txt.ModifierId = Miverio.IA.Client.Common.SystemContext.User?.UserID;
                                txt.CreatorId = Miverio.IA.Client.Common.SystemContext.User?.UserID;

                                // isAdd separates the first execution from later redos. Trace:
                                // execute pushes NewCreate1 and sets isAdd; undo pushes UnSet;
                                // redo then takes the isAdd branch and pushes RevertDelete with
                                // IsRevertFromDeleted set.
                                bool isAdd = false;
                                var command = new UndoableDelegateCommand(UpdateItem, delegate (object redo)
                                {
                                    if (isAdd)
                                    {
                                        txt.HasSchedule = true;
                                        txt.IsRevertFromDeleted = true;
                                        this.PushScheduleChanged(txt, ScheduleOperateEnum.RevertDelete); // 撤销操作操作 ==》 恢复删除
                                    }
                                    else
                                    {
                                        txt.HasSchedule = true;
                                        this.PushScheduleChanged(txt, copyAddAction);
                                    }

                                    isAdd = true;
                                }, delegate (object undo)
                                {
                                    txt.HasSchedule = false;
                                    txt.IsRevertFromDeleted = false;
                                    this.PushScheduleChanged(txt, ScheduleOperateEnum.UnSet);  // 撤销操作操作 ==》 取消设置为日程
                                });

                                // Executed through the undo service so the schedule change is part
                                // of the paste transaction and is reversed along with it.
                                GetUndoRedoService.ExecuteCommand(command);
                            }

                            // Attachments are dropped from every pasted text node, whether or not
                            // it had a schedule.
                            if (item.Content is TextInfoModel)
                            {
                                var model = item.Content as TextInfoModel;

                                model.Files = new ObservableCollection<FileInfoModel>();
                                model.HasFile = false;
                            }
                        }

                        var links = this.Deserialize<List<LinkModel>>(data.LinkData);

                        // 所有概要节点集合排序，按概要包含的节点数量排序
                        var outlines = nodes.Where(T => T.OutlineNodes != null && T.OutlineNodes.Count > 0).OrderBy(T => T.OutlineNodes.Count).ToList();

                        var addOutLine = true;
                        // 节点集合
                        var needAddNodes = nodes.Where(T => T.OutlineNodes == null && T.ParentNodeId == null);
                        // Ids of every copied non-outline node, used to tell internal links from
                        // links whose source was not copied.
                        var nodeIds = nodes.Where(T => T.OutlineNodes == null).Select(T => T.Id).ToList();

                        // No top-level node means the copy started below some parent. Then the
                        // roots are the targets of links whose source is not among the copied
                        // nodes. Example: with link P→B where P was not copied, B becomes a root,
                        // and addOutLine is false so no extra connector is drawn.
                        if (needAddNodes.Count() == 0)
                        {
                            addOutLine = false;
                            // 没有包含主体节点就夹在概要节点，需要添加主体节点
                            var rootNodeIds = links.Where(T => !nodeIds.Contains(T.SourceId)).Select(T => T.TargetId);
                            needAddNodes = nodes.Where(T => rootNodeIds.Contains(T.Id));
                        }

                        // Each root is attached under the selected node, and InitChildNode builds
                        // its descendants from the same node list.
                        foreach (var add in needAddNodes)
                        {
                            var addedRoot = DiagramSource.AddNodeItem(selectItem, add, false);
                            InitChildNode(addedRoot, nodes);

                            // Only when real top-level nodes were pasted does an extra manual
                            // relation link join the selected node to each root.
                            if (addOutLine)
                            {
                                var link = new ManualRelationLink();
                                DiagramSource.AddLinkItem(link, selectItem, addedRoot, true);
                            }
                        }

                        foreach (var link in links)
                        {
                            // In the rooted-by-link case, links from an uncopied source are
                            // rewired to start at the selected node. This way P→B becomes
                            // target→B.
                            if (!addOutLine && !nodeIds.Contains(link.SourceId))
                                link.SourceId = selectItem.Id;
                            // Endpoints are looked up by id among items already in the diagram, so
                            // all nodes must be added before this loop runs.
                            var sourceModel = DiagramSource.InternalItems.FirstOrDefault(t => t.Id == link.SourceId);
                            var targetModel = DiagramSource.InternalItems.FirstOrDefault(t => t.Id == link.TargetId);
                            if (link.Content is ManualRelationLink manualLink)
                            {
                                // int.MinValue tells the ManualRelationLink converter to keep the
                                // link's default index. The line style values are copied onto the
                                // content so the converter rebuilds the same cap, thickness and
                                // color.
                                link.Index = int.MinValue;
                                manualLink.CapDirection = link.LineStyle.CapType;
                                manualLink.StrokeThickness = link.LineStyle.StrokeThickness;
                                manualLink.HStrokeColor = link.LineStyle.HStroke;
                            }
                            var addedLink = DiagramSource.AddLinkItem(link, sourceModel, targetModel, true);
                            // The stored LineStyle is set again on the added link so it wins over
                            // whatever style the converter built.
                            addedLink.Styles["LineStyle"] = link.LineStyle;
                        }

                        // Links are sorted once, after every link for this target has been added.
                        DiagramSource.LinkSort();

                        // 当前节点是已经包含的概要节点的创建 快速创建
                        foreach (var outline in outlines)
                        {
                            // 已经包含的概要
                            var contain = outline.OutlineNodes.Intersect(nodes.Select(T => T.Id)).Count() == outline.OutlineNodes.Count;

                            if (contain) // 只有在同一个框架树中可以复制 那么概要快速创建肯定是成功的
                                DiagramSource.AddNodeItem(null, outline, false);
                            else
                            {
                                // 未包含创建成挂靠主节点的打会概要
                                var outlineNodeInfoModel = new TextInfoModel
                                {
                                    SubjectText = (outline.Content as OutlineNodeInfoModel).SubjectText
                                };
                                var item = DiagramSource.AddNodeItem(selectItem, outlineNodeInfoModel, true);

                                var link = new ManualRelationLink();
                                DiagramSource.AddLinkItem(link, selectItem, item, true);
                            }
                        }

                        // The expanded state is captured before the command runs. Execute expands
                        // only a collapsed target and undo collapses only that one, so a target
                        // that was already open is never collapsed by undo.
                        bool isExp = selectItem.IsExpanded;
                        var c_command = new UndoableDelegateCommand(AddNode, delegate (object _)
                        {
                            if (!isExp)
                                selectItem.IsExpanded = true;
                        }, delegate (object _)
                        {
                            if (!isExp)
                                selectItem.IsExpanded = false;
                        });

                        this.GetUndoRedoService.ExecuteCommand(c_command);
                    }
                }
            }
            catch (Exception ex)
            {
                // The using block disposes the transaction before this handler runs.
                ex.CatchAndLog();
            }
        }

        /// <summary>
        /// Adds an outline node for each group of adjacent selected siblings, unless a visible
        /// outline already covers exactly that group. When nodeModel is given, its text and
        /// deep-copied styles are used. When it is null, the text defaults to "概要" and a default
        /// icon appearance is applied.
        /// </summary>
        private void AddOutlineNodeExecute(IEnumerable<OrgTeamViewModel> selectItems, NodeModel nodeModel = null)
        {
            string outlineContent = "";
            if (nodeModel != null)
            {
                if (nodeModel.Content is TextInfoModel textInfo)
                {
                    outlineContent = textInfo.SubjectText;
                }
            }

            // 获取分组数据
            var groups = GetOutlineGroups(selectItems);

            // Only visible outline nodes count as existing. The query is lazy and is re-evaluated
            // for each group, but nodes added here run through commands that are only executed
            // after the search.
            var items = DiagramSource.InternalItems.Where(T => T.Visibility == Visibility.Visible && T is OutlineViewModel).Cast<OutlineViewModel>();
            using (var _ = GetUndoRedoService.BeginTransaction(AddNode))
            {
                foreach (var group in groups)
                {
                    var ids = group.Value.Select(K => K.Id);
                    // A match needs the same count and all of its ids inside the group. Example:
                    // an existing outline over [a,b] matches group [b,a], so no duplicate is
                    // created.
                    var exists = items.FirstOrDefault(T => T.OutlineNodes.Count() == ids.Count() && T.OutlineNodes.Intersect(ids).Count() == T.OutlineNodes.Count());
                    if (exists == null)
                    {
                        var data = new OutlineNodeInfoModel
                        {
                            SubjectText = string.IsNullOrEmpty(outlineContent) ? "概要" : outlineContent,
                        };
                        // The OutlineNodeInfoModel converter registered in
                        // CreateOutlineNodeConverter produces the OutlineViewModel.
                        OutlineViewModel node = DiagramSource.GetConverter(data).Converter(data) as OutlineViewModel;
                        node.Direction = (int)CurrentTreeLayoutType;
                        node.OutlineNodes.AddRange(group.Value.Select(T => T.Id));

                        // The style name is built from level and content type. For example, level
                        // 2 gives "Default_2_OutlineNodeInfoModelStyle".
                        node.StyleName = string.Format($"Default_{node.Level}_{data.GetType().Name}Style");


                        // Defaults are applied first, and the branch below then overrides
                        // appearance or copies the given styles.
                        StyleRuleManager.Instance.SetDefaultNodeStyle(node, Id);

                        // 新建概要
                        if (nodeModel == null)
                        {
                            // A brand-new outline gets an icon 54 wide with thickness 2, blue
                            // stroke and white background taken from application resources, plus a
                            // fresh Outline style.
                            var apperarance = node.Styles["Appearance"] as Appearance;
                            apperarance.IconWidth = 54;
                            apperarance.IconThickness = 2;
                            apperarance.IconBorderType = 0;
                            apperarance.HIconStroke = new StyleColorModel((Color)Application.Current.TryFindResource("tz_Color_Blue4"));
                            apperarance.HIconBackground = new StyleColorModel((Color)Application.Current.TryFindResource("tz_Color_White"));
                            node.Styles["Outline"] = new Outline();
                        }
                        else
                        {
                            // Deep copies are used so the new outline does not share style objects
                            // with nodeModel.
                            node.Styles["Appearance"] = nodeModel.AppearanceStyle.GetDeepCopyData();
                            node.Styles["Font"] = nodeModel.FontStyle.GetDeepCopyData();
                        }

                        // 双击添加节点或指定位置夹添加
                        var command = new UndoableDelegateCommand(AddOutlineNode, delegate (object _)
                        {
                            // The same node instance is added on execute and removed on undo, so
                            // redo restores that exact object.
                            DiagramSource.AddNode(node);
                        },
                            delegate (object _)
                            {
                                DiagramSource.RemoveItem(node);
                            });
                        GetUndoRedoService.ExecuteCommand(command);
                    }
                }
            }
        }

        /// <summary>
        /// Splits the selection into groups keyed by new GUIDs. Nodes are bucketed by parent, and a
        /// new group starts whenever a node's Sort is not one more than the previous selected
        /// sibling's. Example: siblings under P with Sort 1, 2 and 4 give groups {1,2} and {4}. The
        /// result depends on the order GetListNodeToTreeRoot returns.
        /// </summary>
        private Dictionary<string, List<OrgTeamViewModel>> GetOutlineGroups(IEnumerable<OrgTeamViewModel> selectItems)
        {
            var result = new Dictionary<string, List<OrgTeamViewModel>>();

            var nodes = DiagramSource.GetListNodeToTreeRoot(selectItems.ToList());

            List<OrgTeamViewModel> lastGroup = new List<OrgTeamViewModel>();
            List<OrgTeamViewModel> group = new List<OrgTeamViewModel>();
            Dictionary<OrgTeamViewModel, List<OrgTeamViewModel>> chainDir = new Dictionary<OrgTeamViewModel, List<OrgTeamViewModel>>();
            foreach (var node in nodes)
            {

                // The first node seen for a parent opens both a new output group and a new
                // per-parent list used to check continuity.
                if (!chainDir.TryGetValue(node.ParentNode, out lastGroup))
                {
                    group = new List<OrgTeamViewModel>();
                    lastGroup = new List<OrgTeamViewModel>();
                    result.Add(Guid.NewGuid().ToString(), group);

                    chainDir.Add(node.ParentNode, lastGroup);
                }

                lastGroup.Add(node);

                // Continuity is checked against the previous node with the same parent, which is
                // the second-to-last entry now that the current node has been added.
                if (lastGroup.Count == 1 || lastGroup[lastGroup.Count - 2].Sort == node.Sort - 1)
                {
                    group.Add(node);
                }
                else
                    // 不是连续的集合
                    result.Add(Guid.NewGuid().ToString(), group = new List<OrgTeamViewModel>() { node });
            }

            return result;

        }

        /// <summary>
        /// The NodeModel converter looks up content converters through GetConverter, and the
        /// LinkModel converter uses GetLinkConverter, so every content type they need is registered
        /// here.
        /// </summary>
        private void InitConverters()
        {
            CreateObjecteConverter();
            CreateVirtualNodeConverter();
            CreateOutlineNodeConverter();
            CreateLinkConverter();
        }

        private void CreateOutlineNodeConverter()
        {
            // Outline content becomes an OutlineViewModel carrying the covered node ids and
            // direction, with drop handling and a collapse toggle that is enabled only while it
            // has children.
            NodeConverter<OutlineNodeInfoModel> nodeConverter = new NodeConverter<OutlineNodeInfoModel>
            {
                ConverterDelegate = delegate (OutlineNodeInfoModel data)
                {
                    if (data == null)
                        return (OrgTeamViewModel)null;
                    OutlineViewModel outlineViewModel = new OutlineViewModel
                    {
                        Id = data.Id,
                        Content = data,
                        Direction = data.Direction,
                        OutlineNodes = data.OutlineNodes
                    };
                    outlineViewModel.IsEdited = true;

                    Appearance appearance = outlineViewModel.Styles["Appearance"] as Appearance;
                    outlineViewModel.DropCompletedCommand = new DelegateCommand(delegate (object obj)
                    {
                        DropExecute(obj, outlineViewModel);
                    }, delegate (object obj)
                    {
                        return CheckedCanDropExecute(obj);
                    });
                    outlineViewModel.ToggleVisibilityCommand = new DelegateCommand(ToggleVisibilityCommandExecute, delegate (object _)
                    {
                        return outlineViewModel.Children.Count > 0;
                    });
                    return outlineViewModel;
                },
            };
            this.DiagramSource.NodeConverters.Add(nodeConverter);
        }

        private void CreateLinkConverter()
        {
            // A LinkModel is converted through the converter for its Content, and then visibility,
            // index and, when present, the saved LineStyle are applied on top.
            LinkConverter<LinkModel> nodeConverter = new LinkConverter<LinkModel>
            {
                ConverterDelegate = delegate (LinkModel model)
                {
                    Link link = DiagramSource.GetLinkConverter(model.Content).Converter(model.Content);
                    link.Visibility = model.Visibility;
                    link.Index = model.Index;
                    if (model.LineStyle != null)
                    {
                        link.Styles["LineStyle"] = model.LineStyle;
                    }
                    return link;
                },
            };
            this.DiagramSource.LinkConverters.Add(nodeConverter);

            // A ManualRelationLink becomes a visible Link whose LineStyles always has a cap and
            // takes its cap type, thickness and stroke from the model.
            LinkConverter<ManualRelationLink> converter = new LinkConverter<ManualRelationLink>
            {
                ConverterDelegate = delegate (ManualRelationLink model)
                {
                    Link result = new Link
                    {
                        Content = model,
                        Visibility = Visibility.Visible
                    };

                    result.Styles.Add("LineStyle", new LineStyles
                    {
                        HadCap = true,
                        CapType = model.CapDirection,
                        StrokeThickness = model.StrokeThickness,
                        HStroke = model.HStrokeColor,
                    });

                    // 大纲主题的关联线 固定层级最低
                    if (model.Index != int.MinValue)
                        result.Index = model.Index;

                    return result;
                },
            };

            DiagramSource.LinkConverters.Add(converter);
        }

        private void CreateVirtualNodeConverter()
        {
            // Virtual nodes get a bare VirtualModelNode with only id and content, and no commands
            // or context menu.
            NodeConverter<VirtualNodeInfoModel> virtualNodeConverter = new NodeConverter<VirtualNodeInfoModel>
            {
                ConverterDelegate = delegate (VirtualNodeInfoModel data)
                {
                    if (data == null)
                        return (OrgTeamViewModel)null;
                    return new VirtualModelNode
                    {
                        Id = data.Id,
                        Content = data,
                    };
                },
            };
            this.DiagramSource.NodeConverters.Add(virtualNodeConverter);
        }

        private void CreateObjecteConverter()
        {
            // Text content becomes an editable OrgTeamViewModel with drop handling, a collapse
            // toggle enabled only while it has children, and the shared context menu.
            NodeConverter<TextInfoModel> nodeConverter = new NodeConverter<TextInfoModel>
            {
                ConverterDelegate = delegate (TextInfoModel data)
                {
                    if (data == null)
                        return (OrgTeamViewModel)null;
                    OrgTeamViewModel orgTeamViewModel = new OrgTeamViewModel
                    {
                        Id = data.Id,
                        Content = data
                    };
                    orgTeamViewModel.IsEdited = true;
                    orgTeamViewModel.DropCompletedCommand = new DelegateCommand(delegate (object obj)
                    {
                        DropExecute(obj, orgTeamViewModel);
                    }, delegate (object obj)
                    {
                        return CheckedCanDropExecute(obj);
                    });
                    orgTeamViewModel.ToggleVisibilityCommand = new DelegateCommand(ToggleVisibilityCommandExecute, delegate (object _)
                    {
                        return orgTeamViewModel.Children.Count > 0;
                    });
                    orgTeamViewModel.ContextMenu = ContextMenuList;
                    orgTeamViewModel.IsContextMenuEnabled = true;
                    return orgTeamViewModel;
                },
            };
            this.DiagramSource.NodeConverters.Add(nodeConverter);

            // A stored NodeModel is converted in two steps: its Content is converted by the
            // matching content converter, and then the saved position, visibility, expansion,
            // ordering and styles are laid over the result. Styles are only replaced when the
            // stored value is non-null.
            NodeConverter<NodeModel> converter = new NodeConverter<NodeModel>
            {
                ConverterDelegate = delegate (NodeModel model)
                {
                    if (model == null)
                        return (OrgTeamViewModel)null;
                    OrgTeamViewModel obj = DiagramSource.GetConverter(model.Content).Converter(model.Content);
                    if (obj != null)
                    {
                        obj.Position = model.Position;
                        obj.Visibility = model.Visibility;
                        obj.IsExpanded = model.IsExpanded;
                        obj.ChildCount = model.ChildCount;
                        obj.Id = model.Id;
                        obj.Sort = model.Sort;
                        obj.IsDrag = model.IsDraged;
                        obj.Styles["ZIndex"] = model.ZIndex;
                        if (model.FontStyle != null)
                        {
                            obj.Styles["Font"] = model.FontStyle;
                        }

                        if (model.AppearanceStyle != null)
                        {
                            obj.Styles["Appearance"] = model.AppearanceStyle;
                        }

                        if (model.OutlineStyles != null)
                        {
                            obj.Styles["Outline"] = model.OutlineStyles;
                        }
                        else if (model.Content is OutlineNodeInfoModel)
                        {
                            obj.Styles["Outline"] = new Outline();
                        }

                        // Display items are stored as a whole under "DisplayItem" and also one by
                        // one under their own keys. An existing key is overwritten, not
                        // duplicated.
                        if (model.DisplayItemSource != null)
                        {
                            obj.Styles["DisplayItem"] = model.DisplayItemSource;
                            foreach (var item in model.DisplayItemSource)
                            {
                                if (!obj.Styles.ContainsKey(item.Key))
                                    obj.Styles.Add(item.Key, item);
                                else obj.Styles[item.Key] = item;
                            }
                        }
                    }

                    return obj;
                },
            };
            DiagramSource.NodeConverters.Add(converter);
        }

        #region  绑定的命令方法已经属性
        /// <summary>
        /// Selects the node and flips its expanded state.
        /// </summary>
        private void ToggleVisibilityCommandExecute(object obj)
        {
            if (obj is OrgTeamViewModel node)
            {
                node.IsSelected = true;
                var isHorVis = !node.IsExpanded;

                var isExpanded = node.IsExpanded;
                node.IsExpanded = isHorVis;
            }
        }

        /// <summary>
        /// Marks the drag event handled and clears the diagram's selected item.
        /// </summary>
        private void DropExecute(object obj, OrgTeamViewModel target)
        {
            var e = obj as DragEventArgs;
            if (e != null)
            {
                _ = DropData.GetData(e.Data).Value as OrgTeamViewModel;
            }
            e.Handled = true;
            this.DiagramSource.Diagram.SelectedItem = null;
        }

        /// <summary>
        /// 拖动时先判断拖到的位置是否可以拖动
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool CheckedCanDropExecute(object obj)
        {
            if (obj is DragEventArgs e)
            {
                var dataObj = DropData.GetData(e.Data).Value;
                if (dataObj is OrgTeamViewModel source)
                {
                    var dragPoint = e.GetPosition(DiagramSource.Diagram);
                    _ = HitTestHelper.HitTestItem<FrameworkElement>(DiagramSource.Diagram, dragPoint, HitTestResultBehavior.Continue)
                           .Where(T => T.DataContext is OrgTeamViewModel).Select(T => T.DataContext as OrgTeamViewModel).Distinct().FirstOrDefault(T => (T.Content as ISysBaseModelSerialize).Id != source.Id);
                }
            }

            return false;
        }
        #endregion

        /// <summary>
        /// 拖拽节点，判断可否拖拽，递归父级节点，如果遇到自己，则不能拖拽
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        private bool CheckedDorpTargetValid(OrgTeamViewModel source, OrgTeamViewModel target)
        {
            if (source == target)
                return false;
            var link = DiagramSource.InternalLinks.FirstOrDefault(T => T.Target == target);
            if (link != null)
            {
                if (link.Source == source)
                    return false;
                return CheckedDorpTargetValid(source, link.Source);
            }
            return true;
        }

        private string _TextDefaultStyleId = "";

        public DelegateCommand OpenQuoteCommand { get; set; }


        /// <summary>
        /// 加载图谱数据
        /// </summary>
        public DiagramGraphSource DiagramSource
        {
            get => _diagramSource;
            // Change notification is raised on every set, even when the same source is assigned.
            set
            {
                _diagramSource = value;
                OnPropertyChanged("DiagramSource");
            }
        }

        private string _SelectDiagramId = "";
        private event Action<object> DiagramSelectionChanged;
        /// <summary>
        /// AutoLayout is turned off so nodes keep their stored positions. The message bus
        /// subscriptions tie this view model to style refresh, release, synced-user deletion, quote
        /// and schedule events. Any exception during setup is logged and not rethrown, so later
        /// Init steps may not have run.
        /// </summary>
        public R_OrgDiagramViewModel()
        {
            try
            {
                this.DiagramSource = new DiagramGraphSource();
                this.DiagramSource.AutoLayout = false;
                this.DiagramSource.SelectionChangedCommand = new DelegateCommand(SelectionChangedCommandExecute);
                this.OpenQuoteCommand = new DelegateCommand(OpenQuoteCommandExecuted);
                MessageEventBus.Instance.Subscribe(MessageTokens.StyleDefaultFreshEvent, StyleDefaultFresh);
                MessageEventBus.Instance.Subscribe(MessageTokens.ReleaseComplete, this.RefreshTabName);

                MessageEventBus.Instance.Subscribe(MessageTokens.DeleteSnycUser, RefreshNodeUsers);
                MessageEventBus.Instance.Subscribe(MessageTokens.AddQuoteComplete, AddQuoteCompleteHanlder);
                MessageEventBus.Instance.Subscribe(MessageTokens.LocalScheduleChanged, LocalScheduleChanged);

                this.InitContextMenu();
                this.InitSerialize();
                this.InitConverters();
                this.InitProperty();
                this.InitWidgets();
                this.InitAttachFile();
                this.InitSchedule();
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }

        private void RefreshNodeUsers(object sender, MessageEventArgs args)
        {
            // Only deletions for this view model's MasterId apply. Text nodes linked to the
            // removed synced user have their SyncUserId cleared.
            if (args.Argument is DeleteSnycUserArg deleteSyncUser && deleteSyncUser.MasterId == MasterId)
            {
                foreach (var node in DiagramSource.InternalItems)
                {
                    if ((node as OrgTeamViewModel).Content is TextInfoModel text && text.SyncUserId == deleteSyncUser.UserId)
                    {
                        text.SyncUserId = null;
                    }

                }
            }
        }

        /// <summary>
        /// 接受发布事件消息
        /// </summary>
        /// <param name="args"></param>
        private void RefreshTabName(object sender, MessageEventArgs args)
        {
            // A release whose parent diagram is this chart refreshes the tab name and marks the
            // chart as synergized and released.
            if (args.Argument is ThinkingMapRelease release && release.ParentDiagramId == chartDto.DiagramId)
            {
                GetTabName();
                chartDto.HasSynergy = true;
                this.HasChangedToRelease = true;
            }
        }

        /// <summary>
        /// 图谱内容变化时
        /// </summary>
        public event Action<bool, string> ChangedEvent;
        public bool IsSaveComplated { get; private set; } = true;

        // 当前图谱节点最深级别
        private int level = -1;
        /// <summary>
        /// One JSON converter per content type used in serialized diagram data.
        /// </summary>
        private Newtonsoft.Json.JsonConverter TextInfoModelConverter = new ContentJsonConverter<TextInfoModel>();
        private Newtonsoft.Json.JsonConverter OutlineModelConverter = new ContentJsonConverter<OutlineNodeInfoModel>();
        private Newtonsoft.Json.JsonConverter ManualRelationLinkConverter = new ContentJsonConverter<ManualRelationLink>();
        private ObjectJsonConverter jsonConverter = new ObjectJsonConverter();
        private List<Newtonsoft.Json.JsonConverter> JsonConverters = new List<Newtonsoft.Json.JsonConverter>();
        private bool canUpdateProperty = true;
    }

}
