/*
 * Editing side of the chart view model: it loads a ThinkingChartDto into the graph source, saves
 * it back as DiagramInfo JSON, and handles copy, paste and delete, routed commands with their
 * bindings and shortcuts, the undo service, style-panel edits, and schedule and reference changes.
 * InitEditorCommands installs the undo service and the drag-and-drop and rename delegates, and
 * subscribes to the source's Diagram property so that HookDiagram wires each canvas as it is set;
 * it therefore needs to run before the canvas is assigned. OnDiagramAttached then registers the
 * undo service with the canvas and lays it out. Most edits are UndoableDelegateCommands whose redo
 * and undo lambdas mirror each other.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using EvroNix.DataSynchronization;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;
using ICommand = System.Windows.Input.ICommand;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 编辑器本身：打开与保存、复制粘贴删除、命令与快捷键、撤销服务、风格面板的编辑、事项状态。
    /// </summary>
    public partial class R_OrgDiagramViewModel : HViewModelBase
    {
        private string _SubjectName;
        private bool _IsChanged;

        /// <summary>
        /// 复制的数据（剪贴板不可用时也能粘贴）
        /// </summary>
        private static string copyDataStr;

        #region 属性
        /// <summary>
        /// 图 Id（图数据源的 DiagramId）
        /// </summary>
        public string Id => DiagramSource?.DiagramId;

        /// <summary>
        /// 目标（主图）Id
        /// </summary>
        public string MasterId { get; set; }

        /// <summary>
        /// 图内容
        /// </summary>
        public DiagramInfo Info
        {
            get { return _Info; }
            set { _Info = value; }
        }

        /// <summary>
        /// 图名称
        /// </summary>
        public string SubjectName
        {
            get { return _SubjectName; }
            // Setting either name recomposes the combined title before raising both notifications,
            // so bindings on SubjectNameAndTabHead see the new value.
            set { _SubjectName = value; _subjectNameAndTabHead = ComposeSubjectNameAndTabHead(); OnPropertyChanged("SubjectName"); OnPropertyChanged("SubjectNameAndTabHead"); }
        }

        /// <summary>
        /// 页签标题（发布后为版本名）
        /// </summary>
        public string TabHead
        {
            get { return tabHead; }
            set { tabHead = value; _subjectNameAndTabHead = ComposeSubjectNameAndTabHead(); OnPropertyChanged("TabHead"); OnPropertyChanged("SubjectNameAndTabHead"); }
        }

        public string SubjectNameAndTabHead => _subjectNameAndTabHead;

        /// <summary>
        /// 最近发布时间
        /// </summary>
        public string ReleaseDateTime => releaseDateTime;

        /// <summary>
        /// 已发布（导出时加发布印记）
        /// </summary>
        public bool HasChangedToRelease
        {
            get { return hasChangedToRelease; }
            set { hasChangedToRelease = value; OnPropertyChanged("HasChangedToRelease"); }
        }

        /// <summary>
        /// 有未保存的修改
        /// </summary>
        public bool IsChanged
        {
            get { return _IsChanged; }
            set { _IsChanged = value; OnPropertyChanged("IsChanged"); }
        }

        /// <summary>
        /// 画布加载完成（参数为本视图模型）
        /// </summary>
        public event Action<object> DiagramLoaded;

        /// <summary>
        /// 事项完成状态切换
        /// </summary>
        public ICommand ScheduleStateChangeCommand { get; set; }

        /// <summary>
        /// 事项进度修改
        /// </summary>
        public ICommand ScheduleProgressChangeCommand { get; set; }

        /// <summary>
        /// 画布快捷键：OrgChartDiagram.InputModels 绑定此列表，命令参数为本视图模型
        /// </summary>
        public List<InputBindingModel> InputModels { get; private set; }

        private string ComposeSubjectNameAndTabHead()
        {
            // An empty tab head, or one equal to the name, shows the name alone. For example, name
            // "A" with tab head "V2" gives "A • V2".
            if (string.IsNullOrEmpty(tabHead) || tabHead == _SubjectName)
            {
                return _SubjectName;
            }
            return _SubjectName + " • " + tabHead;
        }
        #endregion

        #region 命令与快捷键、撤销服务
        /// <summary>
        /// 创建图的路由命令（静态构造时）
        /// </summary>
        private static void RegisterRoutedCommands()
        {
            // The first five commands are RoutedUICommands that carry display text. None of them
            // gets InputGestures; their keys come from InputModels instead.
            SaveCommand = new RoutedUICommand("保存", "Save", typeof(R_OrgDiagramViewModel));
            ExportCommand = new RoutedUICommand("导出图片", "Export", typeof(R_OrgDiagramViewModel));
            ExportPDFCommand = new RoutedUICommand("导出PDF", "ExportPDF", typeof(R_OrgDiagramViewModel));
            UndoCommand = new RoutedUICommand("撤销", "Undo", typeof(R_OrgDiagramViewModel));
            RedoCommand = new RoutedUICommand("重做", "Redo", typeof(R_OrgDiagramViewModel));
            AddMainSubjectCommand = new RoutedCommand("AddMainSubject", typeof(R_OrgDiagramViewModel));
            AddChildSubjectCommand = new RoutedCommand("AddChildSubject", typeof(R_OrgDiagramViewModel));
            AddQuoteCommand = new RoutedCommand("AddQuote", typeof(R_OrgDiagramViewModel));
            AddOutlineCommand = new RoutedCommand("AddOutline", typeof(R_OrgDiagramViewModel));
            DuplicateCommand = new RoutedCommand("Duplicate", typeof(R_OrgDiagramViewModel));
            HighlightCommand = new RoutedCommand("Highlight", typeof(R_OrgDiagramViewModel));
            SaveDiagramStyleCommand = new RoutedCommand("SaveDiagramStyle", typeof(R_OrgDiagramViewModel));
            AddAttachFileCommand = new RoutedCommand("AddAttachFile", typeof(R_OrgDiagramViewModel));
            RemoveQuoteCommand = new RoutedCommand("RemoveQuote", typeof(R_OrgDiagramViewModel));
        }

        /// <summary>
        /// 添加附件（选中的一个节点）
        /// </summary>
        public static RoutedCommand AddAttachFileCommand { get; set; }

        /// <summary>
        /// 解除引用（选中的一个节点）
        /// </summary>
        public static RoutedCommand RemoveQuoteCommand { get; set; }

        /// <summary>
        /// 右键菜单项的动作：在画布上执行路由命令（参数为本视图模型），由画布的命令绑定判断能否执行
        /// </summary>
        private Action<object> OnDiagram(RoutedCommand command)
        {
            // Executed with the canvas as target, so the CommandBindings returned by
            // InitEditorCommands decide and handle it. With no canvas yet the target is null, and
            // WPF routes from the keyboard-focused element instead.
            return _ => command.Execute(this, DiagramSource?.Diagram);
        }

        /// <summary>
        /// 重命名节点：在重命名面板里改主题文字，确定后作为一步撤销写回
        /// </summary>
        private void RenameNodeExecute(object obj)
        {
            // Only nodes with text content can be renamed; any other content returns silently.
            TextInfoModel txt = (obj as OrgTeamViewModel)?.Content as TextInfoModel;
            if (txt == null)
            {
                return;
            }
            // The dialog receives the current subject text. Its confirm callback goes through
            // RenameNode, so the rename becomes one undo step.
            NavigationService.OpenWindow<EvroNix.Windows.DialogWindow>(new Uri("vta://R_UpdateSnergyNameViewModel"), para =>
            {
                if (para is R_UpdateSnergyNameViewModel vm)
                {
                    vm.ConfirmComplated = name => RenameNode(txt, name);
                }
            }, txt.SubjectText);
        }

        /// <summary>
        /// 改主题文字（重命名面板确定、就地编辑结束时）：作为一步撤销写回，有日程时推送日程的新名称
        /// </summary>
        private void RenameNode(TextInfoModel txt, string name)
        {
            // The old text is captured before the command runs, so undo can restore it; the
            // closures capture txt and both strings.
            string old = txt.SubjectText;
            GetUndoRedoService.ExecuteCommand(new UndoableDelegateCommand(UpdateItem, r => txt.SubjectText = name, u => txt.SubjectText = old));
            // Only nodes that carry a schedule push the new name.
            if (txt.HasSchedule)
            {
                PushScheduleChanged(txt, ScheduleOperateEnum.UpdateScheduleName);
            }
        }

        /// <summary>
        /// 删除选中节点上的全部图标（各类各一次，合为一步撤销）
        /// </summary>
        private void DeleteNodeIconsExecute(object obj)
        {
            // Collects the distinct non-blank icon type names across all selected text nodes. For
            // example, two nodes that each carry a "flag" icon yield one "flag" entry, so
            // DeleteIconCommand runs once per type.
            List<string> types = DiagramSource.SelectedItems.Select(t => t.Content as TextInfoModel).Where(t => t?.Icons != null)
                .SelectMany(t => t.Icons.Select(i => i.Type)).Where(t => !string.IsNullOrWhiteSpace(t)).Distinct().ToList();
            using (GetUndoRedoService.BeginTransaction(""))
            {
                types.ForEach(DeleteIconCommand.Execute);
            }
        }

        /// <summary>
        /// 建撤销服务，给图数据源接上删除与拖放命令，返回画布的命令绑定，并列出快捷键。
        /// 路由命令的处理方法以命令参数为视图模型，所以快捷键走 InputModels（带参数），不放在命令的 InputGestures 上。
        /// </summary>
        private List<CommandBinding> InitEditorCommands()
        {
            // A new undo service per call. Its ActionExecuted event goes to
            // UndoRedoService_ActionExecuted, and the source keeps it so OnDiagramAttached can
            // register it with the canvas.
            HUndoRedoService undoRedoService = new HUndoRedoService();
            undoRedoService.ActionExecuted += UndoRedoService_ActionExecuted;
            DiagramSource.UndoRedoService = undoRedoService;

            // The source's delete command reuses the routed handler with a null sender and null
            // args; the handler reads neither.
            DiagramSource.DeleteCommand = new DelegateCommand(_ => DeleteCommandExecute(null, null), _ => CanDelete());
            DiagramSource.DropCommand = new DelegateCommand(DropCommandExecute);
            DiagramSource.DragOverCommand = new DelegateCommand(DragOverCommandExecute);
            DiagramSource.DragEnterCommand = new DelegateCommand(DragEnterCommandExecute);
            // NodeShapeBase calls this delegate when in-place editing ends with changed text.
            DiagramSource.RenameItem = RenameNode;
            // When the source reports the canvas as loaded, OnDiagramAttached registers the undo
            // service, raises DiagramLoaded and lays out the diagram.
            DiagramSource.LoadedCompleted += OnDiagramAttached;
            // Each time the source's Diagram property is set to a canvas, HookDiagram wires that
            // canvas.
            DiagramSource.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "Diagram" && DiagramSource?.Diagram != null)
                {
                    HookDiagram(DiagramSource.Diagram);
                }
            };

            // Insert and Tab both map to AddChildSubject. Enter has no modifier. Each binding's
            // parameter is this view model, passed through ShortcutSource.
            InputModels = new List<InputBindingModel>
            {
                Shortcut(SaveCommand, System.Windows.Input.Key.S, ModifierKeys.Control),
                Shortcut(UndoCommand, System.Windows.Input.Key.Z, ModifierKeys.Control),
                Shortcut(RedoCommand, System.Windows.Input.Key.Y, ModifierKeys.Control),
                Shortcut(AddMainSubjectCommand, System.Windows.Input.Key.Enter, ModifierKeys.None),
                Shortcut(AddChildSubjectCommand, System.Windows.Input.Key.Insert, ModifierKeys.None),
                Shortcut(AddChildSubjectCommand, System.Windows.Input.Key.Tab, ModifierKeys.None),
                Shortcut(AddOutlineCommand, System.Windows.Input.Key.G, ModifierKeys.Control),
                Shortcut(ExportCommand, System.Windows.Input.Key.E, ModifierKeys.Control),
                Shortcut(ExportPDFCommand, System.Windows.Input.Key.P, ModifierKeys.Control),
            };

            // Each CanExecute below decides availability. Copy needs HasSelected, Paste needs at
            // least one selected node, and Delete needs a deletable selected node.
            return new List<CommandBinding>
            {
                new CommandBinding(SaveCommand, SaveCommandExecute, CanSaveCommandExecute),
                new CommandBinding(ExportCommand, ExportCommandExecute, CanExportCommandExecute),
                new CommandBinding(ExportPDFCommand, ExportPDFCommandExecute, CanExportCommandExecute),
                new CommandBinding(UndoCommand, UndoCommandExecute, CanUndoCommandExecute),
                new CommandBinding(RedoCommand, RedoCommandExecute, CanRedoCommandExecute),
                new CommandBinding(AddMainSubjectCommand, AddMainSubjectCommandExecute, CanAddMainSubjectCommandExecute),
                new CommandBinding(AddChildSubjectCommand, AddChildSubjectCommandExecute, CanAddChildSubjectCommandExecute),
                new CommandBinding(AddQuoteCommand, AddQuote, CanAddQuote),
                new CommandBinding(AddOutlineCommand, AddOutlineCommandExecute, CanAddOutlineCommandExecute),
                new CommandBinding(DuplicateCommand, DuplicateCommandExecute, CanDuplicateCommandExecute),
                new CommandBinding(HighlightCommand, HighlightCommandExecute, CanHighlightCommandExecute),
                new CommandBinding(SaveDiagramStyleCommand, SaveDiagramStyleCommandExecute, CanSaveDiagramStyleCommandExecute),
                new CommandBinding(ApplicationCommands.Copy, CopyCommandExecute, (s, e) => e.CanExecute = HasSelected()),
                new CommandBinding(ApplicationCommands.Cut, CutCommandExecute, CanCutCommandExecute),
                new CommandBinding(ApplicationCommands.Paste, PasteCommandExecute, (s, e) => e.CanExecute = DiagramSource?.SelectedItems.Any() == true),
                new CommandBinding(ApplicationCommands.Delete, DeleteCommandExecute, (s, e) => e.CanExecute = CanDelete()),
                new CommandBinding(AddAttachFileCommand, AddAttachFileCommandExecute, CanAddAttachFileCommandExecute),
                new CommandBinding(RemoveQuoteCommand, RemoveQuoteCommandExecute, CanRemoveQuoteCommandExecute),
            };
        }

        private InputBindingModel Shortcut(RoutedCommand command, System.Windows.Input.Key key, ModifierKeys modifiers)
        {
            // Paths use nameof, so they follow any rename of ShortcutSource's members.
            return new InputBindingModel
            {
                Source = new ShortcutSource { Command = command, Parameter = this },
                CommandPropertyPath = nameof(ShortcutSource.Command),
                ParamPropertyPath = nameof(ShortcutSource.Parameter),
                Key = key,
                Modifiers = modifiers
            };
        }

        /// <summary>
        /// 快捷键绑定的来源：命令与其参数
        /// </summary>
        public class ShortcutSource
        {
            public ICommand Command { get; set; }
            public object Parameter { get; set; }
        }

        /// <summary>
        /// 数据源挂到画布上时：接上画布的选择、拖放与加载事件（画布的选择改变执行数据源的 SelectionChangedCommand）
        /// </summary>
        private void HookDiagram(OrgChartDiagram diagram)
        {
            // Canvas drag-and-drop and selection events are forwarded to the source's commands,
            // which are looked up when each event fires, so commands replaced later are still the
            // ones used.
            diagram.AllowDrop = true;
            diagram.Drop += (s, e) => DiagramSource?.DropCommand?.Execute(e);
            diagram.DragOver += (s, e) => DiagramSource?.DragOverCommand?.Execute(e);
            diagram.DragEnter += (s, e) => DiagramSource?.DragEnterCommand?.Execute(e);
            diagram.SelectionChanged += (s, e) => DiagramSource?.SelectionChangedCommand?.Execute(e);
            // A canvas that is already loaded runs LoadedCommand at once; otherwise it runs on
            // Loaded, which WPF can raise again if the canvas is put back into the tree.
            if (diagram.IsLoaded)
            {
                DiagramSource.LoadedCommand.Execute(diagram);
            }
            else
            {
                diagram.Loaded += (s, e) => DiagramSource?.LoadedCommand.Execute(diagram);
            }
        }

        /// <summary>
        /// 画布加载完成：撤销服务登记到画布，风格面板按画布设置
        /// </summary>
        private void OnDiagramAttached(OrgChartDiagram diagram)
        {
            if (DiagramSource?.UndoRedoService != null)
            {
                // The canvas is given the editor's undo service, so its own actions and the
                // editor's commands share one history.
                diagram.ServiceLocator.Register<IUndoRedoService>(DiagramSource.UndoRedoService);
            }
            DiagramLoaded?.Invoke(this);
            // Layout runs after DiagramLoaded subscribers have reacted.
            AutoLayout();
        }
        #endregion

        #region 打开与保存
        /// <summary>
        /// 打开图表：读出 DiagramData（DiagramInfo 的 JSON）建节点、连线与概要；没有内容时建一个中心主题。
        /// 打开过程不进撤销记录。
        /// </summary>
        public void LoadChart(ThinkingChartDto chart, string masterId)
        {
            // chartDto is kept for Save and GetTabName. An empty masterId makes the chart its own
            // master.
            chartDto = chart;
            MasterId = string.IsNullOrEmpty(masterId) ? chart.DiagramId : masterId;
            DiagramSource.DiagramId = chart.DiagramId;
            DiagramSource.MasterId = MasterId;
            SubjectName = chart.Name;
            TabHead = chart.Name;

            // Existing links and then nodes are cleared, so opening a chart replaces the content
            // instead of merging into it.
            DiagramSource.DeleteLinks(DiagramSource.InternalLinks.ToArray());
            DiagramSource.DeleteItems(DiagramSource.InternalItems.ToArray());
            if (string.IsNullOrWhiteSpace(chart.DiagramData))
            {
                // An empty chart gets blank Info with the current layout, plus one root text node
                // named after the chart, or the default center subject when the name is empty.
                Info = new DiagramInfo { Nodes = new List<NodeModel>(), Links = new List<LinkModel>(), LayoutType = CurrentTreeLayoutType, Viewport = new Rect() };
                DiagramSource.AddNodeItem(null, new TextInfoModel { SubjectText = string.IsNullOrEmpty(chart.Name) ? Constant.CenterSubject : chart.Name });
            }
            else
            {
                // BuildFromInfo and the code after it read Info, so Deserialize has to leave Info
                // set.
                Deserialize(chart.DiagramData);
                BuildFromInfo();
            }

            // A missing viewport is replaced with an empty Rect before Info is applied to the
            // source.
            if (Info.Viewport == null)
            {
                Info.Viewport = new Rect();
            }
            SetDiagramSourceInfo();
            CurrentTreeLayoutType = Info.LayoutType;
            ThemeId = Info.ThemeId;
            var style = ThinkingMapStyleCache.Instance.GetStyleById(ThemeId);
            // Only system preinstalled themes are recorded as this diagram's default style.
            if (style != null && style.IsSystemPreinstall)
            {
                ThinkingMapStyleCache.Instance.SetDiagramDefaultStyle(DiagramSource.DiagramId, style.Id);
            }
            DiagramSource.DataStatistics();
            // Clearing the undo history and IsChanged after all building keeps the load itself out
            // of the history and out of the unsaved state.
            DiagramSource.UndoRedoService?.Clear();
            IsChanged = false;
            StyleDefaultFresh(null, null);
            SetDiagramStyle();
            GetTabName();
            AutoLayout();
        }

        /// <summary>
        /// 打开图表（首页打开图表时的数据）；有发布记录时导出带发布印记
        /// </summary>
        public void LoadChart(OpenChartDto chart)
        {
            LoadChart(new ThinkingChartDto
            {
                Id = chart.Id,
                DiagramId = chart.DiagramId,
                Name = chart.Name,
                DiagramData = chart.DiagramData,
                BindUser = chart.BindUser,
                HasSynergy = chart.HasSynergy
            }, chart.MasterId);
            // Set after the shared LoadChart, so an export stamp follows whether this chart has a
            // release record.
            HasChangedToRelease = chart.MapRelease != null;
        }

        /// <summary>
        /// 由 Info 建图：根节点按 Sort，子节点按层级，连线后再加概要节点
        /// </summary>
        private void BuildFromInfo()
        {
            List<NodeModel> nodes = Info.Nodes ?? new List<NodeModel>();
            // Roots are nodes with no parent id, excluding summaries. Summaries are held back
            // because each one looks up its parent among the items already built.
            List<NodeModel> roots = nodes.Where(t => string.IsNullOrEmpty(t.ParentNodeId) && !(t.Content is OutlineNodeInfoModel)).OrderBy(t => t.Sort).ToList();
            List<OrgTeamViewModel> rootItems = new List<OrgTeamViewModel>();
            foreach (var node in roots)
            {
                rootItems.Add(DiagramSource.AddNodeItem(null, node, false));
            }
            // The same Sort-ordered list of non-summary nodes is passed down for every root.
            List<NodeModel> ordered = nodes.Where(t => !(t.Content is OutlineNodeInfoModel)).OrderBy(t => t.Sort).ToList();
            foreach (var item in rootItems)
            {
                InitChildNode(item, ordered);
            }
            foreach (var link in Info.Links ?? new List<LinkModel>())
            {
                var source = DiagramSource.InternalItems.FirstOrDefault(t => t.Id == link.SourceId);
                var target = DiagramSource.InternalItems.FirstOrDefault(t => t.Id == link.TargetId);
                // Links whose ends were not built, or that carry no content, are dropped without
                // notice.
                if (source == null || target == null || link.Content == null)
                {
                    continue;
                }
                // A saved LineStyle replaces the link's default line style.
                Link l = DiagramSource.AddLinkItem(link, source, target, false);
                if (link.LineStyle != null)
                {
                    l.Styles[Constant.LineStylesKey] = link.LineStyle;
                }
            }
            DiagramSource.LinkSort();
            foreach (var outline in nodes.Where(t => t.Content is OutlineNodeInfoModel))
            {
                // A summary whose parent is not found is added with a null parent.
                OrgTeamViewModel parent = DiagramSource.InternalItems.FirstOrDefault(t => t.Id == outline.ParentNodeId);
                DiagramSource.AddNodeItem(parent, outline, false);
            }
            DiagramSource.ResetLinesIndex();
            DiagramSource.ResetNodeSort();
        }

        /// <summary>
        /// 当前图生成 DiagramInfo（不含拖动时的虚拟节点）
        /// </summary>
        public DiagramInfo CreateDiagramInfo()
        {
            // Virtual placeholder nodes, links to them and links missing an end are left out.
            // Viewport falls back to the loaded Info and then to an empty Rect. Background stores
            // a plain color next to HBackground, white when there is none. ThemeId falls back to
            // the diagram's default theme style.
            return new DiagramInfo
            {
                Zoom = DiagramSource.Zoom,
                Viewport = DiagramSource.Viewport ?? Info?.Viewport ?? new Rect(),
                Background = DiagramSource.HBackground?.Color ?? Colors.White,
                HBackground = DiagramSource.HBackground,
                IsGridding = DiagramSource.IsBackgroundSurfaceVisible,
                LayoutType = DiagramSource.LayoutType,
                ThemeId = ThemeId ?? ThinkingMapStyleCache.Instance.GetDiagramDefaultStyle(DiagramSource.DiagramId, DataEnum.主题)?.Id,
                Nodes = DiagramSource.InternalItems.Where(t => !(t is VirtualModelNode)).Select(t => (NodeModel)t).ToList(),
                Links = DiagramSource.InternalLinks.Where(t => !(t.Target is VirtualModelNode) && t.Source != null && t.Target != null).Select(t => (LinkModel)t).ToList()
            };
        }

        /// <summary>
        /// 保存：图内容写成 DiagramInfo 的 JSON 放进图表的 DiagramData，经本地数据服务存入 BrainMap.db。
        /// 序列化在调用线程，写库在后台；isAuto 为 true（自动保存、添加伙伴前的保存）时不提示。
        /// </summary>
        public Task Save(bool isAuto)
        {
            // IsSaveComplated works as a busy flag. A save requested while another is running, or
            // before any chart is loaded, returns a completed task and does nothing.
            if (chartDto == null || !IsSaveComplated)
            {
                return Task.CompletedTask;
            }
            IsSaveComplated = false;
            try
            {
                Info = CreateDiagramInfo();
                chartDto.DiagramData = Serialize(Info);
                // Subject is the root node's text, or null when the root has no text content.
                chartDto.Subject = (DiagramSource.InternalItems.FirstOrDefault(t => t.Level == NodeLevelEnum.Root)?.Content as TextInfoModel)?.SubjectText;
                chartDto.Modifyerid = SystemContext.User?.UserID;
                chartDto.Modifytime = DateTime.Now;
                // Rendering the thumbnail touches the canvas, so it runs in this synchronous part.
                // HasUpdateThumbnail is true only when a thumbnail was made.
                chartDto.Thumbnail = CreateThumbnail();
                HasUpdateThumbnail = chartDto.Thumbnail != null;
            }
            catch (Exception ex)
            {
                // The busy flag is released when building the snapshot fails; otherwise every
                // later save would return early.
                IsSaveComplated = true;
                ExceptionHelper.Show(ex, "保存失败");
                return Task.CompletedTask;
            }
            // Copied to a local so the background task writes this dto even if a later LoadChart
            // replaces chartDto.
            ThinkingChartDto dto = chartDto;
            return Task.Run(() =>
            {
                try
                {
                    ThinkingMapServiceProxy.Instance.SaveChartData(dto);
                    // After a successful write, IsChanged is cleared and ChangedEvent fires on the
                    // background thread.
                    IsChanged = false;
                    ChangedEvent?.Invoke(false, Id);
                    MessageEventBus.Instance.Publish(MessageTokens.RefreshSurveyArchiveListEvent, this, new MessageEventArgs { Argument = MasterId });
                    if (!isAuto)
                    {
                        MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent, new LightMessageArgs { Message = "保存成功" }, new MessageEventArgs());
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex);
                    if (!isAuto)
                    {
                        MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent, new LightMessageArgs { Message = "保存失败" }, new MessageEventArgs());
                    }
                }
                finally
                {
                    // Releases the busy flag whether the store call succeeds or throws.
                    IsSaveComplated = true;
                }
            });
        }

        /// <summary>
        /// 画布的缩略图（PNG，宽不超过 400）；画布未显示时为 null
        /// </summary>
        private byte[] CreateThumbnail()
        {
            var diagram = DiagramSource.Diagram;
            if (diagram == null || diagram.ActualWidth < 1 || diagram.ActualHeight < 1)
            {
                return null;
            }
            // The scale caps the width at 400. For example, a 1000×600 canvas gives scale 0.4 and
            // a 401×241 bitmap at 38.4 DPI, so the render shrinks to fit; narrower canvases keep
            // scale 1.
            double scale = Math.Min(1, 400 / diagram.ActualWidth);
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)(diagram.ActualWidth * scale) + 1, (int)(diagram.ActualHeight * scale) + 1, 96 * scale, 96 * scale, PixelFormats.Pbgra32);
            bitmap.Render(diagram);
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// 页签标题取最近的发布版本名
        /// </summary>
        private void GetTabName()
        {
            if (chartDto == null)
            {
                return;
            }
            // Without a release record, the tab head stays the chart name set in LoadChart and
            // releaseDateTime is left as it was.
            ThinkingMapRelease release = ThinkingMapServiceProxy.Instance?.GetMapRelease(chartDto.Id);
            if (release != null)
            {
                releaseDateTime = release.CreateTime.ToString("yyyy-MM-dd HH:mm");
                // A release without a version name falls back to the chart name.
                TabHead = string.IsNullOrEmpty(release.VersionName) ? chartDto.Name : release.VersionName;
            }
        }
        #endregion

        #region 复制、粘贴、删除
        /// <summary>
        /// 复制选中节点及其全部下级、其间的连线，以 CopyData 的 JSON 放进剪贴板
        /// </summary>
        private void CopyCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Virtual placeholder nodes are excluded; nothing is copied when no real node
                // remains.
                List<OrgTeamViewModel> nodes = DiagramSource.GetFullSelectedNodes().Where(t => !(t is VirtualModelNode)).ToList();
                if (nodes.Count == 0)
                {
                    return;
                }
                HashSet<string> ids = new HashSet<string>(nodes.Select(t => t.Id));
                List<NodeModel> nodeModels = nodes.Select(t =>
                {
                    NodeModel model = (NodeModel)t;
                    // A node whose parent is not copied becomes a top-level node of the copy.
                    if (model.ParentNodeId != null && !ids.Contains(model.ParentNodeId))
                    {
                        model.ParentNodeId = null;
                    }
                    return model;
                }).ToList();
                // Only links with both ends inside the copied set are kept. Copying B and its
                // child C keeps B→C but drops A→B.
                List<LinkModel> links = DiagramSource.InternalLinks.Where(t => t.Source != null && t.Target != null && ids.Contains(t.Source.Id) && ids.Contains(t.Target.Id))
                    .Select(t => (LinkModel)t).ToList();
                copyDataStr = CreateCopyData(nodeModels, links);
                try
                {
                    // A clipboard failure, such as another process holding the clipboard, is only
                    // logged, because copyDataStr already holds the data for Paste.
                    Clipboard.SetText(copyDataStr);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "复制失败");
            }
        }

        /// <summary>
        /// 复制数据：节点与连线各自序列化后放进 CopyData
        /// </summary>
        public string CreateCopyData(List<NodeModel> nodes, List<LinkModel> links)
        {
            CopyData data = new CopyData
            {
                NodeData = Serialize(nodes),
                LinkData = Serialize(links)
            };
            return Serialize(data);
        }

        private void PasteCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            string dataStr = null;
            try
            {
                // A failed clipboard read is logged and treated as no text.
                dataStr = Clipboard.ContainsText() ? Clipboard.GetText() : null;
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
            // Clipboard text without "NodeData" is not taken as copy data; the last in-process
            // copy is used instead. For example, plain text copied from another application pastes
            // the last copied nodes.
            dataStr = string.IsNullOrEmpty(dataStr) || !dataStr.Contains("NodeData") ? copyDataStr : dataStr;
            if (!string.IsNullOrEmpty(dataStr))
            {
                Paste(dataStr);
            }
        }

        /// <summary>
        /// 可删除的节点：允许删除、不是根节点、不是虚拟节点
        /// </summary>
        private static bool IsDeletable(OrgTeamViewModel t)
        {
            return t.CanDelete && t.Level != NodeLevelEnum.Root && !(t is VirtualModelNode);
        }

        private bool CanDelete()
        {
            return DiagramSource != null && DiagramSource.SelectedItems.Any(IsDeletable);
        }

        /// <summary>
        /// 删除选中节点（根节点除外）及其全部下级、相连的连线和只概括这些节点的概要；
        /// 带事项的节点同时推送删除。一次撤销全部恢复。
        /// </summary>
        private void DeleteCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (!CanDelete())
            {
                return;
            }
            List<OrgTeamViewModel> selected = DiagramSource.SelectedItems.Where(IsDeletable).ToList();
            // After deletion, focus goes to the parent of the first deletable selected node,
            // provided that parent is not deleted too.
            OrgTeamViewModel focus = selected.FirstOrDefault()?.ParentNode;
            List<OrgTeamViewModel> nodes = new List<OrgTeamViewModel>();
            foreach (var item in selected)
            {
                // Each selected node expands to its full subtree. The Contains check removes
                // overlaps when a node and one of its descendants are both selected.
                foreach (var node in DiagramSource.GetFullTreeNodes(item))
                {
                    if (!nodes.Contains(node))
                    {
                        nodes.Add(node);
                    }
                }
            }
            HashSet<string> ids = new HashSet<string>(nodes.Select(t => t.Id));
            foreach (OutlineViewModel outline in DiagramSource.InternalItems.OfType<OutlineViewModel>().ToList())
            {
                // A summary is deleted only when every node it summarizes is being deleted; a
                // summary with an empty list is kept.
                if (!nodes.Contains(outline) && outline.OutlineNodes != null && outline.OutlineNodes.Count > 0 && outline.OutlineNodes.All(ids.Contains))
                {
                    nodes.Add(outline);
                }
            }
            List<Link> links = DiagramSource.InternalLinks.Where(t => nodes.Contains(t.Source) || nodes.Contains(t.Target)).ToList();
            // Scheduled text nodes are collected before deletion, so undo can restore their flags
            // and push a revert.
            List<TextInfoModel> schedules = nodes.Select(t => t.Content as TextInfoModel).Where(t => t != null && t.HasSchedule).ToList();

            using (GetUndoRedoService.BeginTransaction(DeleteItems))
            {
                if (schedules.Count > 0)
                {
                    // Runs inside the transaction. Redo clears each schedule and pushes a delete;
                    // undo restores HasSchedule, marks the node as reverted and pushes a revert,
                    // all within the same step.
                    GetUndoRedoService.ExecuteCommand(new UndoableDelegateCommand(UpdateItem, r =>
                    {
                        foreach (var txt in schedules)
                        {
                            txt.HasSchedule = false;
                            PushScheduleChanged(txt, ScheduleOperateEnum.Delete);
                        }
                    }, u =>
                    {
                        foreach (var txt in schedules)
                        {
                            txt.HasSchedule = true;
                            txt.IsRevertFromDeleted = true;
                            PushScheduleChanged(txt, ScheduleOperateEnum.RevertFromDeleted);
                        }
                    }));
                }
                if (links.Count > 0)
                {
                    // Links are deleted before nodes, within the same transaction, so one undo
                    // restores both.
                    DiagramSource.DeleteLinks(links.ToArray());
                }
                DiagramSource.DeleteItems(nodes.ToArray());
                if (focus != null && !nodes.Contains(focus))
                {
                    FocusOneNode(focus, new List<OrgTeamViewModel>());
                }
            }
            DiagramSource.DataStatistics();
        }
        #endregion

        #region 风格
        /// <summary>
        /// 选中节点置顶显示
        /// </summary>
        private void SetSelectedNodeZIndex()
        {
            if (DiagramSource == null)
            {
                return;
            }
            // The highest integer z-index among all items. Items without an int value count as 0,
            // and an empty diagram gives 0.
            int max = DiagramSource.InternalItems.Select(t => t.Styles[Constant.ZIndexKey] is int z ? z : 0).DefaultIfEmpty(0).Max();
            foreach (var item in DiagramSource.SelectedItems.ToList())
            {
                // Each selected item not already at the top gets a new value above max, so several
                // selected items stack in selection order. With max 5 and two selected items below
                // it, they get 6 and 7.
                if (!(item.Styles[Constant.ZIndexKey] is int z) || z < max)
                {
                    item.Styles[Constant.ZIndexKey] = ++max;
                }
            }
        }

        /// <summary>
        /// 风格面板显示选中项的共同样式（没有选中时为空）
        /// </summary>
        private void ApplyStyel()
        {
            if (DiagramSource == null)
            {
                return;
            }
            // Each CreateCommon receives only the non-null styles of the selected items; with
            // nothing selected, the lists are empty and HasSelect is false.
            List<OrgTeamViewModel> nodes = StyledNodes();
            HasSelect = nodes.Count > 0;
            StyleDataEnum = nodes.Any(t => t.Content is TextInfoModel) ? DataEnum.主题 : DataEnum.无;
            FontSource = Font.CreateCommon(nodes.Select(t => t.Styles[Constant.FontKey] as Font).Where(t => t != null).ToList());
            AppearanceSource = Appearance.CreateCommon(nodes.Select(t => t.Styles[Constant.AppearanceKey] as Appearance).Where(t => t != null).ToList());
            LineStylesSource = LineStyles.CreateCommon(StyledLinks(nodes).Select(t => t.Styles[Constant.LineStylesKey] as LineStyles).Where(t => t != null).ToList());
            // The first summary style found is deep-copied, so editing it in the panel leaves the
            // node untouched until EditStyle applies the change.
            OutlineSource = (nodes.OfType<OutlineViewModel>().Select(t => t.Styles[Constant.OutlineKey] as Outline).FirstOrDefault(t => t != null)?.GetDeepCopyData()) as Outline;
        }

        /// <summary>
        /// 风格面板的画布设置取自当前图
        /// </summary>
        private void SetDiagramStyle()
        {
            DiagramStyle style = new DiagramStyle
            {
                HBackground = DiagramSource.HBackground,
                IsBackgroundSurfaceVisible = DiagramSource.IsBackgroundSurfaceVisible
            };
            style.SelectLayout(CurrentTreeLayoutType);
            DiagramStyleSource = style;
        }

        /// <summary>
        /// 线样式作用的连线：选中的连线，没有时为选中节点引出的连线
        /// </summary>
        private List<Link> StyledLinks(List<OrgTeamViewModel> nodes)
        {
            // Selected links come first. When none are selected, the links leaving any selected
            // node are used, except links to virtual placeholders.
            List<Link> links = DiagramSource.SelectedLinks;
            if (links.Count == 0)
            {
                links = DiagramSource.InternalLinks.Where(t => nodes.Contains(t.Source) && !(t.Target is VirtualModelNode)).ToList();
            }
            return links;
        }

        /// <summary>
        /// 把面板上样式对象的一个属性（obj 为属性名；为空时全部属性）写到各项的同名样式上，作为一步撤销。
        /// </summary>
        private void EditStyle<T>(string commandName, string styleKey, T source, IEnumerable<ObservableDictionary<string, object>> targets, string propertyName, Action refresh) where T : class, ICopyModel
        {
            if (source == null)
            {
                return;
            }
            List<ObservableDictionary<string, object>> list = targets.ToList();
            if (list.Count == 0)
            {
                return;
            }
            // Public, readable, writable, non-indexed properties of T. A non-empty propertyName
            // narrows them to that one; an unknown name leaves none, and the edit is dropped.
            PropertyInfo[] properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && (string.IsNullOrEmpty(propertyName) || p.Name == propertyName)).ToArray();
            if (properties.Length == 0)
            {
                return;
            }
            // The old style objects are kept by reference for undo. Redo assigns new deep copies,
            // so undo puts the untouched originals back.
            Dictionary<ObservableDictionary<string, object>, object> oldStyles = list.ToDictionary(k => k, v => v[styleKey]);
            var command = new UndoableDelegateCommand(commandName, redo =>
            {
                foreach (var styles in list)
                {
                    // Each item's own style is copied and only the chosen properties are
                    // overwritten, so editing one property keeps each item's other values. An item
                    // without this style starts from a copy of the panel's style.
                    T style = (styles[styleKey] as T)?.GetDeepCopyData() as T ?? source.GetDeepCopyData() as T;
                    foreach (var property in properties)
                    {
                        property.SetValue(style, property.GetValue(source));
                    }
                    styles[styleKey] = style;
                }
                // refresh runs once after all items have changed, in both redo and undo, so the
                // shapes redraw.
                refresh();
            }, undo =>
            {
                foreach (var styles in list)
                {
                    styles[styleKey] = oldStyles[styles];
                }
                refresh();
            });
            GetUndoRedoService.ExecuteCommand(command);
        }

        private List<OrgTeamViewModel> StyledNodes()
        {
            return DiagramSource.SelectedItems.Where(t => !(t is VirtualModelNode)).ToList();
        }

        private void RefreshStyles(IEnumerable<OrgTeamViewModel> nodes, IEnumerable<Link> links = null)
        {
            foreach (var node in nodes)
            {
                node.RefurbishStyle();
            }
            foreach (var link in links ?? Enumerable.Empty<Link>())
            {
                link.RefurbishStyle();
            }
        }

        private void FontEditedCommandExecute(object obj)
        {
            var nodes = StyledNodes();
            // obj is the name of the edited property sent by the panel; a non-string parameter
            // applies all properties.
            EditStyle(UpdateFonts, Constant.FontKey, FontSource, nodes.Select(t => t.Styles), obj as string, () => RefreshStyles(nodes));
        }

        private void AppearanceEditCommandExecute(object obj)
        {
            var nodes = StyledNodes();
            EditStyle(UpdateAppearance, Constant.AppearanceKey, AppearanceSource, nodes.Select(t => t.Styles), obj as string, () => RefreshStyles(nodes));
        }

        private void LineStylesEditCommandExecute(object obj)
        {
            var links = StyledLinks(StyledNodes());
            // The links are resolved once, so undo and redo act on the same links even after the
            // selection changes.
            EditStyle(UpdateLineStyles, Constant.LineStylesKey, LineStylesSource, links.Select(t => t.Styles), obj as string, () => RefreshStyles(Enumerable.Empty<OrgTeamViewModel>(), links));
        }

        private void OutlineChangedCommandExecute(object obj)
        {
            var nodes = StyledNodes().OfType<OutlineViewModel>().Cast<OrgTeamViewModel>().ToList();
            EditStyle(UpdateItem, Constant.OutlineKey, OutlineSource, nodes.Select(t => t.Styles), obj as string, () => RefreshStyles(nodes));
        }

        /// <summary>
        /// 节点形状（BorderTypeEnum 的值）
        /// </summary>
        private void ShapeChangeCommandExecute(object obj)
        {
            int type;
            // obj may be a boxed int or a string. Anything that does not parse as an int is
            // ignored.
            if (obj == null || !int.TryParse(obj.ToString(), out type) || AppearanceSource == null)
            {
                return;
            }
            AppearanceSource.IconBorderType = type;
            // Reuses the appearance edit limited to IconBorderType, so only the shape changes, as
            // one undo step.
            AppearanceEditCommandExecute(nameof(Appearance.IconBorderType));
        }

        /// <summary>
        /// 画布背景与网格
        /// </summary>
        private void DiagramStyleChangedCommandExecute(object obj)
        {
            if (DiagramStyleSource == null)
            {
                return;
            }
            // Old and new values are captured now. A null panel background keeps the current
            // background.
            StyleColorModel oldBackground = DiagramSource.HBackground;
            bool oldVisible = DiagramSource.IsBackgroundSurfaceVisible;
            StyleColorModel newBackground = DiagramStyleSource.HBackground ?? oldBackground;
            bool newVisible = DiagramStyleSource.IsBackgroundSurfaceVisible;
            GetUndoRedoService.ExecuteCommand(new UndoableDelegateCommand(UpdateDiagramStyles, redo =>
            {
                DiagramSource.HBackground = newBackground;
                DiagramSource.IsBackgroundSurfaceVisible = newVisible;
                // The panel is updated too, so undo and redo are reflected in it. The assignments
                // are wrapped in IsUndoSetting true/false.
                SetUndoDiagramStyle(newBackground, newVisible);
            }, undo =>
            {
                DiagramSource.HBackground = oldBackground;
                DiagramSource.IsBackgroundSurfaceVisible = oldVisible;
                SetUndoDiagramStyle(oldBackground, oldVisible);
            }));
        }

        private void SetUndoDiagramStyle(StyleColorModel background, bool visible)
        {
            if (DiagramStyleSource == null)
            {
                return;
            }
            DiagramStyleSource.IsUndoSetting = true;
            DiagramStyleSource.HBackground = background;
            DiagramStyleSource.IsBackgroundSurfaceVisible = visible;
            DiagramStyleSource.IsUndoSetting = false;
        }

        /// <summary>
        /// 在主题列表里选了主题：按应用风格处理
        /// </summary>
        private void ThemeStyleChangedCommandExecute(object obj)
        {
            StyleApplyCommandExecute(obj);
        }
        #endregion

        #region 事项与引用
        private void InitSchedule()
        {
            ScheduleProgressChangeCommand = new DelegateCommand(ScheduleProgressChangeCommandExecute);
        }

        /// <summary>
        /// 事项状态：参数为 [节点, 状态] 时设为该状态，只给节点时在完成与未完成间切换
        /// </summary>
        private void ScheduleStateClickCommandExecute(object obj)
        {
            TextInfoModel txt = null;
            ScheduleStates? state = null;
            // Two forms are accepted: [node or text, state], or a node or text on its own. A
            // second element that is not a ScheduleStates leaves state null, which makes the call
            // a toggle.
            if (obj is object[] para && para.Length == 2)
            {
                txt = (para[0] as OrgTeamViewModel)?.Content as TextInfoModel ?? para[0] as TextInfoModel;
                if (para[1] is ScheduleStates s)
                {
                    state = s;
                }
            }
            else
            {
                txt = (obj as OrgTeamViewModel)?.Content as TextInfoModel ?? obj as TextInfoModel;
            }
            // Only text nodes that carry a schedule change state.
            if (txt == null || !txt.HasSchedule)
            {
                return;
            }
            ScheduleStates oldState = txt.ScheduleState;
            // Toggle rule: Done becomes Undone, and any other state becomes Done.
            ScheduleStates newState = state ?? (oldState == ScheduleStates.Done ? ScheduleStates.Undone : ScheduleStates.Done);
            // Asking for the current state again adds no undo step.
            if (newState == oldState)
            {
                return;
            }
            GetUndoRedoService.ExecuteCommand(new UndoableDelegateCommand(UpdateItem, redo =>
            {
                // LastScheduleState records the state being left; undo swaps the two states back.
                txt.LastScheduleState = oldState;
                txt.ScheduleState = newState;
                PushScheduleChanged(txt, GetOperateEnumByState(newState, txt.HasSchedule));
            }, undo =>
            {
                txt.LastScheduleState = newState;
                txt.ScheduleState = oldState;
                PushScheduleChanged(txt, GetOperateEnumByState(oldState, txt.HasSchedule));
            }));
        }

        /// <summary>
        /// 事项进度：参数为 [节点, 进度]
        /// </summary>
        private void ScheduleProgressChangeCommandExecute(object obj)
        {
            if (!(obj is object[] para) || para.Length != 2)
            {
                return;
            }
            TextInfoModel txt = (para[0] as OrgTeamViewModel)?.Content as TextInfoModel ?? para[0] as TextInfoModel;
            int progress;
            // Any value whose ToString parses as an int is accepted, for example "40" or a boxed
            // 40.
            if (txt == null || para[1] == null || !int.TryParse(para[1].ToString(), out progress))
            {
                return;
            }
            int oldProgress = txt.ScheduleProgress;
            // Clamped to 0..100: 130 becomes 100 and −5 becomes 0. The old value is read before
            // the command, so undo restores it exactly.
            progress = Math.Max(0, Math.Min(100, progress));
            GetUndoRedoService.ExecuteCommand(new UndoableDelegateCommand(UpdateItem, redo =>
            {
                txt.ScheduleProgress = progress;
                if (txt.HasSchedule)
                {
                    PushScheduleChanged(txt, ScheduleOperateEnum.PriorityAndProgress);
                }
            }, undo =>
            {
                txt.ScheduleProgress = oldProgress;
                if (txt.HasSchedule)
                {
                    PushScheduleChanged(txt, ScheduleOperateEnum.PriorityAndProgress);
                }
            }));
        }

        /// <summary>
        /// 选好了要引用的图（参数为其目标 Id）：选中的节点引用该图。只处理本编辑器发起的引用。
        /// </summary>
        private void AddQuoteCompleteHanlder(object sender, MessageEventArgs args)
        {
            // The completion message can reach every editor. This handler goes on only when this
            // editor is the sender or the args' Source.
            if (sender != this && args?.Source != this)
            {
                return;
            }
            string referenceId = args?.Argument as string;
            // The first selected node gets the reference; a selection without text content is
            // ignored.
            TextInfoModel node = DiagramSource?.SelectedItems.FirstOrDefault()?.Content as TextInfoModel;
            if (string.IsNullOrEmpty(referenceId) || node == null)
            {
                return;
            }
            string oldId = node.ReferenceDiagramId;
            string oldName = node.QuoteName;
            // The display name is looked up from the master id, falling back to the id itself when
            // the service returns null.
            string name = ThinkingMapServiceProxy.Instance?.GetMasterName(referenceId) ?? referenceId;
            GetUndoRedoService.ExecuteCommand(new UndoableDelegateCommand(UpdateItem, redo =>
            {
                node.ReferenceDiagramId = referenceId;
                node.QuoteName = name;
                if (node.HasSchedule)
                {
                    PushScheduleChanged(node, ScheduleOperateEnum.UpdateReference);
                }
            }, undo =>
            {
                node.ReferenceDiagramId = oldId;
                node.QuoteName = oldName;
                if (node.HasSchedule)
                {
                    PushScheduleChanged(node, ScheduleOperateEnum.UpdateReference);
                }
            }));
        }
        #endregion
    }
}
