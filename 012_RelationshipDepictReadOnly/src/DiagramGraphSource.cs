/*
 * Keeps the nodes and links of a tree diagram as an observable graph source for a Telerik
 * RadDiagram-based control. Node and link additions and deletions are wrapped in undoable commands
 * that go through UndoRedoService. Registered converters turn plain models into nodes and links.
 * AddNodeItem sets level, path, depth, default text and width before the node is added, and
 * AddLinkItem takes each new link's index from the shared linkSequence counter. During a drag,
 * GetVirtualPosition reads the laid-out shapes for the current TreeLayoutType to find the drop
 * slot's neighbours and parent, and AddVirtualNode holds a placeholder node there until
 * RemoveVirtualNode clears it. Link indexes decide sibling order, and expanding or collapsing a
 * node pushes visibility down its subtree.
 */
namespace RelationshipDepict.ReadOnly
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.Diagrams;
    using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
    using Telerik.Windows.Diagrams.Core;
    using EvroNix.Controls;
    using System.Windows.Data;
    using System.Collections;
    using Miverio.IA.Client.Common;

    

    /// <summary>
    /// 图数据
    /// </summary>
    public class DiagramGraphSource : ObservableGraphSourceBase<OrgTeamViewModel, Link>
    {
        #region 字段
        /// <summary>
        /// 撤销和恢复
        /// </summary>
        private IUndoRedoService undoRedoService;

        /// <summary>
        /// 连线序号
        /// </summary>
        private int linkSequence;
        #endregion

        #region 公共属性


        #region 图表控件的事件
        /// <summary>
        /// 删除事件
        /// </summary>
        public DelegateCommand DeleteCommand { get; set; }

        /// <summary>
        /// 删除完成事件
        /// </summary>
        public DelegateCommand DeleteComplateCommand { get; set; }

        /// <summary>
        /// 加载完成事件
        /// </summary>
        public DelegateCommand LoadedCommand { get; set; }

        /// <summary>
        /// 选择事件
        /// </summary>
        public DelegateCommand SelectionChangedCommand { get; set; }

        /// <summary>
        /// 节点双击事件
        /// </summary>
        public DelegateCommand ShapeDoubleClickedCommand { get; set; }

        /// <summary>
        /// 线双击事件
        /// </summary>
        public DelegateCommand ConnectionDoubleClickCommand { get; set; }

        /// <summary>
        /// 容器双击事件
        /// </summary>
        public DelegateCommand ContainerDoubleClickCommand { get; set; }

        /// <summary>
        /// 拖放事件
        /// </summary>
        public DelegateCommand DropCommand { get; set; }

        /// <summary>
        /// 拖拽悬停事件
        /// </summary>
        public DelegateCommand DragOverCommand { get; set; }

        /// <summary>
        /// 拖拽交互事件
        /// </summary>
        public DelegateCommand DragEnterCommand { get; set; }

        /// <summary>
        /// 就地编辑结束、主题文字有改动时：参数为节点内容与新文字
        /// </summary>
        public Action<TextInfoModel, string> RenameItem { get; set; }

        #endregion

        #region 平台属性相关

        /// <summary>
        /// 图ID
        /// </summary>
        public string DiagramId { get; set; }

        /// <summary>
        /// 模板ID
        /// </summary>
        public string MasterId { get; set; }

        /// <summary>
        /// 操作撤销
        /// </summary>
        public IUndoRedoService UndoRedoService
        {
            get
            {
                return this.undoRedoService;
            }
            set
            {
                // Both buffers are capped at 30 steps before the service is stored, so the limit
                // applies from the first command onward. A null value is stored as is, which makes
                // AddLinkItem and AddNodeItem run their commands directly instead of recording
                // them.
                if (value != null)
                {
                    value.UndoBufferSize = 30;
                    value.RedoBufferSize = 30;
                }
                this.undoRedoService = value;
                this.OnPropertyChanged(() => this.UndoRedoService);

                // The service is registered with the diagram's ServiceLocator only when a Diagram
                // is already assigned at the moment this property is set; assigning Diagram
                // afterwards does not trigger registration from this class.
                if (Diagram != null && value != null)
                {
                    Diagram.ServiceLocator.Register<IUndoRedoService>(value);
                }
            }
        }

        /// <summary>
        /// 快捷键列表
        /// </summary>
        private List<CommandBinding> _CommandBindingModels;
        public List<CommandBinding> CommandBindingModels
        {
            get
            {
                return this._CommandBindingModels;
            }
            set
            {
                this._CommandBindingModels = value;
                this.OnPropertyChanged(() => this.CommandBindingModels);
            }
        }

        /// <summary>
        /// 是否允许空白处右击
        /// </summary>
        private bool _IsContextMenuEnabled;
        public bool IsContextMenuEnabled
        {
            get
            {
                return this._IsContextMenuEnabled;
            }
            set
            {
                this._IsContextMenuEnabled = value;
                this.OnPropertyChanged(() => this.IsContextMenuEnabled);
            }
        }

        /// <summary>
        /// 右击菜单
        /// </summary>
        private ObservableCollection<ContextMenuItem> _ContextMenu = new ObservableCollection<ContextMenuItem>();
        public ObservableCollection<ContextMenuItem> ContextMenu
        {
            get
            {
                return this._ContextMenu;
            }
            set
            {
                this._ContextMenu = value;
                this.OnPropertyChanged(() => this.ContextMenu);
            }
        }

        /// <summary>
        /// 是否自动排序(开启才开启自动大小等)
        /// </summary>
        private bool _autoLayout = true;
        public bool AutoLayout
        {
            get { return _autoLayout; }
            set
            {
                _autoLayout = value;
                this.OnPropertyChanged(() => this.AutoLayout);
            }
        }

        /// <summary>
        /// 布局方式 当对象布局之后 设置对象此属性将不会起效
        /// </summary>
        private TreeLayoutType _LayoutType;
        /// <summary>
        /// The setter pushes new layout settings to the live diagram but raises no property-change
        /// notification, so bindings to LayoutType see the new value only when they re-read it.
        /// </summary>
        public TreeLayoutType LayoutType
        {
            get
            {
                return this._LayoutType;
            }
            set
            {
                // Setting the same value again returns here, so the diagram's layout settings are
                // not rebuilt or reapplied for a no-op assignment.
                if (this._LayoutType == value) return;
                this._LayoutType = value;
                // The settings come from a static lookup keyed by layout type. The
                // null-conditional call means a value set before Diagram exists is only stored,
                // and the diagram receives no settings from this setter.
                var settings = R_OrgDiagramViewModel.GetLayoutSettingByLayoutType(_LayoutType);
                Diagram?.UpdateLayoutSetting(settings);
            }
        }

        /// <summary>
        /// 图可视化区域
        /// </summary>
        private Rect? viewport;
        /// <summary>
        /// The getter reads the diagram's current viewport, or null when no diagram is attached;
        /// the backing field only holds the last requested area for the deferred scroll below.
        /// </summary>
        public Rect? Viewport
        {
            get
            {
                return Diagram?.Viewport;
            }
            set
            {
                this.viewport = value;
                // A null Rect skips scrolling entirely, so assigning null neither moves the view
                // nor clears anything.
                if (viewport.HasValue)
                {
                    // Queued at Background priority, which WPF runs after pending layout and
                    // render work, so the diagram has its final shape bounds before it scrolls to
                    // the requested rectangle.
                    this.Diagram?.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        this.Diagram?.BringIntoView(new System.Windows.Rect(viewport.Value.Location, viewport.Value.Size), true);
                    }));
                }
            }
        }

        /// <summary>
        /// 缩放比例
        /// </summary>
        private double _Zoom = 1d;
        public double Zoom
        {
            get
            {
                return this._Zoom;
            }
            set
            {
                this._Zoom = value;
                this.OnPropertyChanged(() => this.Zoom);
            }
        }

        /// <summary>
        /// 画布背景色
        /// </summary>
        private StyleColorModel _HBackground = new StyleColorModel(Colors.White);
        public StyleColorModel HBackground
        {
            get
            {
                return this._HBackground;
            }
            set
            {
                this._HBackground = value;
                this.RaisePropertyChanged("HBackground");
            }
        }

        /// <summary>
        /// 背景是否显示
        /// </summary>
        private bool _IsBackgroundSurfaceVisible;
        public bool IsBackgroundSurfaceVisible
        {
            get { return _IsBackgroundSurfaceVisible; }
            set
            {
                _IsBackgroundSurfaceVisible = value;
                this.OnPropertyChanged(() => this.IsBackgroundSurfaceVisible);
            }
        }

        /// <summary>
        /// 选择的线项
        /// </summary>
        public List<Link> SelectedLinks
        {
            get
            {
                // Selection alone is not enough: a selected link that is Hidden or Collapsed is
                // left out. A new list is built on every read, so callers can change the
                // collection while iterating the result.
                return this.InternalLinks.Where(T => T.IsSelected && T.Visibility == Visibility.Visible).ToList();
            }
        }

        /// <summary>
        /// 所有的选择项
        /// </summary>
        public IEnumerable<OrgTeamViewModel> SelectedItems
        {
            get
            {
                // This query is lazy and runs again on every enumeration, so two enumerations can
                // differ if selection or visibility changes in between; GetFullSelectedNodes
                // enumerates it once per call.
                return this.InternalItems.Where(T => T.IsSelected && T.Visibility == Visibility.Visible);
            }
        }

        #region 数据统计
        /// <summary>
        /// 可操作项总数 显示数量
        /// </summary>
        public int ShowItemsCount
        {
            get
            {
                // Counts every node, whether visible or not, so hidden nodes are included here and
                // also in HideItemsCount.
                return this.InternalItems.Count();
            }
        }

        /// <summary>
        /// 隐藏项数
        /// </summary>
        public int HideItemsCount
        {
            get
            {
                // Anything other than Visible counts, so both Hidden and Collapsed nodes are
                // included. Nodes collapsed by ToggleChildrenVisibility therefore add to this
                // figure.
                return this.InternalItems.Count(T => T.Visibility != Visibility.Visible);
            }
        }


        /// <summary>
        /// 关系线总数
        /// </summary>
        public int ShowLinksCount
        {
            get
            {
                return this.InternalLinks.Count();
            }
        }

        /// <summary>
        /// 隐藏关系线数量
        /// </summary>
        public int HideLinksCount
        {
            get
            {
                // Only Visibility.Hidden is matched here. Links set to Collapsed by
                // ToggleChildrenVisibility are not in this count.
                return this.InternalLinks.Count(T => T.Visibility == Visibility.Hidden);
            }
        }

        /// <summary>
        /// 选择项数
        /// </summary>
        public int SelectedItemsCount
        {
            get
            {
                // Same filter as SelectedItems, counted directly. Like the other counters,
                // bindings see a new value only after DataStatistics raises the change.
                return this.InternalItems.Count(T => T.IsSelected && T.Visibility == Visibility.Visible);
            }
        }
        #endregion

        #endregion

        #region 转换器

        /// <summary>
        /// 节点转换器列表
        /// </summary>
        public readonly List<INodeConverter> NodeConverters = new List<INodeConverter>();

        /// <summary>
        /// 默认转换器
        /// </summary>
        public INodeConverter DefaultConverter = new NodeConverter<Object>("DefaultNode")
        {
            ConverterDelegate = obj =>
            {
                // A null model gives a null node, which makes AddNodeItem return null before
                // anything is added. Any other object is wrapped as the node's Content, with its
                // full type name as the node's Name.
                if (obj == null) return null;
                return new OrgTeamViewModel() { Name = obj.GetType().FullName, Content = obj };
            }
        };

        /// <summary>
        /// 线段转换器列表
        /// </summary>
        public readonly List<ILinkConverter> LinkConverters = new List<ILinkConverter>();
        #endregion

        #endregion
        #region 构造函数
        /// <summary>
        /// Only LoadedCommand is created here; the other commands stay null until a host assigns
        /// them.
        /// </summary>
        public DiagramGraphSource()
        {
            this.LoadedCommand = new DelegateCommand(Loaded);
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// 获取节点转换器
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public INodeConverter GetConverter(Object model)
        {
            // Converters are tried in list order and the first whose CheckKey accepts the model
            // wins, so a converter added earlier takes priority over a later one that accepts the
            // same model.
            var result = this.NodeConverters.FirstOrDefault(T => T.CheckKey(model));
            if (result != null) return result;

            return DefaultConverter;
        }

        /// <summary>
        /// 获取线段转换器
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ILinkConverter GetLinkConverter(Object model)
        {
            // Links have no fallback converter: a model that no converter accepts gives null, and
            // AddLinkItem then returns null without adding anything.
            return this.LinkConverters.FirstOrDefault(T => T.CheckKey(model));
        }
        #endregion

        #region Diagram

        /// <summary>
        /// 图
        /// </summary>
        private OrgChartDiagram _Diagram;
        public OrgChartDiagram Diagram
        {
            get
            {
                return this._Diagram;
            }
            set
            {
                this._Diagram = value;
                this.OnPropertyChanged(() => this.Diagram);
            }
        }

        /// <summary>
        /// 加载后触发事件
        /// </summary>
        /// <param name="obj"></param>
        public virtual void Loaded(Object obj)
        {
            // Runs at most once after success. If Diagram is still null on the first call, the
            // flag stays false, so a later call can still raise LoadedCompleted once the diagram
            // is attached.
            if (IsLoadedComplated || Diagram == null) return;

            if (LoadedCompleted != null)
            {
                // Subscribers receive the diagram before IsLoadedComplated is set, so a handler
                // that calls Loaded again re-enters with the flag still false.
                LoadedCompleted(Diagram);
            }

            IsLoadedComplated = true;
            // Refreshes the count bindings once the diagram is ready, since the count properties
            // do not notify by themselves.
            DataStatistics();
        }

        /// <summary>
        /// 是否加载完成
        /// </summary>
        bool IsLoadedComplated;

        /// <summary>
        /// 加载完成自定义事件
        /// </summary>
        public event Action<OrgChartDiagram> LoadedCompleted;
        #endregion


        #region 统计数据
        /// <summary>
        /// 统计图中数量
        /// </summary>
        public void DataStatistics()
        {
            // The count properties are computed on every read and never notify on their own.
            // Callers invoke this after changing nodes, links, selection or visibility so bound
            // views read the new numbers.
            this.OnPropertyChanged("ShowItemsCount");
            this.OnPropertyChanged("HideItemsCount");
            this.OnPropertyChanged("ShowLinksCount");
            this.OnPropertyChanged("HideLinksCount");
            this.OnPropertyChanged("SelectedItemsCount");
        }
        #endregion

        #region 初始化清除

        /// <summary>
        /// 数据源废弃
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Converter lists and the context menu are cleared at once, on the calling thread,
            // before the deferred diagram teardown is queued.
            NodeConverters?.Clear();
            LinkConverters?.Clear();
            ContextMenu.Clear();
            if (Diagram != null)
            {
                // Diagram teardown is queued on the diagram's dispatcher at Background priority,
                // so it runs after base.Dispose has returned. An exception inside it is logged and
                // not rethrown.
                Diagram.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
                {
                    try
                    {
                        if (this.Diagram != null)
                        {
                            // The DataContext is detached first, so the diagram control drops its
                            // binding to this source before Clear empties the items and links.
                            this.Diagram.DataContext = null;
                        }

                        this.Clear();
                        Diagram = null;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.CatchAndLog(ex);
                    }

                }));

            }
            base.Dispose(disposing);
        }

        #endregion

        #region 连接线
        /// <summary>
        /// 重置连线(没有节点的连线才是连线数据另外保存)
        /// </summary>
        public void ResetLinesIndex()
        {
            // Gives each link its position in the stored list as its Index, mirrors that into a
            // ManualRelationLink content, and leaves linkSequence at the last index so
            // SetLineIndex continues numbering from there. For three links the indexes become 0, 1
            // and 2 and linkSequence becomes 2; with no links it becomes 0.
            var index = 0;
            for (int i = 0; i < this.InternalLinks.OrderBy(T => T.Index).Count(); i++)
            {
                this.InternalLinks[i].Index = i;
                if (this.InternalLinks[i].Content is ManualRelationLink headLine)
                {
                    headLine.Index = i;
                }
                index = i;
            }

            linkSequence = index;
        }

        /// <summary>
        /// 设置连线切面序列
        /// </summary>
        /// <param name="link"></param>
        public void SetLineIndex(Link link)
        {
            // int.MinValue marks a link that has no index yet; a link that already has an index
            // keeps it. With linkSequence at 4, an unnumbered link gets 5 and the counter stays at
            // 5, and a ManualRelationLink content receives the same number.
            if (link.Index == int.MinValue)
            {
                linkSequence++;
                link.Index = linkSequence;

                if (link.Content is ManualRelationLink headLine)
                {
                    headLine.Index = link.Index;
                }
            }
        }

        /// <summary>
        /// Builds a link from a model through the first matching link converter, connects it to the
        /// given source and target, numbers it, optionally styles it, and adds it as an undoable
        /// step. Returns the added link, or null when no converter accepts the model or the
        /// converter returns null.
        /// </summary>
        public Link AddLinkItem(Object model, OrgTeamViewModel source, OrgTeamViewModel target, Boolean IsUserStyle = true)
        {
            var converter = LinkConverters.FirstOrDefault(T => T.CheckKey(model));
            // A missing converter or a null result from it yields no link, and the link's
            // Source and Target are set only after that test.
            Link link = converter?.Converter(model);
            if (link == null) return null;
            link.Source = source;
            link.Target = target;

            // The index is taken before the add command runs and is not given back when the add is
            // undone, so redoing keeps the same number and linkSequence only ever grows here.
            SetLineIndex(link);

            // With IsUserStyle false, no default line style for DiagramId is applied, and the link
            // keeps whatever its converter set.
            if (IsUserStyle)
            {
                StyleRuleManager.Instance.SetDefaultLineStyle(link, DiagramId);
            }

            // When the diagram already has a connection container for this link, its Visibility is
            // bound to the link's Visibility, so changing the link (as ToggleChildrenVisibility
            // does) shows or hides the drawn connection.
            var shape = Diagram.ContainerGenerator.ContainerFromItem(link);
            if (shape is RadDiagramConnection)
            {
                Binding b = new Binding();
                b.Path = new PropertyPath(nameof(link.Visibility));
                b.Source = link;
                (shape as FrameworkElement).SetBinding(FrameworkElement.VisibilityProperty, b);
            }

            // The redo and undo delegates capture this same link instance, so undo followed by
            // redo re-adds the identical object with the same Source, Target and Index.
            UndoableDelegateCommand operation = new UndoableDelegateCommand(
                "Add Link",
                (redo) =>
                {
                    base.AddLink(link);
                },
                (undo) =>
                {
                    base.RemoveLink(link);
                });

            // Without an undo service the add happens at once and leaves no history; with one,
            // ExecuteCommand runs the redo delegate and records the step for undo.
            if (UndoRedoService == null)
            {
                operation.Execute(null);
            }
            else
            {
                UndoRedoService.ExecuteCommand(operation);
            }

            return link;
        }
        /// <summary>
        /// 删除连接线
        /// </summary>
        /// <param name="item"></param>
        public void DeleteLinks(params Link[] items)
        {
            // Removes the given links as one undoable step. This method goes only through
            // UndoRedoService, so a service must be assigned before it is called.
            UndoableDelegateCommand operation = new UndoableDelegateCommand(
                "Delete Link",
                (redo) =>
                {
                    foreach (var item in items)
                    {
                        base.RemoveLink(item);
                    }
                },
                (undo) =>
                {
                    foreach (var item in items)
                    {
                        base.AddLink(item);
                    }

                    // Re-added links land at the end of InternalLinks, so the list is re-sorted by
                    // Index to put restored links back in their old positions. The sort also drops
                    // any link whose target is a VirtualModelNode from the list.
                    LinkSort2();
                });

            UndoRedoService.ExecuteCommand(operation);
        }
        #endregion

        #region 连接线序号排序
        /// <summary>
        /// 重新排序连接线
        /// </summary>
        public void LinkSort2()
        {
            // Reorders the stored links by Index without changing any Index value and without an
            // undo step. Links pointing at the drag placeholder node are filtered out, so calling
            // this while a virtual node is shown drops its link from InternalLinks.
            var links = this.InternalLinks
                .Where(T => !(T.Target is VirtualModelNode))
                .OrderBy(t => t.Index).ToList();

            // Clearing and re-adding replaces the list contents in place, so bindings to
            // InternalLinks see the new order in the same collection.
            this.InternalLinks.Clear();
            this.InternalLinks.AddRange(links);
        }

        /// <summary>
        /// 重新排序连接线
        /// </summary>
        public void LinkSort()
        {
            // Compacts link indexes to 0..n-1 in current Index order as one undoable step. For
            // indexes 3, 7 and 12, redo gives 0, 1 and 2 and sets linkSequence to 2; undo restores
            // 3, 7, 12 and the previous counter value.
            var links = this.InternalLinks
                .Where(T => !(T.Target is VirtualModelNode))
                .OrderBy(t => t.Index).ToList();

            // The old indexes are snapshotted before the command is built, keyed by link object,
            // so undo can restore each link's own number after redo has overwritten it.
            var oldLinkSortDic = links.ToDictionary(K => K, V => V.Index);

            // The counter is saved too, so undo lets SetLineIndex continue from the pre-sort value
            // instead of the compacted one.
            var oldSequence = this.linkSequence;
            UndoableDelegateCommand operation = new UndoableDelegateCommand(
                "Delete Link",
                (redo) =>
                {
                    for (int i = 0; i < links.Count; i++)
                    {
                        links[i].Index = i;
                        if (links[i].Content is ManualRelationLink headLine)
                        {
                            headLine.Index = links[i].Index;
                        }
                    }

                    // With no links the counter is left as it was instead of being reset.
                    if (links.Count > 0)
                    {
                        this.linkSequence = links.Last().Index;
                    }
                    this.InternalLinks.Clear();
                    this.InternalLinks.AddRange(links);
                },
                (undo) =>
                {
                    this.linkSequence = oldSequence;
                    for (int i = 0; i < links.Count; i++)
                    {
                        links[i].Index = oldLinkSortDic[links[i]];

                        if (links[i].Content is ManualRelationLink headLine)
                        {
                            headLine.Index = links[i].Index;
                        }
                    }

                    this.InternalLinks.Clear();
                    this.InternalLinks.AddRange(links);
                });

            // Like DeleteLinks, this goes only through UndoRedoService, which must be assigned
            // first.
            UndoRedoService.ExecuteCommand(operation);
        }

        #endregion

        #region 虚拟节点降级节点关系切换
        /// <summary>
        /// 获取下级虚拟节点数据
        /// </summary>
        /// <param name="mousePoint"></param>
        /// <returns></returns>
        private Tuple<IShape, IShape, OrgTeamViewModel> GetVirtualNodeTuple(Point mousePoint)
        {
            // Picks the neighbour search that matches the tree's growth direction. TreeUp and any
            // other layout give null, and GetVirtualPosition then returns null, so no placeholder
            // is shown for those layouts.
            switch (this.LayoutType)
            {
                case TreeLayoutType.TreeRight:
                    return this.GetRightToVirtualNode(mousePoint);
                case TreeLayoutType.TreeLeft:
                    return this.GetLeftToVirtualNode(mousePoint);
                case TreeLayoutType.TreeDown:
                    return this.GetDownToVirtualNode(mousePoint);
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// 获取树型云图下级虚拟节点数据 从上想下
        /// </summary>
        /// <param name="mousePoint">坐标</param>
        /// <param name="startShape">上级图形</param>
        /// <param name="endShape">下级图形</param>
        /// <param name="parentNode">父级模型数据</param>
        private Tuple<IShape, IShape, OrgTeamViewModel> GetDownToVirtualNode(Point mousePoint)
        {
            // Nodes being dragged, together with their whole subtrees, are collected first so they
            // are never picked as neighbours or as the new parent of themselves.
            var selectNodes = this.GetFullSelectedNodes();
            IShape startShape = null;
            OrgTeamViewModel parentNode = null;
            IShape endShape = null;
            OrgTeamViewModel eEndParentNode = null;
            IShape includeShape = null;
            IShape parentShape = null;
            OrgTeamViewModel parentModel = null;
            // In a downward tree siblings sit side by side, so extendY (80) is the vertical reach
            // below a shape for dropping a child, and extendX (40) is the horizontal slack beside
            // an end sibling.
            var extendX = 40;
            var extendY = 80;
            // Shapes are visited top to bottom and then left to right, so the root, being highest,
            // is met before its children and can end the search early.
            foreach (var item in this.Diagram.Shapes.OrderBy(T => T.Bounds.Y).ThenBy(T => T.Bounds.X).Select(T => T.Content as OrgTeamViewModel).ToList())
            {
                // Outline and placeholder shapes and collapsed nodes are skipped, so only real,
                // visible nodes can become neighbours or parents.
                if (!selectNodes.Contains(item) &&
                    !(item.Content is OutlineNodeInfoModel) &&
                    !(item.Content is VirtualNodeInfoModel) &&
                    item.Visibility != Visibility.Collapsed)
                {
                    var shape = Diagram.GetShape(item.Id);
                    parentShape = null;
                    if (item.ParentNode != null)
                    {
                        parentShape = Diagram.GetShape(item.ParentNode.Id);
                    }
                    else
                    {
                        // Only the root can be hit directly: with the pointer over the root, the
                        // slot is chosen among the root's own children instead of among siblings.
                        if (shape.Bounds.Contains(mousePoint))
                        {

                            // Point is a value type, so the offset changes only this method's copy
                            // of the pointer; because the loop breaks right after, the later
                            // distance checks also use this moved point.
                            var shapes = item.Children.Where(T => !(T.Content is VirtualNodeInfoModel)).Select(T => Diagram.GetShape((T as OrgTeamViewModel).Id)).OrderBy(T => T.X).ToList();
                            // Moves the point straight down to one extendY below the root's bottom
                            // edge, onto the first row of children, so the child under the cursor
                            // can be found. The new Y is Bottom + 80. For example, with Y =
                            // 150 and Bottom = 200, the point moves to Y = 280.
                            mousePoint.Offset(0, shape.Bounds.Bottom - mousePoint.Y + extendY);

                            var childShape = shapes.FirstOrDefault(T => T.Bounds.Contains(mousePoint));

                            // When a child sits under the moved point, it becomes the slot's left
                            // side and the next child to its right, if any, becomes the right
                            // side. Hitting the last child leaves the right side empty.
                            if (childShape != null)
                            {
                                endShape = childShape;

                                int index = shapes.IndexOf(childShape);
                                if (index <= shapes.Count - 2)
                                {
                                    startShape = shapes[index + 1];
                                }
                            }
                            else
                            {
                                // Between children, the nearest child on each side of the pointer
                                // is taken. When both lookups find nothing they are equal, and the
                                // right side is cleared.
                                endShape = shapes.LastOrDefault(T => T.X < mousePoint.X);
                                startShape = shapes.FirstOrDefault(T => T.X > mousePoint.X);
                                if (endShape == startShape)
                                {
                                    startShape = null;
                                }

                            }

                            eEndParentNode = item;
                            parentNode = item;

                            break;
                        }

                    }

                    // A non-root shape counts as a sibling candidate only when the pointer is
                    // below its parent's bottom edge, so hovering over a parent's row does not
                    // pick that parent's children.
                    if (parentShape != null)
                    {
                        if (parentShape.Bounds.Bottom < mousePoint.Y)
                        {
                            // A shape to the left of the pointer whose vertical span contains the
                            // pointer is a left-neighbour candidate. The earlier shape is replaced
                            // only by one that is not lower and lies further right, which keeps
                            // the closest one on the left.
                            if (shape.Bounds.Right < mousePoint.X)
                            {
                                if (shape.Bounds.Top < mousePoint.Y)
                                {
                                    if (shape.Bounds.Bottom > mousePoint.Y)
                                    {
                                        if (endShape == null || shape.Bounds.Top <= endShape.Bounds.Top && shape.Bounds.Left > endShape.Bounds.Left)
                                        {
                                            endShape = shape;
                                            eEndParentNode = item.ParentNode;
                                        }

                                    }
                                }
                            }

                            // The mirror case for the right neighbour: a shape right of the
                            // pointer on the same band replaces the current candidate only when it
                            // is not lower and lies further left.
                            if (shape.Bounds.Left > mousePoint.X)
                            {
                                if (shape.Bounds.Top < mousePoint.Y)
                                {
                                    if (shape.Bounds.Bottom > mousePoint.Y)
                                    {
                                        if (startShape == null || shape.Bounds.Top <= startShape.Bounds.Top && shape.Bounds.Left < startShape.Bounds.Left)
                                        {
                                            startShape = shape;
                                            parentNode = item.ParentNode;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The pointer is in the band within 80 below a shape and inside its horizontal
                    // span, which means dropping as that shape's child. Any sibling candidates
                    // found so far are cleared and the search stops.
                    if (shape.Bounds.Left < mousePoint.X)
                    {
                        if (shape.Bounds.Right > mousePoint.X)
                        {
                            if (shape.Bounds.Bottom < mousePoint.Y)
                            {
                                if (shape.Bounds.Bottom + extendY > mousePoint.Y)
                                {
                                    endShape = null;
                                    startShape = null;
                                    parentModel = null;
                                    includeShape = shape;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Two neighbours with the same parent form a slot between them. When their parents
            // differ, only the one nearer the pointer vertically is kept, and even that one is
            // dropped when the pointer is more than 80 away in both directions.
            if (endShape != null && startShape != null)
            {
                if (eEndParentNode == parentNode)
                {
                    parentModel = eEndParentNode;
                }
                else
                {
                    var endDistance = Math.Abs(mousePoint.Y - endShape.Bounds.Top);
                    var endLinkDistance = Math.Abs(mousePoint.X - endShape.Bounds.Right);
                    var startDistance = Math.Abs(mousePoint.Y - startShape.Bounds.Top);
                    var startDistance1 = Math.Abs(mousePoint.X - startShape.Bounds.Left);
                    // For example, with the pointer 30 below the left shape's top and 10 below the
                    // right shape's top, the right shape is nearer; it is kept and moved into the
                    // single-neighbour slot with its own parent.
                    if (endDistance > startDistance)
                    {

                        if (startDistance > extendY && startDistance1 > extendY)
                        {
                            startShape = null;
                            endShape = null;
                        }
                        else
                        {
                            parentModel = parentNode;
                            endShape = startShape;
                            startShape = null;
                        }
                    }
                    else
                    {
                        if (endDistance > extendY && endLinkDistance > extendY)
                        {
                            startShape = null;
                            endShape = null;
                        }
                        else
                        {
                            parentModel = eEndParentNode;
                            startShape = endShape;
                            endShape = null;
                        }
                    }
                }
            }

            // One neighbour on the right: its parent becomes the target. If that sibling has no
            // previous sibling, the previous one is being dragged, or the pointer is more than 40
            // left of it, the neighbour is moved to the other slot, and when the pointer is that
            // far away the slot is cleared.
            if (parentModel == null && endShape == null && startShape != null)
            {
                parentModel = parentNode;
                var brother = (startShape.Content as OrgTeamViewModel).GetBrotherToUp();
                if (selectNodes.Contains(brother) || brother == null || startShape.Bounds.Left - extendX > mousePoint.X)
                {
                    if (startShape.Bounds.Left - extendX > mousePoint.X)
                    {
                        startShape = null;
                        parentModel = null;
                    }
                    endShape = startShape;
                    startShape = null;
                }
            }
            else if (parentModel == null && endShape != null && startShape == null)
            {
                parentModel = eEndParentNode;
                var brother = (endShape.Content as OrgTeamViewModel).GetBrotherToNext();
                if (selectNodes.Contains(brother) || brother == null || endShape.Bounds.Right + extendX < mousePoint.X)
                {
                    if (endShape.Bounds.Right + extendX < mousePoint.X)
                    {
                        endShape = null;
                        parentModel = null;
                    }
                    startShape = endShape;
                    endShape = null;
                }
            }

            // No sibling slot was found but the pointer is under a shape, so that shape itself
            // becomes the parent and the placeholder is placed as its child.
            if (parentModel == null && includeShape != null)
            {
                parentModel = includeShape.Content as OrgTeamViewModel;
            }

            // The first item is the local endShape and the second the local startShape;
            // GetVirtualPosition reads them in that order as its own start and end shapes.
            return new Tuple<IShape, IShape, OrgTeamViewModel>(endShape, startShape, parentModel);
        }

        /// <summary>
        /// 获取树型云图下级虚拟节点数据 从右向左
        /// </summary>
        /// <param name="mousePoint">坐标</param>
        /// <param name="startShape">上级图形</param>
        /// <param name="endShape">下级图形</param>
        /// <param name="parentNode">父级模型数据</param>
        private Tuple<IShape, IShape, OrgTeamViewModel> GetLeftToVirtualNode(Point mousePoint)
        {
            // Mirror of the downward search for a tree that grows to the left: siblings stack
            // vertically, so extendX (80) is the reach to the left of a shape for a child drop and
            // extendY (40) the vertical slack.
            var selectNodes = this.GetFullSelectedNodes();
            IShape startShape = null;
            OrgTeamViewModel parentNode = null;
            IShape endShape = null;
            OrgTeamViewModel eEndParentNode = null;
            IShape includeShape = null;
            IShape parentShape = null;
            OrgTeamViewModel parentModel = null;
            var extendX = 80;
            var extendY = 40;
            // Within a row, shapes further right come first, so the root, on the right edge, is
            // reached before children on the same band.
            foreach (var item in this.Diagram.Shapes.OrderBy(T => T.Bounds.Y).ThenByDescending(T => T.Bounds.Right).Select(T => T.Content as OrgTeamViewModel).ToList())
            {
                if (!selectNodes.Contains(item) &&
                    !(item.Content is OutlineNodeInfoModel) &&
                    !(item.Content is VirtualNodeInfoModel) &&
                    item.Visibility != Visibility.Collapsed)
                {
                    var shape = Diagram.GetShape(item.Id);
                    parentShape = null;
                    if (item.ParentNode != null)
                    {
                        parentShape = Diagram.GetShape(item.ParentNode.Id);
                    }
                    else
                    {
                        if (shape.Bounds.Contains(mousePoint))
                        {

                            var shapes = item.Children.Where(T => !(T.Content is VirtualNodeInfoModel)).Select(T => Diagram.GetShape((T as OrgTeamViewModel).Id)).OrderBy(T => T.Y).ToList();
                            // Moves the pointer copy to 40 left of the root's left edge, onto the
                            // column of children. For example, with the root's Left at 500 and the
                            // pointer at X 520, the new X is 460.
                            mousePoint.Offset(shape.Bounds.Left - mousePoint.X - extendY, 0);

                            var childShape = shapes.FirstOrDefault(T => T.Bounds.Contains(mousePoint));

                            if (childShape != null)
                            {
                                endShape = childShape;

                                int index = shapes.IndexOf(childShape);
                                if (index <= shapes.Count - 2)
                                {
                                    startShape = shapes[index + 1];
                                }
                            }
                            else
                            {
                                endShape = shapes.LastOrDefault(T => T.Y < mousePoint.Y);
                                startShape = shapes.FirstOrDefault(T => T.Y > mousePoint.Y);

                                if (endShape == startShape)
                                {
                                    startShape = null;
                                }

                            }

                            eEndParentNode = item;
                            parentNode = item;

                            break;
                        }

                    }

                    if (parentShape != null)
                    {
                        // Sibling candidates count only when the pointer is left of the parent, on
                        // the children's side. A shape above the pointer that spans the pointer's
                        // X is the upper neighbour; one below it is the lower neighbour.
                        if (parentShape.Bounds.Left > mousePoint.X)
                        {
                            if (shape.Bounds.Top < mousePoint.Y)
                            {
                                if (shape.Bounds.Left < mousePoint.X)
                                {
                                    if (shape.Bounds.Right > mousePoint.X)
                                    {
                                        if (endShape == null || shape.Bounds.Right <= endShape.Bounds.Right && shape.Bounds.Top > endShape.Bounds.Top)
                                        {
                                            endShape = shape;
                                            eEndParentNode = item.ParentNode;
                                        }

                                    }
                                }
                            }

                            if (shape.Bounds.Top > mousePoint.Y)
                            {
                                if (shape.Bounds.Left < mousePoint.X)
                                {
                                    if (shape.Bounds.Right > mousePoint.X)
                                    {
                                        if (startShape == null || shape.Bounds.Right <= startShape.Bounds.Right && shape.Bounds.Top < startShape.Bounds.Top)
                                        {
                                            startShape = shape;
                                            parentNode = item.ParentNode;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The pointer is level with a shape and within 80 to its left, which means
                    // dropping as that shape's child; sibling candidates are discarded and the
                    // search stops.
                    if (shape.Bounds.Top < mousePoint.Y)
                    {
                        if (shape.Bounds.Bottom > mousePoint.Y)
                        {
                            if (shape.Bounds.Left > mousePoint.X)
                            {
                                if (shape.Bounds.Left - extendX < mousePoint.X)
                                {
                                    endShape = null;
                                    startShape = null;
                                    parentModel = null;
                                    includeShape = shape;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            if (endShape != null && startShape != null)
            {
                if (eEndParentNode == parentNode)
                {
                    parentModel = eEndParentNode;
                }
                else
                {

                    // Distances are measured from the upper neighbour's bottom and the lower
                    // neighbour's top, so the nearer gap edge wins; a neighbour more than 40 away
                    // both vertically and horizontally is dropped.
                    var endDistance = Math.Abs(mousePoint.Y - endShape.Bounds.Bottom);
                    var endLinkDistance = Math.Abs(mousePoint.X - endShape.Bounds.Right);
                    var startDistance = Math.Abs(mousePoint.Y - startShape.Bounds.Top);
                    var startDistance1 = Math.Abs(mousePoint.X - startShape.Bounds.Right);
                    if (endDistance > startDistance)
                    {

                        if (startDistance > extendY && startDistance1 > extendY)
                        {
                            startShape = null;
                            endShape = null;
                        }
                        else
                        {
                            parentModel = parentNode;
                            endShape = startShape;
                            startShape = null;
                        }
                    }
                    else
                    {
                        if (endDistance > extendY && endLinkDistance > extendY)
                        {
                            startShape = null;
                            endShape = null;
                        }
                        else
                        {
                            parentModel = eEndParentNode;
                            startShape = endShape;
                            endShape = null;
                        }
                    }
                }
            }

            // The single-neighbour rules match the downward search with vertical edges: the 40
            // margin is measured above the lower neighbour's top or below the upper neighbour's
            // bottom.
            if (parentModel == null && endShape == null && startShape != null)
            {
                parentModel = parentNode;
                var brother = (startShape.Content as OrgTeamViewModel).GetBrotherToUp();
                if (selectNodes.Contains(brother) || brother == null || startShape.Bounds.Top - extendY > mousePoint.Y)
                {
                    if (startShape.Bounds.Top - extendY > mousePoint.Y)
                    {
                        startShape = null;
                        parentModel = null;
                    }
                    endShape = startShape;
                    startShape = null;
                }
            }
            else if (parentModel == null && endShape != null && startShape == null)
            {
                parentModel = eEndParentNode;
                var brother = (endShape.Content as OrgTeamViewModel).GetBrotherToNext();
                if (selectNodes.Contains(brother) || brother == null || endShape.Bounds.Bottom + extendY < mousePoint.Y)
                {
                    if (endShape.Bounds.Bottom + extendY < mousePoint.Y)
                    {
                        endShape = null;
                        parentModel = null;
                    }
                    startShape = endShape;
                    endShape = null;
                }
            }

            if (parentModel == null && includeShape != null)
            {
                parentModel = includeShape.Content as OrgTeamViewModel;
            }

            return new Tuple<IShape, IShape, OrgTeamViewModel>(endShape, startShape, parentModel);
        }

        /// <summary>
        /// 获取树型云图下级虚拟节点数据 从左到右
        /// </summary>
        /// <param name="mousePoint">坐标</param>
        /// <param name="startShape">上级图形</param>
        /// <param name="endShape">下级图形</param>
        /// <param name="parentNode">父级模型数据</param>
        private Tuple<IShape, IShape, OrgTeamViewModel> GetRightToVirtualNode(Point mousePoint)
        {
            // Search for a tree that grows to the right, with siblings stacked by Y: extendX (80)
            // is the reach right of a shape for a child drop and extendY (40) the vertical slack.
            var selectNodes = this.GetFullSelectedNodes();
            IShape startShape = null;
            OrgTeamViewModel parentNode = null;
            IShape endShape = null;
            OrgTeamViewModel eEndParentNode = null;
            IShape includeShape = null;
            IShape parentShape = null;
            OrgTeamViewModel parentModel = null;
            var extendX = 80;
            var extendY = 40;
            foreach (var item in this.Diagram.Shapes.OrderBy(T => T.Bounds.Y).ThenBy(T => T.Bounds.X).Select(T => T.Content as OrgTeamViewModel).ToList())
            {
                if (!selectNodes.Contains(item) &&
                    !(item.Content is OutlineNodeInfoModel) &&
                    !(item.Content is VirtualNodeInfoModel) &&
                    item.Visibility != Visibility.Collapsed)
                {
                    var shape = Diagram.GetShape(item.Id);
                    parentShape = null;
                    if (item.ParentNode != null)
                    {
                        parentShape = Diagram.GetShape(item.ParentNode.Id);
                    }
                    else
                    {
                        if (shape.Bounds.Contains(mousePoint))
                        {

                            var shapes = item.Children.Where(T => !(T.Content is VirtualNodeInfoModel)).Select(T => Diagram.GetShape((T as OrgTeamViewModel).Id)).OrderBy(T => T.Y).ToList();
                            // Moves the pointer copy to 40 right of the root's right edge, into
                            // the children's column. For example, with the root's Right at 200,
                            // the new X is 240 whatever the pointer's X was.
                            mousePoint.Offset(shape.Bounds.Right - mousePoint.X + extendY, 0);

                            var childShape = shapes.FirstOrDefault(T => T.Bounds.Contains(mousePoint));

                            if (childShape != null)
                            {
                                endShape = childShape;

                                int index = shapes.IndexOf(childShape);
                                if (index <= shapes.Count - 2)
                                {
                                    startShape = shapes[index + 1];
                                }
                            }
                            else
                            {
                                // Unlike the left and downward searches, there is no check here
                                // for both lookups returning the same value.
                                endShape = shapes.LastOrDefault(T => T.Y < mousePoint.Y);
                                startShape = shapes.FirstOrDefault(T => T.Y > mousePoint.Y);
                            }



                            eEndParentNode = item;
                            parentNode = item;

                            break;
                        }

                    }

                    if (parentShape != null)
                    {
                        // Candidates count only when the pointer is right of the parent.
                        // Replacement prefers shapes not further left and lower down for the upper
                        // neighbour, or higher up for the lower neighbour.
                        if (parentShape.Bounds.Right < mousePoint.X)
                        {
                            if (shape.Bounds.Top < mousePoint.Y)
                            {
                                if (shape.Bounds.Right > mousePoint.X)
                                {
                                    if (shape.Bounds.Left < mousePoint.X)
                                    {
                                        if (endShape == null || shape.Bounds.Left >= endShape.Bounds.Left && shape.Bounds.Top > endShape.Bounds.Top)
                                        {
                                            endShape = shape;
                                            eEndParentNode = item.ParentNode;
                                        }

                                    }
                                }
                            }

                            if (shape.Bounds.Top > mousePoint.Y)
                            {
                                if (shape.Bounds.Right > mousePoint.X)
                                {
                                    if (shape.Bounds.Left < mousePoint.X)
                                    {
                                        if (startShape == null || shape.Bounds.Left >= startShape.Bounds.Left && shape.Bounds.Top < startShape.Bounds.Top)
                                        {
                                            startShape = shape;
                                            parentNode = item.ParentNode;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The pointer is level with a shape and within 80 to its right: a child drop
                    // under that shape.
                    if (shape.Bounds.Top < mousePoint.Y)
                    {
                        if (shape.Bounds.Bottom > mousePoint.Y)
                        {
                            if (shape.Bounds.Right < mousePoint.X)
                            {
                                if (shape.Bounds.Right + extendX > mousePoint.X)
                                {
                                    endShape = null;
                                    startShape = null;
                                    parentModel = null;
                                    includeShape = shape;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            if (endShape != null && startShape != null)
            {
                if (eEndParentNode == parentNode)
                {
                    parentModel = eEndParentNode;
                }
                else
                {

                    var endDistance = Math.Abs(mousePoint.Y - endShape.Bounds.Bottom);
                    var endLinkDistance = Math.Abs(mousePoint.X - endShape.Bounds.Left);
                    var startDistance = Math.Abs(mousePoint.Y - startShape.Bounds.Top);
                    var startDistance1 = Math.Abs(mousePoint.X - startShape.Bounds.Left);
                    if (endDistance > startDistance)
                    {

                        if (startDistance > extendY && startDistance1 > extendY)
                        {
                            startShape = null;
                            endShape = null;
                        }
                        else
                        {
                            parentModel = parentNode;
                            endShape = startShape;
                            startShape = null;
                        }
                    }
                    else
                    {
                        if (endDistance > extendY && endLinkDistance > extendY)
                        {
                            startShape = null;
                            endShape = null;
                        }
                        else
                        {
                            parentModel = eEndParentNode;
                            startShape = endShape;
                            endShape = null;
                        }
                    }
                }
            }

            if (parentModel == null && endShape == null && startShape != null)
            {
                parentModel = parentNode;
                var brother = (startShape.Content as OrgTeamViewModel).GetBrotherToUp();
                if (selectNodes.Contains(brother) || brother == null || startShape.Bounds.Top - extendY > mousePoint.Y)
                {
                    if (startShape.Bounds.Top - extendY > mousePoint.Y)
                    {
                        startShape = null;
                        parentModel = null;
                    }
                    endShape = startShape;
                    startShape = null;
                }
            }
            else if (parentModel == null && endShape != null && startShape == null)
            {
                parentModel = eEndParentNode;
                var brother = (endShape.Content as OrgTeamViewModel).GetBrotherToNext();
                if (selectNodes.Contains(brother) || brother == null || endShape.Bounds.Bottom + extendY < mousePoint.Y)
                {
                    if (endShape.Bounds.Bottom + extendY < mousePoint.Y)
                    {
                        endShape = null;
                        parentModel = null;
                    }
                    startShape = endShape;
                    endShape = null;
                }
            }

            // After choosing a child-drop parent, its own children are searched with the unmoved
            // pointer. When one contains the pointer, it and the child after it become the
            // neighbour slots, so the placeholder can go between existing children instead of only
            // beside the parent.
            if (parentModel == null && includeShape != null)
            {
                parentModel = includeShape.Content as OrgTeamViewModel;
                var shapes = parentModel.Children.Where(T => !(T.Content is VirtualNodeInfoModel)).Select(T => Diagram.GetShape((T as OrgTeamViewModel).Id)).OrderBy(T => T.Y).ToList();
                var childShape = shapes.FirstOrDefault(T => T.Bounds.Contains(mousePoint));

                if (childShape != null)
                {
                    endShape = childShape;

                    int index = shapes.IndexOf(childShape);
                    if (index <= shapes.Count - 2)
                    {
                        startShape = shapes[index + 1];
                    }
                }
            }

            return new Tuple<IShape, IShape, OrgTeamViewModel>(endShape, startShape, parentModel);
        }

        /// <summary>
        /// 获取虚拟节点位置坐标
        /// 获取下级虚拟节点数据
        /// </summary>
        /// <param name="startShape">上级图形</param>
        /// <param name="endShape">下级图形</param>
        /// <param name="parentNode">父级模型数据</param>
        private Point GetVirtualPoint(OrgTeamViewModel parentNode, IShape startShape, IShape endShape, double virtualHeight, double virtualWidth)
        {
            // Coordinates start as NaN and stay NaN when no branch matches, for example for TreeUp
            // or when every input is null; GetVirtualPosition treats NaN as no position.
            double y = double.NaN;
            double x = double.NaN;
            Point point = new Point(double.NaN, double.NaN);
            switch (this.LayoutType)
            {
                case TreeLayoutType.TreeRight:
                    if (startShape != null && endShape != null)
                    {
                        // Centres the placeholder in the vertical gap between two stacked
                        // siblings. With the upper sibling's bottom at 200, the lower one's top at
                        // 230 and a height of 10, y = (230 + 200 - 10) / 2 = 210, so the 10-high
                        // marker fills 210 to 220.
                        y = (endShape.Bounds.Top + startShape.Bounds.Bottom - virtualHeight) / 2;
                        x = (startShape.Bounds.Left + endShape.Bounds.Left) / 2;
                    }
                    else if (endShape != null && startShape == null)
                    {
                        // With only the upper sibling, the marker sits one marker height below its
                        // bottom, aligned to its left edge.
                        y = endShape.Bounds.Bottom + virtualHeight;
                        x = endShape.Bounds.Left;
                    }
                    else if (startShape != null && endShape == null)
                    {
                        // With only the lower sibling, the marker sits two marker heights above
                        // its top.
                        y = startShape.Bounds.Top - virtualHeight * 2;
                        x = startShape.Bounds.Left;
                    }
                    else if (parentNode != null)
                    {
                        // With no sibling, the marker goes one marker width right of the parent
                        // and is vertically centred on it. This branch looks the parent up by Id
                        // and uses its bounds, so the parent must have a shape on the diagram.
                        var parentShape = Diagram.GetShape(parentNode.Id);
                        x = parentShape.Bounds.CenterRight().X + virtualWidth;
                        y = parentShape.Bounds.CenterY() - virtualHeight / 2;
                    }
                    point = new Point(x, y);
                    break;
                case TreeLayoutType.TreeLeft:
                    if (startShape != null && endShape != null)
                    {
                        y = (endShape.Bounds.Top + startShape.Bounds.Bottom - virtualHeight) / 2;
                        // For a left-growing tree, the marker is aligned to the siblings' right
                        // edges and shifted left by its width. With right edges at 400 and 420 and
                        // width 40, x = 410 - 40 = 370.
                        x = (startShape.Bounds.Right + endShape.Bounds.Right) / 2 - virtualWidth;
                    }
                    else if (endShape != null && startShape == null)
                    {
                        y = endShape.Bounds.Bottom + virtualHeight;
                        x = endShape.Bounds.Right - virtualWidth * 2;
                    }
                    else if (startShape != null && endShape == null)
                    {
                        y = startShape.Bounds.Top - virtualHeight * 2;
                        x = startShape.Bounds.Right - virtualWidth * 2;
                    }
                    else if (parentNode != null)
                    {
                        var parentShape = Diagram.GetShape(parentNode.Id);
                        // Without siblings, the marker is placed two widths left of the parent's
                        // left-centre point, so its right end sits one width clear of the parent.
                        x = parentShape.Bounds.CenterLeft().X - virtualWidth * 2;
                        y = parentShape.Bounds.CenterY() - virtualHeight / 2;
                    }
                    point = new Point(x, y);
                    break;
                case TreeLayoutType.TreeDown:
                    if (startShape != null && endShape != null)
                    {
                        // Centres the marker horizontally in the gap between side-by-side
                        // siblings. With the left sibling's right at 100, the right sibling's left
                        // at 140 and width 10, x = (140 + 100 - 10) / 2 = 115, so the marker spans
                        // 115 to 125.
                        x = (endShape.Bounds.Left + startShape.Bounds.Right - virtualWidth) / 2;
                        y = (startShape.Bounds.Top + endShape.Bounds.Top) / 2;
                    }
                    else if (endShape != null && startShape == null)
                    {
                        x = endShape.Bounds.Right + virtualWidth;
                        y = endShape.Bounds.Top;
                    }
                    else if (startShape != null && endShape == null)
                    {
                        x = startShape.Bounds.Left - virtualWidth;
                        y = startShape.Bounds.Top;
                    }
                    else if (parentNode != null)
                    {
                        var parentShape = Diagram.GetShape(parentNode.Id);
                        // Without siblings, the marker is centred under the parent, one marker
                        // height below its bottom centre.
                        x = parentShape.Bounds.CenterX() - virtualWidth / 2;
                        y = parentShape.Bounds.CenterBottom().Y + virtualHeight;
                    }
                    point = new Point(x, y);
                    break;
                default:
                    break;
            }

            return point;
        }

        /// <summary>
        /// 获取虚拟节点数据
        /// </summary>
        /// <returns></returns>
        public VirtualShapePositionInfo GetVirtualPosition(Point mouserPoint)
        {
            // Returns null when the layout has no search or no parent was found. Item1 and Item2
            // are the search's end and start shapes, taken here as start and end in that order.
            var result = this.GetVirtualNodeTuple(mouserPoint);
            if (result == null || result.Item3 == null) return null;
            var startShape = result.Item1;
            var endShape = result.Item2;
            var parentNode = result.Item3;

            double VirtualHeight = double.NaN;
            double VirtualWidth = double.NaN;

            // Markers are thin across the sibling direction: 10 high and 40 wide for left and
            // right trees, 40 high and 10 wide for downward ones. TreeUp gets sizes but never
            // reaches here, because its search gives null.
            switch (this.LayoutType)
            {
                case TreeLayoutType.TreeRight:
                case TreeLayoutType.TreeLeft:
                    VirtualHeight = 10;
                    VirtualWidth = 40;
                    break;
                case TreeLayoutType.TreeDown:
                case TreeLayoutType.TreeUp:
                    VirtualHeight = 40;
                    VirtualWidth = 10;
                    break;
                default:
                    break;
            }

            var point = this.GetVirtualPoint(parentNode, startShape, endShape, VirtualHeight, VirtualWidth);

            // Double.Equals, unlike ==, treats NaN as equal to NaN, so this test detects a
            // coordinate that GetVirtualPoint left unset.
            if (!point.X.Equals(double.NaN) && !point.Y.Equals(double.NaN) && parentNode != null)
            {
                VirtualShapePositionInfo virtualShape = new VirtualShapePositionInfo()
                {
                    Point = point,
                    StartShape = startShape,
                    EndShape = endShape,
                    parentNode = parentNode,
                    VirtualHeight = VirtualHeight,
                    VirtualWidth = VirtualWidth
                };

                // Sort is taken from the Index of the link that ends at the neighbour shape's
                // node: one less with only the start shape, one more with only the end shape, and
                // the same value with both. For a link Index of 5, these give 4, 6 and 5.
                if (endShape == null && startShape != null)
                {
                    virtualShape.Sort = this.InternalLinks.FirstOrDefault(T => T.Target == startShape.Content).Index - 1;
                }
                else if (startShape == null && endShape != null)
                {
                    virtualShape.Sort = this.InternalLinks.FirstOrDefault(T => T.Target == endShape.Content).Index + 1;
                }
                else if (endShape != null && startShape != null)
                {
                    virtualShape.Sort = this.InternalLinks.FirstOrDefault(T => T.Target == startShape.Content).Index;
                }

                return virtualShape;

            }

            return null;
        }
        #endregion

        #region 虚拟节点
        /// <summary>
        /// The single placeholder node currently shown during a drag, or null when none is shown;
        /// virtualLink is the link from its parent, set only when the undo service is an
        /// HUndoRedoService.
        /// </summary>
        private VirtualModelNode virtualNode { get; set; }
        private Link virtualLink { get; set; }

        /// <summary>
        /// 获取虚拟节点
        /// </summary>
        /// <returns></returns>
        public VirtualModelNode GetVirtualNode()
        {
            return virtualNode;
        }

        /// <summary>
        /// 新增虚拟节点
        /// </summary>
        /// <param name="positionInfo"></param>
        public void AddVirtualNode(VirtualShapePositionInfo positionInfo)
        {
            if (positionInfo == null) return;
            // Repeated drag-over events at the same computed point leave the existing placeholder
            // in place instead of removing and re-adding it.
            if (virtualNode != null && virtualNode.Position == positionInfo.Point)
            {
                return;
            }

            // Only one placeholder exists at a time: the previous one and its link are removed
            // before the new one is built.
            RemoveVirtualNode();
            var nodeModel = new VirtualNodeInfoModel();
            // The node is built through AddNodeItem, so a node converter has to map
            // VirtualNodeInfoModel to a VirtualModelNode; the result's properties are set below
            // without a null check.
            virtualNode = this.AddNodeItem(positionInfo.parentNode, nodeModel) as VirtualModelNode;

            if (UndoRedoService is HUndoRedoService)
            {

                var link = new ManualRelationLink();
                virtualLink = AddLinkItem(link, positionInfo.parentNode, virtualNode);
            }
            // Position and size are copied after the node is added, so they follow the level, path
            // and style that SetNodeLevel gave the node.
            virtualNode.Sort = positionInfo.Sort;
            virtualNode.Position = positionInfo.Point;
            virtualNode.VirtualHeight = positionInfo.VirtualHeight;
            virtualNode.VirtualWidth = positionInfo.VirtualWidth;
        }

        /// <summary>
        /// 移除虚拟节点
        /// </summary>
        public void RemoveVirtualNode()
        {
            // The link is removed before the node, and the node is then detached from its parent
            // so the parent's Children no longer hold the placeholder.
            if (virtualNode == null) return;
            this.RemoveLink(virtualLink);
            this.RemoveItem(virtualNode);
            virtualNode.SetParentNode(null);
            virtualNode = null;
            virtualLink = null;
        }
        #endregion

        #region 重置节点序号
        /// <summary>
        /// 重置节点序号
        /// 保证节点的顺序
        /// </summary>
        public void ResetNodeSort()
        {
            // Links are grouped by source node and ordered by Index; each target then gets its
            // 1-based place in that order as Sort. For a parent whose links have indexes 4, 9 and
            // 2, the targets of 2, 4 and 9 get Sort 1, 2 and 3.
            var links = this.InternalLinks.GroupBy(T => T.Source).ToDictionary(K => K.Key, V => V.OrderBy(T => T.Index).ToList());

            foreach (var item in links)
            {
                for (int i = 0; i < item.Value.Count; i++)
                {
                    item.Value.ElementAt(i).Target.Sort = i + 1;
                }
            }
        }
        #endregion

        #region 添加节点
        /// <summary>
        /// Turns a model into a node through the matching or default converter, prepares its level,
        /// style, default text and width, then adds it under the given parent as an undoable step.
        /// Returns null when the converter yields no node.
        /// </summary>
        public OrgTeamViewModel AddNodeItem(Object parentNode, Object model, Boolean IsUseStyle = true)
        {
            // A model with no matching converter falls back to DefaultConverter.
            var converter = GetConverter(model);
            var node = converter.Converter(model);
            if (node == null) return null;
            // The handler is attached here, before the add, so expanding or collapsing any node
            // created through this method hides or shows its subtree.
            node.IsExpandedChanged += OnNodeIsExpandedChanged;
            // Level must be set before styling and default text, because the style rules and
            // GetDefaultShowValue both read the node's Level and ParentNode.
            SetNodeLevel(parentNode, node);


            if (IsUseStyle)
            {
                StyleRuleManager.Instance.SetDefaultNodeStyle(node, this.DiagramId);
            }

            // Default text is filled in before width is measured, so SetTextNodeAutoWidth has a
            // SubjectText to measure.
            SetModelDefaultValue(node);
            SetTextNodeAutoWidth(node);
            var parent = parentNode as OrgTeamViewModel;

            // SetNodeLevel has already attached the parent, but redo attaches it again so a redo
            // after an undo, which detached it, restores the link to the parent.
            UndoableDelegateCommand operation = new UndoableDelegateCommand(
                "Add Node",
                (redo) =>
                {
                    node.SetParentNode(parent);
                    this.AddNode(node);
                },
                (undo) =>
                {
                    this.RemoveItem(node);
                    node.SetParentNode(null);
                });

            // Without an undo service the add runs at once with no history, matching AddLinkItem.
            if (UndoRedoService == null)
            {
                operation.Execute(null);
            }
            else
            {
                UndoRedoService.ExecuteCommand(operation);
            }

            // The converter's completion hook runs after the node is in the graph, even when the
            // add went through the undo service.
            converter.Complate(node);

            return node;
        }
        #endregion

        #region 选择
        /// <summary>
        /// 获取选择的节点及全部下级节点
        /// </summary>
        /// <returns></returns>
        public List<OrgTeamViewModel> GetFullSelectedNodes()
        {
            // Gathers each selected visible node plus all its descendants, with no duplicates. If
            // A is selected along with its child B, A's subtree is added once and B is skipped,
            // because B is already in the list.
            List<OrgTeamViewModel> nodes = new List<OrgTeamViewModel>();
            if (this.SelectedItems == null)
            {
                return nodes;
            }

            foreach (var item in this.SelectedItems)
            {
                if (!nodes.Contains(item))
                {

                    var result = this.GetFullTreeNodes(item);
                    foreach (var current in result)
                    {

                        if (!nodes.Contains(current))
                        {
                            nodes.Add(current);
                        }
                    }
                }
            }

            return nodes;
        }

        /// <summary>
        /// 获取自下而上节点数据列表
        /// </summary>
        /// <param name="nodes">节点数据列表</param>
        /// <returns></returns>
        public List<OrgTeamViewModel> GetListNodeToTreeRoot(List<OrgTeamViewModel> nodes)
        {
            // Keeps only the top-most nodes of the given set: nodes are taken level by level from
            // the smallest Depth, and a deeper node is kept only when no kept node's Path is a
            // prefix of its Path. For paths r/a, r/a/b and r/c, the result holds r/a and r/c.
            var levelDic = nodes.GroupBy(T => T.Depth).OrderBy(T => T.Key).ToDictionary(K => K.Key, V => V.ToList());

            Dictionary<string, OrgTeamViewModel> nodeIds = new Dictionary<string, OrgTeamViewModel>();

            for (int i = 0; i < levelDic.Count(); i++)
            {
                foreach (var item in levelDic.ElementAt(i).Value)
                {
                    // Every node at the shallowest depth present is kept without a prefix test.
                    if (i == 0)
                    {
                        nodeIds.Add(item.Path, item);
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(nodeIds.Keys.FirstOrDefault(T => item.Path.StartsWith(T))))
                        {
                            nodeIds.Add(item.Path, item);
                        }
                    }

                }
            }

            // The result is grouped by parent Id and ordered by Sort within each parent, so
            // siblings come out in their tree order.
            return nodeIds.Values.OrderBy(T => T.ParentNode.Id).ThenBy(T => T.Sort).ToList();
        }

        /// <summary>
        /// 获取节点下的所有节点
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public List<OrgTeamViewModel> GetFullTreeNodes(OrgTeamViewModel node)
        {
            // Depth-first listing starting with the node itself: for A with children B (child B1)
            // and C, the order is A, B, B1, C. The Contains checks keep a node from appearing
            // twice.
            var result = new List<OrgTeamViewModel>();

            result.Add(node);

            foreach (OrgTeamViewModel child in node.Children)
            {

                if (!result.Contains(child))
                {
                    result.Add(child);
                }

                if (child.Children.Count > 0)
                {
                    var childResult = this.GetFullTreeNodes(child);
                    foreach (var current in childResult)
                    {
                        if (!result.Contains(current))
                        {
                            result.Add(current);
                        }
                    }

                }
            }

            return result;
        }
        #endregion
        #region 删除
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="item"></param>
        public void DeleteItems(params OrgTeamViewModel[] items)
        {
            // Parents are recorded by node Id before the command runs, because redo detaches each
            // node and undo needs the old parent to reattach it. Ids must be distinct, or building
            // the dictionary fails.
            var parentDic = items.ToDictionary(K => K.Id, V => V.ParentNode);
            UndoableDelegateCommand operation = new UndoableDelegateCommand(
                "Delete Items",
                (redo) =>
                {
                    foreach (var item in items)
                    {
                        this.RemoveItem(item);

                        item.SetParentNode(null);

                    }
                },
                (undo) =>
                {
                    foreach (var item in items)
                    {
                        this.AddNode(item);
                        // The node is added back before being reattached to its parent.
                        item.SetParentNode(parentDic[item.Id]);
                    }
                });

            // This goes only through UndoRedoService, which must be assigned before deleting.
            UndoRedoService.ExecuteCommand(operation);

        }
        #endregion
        #region 设置节点层级


        /// <summary>
        /// 设置节点层级
        /// </summary>
        /// <param name="currentNode"></param>
        public void SetNodeLevel(Object parentNode, OrgTeamViewModel currentNode)
        {
            // Sets a node's level, path, depth, editing flags, parent and style name from its
            // parent and content type. The style name has the form Default_Level_TypeNameStyle,
            // for example Default_First_TextInfoModelStyle.
            var GroupDomain = "Default";
            var ModelName = currentNode.Content.GetType().Name;
            // The first node added to an empty graph becomes the root: it cannot be moved or given
            // siblings, and its Path is its own Id.
            if (InternalItems.Count == 0)
            {
                //如果没有任何节点则作为根节点出现
                currentNode.Level = NodeLevelEnum.Root;
                currentNode.Path = currentNode.Id ?? "";
                currentNode.Depth = 0;
                currentNode.CanAddChildLevel = true;
                currentNode.CanAddSameLevel = false;
                currentNode.CanMove = false;
            }

            // A placeholder node gets the Virtual level and its parent, but no depth, path or
            // Sort, and returns early so the sibling rules below do not touch it.
            if (currentNode is VirtualModelNode)
            {
                currentNode.Level = NodeLevelEnum.Virtual;

                var parentNode1 = parentNode as OrgTeamViewModel;
                if (parentNode1 != null)
                {
                    currentNode.SetParentNode(parentNode1);
                }
                currentNode.StyleName = string.Format($"{GroupDomain}_{currentNode.Level.ToString()}_{ModelName}Style");
                return;
            }

            OrgTeamViewModel parent = parentNode as OrgTeamViewModel;
            if (parent != null)
            {
                // Depth and Path extend the parent's. A child of a node with Path r and Depth 0
                // whose Id is x gets r/x and Depth 1; GetListNodeToTreeRoot relies on these paths
                // as prefixes.
                currentNode.Depth = parent.Depth + 1;
                currentNode.Path = $@"{parent.Path}/{currentNode.Id}";
                // Only text content changes level: a child of the root becomes First and deeper
                // ones become Normal. Other content keeps its current Level, though it still gets
                // the editing flags.
                switch (parent.Level)
                {
                    case NodeLevelEnum.Root:
                        if (currentNode.Content is TextInfoModel)
                        {
                            currentNode.Level = NodeLevelEnum.First;
                        }

                        currentNode.CanAddChildLevel = true;
                        currentNode.CanAddSameLevel = true;
                        currentNode.CanMove = true;
                        break;
                    case NodeLevelEnum.First:
                        if (currentNode.Content is TextInfoModel)
                        {
                            currentNode.Level = NodeLevelEnum.Normal;
                        }

                        currentNode.CanAddChildLevel = true;
                        currentNode.CanAddSameLevel = true;
                        currentNode.CanMove = true;
                        break;
                    case NodeLevelEnum.Normal:
                        if (currentNode.Content is TextInfoModel)
                        {
                            currentNode.Level = NodeLevelEnum.Normal;
                        }

                        currentNode.CanAddChildLevel = true;
                        currentNode.CanAddSameLevel = true;
                        currentNode.CanMove = true;
                        break;
                }
                currentNode.SetParentNode(parent);
                // Read after SetParentNode, so the count already includes this node: a parent that
                // had two children gives its new child Sort 3.
                currentNode.Sort = parent.Children.Count;
            }

            currentNode.StyleName = string.Format($"{GroupDomain}_{currentNode.Level.ToString()}_{ModelName}Style");
        }
        #endregion

        #region 设置图形默认值

        /// <summary>
        /// 设置节点模型的默认值
        /// </summary>
        /// <param name="node"></param>
        private void SetModelDefaultValue(OrgTeamViewModel node)
        {
            if (node == null) return;
            if (node.Content == null) return;
            string linkCountStr = string.Empty;

            // Default text is set only for text nodes whose SubjectText is still null, so text
            // from the converter or from saved data is kept.
            var content = node.Content as TextInfoModel;
            if (content != null && content.SubjectText == null)
            {
                // The link from the parent to this node has not been added yet, so the existing
                // link count plus one gives this node's number among its siblings. A parent with
                // two links makes the default text for a Normal node 子主题3.
                if (node.ParentNode != null && !string.IsNullOrEmpty(node.ParentNode.Id))
                {
                    //将父节点所对应的关系线的总条数 +1 记为 linkCount 多次用到此值
                    var linkCount = this.InternalLinks.Count(t => t.Source != null && t.Source.Id == node.ParentNode.Id) + 1;
                    linkCountStr = linkCount.ToString();
                }
                // With no parent, or a parent without an Id, the level text is used with no number
                // appended.
                content.SubjectText = string.Format(GetDefaultShowValue(node) + linkCountStr);
            }
        }

        /// <summary>
        /// 设置文字节点自动宽度
        /// </summary>
        /// <param name="node"></param>
        private void SetTextNodeAutoWidth(OrgTeamViewModel node)
        {
            if (node == null) return;
            TextInfoModel content = node.Content as TextInfoModel;
            if (content == null) return;

            //计算字体长度
            if (node.Styles.TryGetValue("Font", out object styleFont))
            {
                var font = styleFont as Font;
                if (font != null)
                {
                    // Width is the measured text width at the style's font family and size plus 20
                    // for padding. Text 60 wide gives 80.
                    double tw = new FormattedText(content.SubjectText, System.Globalization.CultureInfo.CurrentCulture
                        , FlowDirection.LeftToRight, new Typeface(font.FontFamily), font.FontSize, Brushes.Black).Width + 20;

                    // The root gets 36 more, so the 60-wide text in the example above gives 116
                    // for a root.
                    if (node.Level == NodeLevelEnum.Root)
                    {
                        tw += 36;//根节点比较大，为了使文字对开始，后面加一点
                    }

                    if (node.Styles.TryGetValue("Appearance", out object styleAppearance))
                    {
                        var appearance = styleAppearance as Appearance;
                        if (appearance != null)
                        {
                            //首次设置就设置一次就够了,以后就属于用户自己的操作了
                            //开始设置形状样式默认值
                            if (double.IsNaN(appearance.IconWidth) || appearance.IconWidth == 0)
                            {
                                //此属性并未数据更新得到
                                if (tw != 0 && !double.IsNaN(tw) && !node.IsDrag)
                                    appearance.IconWidth = tw;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 文字友好提示
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private string GetDefaultShowValue(OrgTeamViewModel node)
        {
            string result = "";
            if (node == null) return result;
            if (node.Content == null) return result;

            // Node levels map to fixed placeholder texts; Virtual and any other level fall back to
            // the Normal text.
            switch (node.Level)
            {
                case NodeLevelEnum.Root:
                    result = "中心主题";
                    break;
                case NodeLevelEnum.First:
                    result = "节点主题";
                    break;
                case NodeLevelEnum.Normal:
                    result = "子主题";
                    break;
                case NodeLevelEnum.Freedom:
                    result = "自由主题";
                    break;
                default:
                    result = "子主题";
                    break;
            }

            return result;
        }
        #endregion


        /// <summary>
        /// Raised by nodes created through AddNodeItem; the sender is the node whose expanded state
        /// changed.
        /// </summary>
        private void OnNodeIsExpandedChanged(object sender, EventArgs e)
        {
            var node = sender as OrgTeamViewModel;
            if (node != null)
            {
                // The subtree's visibility is updated first, so the outline shapes are
                // repositioned against the new set of visible nodes.
                this.ToggleChildrenVisibility(node, node.IsExpanded);
                RestOutlineShapePosition();
            }
            var shape = Diagram.GetShape(node.Id);
            shape?.SetSingSeleced();
        }

        #region 摘要

        /// <summary>
        /// 刷新摘要形状位置
        /// </summary>
        public void RestOutlineShapePosition()
        {
            // Recomputes the order and position of outline shapes after the tree's visible layout
            // changes.
            var outlines = this.InternalItems.Where(T => T is OutlineViewModel);

            List<OutlineNodeShape> outlineShapes = new List<OutlineNodeShape>();
            foreach (var item in outlines)
            {
                var outlineShape = Diagram.GetShape(item.Id) as OutlineNodeShape;
                if (outlineShape != null)
                {
                    // Every outline shape found is marked as needing a refresh, including those
                    // without FullOutlines, which are then left out of the refresh below.
                    outlineShape.HasRefreshPosition = false;
                    outlineShapes.Add(outlineShape);
                }
            }

            // Outlines covering fewer entries come first, so inner outlines are positioned before
            // the outlines that enclose them.
            IOrderedEnumerable<OutlineNodeShape> result = outlineShapes.Where(T => T.FullOutlines != null).OrderBy(T => T.FullOutlines.Count);
            for (int i = 0; i < result.Count(); i++)
            {
                var vm = result.ElementAt(i).Content as OutlineViewModel;
                if (vm != null)
                {
                    // Sort records the position in this ascending order, starting at 0.
                    vm.Sort = i;
                }
                result.ElementAt(i).RefreshPosition();
            }
        }
        #endregion

        /// <summary>
        /// Sets direct children to Visible or Collapsed and clears their selection, so hidden nodes
        /// cannot stay selected.
        /// </summary>
        internal void ToggleChildrenVisibility(HierarchicalNodeViewModel node, bool isExpanded)
        {
            var visibility = isExpanded ? Visibility.Visible : Visibility.Collapsed;

            foreach (OrgTeamViewModel item in node.Children)
            {
                item.Visibility = visibility;
                item.IsSelected = false;
                // Recursion goes down only through expanded children. When expanding, a child that
                // is itself collapsed keeps its own subtree hidden; when collapsing, a subtree
                // that is already collapsed needs no change.
                if (item.IsExpanded)
                {
                    this.ToggleChildrenVisibility(item, isExpanded);
                }
            }

            // Links leaving this node take the same visibility and lose selection; links deeper
            // down are handled by the recursive calls for their own source nodes.
            this.InternalLinks.Where(link => link.Source == node).ToList().ForEach(link => { link.Visibility = visibility; link.IsSelected = false; });
        }
    }
}
