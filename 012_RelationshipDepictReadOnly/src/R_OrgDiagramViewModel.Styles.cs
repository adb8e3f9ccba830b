/*
 * Holds the style-panel part of a partial view model for an organisation diagram: it exposes
 * bindable style properties, wires the style commands, and applies, resets and saves theme styles
 * and tree layouts through the undo/redo service. StyleApplyCommandExecute takes deep copies of
 * the current node and link styles and the diagram background, builds the target values per node
 * level from a cached theme style, and registers one undoable command whose redo writes the new
 * values and whose undo writes the copies back. ResetStyleCommandExecute reuses StyleApplyCommand
 * with the diagram's default theme style. SaveStyleCommandExecute turns the selected node and its
 * outgoing link into a new cached style. InitProperty must run before any view binds to the
 * commands, because the command properties stay null until it creates them.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core.Exceptions;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 根据当前组织，自动生成思维导图ViewModel
    /// </summary>
    public partial class R_OrgDiagramViewModel : HViewModelBase
    {
        #region Propertys
        /// <summary>
        /// 连接线属性
        /// </summary>
        /// <value>The line styles source.</value>
        public LineStyles LineStylesSource
        {
            get
            {
                return this._LineStylesSource;
            }

            set
            {
                // The setter stores and then notifies with no equality check, so assigning the
                // same value still raises a change notification; the other notifying setters below
                // follow the same pattern.
                this._LineStylesSource = value;
                OnPropertyChanged("LineStylesSource");
            }
        }

        /// <summary>
        /// 轮廓
        /// </summary>
        /// <value>The outline source.</value>
        public Outline OutlineSource
        {
            get
            {
                return this._OutlineSource;
            }

            set
            {
                this._OutlineSource = value;
                OnPropertyChanged("OutlineSource");
            }
        }

        /// <summary>
        /// 布局和背景颜色
        /// </summary>
        /// <value>The diagram style source.</value>
        public DiagramStyle DiagramStyleSource
        {
            get
            {
                return this._DiagramStyleSource;
            }

            set
            {
                this._DiagramStyleSource = value;
                OnPropertyChanged("DiagramStyleSource");
            }
        }

        /// <summary>
        /// 所选择节点的原则
        /// </summary>
        /// <value>The style data enum.</value>
        public DataEnum StyleDataEnum
        {
            get
            {
                return this._StyleDataEnum;
            }
            set
            {
                this._StyleDataEnum = value;
                OnPropertyChanged("StyleDataEnum");
            }
        }

        /// <summary>
        /// 文本默认的样式
        /// </summary>
        public string TextDefaultStyleId
        {
            get
            {
                return this._TextDefaultStyleId;
            }
            set
            {
                this._TextDefaultStyleId = value;
                OnPropertyChanged("TextDefaultStyleId");
            }
        }

        /// <summary>
        /// 选择的思维导图ID
        /// </summary>
        public string SelectDiagramId
        {
            get
            {
                return this._SelectDiagramId;
            }
            set
            {
                this._SelectDiagramId = value;
                OnPropertyChanged("SelectDiagramId");
            }
        }

        /// <summary>
        /// 思想导图中，风格面板里的是否有选择项
        /// </summary>
        /// <value><c>true</c> if this instance has select; otherwise, <c>false</c>.</value>
        public bool HasSelect
        {
            get
            {
                return this._HasSelect;
            }

            set
            {
                this._HasSelect = value;
                OnPropertyChanged("HasSelect");
            }
        }

        /// <summary>
        /// 可以更新属性
        /// </summary>
        public bool CanUpdateProperty
        {
            get { return canUpdateProperty; }
            set
            {
                canUpdateProperty = value;
                OnPropertyChanged("CanUpdateProperty");
            }
        }

        #endregion

        #region Commands
        /// <summary>
        /// 主题ID
        /// </summary>
        /// <value>The I d.</value>
        public string ThemeId
        {
            // This property raises no change notification. StyleApplyCommandExecute sets it from
            // the applied style, and it keeps the last value between calls.
            get;
            set;
        }

        #region 风格Command
        /// <summary>
        /// 字体改变命令
        /// </summary>
        /// <value>The font edited command.</value>
        public ICommand FontEditedCommand { get; set; }

        /// <summary>
        /// 外观改变命令
        /// </summary>
        /// <value>The appearance edit command.</value>
        public ICommand AppearanceEditCommand { get; set; }

        /// <summary>
        /// 连接线样式改变命令
        /// </summary>
        /// <value>The line styles edit command.</value>
        public ICommand LineStylesEditCommand { get; set; }

        /// <summary>
        /// 轮廓样式改变命令
        /// </summary>
        /// <value>The outline edited command.</value>
        public ICommand OutlineEditedCommand { get; set; }

        /// <summary>
        /// 布局改变命令
        /// </summary>
        /// <value>The layout change command.</value>
        public ICommand LayoutChangeCommand { get; set; }

        /// <summary>
        /// 思维导图修改命令
        /// </summary>
        /// <value>The diagram style changed command.</value>
        public ICommand DiagramStyleChangedCommand { get; set; }

        /// <summary>
        /// 节点形状改变命令
        /// </summary>
        /// <value>The shape change command.</value>
        public ICommand ShapeChangeCommand { get; set; }
        #endregion

        #region 主题风格Command
        /// <summary>
        /// 主题风格改变命令
        /// </summary>
        /// <value>The theme style changed command.</value>
        public ICommand ThemeStyleChangedCommand { get; set; }

        /// <summary>
        /// 保存思路图的风格
        /// </summary>
        public HCommand SaveStyleCommand { get; set; }

        /// <summary>
        /// 重置风格命令
        /// </summary>
        /// <value>The reset style command.</value>
        public ICommand ResetStyleCommand { get; set; }

        /// <summary>
        /// 风格应用命令
        /// </summary>
        /// <value>The style apply command.</value>
        public ICommand StyleApplyCommand { get; set; }

        #endregion
        #endregion
        #region Methods

        /// <summary>
        /// Each call creates new command objects and adds another subscription to both events, so
        /// one call per instance keeps each handler attached once.
        /// </summary>
        private void InitProperty()
        {
            FontEditedCommand = new HCommand(FontEditedCommandExecute);
            AppearanceEditCommand = new HCommand(AppearanceEditCommandExecute);
            LineStylesEditCommand = new HCommand(LineStylesEditCommandExecute);
            OutlineEditedCommand = new HCommand(OutlineChangedCommandExecute);
            DiagramStyleChangedCommand = new HCommand(DiagramStyleChangedCommandExecute);
            LayoutChangeCommand = new HCommand(LayoutChangeCommandExecute);
            ShapeChangeCommand = new HCommand(ShapeChangeCommandExecute);
            ThemeStyleChangedCommand = new HCommand(ThemeStyleChangedCommandExecute);
            SaveStyleCommand = new HCommand(SaveStyleCommandExecute);
            ResetStyleCommand = new HCommand(ResetStyleCommandExecute);
            StyleApplyCommand = new HCommand(StyleApplyCommandExecute);
            // On selection change the handler brings the selected node to the top, clears its
            // conflicts and refreshes the style panel's applied-style marker, in that order.
            DiagramSelectionChanged += DiagramSelectionChangedHandle;
            DiagramLoaded += OrgDiagramViewModel_DiagramLoaded;
        }

        /// <summary>
        /// Diagram-level styling can only be applied once the diagram has loaded, so
        /// SetDiagramStyle runs from this event and not from construction.
        /// </summary>
        private void OrgDiagramViewModel_DiagramLoaded(object obj)
        {
            SetDiagramStyle();
        }

        /// <summary>
        /// 图层选择后
        /// </summary>
        /// <param name="obj">The obj.</param>
        private void DiagramSelectionChangedHandle(object obj)
        {
            //设置所选择的节点最在最顶层
            SetSelectedNodeZIndex();
            //取消选择的节点的冲突
            CancleSelectedNodeConflict();
            //应用风格状态-为了给风格面板添加边框提示
            ApplyStyel();
        }

        /// <summary>
        /// 美化面板刷新（切换文本时）
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="MessageEventArgs"/> instance containing the event data.</param>
        public void StyleDefaultFresh(object sender, MessageEventArgs args)
        {
            // The cache lookup runs on a thread-pool task, so this method returns before
            // SelectDiagramId and TextDefaultStyleId are updated. Both are assigned from that
            // task, not from the caller's thread.
            Task.Factory.StartNew(() =>
            {
                // When DiagramSource is null the id becomes null, and the guard below skips the
                // lookup, leaving TextDefaultStyleId unchanged.
                SelectDiagramId = DiagramSource?.DiagramId;
                if (!string.IsNullOrEmpty(SelectDiagramId))
                {
                    DiagramDefaultStyleRelationModel diagramDefaultStyleModel = ThinkingMapStyleCache.Instance.GetDiagramDefaultStyleRelation(SelectDiagramId);
                    // When the cache has no relation for this diagram, TextDefaultStyleId is set
                    // to null.
                    TextDefaultStyleId = diagramDefaultStyleModel?.DefaultTextId;
                }
            });
        }

        /// <summary>
        /// 应用风格命令
        /// </summary>
        /// <param name="obj">The obj.</param>
        private void StyleApplyCommandExecute(object obj)
        {
            // Only ThinkingMapStyleModel and ThinkingMapStyleDto arguments change these values.
            // Any other argument leaves styleDataEnum at 无 and ThemeId at the last applied id.
            DataEnum styleDataEnum = DataEnum.无;
            if (obj is ThinkingMapStyleModel themeStyle)
            {
                styleDataEnum = themeStyle.StyleType;
                ThemeId = themeStyle.Id;
            }
            if (obj is ThinkingMapStyleDto themeStyleDto)
            {
                // The DTO stores its style type as a number, so it is cast to DataEnum here.
                styleDataEnum = (DataEnum)themeStyleDto.StyleType;
                ThemeId = themeStyleDto.Id;
            }

            // With no theme id there is nothing to look up in the cache, so nothing is applied or
            // tracked.
            if (string.IsNullOrEmpty(ThemeId))
            {
                return;
            }
            List<OrgTeamViewModel> nodeList = null;
            List<Link> linkList = null;
            // A non-empty selection limits the change to the selected items; otherwise every item
            // in the diagram is restyled. Only DataEnum.主题 collects nodes. Any other style type
            // leaves nodeList null, so the method publishes its tracking event and then returns at
            // the empty-list check.
            if (DiagramSource.SelectedItems.Count() > 0)
            {
                if (styleDataEnum == DataEnum.主题)
                {
                    // Only nodes whose content is TextInfoModel, or that are outline view models,
                    // take theme styles.
                    nodeList = DiagramSource.SelectedItems.Where(t => t.Content is TextInfoModel || t is OutlineViewModel).ToList();
                    if (nodeList != null)
                    {
                        // The join keeps links whose Source is one of the collected nodes, so only
                        // links leaving those nodes get the theme's line style.
                        linkList = DiagramSource.InternalLinks.Join(nodeList, a => a.Source, b => b, (a, b) => a).ToList();
                    }
                }
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs
                {
                    Argument = new HCommandTracking { ModuleType = "目标愿景", EventOpera = "风格", OperaType = "应用风格" }
                });
            }
            else
            {
                if (styleDataEnum == DataEnum.主题)
                {
                    // Same filter as the selected-items branch, applied to the whole diagram.
                    nodeList = DiagramSource.InternalItems.Where(t => t.Content is TextInfoModel || t is OutlineViewModel).ToList();
                    if (nodeList != null)
                    {
                        linkList = DiagramSource.InternalLinks.Join(nodeList, a => a.Source, b => b, (a, b) => a).ToList();
                    }
                }
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs
                {
                    Argument = new HCommandTracking { ModuleType = "样式面板", EventOpera = "主题样式", OperaType = "修改主题样式" }
                });
            }

            // Without nodes there is no transaction and no undo entry.
            if (nodeList == null || nodeList.Count == 0)
            {
                return;
            }

            // All changes made by the command are grouped in one undo transaction, which closes
            // when the using block disposes it.
            using (var undo = GetUndoRedoService.BeginTransaction(""))
            {
                // Snapshots are keyed by node or link Id, so undo can find each item's previous
                // values.
                var oldValues = new Dictionary<string, List<Tuple<string, object>>>();
                var oldDiagramValue = new StyleDiagramModel();
                var newNodeValues = new Dictionary<NodeLevelEnum, List<Tuple<string, object>>>();
                var newLineValues = new Dictionary<NodeLevelEnum, List<Tuple<string, object>>>();
                StyleDiagramModel newDiagramValue = null;
                string newDefaultStyleId = "";
                string oldDefaultStyleId = "";
                // Deep copies are stored so that later in-place edits to the live style objects
                // cannot change the values undo restores.
                nodeList.ForEach(t =>
                {
                    var values = new List<Tuple<string, object>>();
                    if (t.Styles.TryGetValue("Appearance", out var appearance))
                    {
                        Appearance a = appearance as Appearance;
                        values.Add(new Tuple<string, object>("Appearance", a?.GetDeepCopyData()));
                    }
                    if (t.Styles.TryGetValue("Font", out var font))
                    {
                        Font b = font as Font;
                        values.Add(new Tuple<string, object>("Font", b?.GetDeepCopyData()));
                    }
                    if (t.Styles.TryGetValue("ImgDynamicLayout", out var imgLayout))
                    {
                        ImgDynamicLayoutModel c = imgLayout as ImgDynamicLayoutModel;
                        values.Add(new Tuple<string, object>("ImgDynamicLayout", c?.GetDeepCopyData()));
                    }
                    if (t.Styles.TryGetValue("ZIndex", out var z) && z != null)
                    {
                        // ZIndex is stored as an int parsed from its string form; a value that
                        // does not parse as an integer throws FormatException and aborts the
                        // apply.
                        int d = int.Parse(z.ToString());
                        values.Add(new Tuple<string, object>("ZIndex", d));
                    }
                    if (t.Styles.TryGetValue("DisplayItem", out var newDisplayItemValue))
                    {
                        // DisplayItem is snapshotted only when it is a List<CustomDisplayItem>,
                        // each item deep-copied; other value types are left out of the snapshot.
                        List<CustomDisplayItem> displayItemListNode = newDisplayItemValue as List<CustomDisplayItem>;
                        if (displayItemListNode != null)
                        {
                            //显示项深复制
                            List<CustomDisplayItem> oldDisplayItem = new List<CustomDisplayItem>();
                            foreach (var i in displayItemListNode)
                            {
                                oldDisplayItem.Add(i.GetDeepCopyData() as CustomDisplayItem);
                            }
                            values.Add(new Tuple<string, object>("DisplayItem", oldDisplayItem));
                        }
                    }
                    oldValues[t.Id] = values;
                });
                // When nodeList is non-empty, linkList was built in the same branch, so it is not
                // null here.
                linkList.ForEach(t =>
                {
                    var values = new List<Tuple<string, object>>();
                    if (t.Styles.TryGetValue("LineStyle", out var newlinestyle))
                    {
                        LineStyles a = newlinestyle as LineStyles;
                        values.Add(new Tuple<string, object>("LineStyle", a?.GetDeepCopyData()));
                    }
                    oldValues[t.Id] = values;
                });
                // The current background and surface visibility are recorded for undo.
                oldDiagramValue.HBackgroundColor = DiagramSource.HBackground;
                oldDiagramValue.IsBackgroundSurfaceVisible = DiagramSource.IsBackgroundSurfaceVisible;
                oldDiagramValue.TreeLayoutTypeEnum = (int)DiagramSource.LayoutType;

                var style = ThinkingMapStyleCache.Instance.GetStyleById(ThemeId);
                // GetStyleData turns the cached style into per-level entries: StyleNodes holds the
                // node and link styles for each NodeLevelEnum, and StyleDiagram holds the
                // diagram-level settings.
                var styleData = StyleRuleManager.Instance.GetStyleData(style);
                // Each style node becomes one entry per level in newNodeValues and newLineValues.
                // Dictionary.Add throws ArgumentException if two style nodes share a level.
                foreach (var item in styleData.StyleNodes)
                {
                    var values = new List<Tuple<string, object>>();
                    if (item.NodeStyles.TryGetValue("Appearance", out var appearance))
                    {
                        Appearance a = appearance as Appearance;
                        values.Add(new Tuple<string, object>("Appearance", a?.GetDeepCopyData()));
                    }
                    if (item.NodeStyles.TryGetValue("Font", out var font))
                    {
                        Font b = font as Font;
                        values.Add(new Tuple<string, object>("Font", b?.GetDeepCopyData()));
                    }
                    if (item.NodeStyles.TryGetValue("ImgDynamicLayout", out var imgLayout))
                    {
                        ImgDynamicLayoutModel c = imgLayout as ImgDynamicLayoutModel;
                        values.Add(new Tuple<string, object>("ImgDynamicLayout", c?.GetDeepCopyData()));
                    }
                    if (item.NodeStyles.TryGetValue("ZIndex", out var z) && z != null)
                    {
                        int d = int.Parse(z.ToString());
                        values.Add(new Tuple<string, object>("ZIndex", d));
                    }
                    if (item.NodeStyles.TryGetValue("DisplayItem", out var displayItemListStyle))
                    {
                        List<CustomDisplayItem> displayItemListNode = displayItemListStyle as List<CustomDisplayItem>;
                        if (displayItemListNode != null)
                        {
                            //显示项深复制
                            List<CustomDisplayItem> displayItemListNodeValue = new List<CustomDisplayItem>();
                            foreach (var i in displayItemListNode)
                            {
                                displayItemListNodeValue.Add(i.GetDeepCopyData() as CustomDisplayItem);
                            }
                            values.Add(new Tuple<string, object>("DisplayItem", displayItemListNodeValue));
                        }
                    }
                    newNodeValues.Add(item.Level, values);
                    var lineValues = new List<Tuple<string, object>>();
                    // Link styles are keyed by the same level as the node entry, and the redo step
                    // looks them up by the link's own Level.
                    if (item.LinkStyles.TryGetValue("LineStyle", out var newlinestyle))
                    {
                        LineStyles a = newlinestyle as LineStyles;
                        lineValues.Add(new Tuple<string, object>("LineStyle", a?.GetDeepCopyData()));
                    }
                    newLineValues.Add(item.Level, lineValues);
                }
                // A theme without a diagram section leaves newDiagramValue null, so redo leaves
                // the background untouched.
                if (styleData.StyleDiagram != null)
                {
                    // Style data that carries only BackgroundColor gets an HBackgroundColor built
                    // from it. This writes into the styleData object returned by GetStyleData.
                    if (styleData.StyleDiagram.HBackgroundColor == null)
                    {
                        styleData.StyleDiagram.HBackgroundColor = new StyleColorModel(styleData.StyleDiagram.BackgroundColor);
                    }

                    newDiagramValue = new StyleDiagramModel();
                    newDiagramValue.HBackgroundColor = styleData.StyleDiagram.HBackgroundColor;
                    newDiagramValue.IsBackgroundSurfaceVisible = styleData.StyleDiagram.IsBackgroundSurfaceVisible;
                    newDiagramValue.TreeLayoutTypeEnum = styleData.StyleDiagram.TreeLayoutTypeEnum;
                }

                // Only system-preinstalled styles become the diagram's default theme. For a user
                // style, newDefaultStyleId stays empty and redo leaves the default unchanged.
                if (style.IsSystemPreinstall)
                {
                    newDefaultStyleId = style.Id;
                }

                // The current default theme is recorded so that undo can put it back.
                var oldStyle = ThinkingMapStyleCache.Instance.GetDiagramDefaultStyle(DiagramSource.DiagramId, DataEnum.主题);
                oldDefaultStyleId = oldStyle?.Id;
                // The first delegate writes the theme values and the second writes the snapshots
                // back. Both refresh the style panel afterwards.
                var command = new UndoableDelegateCommand(UpdateDisplayItem, redo =>
                {
                    nodeList.ForEach(t =>
                    {
                        // Nodes whose level has no entry in the theme keep their styles but still
                        // go through the DisplayItem step below.
                        if (newNodeValues.ContainsKey(t.Level))
                        {
                            foreach (var item in newNodeValues[t.Level])
                            {
                                // The node's current IconWidth is read before Appearance is
                                // replaced and written back after. For example, a node with
                                // IconWidth 40 and a theme Appearance of 24 keeps 40. A value of 0
                                // or NaN is not restored, so the theme's width stays.
                                double oldIconWidth = 0;
                                if (item.Item1 == "Appearance")
                                {
                                    //兼容准备：如果有图标尺寸属性时保存旧值
                                    oldIconWidth = (t.Styles["Appearance"] as Appearance).IconWidth;
                                }
                                // Several nodes at the same level share one newNodeValues entry,
                                // so each node gets its own fresh copy on every redo instead of
                                // sharing one instance.
                                if (item.Item2 is List<CustomDisplayItem> itemValue)
                                {
                                    //显示项集合深复制
                                    List<CustomDisplayItem> val = new List<CustomDisplayItem>();
                                    foreach (var i in itemValue)
                                    {
                                        val.Add(i.GetDeepCopyData() as CustomDisplayItem);
                                    }
                                    t.Styles[item.Item1] = val;
                                }
                                else if (item.Item2 is ICopyModel copyModel)
                                {
                                    t.Styles[item.Item1] = copyModel.GetDeepCopyData();
                                }
                                else
                                {
                                    // Values that are not copyable models, such as the parsed
                                    // ZIndex int or null, are assigned as they are.
                                    t.Styles[item.Item1] = item.Item2;
                                }
                                if (oldIconWidth != 0 && !double.IsNaN(oldIconWidth))
                                {
                                    //兼容准备：如果有图标尺寸属性时保存旧值
                                    (t.Styles["Appearance"] as Appearance).IconWidth = oldIconWidth;
                                }
                            }
                        }

                        //改过去的不含显示项，如果该节点有则强制赋值
                        if (t.Styles.TryGetValue("DisplayItem", out var newDisplayItemValue))
                        {
                            List<CustomDisplayItem> displayItemListNode = newDisplayItemValue as List<CustomDisplayItem>;
                            if (displayItemListNode != null)
                            {
                                foreach (var i in displayItemListNode)
                                {
                                    t.Styles[i.Key] = i;
                                }
                            }
                        }

                    });
                    linkList.ForEach(t =>
                    {
                        if (newLineValues.ContainsKey(t.Level))
                        {
                            // When the level has an entry with no LineStyle tuple, FirstOrDefault
                            // returns null and null is stored as the line style.
                            t.Styles["LineStyle"] = newLineValues[t.Level].FirstOrDefault(p => p.Item1 == "LineStyle")?.Item2;
                        }
                    });
                    // The background changes only when the theme defines diagram settings (see the
                    // StyleDiagram check above).
                    if (newDiagramValue != null)
                    {
                        DiagramSource.IsBackgroundSurfaceVisible = newDiagramValue.IsBackgroundSurfaceVisible;
                        DiagramSource.HBackground = newDiagramValue.HBackgroundColor;
                    }

                    // The style panel's applied-style marker is refreshed after the values change.
                    ApplyStyel();
                    // The style is fetched again and its IsSystemPreinstall flag checked again
                    // before it becomes the diagram's default.
                    if (!string.IsNullOrEmpty(newDefaultStyleId))
                    {
                        var themeStyle = ThinkingMapStyleCache.Instance.GetStyleById(newDefaultStyleId);
                        if (themeStyle != null && themeStyle.IsSystemPreinstall)
                        {
                            ThinkingMapStyleCache.Instance.SetDiagramDefaultStyle(DiagramSource.DiagramId, themeStyle.Id);
                        }
                    }

                }, undo =>
                {
                    // Undo assigns the stored snapshot objects directly, restoring each node key
                    // that was captured. Keys the theme added that were not in the snapshot stay
                    // as the theme set them.
                    nodeList.ForEach(t =>
                    {
                        if (oldValues.ContainsKey(t.Id))
                        {
                            foreach (var item in oldValues[t.Id])
                            {
                                t.Styles[item.Item1] = item.Item2;
                            }
                        }

                        //改过去的不含显示项，如果该节点有则强制赋值
                        if (t.Styles.TryGetValue("DisplayItem", out var newDisplayItemValue))
                        {
                            List<CustomDisplayItem> displayItemListNode = newDisplayItemValue as List<CustomDisplayItem>;
                            if (displayItemListNode != null)
                            {
                                foreach (var i in displayItemListNode)
                                {
                                    t.Styles[i.Key] = i;
                                }
                            }
                        }

                    });
                    // Links get back their captured LineStyle from the same Id-keyed snapshot.
                    linkList.ForEach(t =>
                    {
                        if (oldValues.ContainsKey(t.Id))
                        {
                            foreach (var item in oldValues[t.Id])
                            {
                                t.Styles[item.Item1] = item.Item2;
                            }
                        }
                    });

                    // Surface visibility and background come back from the values recorded before
                    // the apply.
                    DiagramSource.IsBackgroundSurfaceVisible = oldDiagramValue.IsBackgroundSurfaceVisible;
                    DiagramSource.HBackground = oldDiagramValue.HBackgroundColor;
                    ApplyStyel();
                    // The previous default is restored only when it exists and is
                    // system-preinstalled. Otherwise the default stays as redo left it.
                    if (!string.IsNullOrEmpty(oldDefaultStyleId))
                    {
                        var themeStyle = ThinkingMapStyleCache.Instance.GetStyleById(oldDefaultStyleId);
                        if (themeStyle != null && themeStyle.IsSystemPreinstall)
                        {
                            ThinkingMapStyleCache.Instance.SetDiagramDefaultStyle(DiagramSource.DiagramId, themeStyle.Id);
                        }
                    }
                });
                // The command goes to the undo/redo service inside the open transaction, so it
                // becomes one undo step.
                GetUndoRedoService.ExecuteCommand(command);
            }
        }

        private void ResetStyleCommandExecute(object obj)
        {
            // Only the first selected item decides whether a reset happens. Because the selection
            // is non-empty, StyleApplyCommand then works on the selected items.
            OrgTeamViewModel selectedItem = DiagramSource.SelectedItems.FirstOrDefault();
            if (selectedItem != null)
            {
                // Only text nodes are reset. Other selected items skip the apply but still get the
                // success message.
                if (selectedItem.Content is TextInfoModel)
                {
                    //应用思维导图的主题风格
                    var style = ThinkingMapStyleCache.Instance.GetDiagramDefaultStyle(DiagramSource.DiagramId, DataEnum.主题);
                    // StyleApplyCommandExecute acts only on ThinkingMapStyleModel or
                    // ThinkingMapStyleDto arguments. Any other result, null included, makes it
                    // return without changing styles.
                    StyleApplyCommand.Execute(style);
                }
                MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent, new LightMessageArgs { Message = "重置风格成功" }, new MessageEventArgs());
            }

        }

        /// <summary>
        /// 保存当前主题风格
        /// </summary>
        /// <param name="obj">The object.</param>
        private void SaveStyleCommandExecute(object obj)
        {
            // With nothing selected, selectedItem is null and the save does nothing.
            OrgTeamViewModel selectedItem = DiagramSource.SelectedItems.FirstOrDefault();
            // The line style comes from a link leaving the selected node that already has a
            // LineStyle entry.
            Link selectedLineItem = DiagramSource.InternalLinks.FirstOrDefault(T => T.Source == selectedItem && T.Styles.ContainsKey("LineStyle"));

            if (selectedItem != null)
            {
                try
                {
                    ObservableDictionary<string, object> lineStyles = null;
                    //转移旧思维导图的连接线属性
                    if (selectedLineItem != null)
                    {
                        // The link's live Styles dictionary is passed on as it is, without
                        // copying.
                        lineStyles = selectedLineItem.Styles;
                    }
                    else
                    {
                        //获取风格面板的节点线条属性原始数据
                        var lineStyle = ThinkingMapStyleCache.Instance.GetDiagramDefaultStyle(DiagramSource.DiagramId, StyleDataEnum);
                        var styleData = StyleRuleManager.Instance.GetStyleData(lineStyle);
                        foreach (var item in styleData.StyleNodes)
                        {
                            if (selectedItem.Level == item.Level)
                            {
                                // Entries are copied into a new dictionary, so the saved style
                                // does not hold the cached style data's own LinkStyles collection.
                                lineStyles = new ObservableDictionary<string, object>();
                                foreach (var k in item.LinkStyles)
                                {
                                    lineStyles.Add(k);
                                }
                                break;
                            }
                        }
                    }
                    if (lineStyles == null)
                    {
                        // If no level matched, or the default style had no matching style node, a
                        // new LineStyles is used.
                        lineStyles = new ObservableDictionary<string, object> { { "LineStyle", new LineStyles() } };
                    }

                    // The same node styles and line styles are registered for each of the five
                    // levels, so the saved style looks the same at every level. Key 4 has no
                    // entry.
                    var oldValues = new Dictionary<int, ObjectStyleModel>
                    {
                        { 0, GetObjectStyleModel(selectedItem.Styles, lineStyles, NodeLevelEnum.Root) },
                        { 1, GetObjectStyleModel(selectedItem.Styles, lineStyles, NodeLevelEnum.First) },
                        { 2, GetObjectStyleModel(selectedItem.Styles, lineStyles, NodeLevelEnum.Normal) },
                        { 3, GetObjectStyleModel(selectedItem.Styles, lineStyles, NodeLevelEnum.Freedom) },
                        { 5, GetObjectStyleModel(selectedItem.Styles, lineStyles, NodeLevelEnum.Outline) }
                    };

                    // CreateStyleData builds the style from the per-level models and the selected
                    // node, and AddStyle puts it in the style cache.
                    var dto = StyleRuleManager.Instance.CreateStyleData(oldValues, selectedItem);
                    ThinkingMapStyleCache.Instance.AddStyle(dto);
                    MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent, new LightMessageArgs { Message = "保存风格成功", MessageImage = MessageImages.成功 }, new MessageEventArgs());
                    // 收集打点信息
                    MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs
                    {
                        Argument = new HCommandTracking { ModuleType = "目标愿景", EventOpera = "风格", OperaType = "保存风格" }
                    });
                }
                catch (Exception e)
                {
                    // The application's own exception type shows its own message; any other
                    // failure shows a generic save-failed text.
                    if (e is MiverioException)
                    {
                        ExceptionHelper.Show(e, e.Message);
                    }
                    else
                    {
                        ExceptionHelper.Show(e, "保存风格失败");
                    }

                    // Every failure is also logged after the message is shown.
                    ExceptionHelper.CatchAndLog(e);
                }
            }
        }

        /// <summary>
        /// Both dictionaries are passed by reference, so the model refers to the live style
        /// collections.
        /// </summary>
        private ObjectStyleModel GetObjectStyleModel(ObservableDictionary<string, object> nodeStyles, ObservableDictionary<string, object> lineStyles, NodeLevelEnum levelEnum) =>
            new ObjectStyleModel
            {
                nodeStyles = nodeStyles,
                lineStyles = lineStyles,
                levelEnum = levelEnum
            };

        /// <summary>
        /// 布局改变命令
        /// </summary>
        /// <param name="obj">The object.</param>
        private void LayoutChangeCommandExecute(object obj)
        {
            // Arguments that are not TreeLayoutSettingsModel are ignored.
            if (obj is TreeLayoutSettingsModel item)
            {

                // The current layout type is captured before the change so that undo can restore
                // it.
                var oldValue = CurrentTreeLayoutType;
                var newValue = item.type;
                using (var undo = GetUndoRedoService.BeginTransaction(""))
                {

                    var command = new UndoableDelegateCommand(DiagramLayout, redo =>
                    {
                        CurrentTreeLayoutType = newValue;
                        if (DiagramStyleSource != null)
                        {
                            // IsUndoSetting is true only while the panel's selected layout is set
                            // from undo or redo.
                            DiagramStyleSource.IsUndoSetting = true;
                            // First throws InvalidOperationException if LayoutTransforms has no
                            // entry with the requested type.
                            DiagramStyleSource.LayoutTransformSelected = DiagramStyleSource.LayoutTransforms.First(t => t.type == newValue);
                            DiagramStyleSource.IsUndoSetting = false;
                        }
                    }, undo =>
                    {
                        CurrentTreeLayoutType = oldValue;
                        if (DiagramStyleSource != null)
                        {
                            DiagramStyleSource.IsUndoSetting = true;
                            DiagramStyleSource.LayoutTransformSelected = DiagramStyleSource.LayoutTransforms.First(t => t.type == oldValue);
                            DiagramStyleSource.IsUndoSetting = false;
                        }
                    });
                    GetUndoRedoService.ExecuteCommand(command);

                    //实现动画
                    this.FocusOneNode(((System.Windows.Controls.ContentControl)DiagramSource.Diagram.SubjectShape).Content as OrgTeamViewModel);
                }
            }
        }
        #endregion
    }
}
