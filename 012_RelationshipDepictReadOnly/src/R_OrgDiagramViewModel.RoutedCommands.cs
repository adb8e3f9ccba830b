/*
 * Connects the diagram editor's routed and context-menu commands to the view model behind it.
 * Static can-execute and execute handlers get that view model from the command parameter, or get
 * the DiagramGraphSource from the sending OrgChartDiagram's DataContext. They pass the work on to
 * instance methods that add nodes, outlines, quotes and exports. Instance handlers for cut and
 * quote removal work on this view model's DiagramSource directly and go through its undo-redo
 * service, so one undo reverses them. Other steps save a style preset built from the current node
 * and link styles, build the node context menu, and open the diagram a quote refers to. Most
 * actions end by publishing a tracking message on the message bus.
 */
#region 引用

using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Diagrams.Core;
using EvroNix.Controls;
using RelationshipDepict.Dto;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Common;
using RelationshipDepict.Interface;
using EvroNix.Windows;
using EvroNix.DataSynchronization;
using Telerik.Windows.Controls.Diagrams.Extensions;
using System.IO;
using System.Xaml;
using Telerik.Windows.Controls.Diagrams;
using Microsoft.Win32;

#endregion

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// Thinkingmap的视图模型
    /// </summary>
    public partial class R_OrgDiagramViewModel : HViewModelBase
    {
        #region 初始化菜单
        /// <summary>
        /// 保存风格数据
        /// </summary>
        private void SaveDiagramStyle()
        {
            try
            {
                // Keys are the integer values of NodeLevelEnum. Each value pairs a node style with
                // the style of the links that leave a node of that level, combined by
                // GetObjectStyleModel.
                Dictionary<int, ObjectStyleModel> dic = new Dictionary<int, ObjectStyleModel>();
                // Each First call throws InvalidOperationException when the diagram has no node or
                // no outgoing link at that level; missing outline nodes and normal-level links fall
                // back to the normal node and first-level link styles, and the catch below shows any
                // other gap as a save failure.
                var normalLinkStyles = (this.DiagramSource.InternalLinks.FirstOrDefault(t => t.Source.Level == NodeLevelEnum.Normal) ?? this.DiagramSource.InternalLinks.First(t => t.Source.Level == NodeLevelEnum.First)).Styles;
                // The Root and First entries need both a node and an outgoing link at their own
                // level. If either is absent, First throws and the save ends in the catch block.
                dic.Add((int)NodeLevelEnum.Root, this.GetObjectStyleModel(this.DiagramSource.InternalItems.First(t => t.Level == NodeLevelEnum.Root).Styles, this.DiagramSource.InternalLinks.First(t => t.Source.Level == NodeLevelEnum.Root).Styles, NodeLevelEnum.Root));
                dic.Add((int)NodeLevelEnum.First, this.GetObjectStyleModel(this.DiagramSource.InternalItems.First(t => t.Level == NodeLevelEnum.First).Styles, this.DiagramSource.InternalLinks.First(t => t.Source.Level == NodeLevelEnum.First).Styles, NodeLevelEnum.First));
                dic.Add((int)NodeLevelEnum.Normal, this.GetObjectStyleModel(this.DiagramSource.InternalItems.First(t => t.Level == NodeLevelEnum.Normal).Styles, normalLinkStyles, NodeLevelEnum.Normal));
                // Freedom has no lookup of its own: it reuses the First-level node and link
                // styles, tagged with the Freedom level.
                dic.Add((int)NodeLevelEnum.Freedom, this.GetObjectStyleModel(this.DiagramSource.InternalItems.First(t => t.Level == NodeLevelEnum.First).Styles, this.DiagramSource.InternalLinks.First(t => t.Source.Level == NodeLevelEnum.First).Styles, NodeLevelEnum.Freedom));
                // Outline falls back to the first Normal node when the diagram has no outline node
                // yet, and shares normalLinkStyles with the Normal entry.
                dic.Add((int)NodeLevelEnum.Outline, this.GetObjectStyleModel((this.DiagramSource.InternalItems.FirstOrDefault(t => t.Level == NodeLevelEnum.Outline) ?? this.DiagramSource.InternalItems.First(t => t.Level == NodeLevelEnum.Normal)).Styles, normalLinkStyles, NodeLevelEnum.Outline));

                // Diagram-wide settings (background surface visibility, layout type as an int,
                // background colour) go under the single key "DiagramStyles". They are passed next
                // to the per-level dictionary.
                ObservableDictionary<string, object> DiagramStyles = new ObservableDictionary<string, object>();
                StyleDiagramModel diagramStyleModel = new StyleDiagramModel()
                {
                    IsBackgroundSurfaceVisible = this.DiagramSource.IsBackgroundSurfaceVisible,
                    TreeLayoutTypeEnum = (int)this.DiagramSource.LayoutType,
                    HBackgroundColor = this.DiagramSource.HBackground
                };
                DiagramStyles.Add("DiagramStyles", diagramStyleModel);

                // Builds the style DTO from the five level styles and the diagram settings, with
                // DataEnum.主题 as the data kind.
                ThinkingMapStyleDto dataStyle = StyleRuleManager.Instance.CreateDefaultStyleData(dic, DiagramStyles, DataEnum.主题);

                //---------添加封面图标------
                OpenFileDialog theFile = new OpenFileDialog();
                // The cover icon is optional. If the dialog is cancelled, Ico is left as
                // CreateDefaultStyleData produced it, and the style is still added below.
                if ((bool)theFile.ShowDialog())
                {
                    using (FileStream fs = new FileStream(theFile.FileName, FileMode.Open))
                    {
                        // Allocates a buffer the size of the whole file and reads the file into
                        // Ico with one Read call. The using block closes the stream afterwards.
                        dataStyle.Ico = new byte[fs.Length];
                        fs.Read(dataStyle.Ico, 0, dataStyle.Ico.Count());
                    }
                }

                // The style reaches the cache only after every lookup and the icon step have
                // succeeded. Any exception before this point skips the add and the success
                // message.
                ThinkingMapStyleCache.Instance.AddStyle(dataStyle); //保存新增的自定义风格
                VTAMessageBox.ShowInfo("保存风格成功", DialogInfoTypes.完成);
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "保存风格失败");
            }
        }

        #endregion


        #region 原CommandBase.cs文件内容
        /// <summary>
        /// 添加引用的判断方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void CanAddQuoteCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command parameter is expected to be the view model. Availability is the same
            // rule as the instance CanAddQuote: exactly one selected node whose content is an
            // unreferenced TextInfoModel.
            R_OrgDiagramViewModel viewModel = e.Parameter as R_OrgDiagramViewModel;
            e.CanExecute = viewModel.CanAddQuote();
        }

        /// <summary>
        /// Enabled when at least one item is selected. A null SelectedItems collection disables the
        /// command.
        /// </summary>
        private static void CanHighlightCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            R_OrgDiagramViewModel viewModel = e.Parameter as R_OrgDiagramViewModel;
            DiagramGraphSource diagramItems = viewModel.DiagramSource;
            if (diagramItems.SelectedItems != null && diagramItems.SelectedItems.Count() >= 1)
            {
                e.CanExecute = true;
                return;
            }

            e.CanExecute = false;
        }

        /// <summary>
        /// 添加引用方法
        /// </summary>
        private static void AddQuoteCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Delegates to the instance AddQuote, which opens the quote selection dialog. The
            // quote is applied later, when AddQuoteComplete is handled.
            R_OrgDiagramViewModel viewModel = e.Parameter as R_OrgDiagramViewModel;
            viewModel.AddQuote();
        }

        private static void HighlightCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {

        }

        private static void DuplicateCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private static void CanDuplicateCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always disabled, whatever the selection.
            e.CanExecute = false;
        }


        #region 添加大纲

        /// <summary>
        /// Enabled only when the selection is non-empty and no selected item has level value 0 or
        /// is an OutlineViewModel. For example, selecting two ordinary nodes enables it, and adding
        /// an outline node to that selection disables it.
        /// </summary>
        private static void CanAddOutlineCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            R_OrgDiagramViewModel viewModel = e.Parameter as R_OrgDiagramViewModel;
            DiagramGraphSource diagramItems = viewModel.DiagramSource;

            if (diagramItems.SelectedItems != null && diagramItems.SelectedItems.Count() >= 1)
            {

                if (!diagramItems.SelectedItems.Any(T => (int)T.Level == 0 || T is OutlineViewModel))
                {
                    e.CanExecute = true;
                    return;
                }
            }

            e.CanExecute = false;
        }

        private static void AddOutlineCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            R_OrgDiagramViewModel viewModel = e.Parameter as R_OrgDiagramViewModel;
            // The whole selection goes to AddOutlineNodeExecute, so one command can add an outline
            // across several nodes.
            IEnumerable<OrgTeamViewModel> selectedItems = viewModel.DiagramSource.SelectedItems;

            viewModel.AddOutlineNodeExecute(selectedItems);

            // The tracking message is published after AddOutlineNodeExecute returns, with fixed
            // module, event and operation strings.
            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new HCommandTracking { ModuleType = "目标愿景", EventOpera = "概要", OperaType = "使用概要" } });
        }
        #endregion

        #region 自动布局
        //列表自动布局方法
        private static void CanLayoutCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Unlike most handlers here, this one reads the graph source from the sender's
            // DataContext, not from the command parameter. A layout is allowed only when there is
            // at least one internal item.
            DiagramGraphSource viewModel = (sender as OrgChartDiagram).DataContext as DiagramGraphSource;
            if (viewModel != null && viewModel.InternalItems.Count > 0)
            {
                e.CanExecute = true;
                return;
            }

            e.CanExecute = false;
        }

        #region 选择的节点改变时
        /// <summary>
        /// Selection changes go out only while CanUpdateProperty is true. Otherwise subscribers and
        /// statistics are left unchanged.
        /// </summary>
        private void SelectionChangedCommandExecute(object obj)
        {
            if (CanUpdateProperty)
            {
                // Each subscriber is called in turn with the raw selection argument, then
                // DataStatistics recomputes. An exception thrown by one subscriber stops the later
                // subscribers and the statistics refresh.
                DiagramSelectionChanged?.GetInvocationList().ToList().ForEach(T =>
                    T.DynamicInvoke(obj));

                DiagramSource?.DataStatistics();
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// A missing DataContext or a null UndoRedoService both disable redo, because the
        /// null-conditional result is coerced to false.
        /// </summary>
        private static void CanRedoCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var diagram = (sender as OrgChartDiagram);
            var viewModel = diagram.DataContext as DiagramGraphSource;

            if (viewModel != null)
            {
                if (viewModel.UndoRedoService?.CanRedo() ?? false)
                {
                    e.CanExecute = true;
                    return;
                }

                e.CanExecute = false;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private static void RedoCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Execution uses the view model passed as the command parameter, while the can-execute
            // check used the sender's DataContext. A parameter that is not the view model makes
            // the command do nothing.
            var targetDiagram = e.Parameter as R_OrgDiagramViewModel;
            if (targetDiagram != null)
            {
                targetDiagram.DiagramSource.UndoRedoService.Redo();
            }
        }

        private static void CanUndoCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var diagram = (sender as OrgChartDiagram);
            var viewModel = diagram.DataContext as DiagramGraphSource;

            if (viewModel != null)
            {
                // Same null handling as redo: no graph source or no undo-redo service means undo
                // is unavailable.
                if (viewModel.UndoRedoService?.CanUndo() ?? false)
                {
                    e.CanExecute = true;
                    return;
                }

                e.CanExecute = false;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private static void UndoCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            R_OrgDiagramViewModel targetDiagram = e.Parameter as R_OrgDiagramViewModel;
            if (targetDiagram != null)
            {
                // Undo is called with a null argument.
                targetDiagram.DiagramSource.UndoRedoService.Undo(null);
            }
        }
        #region 导出
        private static void ExportPDFCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // As with image export, a parameter that is not the view model is ignored.
            R_OrgDiagramViewModel viewModel = e.Parameter as R_OrgDiagramViewModel;
            if (viewModel != null)
            {
                viewModel.ExportPDF();
            }
        }

        private static void ExportCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            R_OrgDiagramViewModel viewModel = e.Parameter as R_OrgDiagramViewModel;
            if (viewModel != null)
            {
                viewModel.ExportImage();
            }
        }

        private static void CanExportCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Export needs a DiagramGraphSource in the diagram's DataContext with at least one
            // internal item. An empty diagram keeps both export commands disabled.
            DiagramGraphSource diagramItems = (sender as OrgChartDiagram).DataContext as DiagramGraphSource;

            if (diagramItems != null)
            {
                if (diagramItems.InternalItems.Count == 0)
                {
                    e.CanExecute = false;
                    return;
                }
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }
        /// <summary>
        ///  导出 PDF（不带附件详情）
        /// </summary>
        public void ExportPDF()
        {
            // The file name defaults to SubjectName. Cancelling the dialog returns before the busy
            // indicator is shown.
            SaveFileDialog savefileDialog = new SaveFileDialog();
            savefileDialog.Filter = "PDF|*.pdf";
            savefileDialog.FileName = SubjectName;
            if (savefileDialog.ShowDialog() == true)
            {
                BusyLoading.ShowBusy();
                try
                {
                    string title = SubjectName;
                    string content = "";
                    // The footer carries the export time to the minute. The content line names the
                    // current user only when a non-empty user name is known, and is empty
                    // otherwise.
                    string footer = "发布时间：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                    bool isRelease = false;

                    if (SystemContext.User != null && !String.IsNullOrEmpty(SystemContext.User.UserName))
                    {
                        content = "发布人：" + SystemContext.User.UserName + " | ";
                    }
                    // Long subjects are cut for the header. A 20-character subject becomes its
                    // first 15 characters plus "...", 18 characters in all.
                    if (title.Length > 15)
                    {
                        title = title.Substring(0, 15) + "...";
                    }
                    // For a shared chart, the tab caption is appended after " • " unless it is
                    // empty, equals the title, or contains 副本 or 修订. The comparison uses the
                    // already shortened title, so a tab caption equal to a subject longer than 15
                    // characters is still appended.
                    if (chartDto.HasSynergy && !String.IsNullOrEmpty(this.TabHead) && this.TabHead != title && !this.TabHead.Contains("副本") && !this.TabHead.Contains("修订"))
                    {
                        title = title + " • " + this.TabHead;
                    }
                    if (this.HasChangedToRelease)
                    {
                        isRelease = true;
                    }

                    // Selection is cleared on every OrgTeamViewModel before the diagram is
                    // rendered, and is not restored after the export.
                    foreach (var daigramItem in this.DiagramSource.Diagram.Items)
                    {
                        OrgTeamViewModel VM = daigramItem as OrgTeamViewModel;
                        if (VM == null)
                        {
                            continue;
                        }
                        if (VM.IsSelected)
                        {
                            VM.IsSelected = false;
                        }
                    }
                    var diagram = this.DiagramSource.Diagram;
                    if (diagram != null)
                    {
                        ExportFileExtension.ExportPDF(diagram, isRelease, savefileDialog.FileName, title, content, footer);
                    }
                    // The busy indicator is closed separately on the success path and in the catch
                    // block, so both paths close it before a message is shown.
                    BusyLoading.CloseBusy();
                    Miverio.IA.Client.Common.MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent, new LightMessageArgs() { Message = "导出PDF成功" }, new MessageEventArgs());
                    MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new HCommandTracking { ModuleType = "目标愿景", EventOpera = "导出", OperaType = "导出PDF" } });


                }
                catch (Exception ex)
                {
                    BusyLoading.CloseBusy();
                    // A locked target file is detected by the exception text, in English or
                    // Chinese. This case gets its own message and returns before the generic
                    // failure message.
                    if (ex.Message.Contains("it is being used by another process") || ex.Message.IndexOf("正由另一进程使用") != -1)
                    {
                        ExceptionHelper.Show(ex, "文件已被打开，请关闭后再试！");
                        return;
                    }
                    Miverio.IA.Client.Common.ExceptionHelper.Show(ex, "导出PDF失败。");
                }
            }
        }


        /// <summary>
        /// Builds the header, content and footer the same way as ExportPDF, then hands the chosen
        /// file name to ExportFileExtension.ExportImage.
        /// </summary>
        public void ExportImage()
        {
            SaveFileDialog savefileDialog = new SaveFileDialog();
            savefileDialog.Filter = "PNG|*.png|BMP|*.bmp|JPEG|*.jpg";
            savefileDialog.FileName = SubjectName;
            if (savefileDialog.ShowDialog() == true)
            {
                BusyLoading.ShowBusy();
                try
                {
                    string title = SubjectName;
                    string content = "";
                    string footer = "发布时间：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                    bool isRelease = false;

                    if (SystemContext.User != null && !String.IsNullOrEmpty(SystemContext.User.UserName))
                    {
                        content = "发布人：" + SystemContext.User.UserName + " | ";
                    }
                    if (title.Length > 15)
                    {
                        title = title.Substring(0, 15) + "...";
                    }
                    if (chartDto.HasSynergy && !String.IsNullOrEmpty(this.TabHead) && this.TabHead != title && !this.TabHead.Contains("副本") && !this.TabHead.Contains("修订"))
                    {
                        title = title + " • " + this.TabHead;
                    }
                    if (this.HasChangedToRelease)
                    {
                        isRelease = true;
                    }

                    // As in the PDF export, every node is deselected first and stays deselected
                    // afterwards.
                    foreach (var daigramItem in this.DiagramSource.Diagram.Items)
                    {
                        OrgTeamViewModel VM = daigramItem as OrgTeamViewModel;
                        if (VM == null)
                        {
                            continue;
                        }
                        if (VM.IsSelected)
                        {
                            VM.IsSelected = false;
                        }
                    }
                    var diagram = this.DiagramSource.Diagram;
                    if (diagram != null)
                    {
                        ExportFileExtension.ExportImage(diagram, isRelease, savefileDialog.FileName, title, content, footer);
                    }

                    BusyLoading.CloseBusy();
                    Miverio.IA.Client.Common.MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent, new LightMessageArgs() { Message = "导出成功" }, new MessageEventArgs());

                }
                catch (Exception ex)
                {
                    BusyLoading.CloseBusy();
                    Miverio.IA.Client.Common.ExceptionHelper.Show(ex, "导出图片失败。");
                }


                // This tracking message is outside the try block, so it is published whether the
                // export succeeded or failed, unlike the PDF export where it is sent only on
                // success.
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new HCommandTracking { ModuleType = "目标愿景", EventOpera = "导出", OperaType = "导出PNG" } });
            }
        }
        /// <summary>
        /// Returns an empty folder named hashCode under CacheFiles in the application base
        /// directory. For example, "abc" gives BaseDirectory\CacheFiles\abc. Any existing folder of
        /// that name is deleted with all its contents and then recreated.
        /// </summary>
        private string GetDirPath(string hashCode)
        {
            string path = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "CacheFiles");
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            string path2 = System.IO.Path.Combine(path, hashCode);
            if (Directory.Exists(path2)) Directory.Delete(path2, true);
            Directory.CreateDirectory(path2);
            return path2;
        }
        #endregion

        #region 保存命令

        private static void CanSaveCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Saving is allowed only while IsSaveComplated is true. A missing or wrong-typed
            // parameter disables it.
            R_OrgDiagramViewModel viewModel = e.Parameter as R_OrgDiagramViewModel;
            if (viewModel != null)
            {
                if (!viewModel.IsSaveComplated)
                {
                    e.CanExecute = false;
                    return;
                }
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private static void SaveCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            R_OrgDiagramViewModel viewModel = e.Parameter as R_OrgDiagramViewModel;
            if (viewModel != null)
            {
                // Calls Save with false as its only argument.
                viewModel.Save(false);
            }
        }
        #endregion

        #region 添加同级(Enter)

        private static void AddMainSubjectCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            R_OrgDiagramViewModel viewModel = e.Parameter as R_OrgDiagramViewModel;
            // Uses the first selected node. The can-execute check guarantees exactly one selection
            // when the command is enabled.
            var selectedNode = viewModel.DiagramSource.SelectedItems.FirstOrDefault();
            viewModel.AddSameNode(selectedNode);
        }
        /// <summary>
        /// 添加同级时该节点是否可以添加
        /// </summary>
        private static void CanAddMainSubjectCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            R_OrgDiagramViewModel diagram = e.Parameter as R_OrgDiagramViewModel;
            // A sibling needs exactly one selected item that is not an outline node, is an
            // OrgTeamViewModel and is not the root. The root has no parent to add a sibling under.
            if (diagram.DiagramSource.SelectedItems.Count() == 1 && !(diagram.DiagramSource.SelectedItems.First() is OutlineViewModel))
            {
                OrgTeamViewModel VM = diagram.DiagramSource.SelectedItems.First() as OrgTeamViewModel;
                if (VM != null && VM.Level != NodeLevelEnum.Root)
                {
                    e.CanExecute = true;
                    return;
                }
            }
            e.CanExecute = false;
        }
        #endregion
        #region 添加子级(Insert)

        private static void AddChildSubjectCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            R_OrgDiagramViewModel viewModel = e.Parameter as R_OrgDiagramViewModel;
            var selectedNode = viewModel.DiagramSource.SelectedItems.FirstOrDefault();
            viewModel.AddChildNode(selectedNode);
        }

        private static void CanAddChildSubjectCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            R_OrgDiagramViewModel diagram = e.Parameter as R_OrgDiagramViewModel;
            // Unlike adding a sibling, a child may be added under the root. Only outline nodes and
            // anything other than a single selection are refused.
            if (diagram.DiagramSource.SelectedItems != null && diagram.DiagramSource.SelectedItems.Count() == 1 && !(diagram.DiagramSource.SelectedItems.First() is OutlineViewModel))
            {
                e.CanExecute = true;
                return;
            }
            e.CanExecute = false;
        }


        #endregion

        #region 实现右键菜单功能属性

        /// <summary>
        /// 主题节点框右键菜单
        /// </summary>
        public ObservableCollection<ContextMenuItem> ContextMenuList
        {
            get { return _ContextMenuList; }
            set
            {
                // Replacing the collection raises the change notification. Items added later
                // through AddContextMenuItem change the existing collection in place and do not go
                // through this setter.
                _ContextMenuList = value;
                OnPropertyChanged("ContextMenuList");
            }
        }

        //初始化右键菜单
        private void AddContextMenuItem(string header, object icon, Action<object> execute)
        {
            // Each entry wraps its action in a DelegateCommand. The action receives whatever
            // parameter the menu passes on click.
            ContextMenuItem item = new ContextMenuItem()
            {
                Header = header,
                Icon = icon
            };
            item.ClickedCommand = new DelegateCommand(execute);
            // ContextMenuList must already hold a collection, or this Add throws.
            ContextMenuList.Add(item);
        }
        /// <summary>
        /// 初始化右键菜单
        /// </summary>
        public void InitContextMenu()
        {
            // Enables the menu and installs the editor command bindings before any item is added.
            // DiagramSource.ContextMenu gets a new empty collection, while the items below go into
            // ContextMenuList.
            DiagramSource.IsContextMenuEnabled = true;

            DiagramSource.CommandBindingModels = InitEditorCommands();
            DiagramSource.ContextMenu = new ObservableCollection<ContextMenuItem>();

            // 节点右键菜单（参数为右击的节点，右击时它已是唯一选中项）
            AddContextMenuItem("添加子主题", null, OnDiagram(AddChildSubjectCommand));
            AddContextMenuItem("添加同级主题", null, OnDiagram(AddMainSubjectCommand));
            AddContextMenuItem("添加概要", null, OnDiagram(AddOutlineCommand));
            AddContextMenuItem("重命名", null, RenameNodeExecute);
            // Expand/collapse runs only when the clicked object is an OrgTeamViewModel whose
            // ToggleVisibilityCommand exists and accepts the node.
            AddContextMenuItem("展开/折叠", null, o => { if ((o as OrgTeamViewModel)?.ToggleVisibilityCommand?.CanExecute(o) == true) (o as OrgTeamViewModel).ToggleVisibilityCommand.Execute(o); });
            AddContextMenuItem("剪切", null, OnDiagram(ApplicationCommands.Cut));
            AddContextMenuItem("复制", null, OnDiagram(ApplicationCommands.Copy));
            AddContextMenuItem("粘贴", null, OnDiagram(ApplicationCommands.Paste));
            AddContextMenuItem("删除", null, OnDiagram(ApplicationCommands.Delete));
            AddContextMenuItem("添加附件", null, OnDiagram(AddAttachFileCommand));
            AddContextMenuItem("添加引用", null, OnDiagram(AddQuoteCommand));
            // Opening is offered only for a node whose content is a TextInfoModel with a diagram
            // reference. OpenQuoteCommand receives that content object, which is what
            // OpenQuoteCommandExecuted casts it to.
            AddContextMenuItem("打开引用", null, o => { if (((o as OrgTeamViewModel)?.Content as TextInfoModel)?.HasDiagaramReference == true) OpenQuoteCommand.Execute((o as OrgTeamViewModel).Content); });
            AddContextMenuItem("解除引用", null, OnDiagram(RemoveQuoteCommand));
            AddContextMenuItem("删除图标", null, DeleteNodeIconsExecute);
        }

        private void CanCutCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Cut is enabled for any non-empty selection that is not made only of root nodes, so a
            // mixed selection that includes the root still enables it.
            if (DiagramSource.SelectedItems.Count() > 0 && !DiagramSource.SelectedItems.All(T => T.Level == NodeLevelEnum.Root))
            {
                e.CanExecute = true;
                return;
            }
            e.CanExecute = false;
        }
        private void CutCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            var undoRedoService = this.GetUndoRedoService;

            // Copy then delete run inside one undo transaction, so a single undo restores the cut
            // nodes. Both handlers are called with null sender and args, so they must not depend
            // on those arguments.
            using (undoRedoService.BeginTransaction(""))
            {
                CopyCommandExecute(null, null);
                DeleteCommandExecute(null, null);
            }
        }


        private void AddQuote(object sender, ExecutedRoutedEventArgs e)
        {
            // Adapter that lets the instance AddQuote serve as a routed-command handler.
            AddQuote();
        }

        /// <summary>
        /// 选一张图引用：选好后发布 AddQuoteComplete（参数为其目标 Id），由本编辑器给选中的节点加引用
        /// </summary>
        private void AddQuote()
        {
            // The selection dialog is opened with MasterId as its navigation argument. Confirming
            // only publishes AddQuoteComplete, with this view model as the sender and the chosen
            // id as the argument.
            NavigationService.OpenWindow<DialogWindow>(new Uri("vta://R_SelectQuoteViewModel"), vm =>
            {
                if (vm is R_SelectQuoteViewModel select)
                {
                    select.ConfirmComplated = id => MessageEventBus.Instance.Publish(MessageTokens.AddQuoteComplete, this, new MessageEventArgs { Argument = id });
                }
            }, MasterId);
        }

        private void CanAddQuote(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanAddQuote();
        }

        private bool CanAddQuote()
        {
            // Exactly one node must be selected, its content must be a TextInfoModel, and it must
            // not already reference a diagram. Adding a second reference is refused.
            if (DiagramSource != null && DiagramSource.SelectedItems.Count() == 1)
            {
                TextInfoModel model = DiagramSource.SelectedItems.FirstOrDefault().Content as TextInfoModel;

                if (model != null && !model.HasDiagaramReference)
                {
                    return true;
                }
            }
            return false;
        }

        #region 解除引用命令
        private void CanRemoveQuoteCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var targetDiagram = (sender as OrgChartDiagram);
            DiagramGraphSource diagramItems = (targetDiagram.DataContext as DiagramGraphSource);
            // Removal needs exactly one selected node whose TextInfoModel already has a diagram
            // reference, which is the reverse of the add rule.
            if (diagramItems != null && diagramItems.SelectedItems.Count() == 1)
            {
                TextInfoModel model =
                    diagramItems.SelectedItems.FirstOrDefault().Content as TextInfoModel;

                if (model != null && model.HasDiagaramReference)
                {
                    e.CanExecute = true;
                    return;
                }
            }

            e.CanExecute = false;
        }

        private void RemoveQuoteCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            var targetDiagram = (sender as OrgChartDiagram);

            DiagramGraphSource diagramItems = (targetDiagram.DataContext as DiagramGraphSource);
            if (diagramItems != null && diagramItems.SelectedItems.Count() == 1)
            {
                TextInfoModel model =
                    diagramItems.SelectedItems.FirstOrDefault().Content as TextInfoModel;

                if (model != null && model.HasDiagaramReference)
                {
                    // The node is read again from this view model's DiagramSource, not from the
                    // sender's graph source checked above.
                    object content = this.DiagramSource.SelectedItems.FirstOrDefault().Content;

                    TextInfoModel node = content as TextInfoModel;
                    if (node != null)
                    {
                        // The old id is captured before the change, so undo can put it back. Both
                        // directions push an UpdateReference schedule change, so listeners see
                        // both the removal and its reversal.
                        string old = node.ReferenceDiagramId;
                        var undoRedoService = this.GetUndoRedoService;
                        undoRedoService.ExecuteCommand(new Telerik.Windows.Diagrams.Core.UndoableDelegateCommand(UpdateItem, (r) =>
                        {
                            node.ReferenceDiagramId = string.Empty;
                            PushScheduleChanged(node, ScheduleOperateEnum.UpdateReference);
                        },
                            (u) =>
                            {
                                node.ReferenceDiagramId = old;
                                PushScheduleChanged(node, ScheduleOperateEnum.UpdateReference);
                            }));

                        // The tracking message is published once, when the command is executed,
                        // not on undo or redo.
                        MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new HCommandTracking { ModuleType = "目标愿景", EventOpera = "引用", OperaType = "解除引用" } });

                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 打开引用图命令
        /// </summary>
        private void OpenQuoteCommandExecuted(object obj)
        {
            try
            {
                TextInfoModel content = obj as TextInfoModel;
                if (content != null)
                {
                    // The referenced diagram counts as missing only when it has no releases and no
                    // master chart id. A diagram with a master id but no releases still opens.
                    List<ThinkingMapRelease> releaseList = ThinkingMapServiceProxy.Instance.GetMapReleases(content.ReferenceDiagramId);
                    // 检查该导图是否存在
                    string chartId = ThinkingMapServiceProxy.Instance.GetChartId(content.ReferenceDiagramId);
                    string masterId = ThinkingMapServiceProxy.Instance.GetMasterChartId(chartId);
                    if (releaseList == null || releaseList.Count == 0)
                    {
                        if (masterId == null)
                        {
                            // The message depends on who the reference is bound to. A missing
                            // binding or the current user gets "file does not exist", and anyone
                            // else gets a prompt to check that the owner has shared it. In both
                            // cases the cached quote name is cleared.
                            if (content.ReferenceDiagranBindUser == null || content.ReferenceDiagranBindUser == SystemContext.User.UserID)
                            {
                                VTAMessageBox.ShowInfo("文件不存在，无法打开", DialogInfoTypes.中止);
                            }
                            else
                            {
                                VTAMessageBox.ShowInfo("文件不存在，请确认对方是否共享", DialogInfoTypes.中止);
                            }
                            content.QuoteName = String.Empty;
                            return;
                        }
                    }

                    // Opening is requested through the message bus with the referenced id. The
                    // quote name is then refreshed from the master name, so a renamed target shows
                    // its current name.
                    MessageEventBus.Instance.Publish(MessageTokens.OpenSurveryArchive, null, new MessageEventArgs() { Argument = content.ReferenceDiagramId });
                    content.QuoteName = ThinkingMapServiceProxy.Instance.GetMasterName(content.ReferenceDiagramId);
                }
            }
            catch (Exception ex)
            {
                // Failures here, including service errors, are only logged and not shown to the
                // user.
                ExceptionHelper.CatchAndLog(ex);
            }
        }
        #endregion
        #endregion

        private bool HasSelected()
        {
            // Same test as CanAddQuote, but it accepts any non-empty selection and checks only the
            // first selected node's content.
            if (DiagramSource != null && DiagramSource.SelectedItems.Count() >= 1)
            {
                TextInfoModel model = DiagramSource.SelectedItems.FirstOrDefault().Content as TextInfoModel;

                if (model != null && !model.HasDiagaramReference)
                {
                    return true;
                }
            }
            return false;
        }

    }
}
