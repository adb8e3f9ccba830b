/*
 * Keeps the organisation diagram in step with schedule changes from elsewhere, and handles
 * dragging, dropping and moving nodes. It also builds and lays out the node tree, adds child and
 * sibling nodes, and sets selection focus. Structural edits run inside undo/redo transactions, and
 * every executed action reaches UndoRedoService_ActionExecuted. That handler marks the view model
 * changed and queues an automatic layout built from the settings chosen through
 * CurrentTreeLayoutType. Drag-over places a virtual preview node, drop reads that node's parent
 * and sort position, and drop then clears the preview. Dispose detaches the message-bus and undo
 * handlers before the diagram source is disposed.
 */
using Miverio.IA.Client.Common;
using RelationshipDepict.ReadOnly;
using RelationshipDepict.Dto;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core;
using Telerik.Windows.Diagrams.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DragEventArgs = System.Windows.DragEventArgs;
using Telerik.Windows.Controls.Diagrams.Extensions;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using EvroNix.Schedules.ReadOnly;
using EvroNix.Controls;
using EvroNix.DataSynchronization;
using EvroNix.Web.Contract;
using EvroNix.Windows;
using System.Windows.Threading;
using EvroNix.AttachFileManage;
using System.Diagnostics.CodeAnalysis;
using Miverio.IA.WebApiClient;

namespace RelationshipDepict.ReadOnly
{
    public partial class R_OrgDiagramViewModel : HViewModelBase
    {
        /// <summary>
        /// 本地事项变化触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void LocalScheduleChanged(object sender, MessageEventArgs args)
        {
            // Any exception while applying the change list is logged and swallowed, so one bad
            // message cannot break the event bus caller.
            try
            {
                //事件对象必须是List<Scheduleinfo>
                if (!(args.Argument is List<ScheduleDto> changeScheduleList))
                {
                    return;
                }

                // Both flags gather results over the whole list, so the relayout and the conflict
                // message happen at most once per message rather than once per schedule.
                var ListIsConflict = false;
                var ListShowScheduleChanged = false;
                foreach (var schedule in changeScheduleList)
                {
                    // A diagram item matches either by node id or by cloud schedule id. An empty
                    // cloud id is excluded so that two unsynced schedules never match each other.
                    var txt = DiagramSource.InternalItems
                        .FirstOrDefault(a => (a.Content as TextInfoModel)?.Id == schedule.NodeId ||
                            (!string.IsNullOrEmpty((a.Content as TextInfoModel)?.CloudScheduleId)
                            && (a.Content as TextInfoModel)?.CloudScheduleId == schedule.CloudScheduleId))
                        ?.Content as TextInfoModel;

                    // Schedules whose node is not on this diagram are ignored.
                    if (txt == null)
                    {
                        continue;
                    }

                    // The same modifier, who is the current user, with a node copy at least as
                    // new, means the incoming data only echoes this user's own edit. In that case
                    // no schedule update or relayout is done.
                    if (schedule.Modifier == txt.ModifierId)
                    {
                        //从云端过来的需要处理
                        if (schedule.Modifier == SystemContext.User?.UserID
                            && (txt.LocalModifyTime >= schedule.LocalModifyTime))
                        {
                            // While online the echo only completes the sync: it adopts the cloud
                            // id, clears the offline flag and fills a missing operator from the
                            // schedule creator. Offline, the item is skipped untouched.
                            if (!NetWorkDetection.IsNetDisconnected)
                            {
                                txt.CloudScheduleId = schedule.CloudScheduleId;
                                txt.IsOfflineOperation = false;
                                if (txt.Operator == null)
                                {
                                    txt.Operator = SynchManage.Instance.FindBySyncId(schedule.Creator);
                                }
                            }
                            continue;
                        }

                    }
                    // Every schedule that reaches here changes the node's content, so a relayout
                    // is requested after the loop.
                    ListShowScheduleChanged = true;
                    // The conflict check runs before the update, while the node still shows its
                    // offline state and its old schedule.
                    if (HandleScheduleConflict(txt, schedule))
                    {
                        ListIsConflict = true;
                    }

                    if (schedule.IsDeleted)
                    {
                        txt.RemoveSchedule();
                    }
                    else
                    {
                        txt.UpdateSchedule(schedule);
                    }
                }

                if (ListShowScheduleChanged)
                {
                    // Layout is queued at ApplicationIdle so that it runs after all schedule
                    // updates and pending UI work on the dispatcher have been processed.
                    DiagramSource.Diagram?.Dispatcher?.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                        {
                            DiagramSource?.Diagram?.SetLayout(CurrentLayoutSettings);
                        }));
                }

                if (ListIsConflict)
                {
                   // The message box is marshalled to the UI thread, because this handler may be
                   // raised from a synchronisation thread.
                   ViewModelBase.InvokeOnUIThread(() =>
                    {
                        VTAMessageBox.ShowInfo("事项离线同步时已被更新，请检查有感叹号的事项任务！");
                    });
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }

        /// <summary>
        /// Returns true and flags the node when, while online, a node that still carries a schedule
        /// edited offline receives a change from another user. Online, the offline flag is cleared
        /// whether or not there is a conflict. Offline, nothing changes and the result is false.
        /// </summary>
        private bool HandleScheduleConflict(TextInfoModel txt, ScheduleDto schedule)
        {
            var isConflict = false;

            if (!NetWorkDetection.IsNetDisconnected)
            {
                if (txt.HasSchedule && txt.IsOfflineOperation)
                {
                    if (schedule.Modifier != SystemContext.User?.UserID)
                    {
                        txt.IsConflict = true;
                        isConflict = true;
                    }
                }
                txt.IsOfflineOperation = false;
            }

            return isConflict;
        }

        /// <summary>
        /// Drops sub-second precision by formatting to "yyyy-MM-dd HH:mm:ss" and parsing back. For
        /// example, 10:15:30.789 becomes 10:15:30.
        /// </summary>
        private DateTime GetToSecDateTime(DateTime originDt)
        {
            return DateTime.Parse(originDt.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        protected override void Dispose(bool disposing)
        {
            // Each message-bus subscription is removed so that the bus no longer calls back into
            // this disposed view model.
            MessageEventBus.Instance.UnSubscribe(MessageTokens.StyleDefaultFreshEvent, StyleDefaultFresh);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.ReleaseComplete, RefreshTabName);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.DeleteSnycUser, RefreshNodeUsers);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.AddQuoteComplete, AddQuoteCompleteHanlder);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.LocalScheduleChanged, LocalScheduleChanged);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.DeleteAttachFileEvent, DeleteAttachFileEvent);
            // The undo handler is detached and its history cleared before DiagramSource is
            // disposed. This stops disposal-time changes from raising ActionExecuted, which would
            // mark the model changed and queue a layout.
            if (DiagramSource.UndoRedoService != null)
            {
                DiagramSource.UndoRedoService.ActionExecuted -= UndoRedoService_ActionExecuted;
                DiagramSource.UndoRedoService.Clear();
                DiagramSource.UndoRedoService = null;
            }
            chartDto = null;
            DiagramSource.Diagram?.ClearProperty();            
            DiagramSource?.Dispose();
            JsonConverters.Clear();
            ContextMenuList.Clear();
            DiagramSelectionChanged -= DiagramSelectionChangedHandle;
            // Base disposal runs last, after this part's own resources are released.
            base.Dispose(disposing);
        }

        /// <summary>
        /// 拖动的执行命令
        /// </summary>
        /// <param name="obj"></param>
        private void DragOverCommandExecute(object obj)
        {
            // Only drags carrying the node format produce a preview. Other payloads such as
            // partners, icons or cards target a node under the cursor instead.
            if (!(obj is DragEventArgs args) || DiagramSource.Diagram == null) { return; }

            DragFormat? format = DropData.GetData(args.Data)?.Format;
            if (format != DragFormat.节点) { return; }

            // The cursor position is converted into diagram coordinates, so pan and zoom do not
            // shift the preview slot.
            Point transformPoint = DiagramSource.Diagram.GetTransformedPointFrom(args.GetPosition(DiagramSource.Diagram));
            VirtualShapePositionInfo virtualPosition = DiagramSource.GetVirtualPosition(transformPoint);
            OrgTeamViewModel singleDragNode = DiagramSource.SelectedItems.FirstOrDefault().ParentNode;
            // Dropping a node back under its current parent when that parent has a single child
            // would change nothing, so the existing preview is left as it is.
            if (virtualPosition != null && virtualPosition.parentNode == singleDragNode && singleDragNode.ChildCount == 1)
            {
                return;
            }

            // Adding and removing the preview node is kept out of the undo history, so dragging
            // around creates no undoable steps.
            using (GetUndoRedoService.Ignore())
            {
                if (virtualPosition != null)
                {
                    DiagramSource.AddVirtualNode(virtualPosition);
                }

                if (virtualPosition == null)
                {
                    DiagramSource.RemoveVirtualNode();
                }
            }
        }

        /// <summary>
        /// 节点移动
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="source"></param>
        /// <param name="insertIndex"></param>
        private void MoveNode(OrgTeamViewModel parent, List<OrgTeamViewModel> source, int insertIndex = int.MinValue)
        {
            // Refuses to move a node under itself.
            if (source.Contains(parent)) { return; }

            using (GetUndoRedoService.BeginTransaction(""))
            {
                // Only the topmost nodes of the selection are moved. Descendants travel with their
                // roots.
                List<OrgTeamViewModel> roots = DiagramSource.GetListNodeToTreeRoot(source);
                foreach (var item in roots)
                {
                    // If the new parent lies inside a moved subtree, the move would create a
                    // cycle. The whole operation is abandoned.
                    if (DiagramSource.GetFullTreeNodes(item).Contains(parent))
                    {
                        return;
                    }
                }

                // The original parents are captured before any change, so that undo can reattach
                // each root where it was.
                Dictionary<OrgTeamViewModel, OrgTeamViewModel> parentDic = roots.ToDictionary(K => K, V => V.ParentNode);
                // Every link ending at a moved root is replaced by a new link from the new parent.
                // The int.MinValue sentinel means no insert position was given, so no index or
                // sort is applied.
                List<Link> links = DiagramSource.InternalLinks.Where(T => roots.Contains(T.Target)).ToList();
                DiagramSource.DeleteLinks(links.ToArray());
                foreach (var item in links)
                {
                    ManualRelationLink link = new ManualRelationLink();
                    Link viwmodle = DiagramSource.AddLinkItem(link, parent, item.Target);
                    if (insertIndex != int.MinValue)
                    {
                        viwmodle.Index = insertIndex;
                    }
                }
                if (insertIndex != int.MinValue)
                {
                    // LinkSort reorders the links after an explicit index is set, so the moved
                    // nodes appear at that slot among their siblings.
                    DiagramSource.LinkSort();
                }

                // The parent's expansion state is captured so that undo can restore it. Redo
                // always expands the parent to show the moved nodes.
                bool isexp = parent.IsExpanded;

                UndoableDelegateCommand pasteCommand = new UndoableDelegateCommand(ChangeNode, redo =>
                    {
                        foreach (var item in roots)
                        {
                            NodeLevelEnum old = item.Level;
                            // Re-parenting can change a node's level. Default styling is reapplied
                            // only when the level actually changes, in both redo and undo.
                            item.SetParentNode(parent);
                            if (old != item.Level)
                            {
                                StyleRuleManager.Instance.SetDefaultNodeStyle(item, DiagramSource.DiagramId);
                            }
                        }
                        parent.IsExpanded = true;
                    }, undo =>
                    {
                        foreach (var item in roots)
                        {
                            NodeLevelEnum old = item.Level;
                            item.SetParentNode(parentDic[item]);
                            if (old != item.Level)
                            {
                                StyleRuleManager.Instance.SetDefaultNodeStyle(item, DiagramSource.DiagramId);
                            }
                        }
                        parent.IsExpanded = isexp;
                    });

                // Running the command through the undo service makes the relinking and
                // re-parenting one undoable step within the surrounding transaction.
                DiagramSource.UndoRedoService.ExecuteCommand(pasteCommand);
            }
        }

        /// <summary>
        /// 拖拽到节点
        /// </summary>
        /// <param name="target"></param>
        /// <param name="source"></param>
        /// <param name="dragFormat"></param>
        private void DorpToShape(OrgTeamViewModel target, object source, DragFormat dragFormat)
        {
            if (target == null)
            {
                return;
            }

            // For node drags the target shape is not used for the position. The new parent and
            // sort index come from the virtual preview node, and without a preview nothing moves.
            // Outline targets are excluded from node moves.
            if (source is List<OrgTeamViewModel> selectedNodes && !(target is OutlineViewModel))
            {
                VirtualModelNode vmode = DiagramSource.GetVirtualNode();
                if (vmode == null)
                {
                    return;
                }
                MoveNode(vmode.ParentNode, selectedNodes, vmode.Sort);
            }
            else if (source is ParnerModel use)
            {
                if (target.Content is TextInfoModel txt)
                {
                    // The dragged partner is attached to the target's text node at once. The
                    // server-side partner registration then runs on a thread-pool thread, so
                    // network calls do not block the drop.
                    AddSyncUser(txt, use.SyncUser, false);
                }
                Task.Run(() =>
                {
                    AddParner(use);
                });
            }
            else if (source is IconModel ico)
            {
                AddIcon(ico, target);
            }
            else if (source is R_CardWidget card)
            {
                AddCard(card, target);
            }

            // The target is selected after any drop that passes the null check, including payloads
            // that match none of the branches.
            FocusOneNode(target);
        }

        /// <summary>
        /// Registers each partner as a collaborator on the master diagram. This runs off the UI
        /// thread when called from a drop.
        /// </summary>
        private void AddParner(params ParnerModel[] parners)
        {
            try
            {
                if (parners == null)
                {
                    return;
                }

                // The first partner added to an unbound diagram binds it to the current user. The
                // diagram is then saved on the UI thread, and this thread waits for the save to
                // finish.
                if (string.IsNullOrEmpty(chartDto.BindUser))
                {
                    chartDto.BindUser = SystemContext.User.UserID;
                    MessageEventBus.Instance.Publish(MessageTokens.AddSynergyRoleComplete, null, new MessageEventArgs() { Argument = MasterId, Source = MasterId });
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        Save(true).Wait();
                    });
                }

                // While offline no roles are registered and no success messages are published.
                if (!NetWorkDetection.IsNetDisconnected)
                {
                    var dtos = ThinkingMapServiceProxy.Instance.GetSynergyRole(MasterId);
                    foreach (var item in parners)
                    {
                        // A partner is processed only if the server has no non-owner role for them
                        // yet. Owner-role partners are also skipped when a role above Owner
                        // already exists. Both paths request the Editer role.
                        if (dtos.FirstOrDefault(t => t.SynergyUserId == item.SyncUser.SyncId && t.Role != (int)(TargetAuthorityEnum.Owner)) == null)
                        {
                            SynergyRoleDto authortityAddDto = null;
                            if (item.Role == (int)TargetAuthorityEnum.Owner)
                            {
                                var synergyRoleDto1 = dtos.FirstOrDefault(t => t.SynergyUserId == item.SyncUser.SyncId && t.Role > (int)TargetAuthorityEnum.Owner);
                                if ( synergyRoleDto1 != null)
                                {
                                    continue;
                                }

                                authortityAddDto = new SynergyRoleDto()
                                {
                                    CreateTime = DateTime.Now,
                                    CreatorId = SystemContext.User.UserID,
                                    Id = Guid.NewGuid().ToString(),
                                    MasterDiagramId = MasterId,
                                    SynergyUserId = item.SyncUser.SyncId,
                                    Role = (int)TargetAuthorityEnum.Editer
                                };
                            }
                            else
                            {
                                authortityAddDto = new SynergyRoleDto()
                                {
                                    CreateTime = DateTime.Now,
                                    CreatorId = SystemContext.User.UserID,
                                    Id = Guid.NewGuid().ToString(),
                                    MasterDiagramId = MasterId,
                                    SynergyUserId = item.SyncUser.SyncId,
                                    Role = (int)TargetAuthorityEnum.Editer
                                };
                            }

                            // IsChanged is set before the authority call, so the diagram counts as
                            // changed even if the call then fails.
                            IsChanged = true;
                            try
                            {
                                AuthorityAddResultDto result = SynchManage.Instance.AuthortityAdd(MasterId, item.SyncUser.SyncId, (TargetAuthorityEnum)authortityAddDto.Role) as AuthorityAddResultDto;
                                // A rejected or failed authority request ends the whole method.
                                // Later partners are not processed, and no success notification is
                                // published.
                                if (!result.IsSuccess)
                                {
                                    VTAMessageBox.ShowInfo(result.Msg, DialogInfoTypes.Warn);
                                    return;
                                }
                            }
                            catch (Exception ex)
                            {
                                ExceptionHelper.Show(ex, string.IsNullOrWhiteSpace(ex.Message) ? null : "新增参与人失败！");
                                return;
                            }

                            // The role record is stored only after the authority request succeeds.
                            ThinkingMapServiceProxy.Instance.AddSynergyRole(authortityAddDto);
                        }   
                    }
                    // Success and refresh notifications are published once after the loop, even
                    // when every partner was skipped.
                    MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent, new LightMessageArgs() { Message = "协作伙伴添加成功", MessageImage = MessageImages.IconOK }, new MessageEventArgs());
                    MessageEventBus.Instance.Publish(MessageTokens.AddSynergyRoleComplete, null, new MessageEventArgs(){Argument = MasterId});
                    MessageEventBus.Instance.Publish(MessageTokens.RefreshSnerypData, null, new MessageEventArgs(){Argument = MasterId});
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex);
            }
        }

        /// <summary>
        /// 添加图标到具体节点
        /// </summary>
        /// <param name="parent"></param>
        private void AddIcon(IconModel icon, object parent)
        {
            // Icons are applied only to nodes with text content. The single node is wrapped in a
            // list to reuse the multi-node routine.
            if (parent is OrgTeamViewModel model)
            {
                if (model.Content is TextInfoModel txt)
                {
                    List<OrgTeamViewModel> nodes = new List<OrgTeamViewModel>() { model };
                    AddIconToNodes(icon, nodes);
                }
            }
        }

        /// <summary>
        /// 添加立场到具体节点
        /// </summary>
        /// <param name="tv"></param>
        /// <param name="parentObject"></param>
        private void AddCard(R_CardWidget tv, object parentObject)
        {
            // Unlike AddIcon, no content type is checked here.
            if (parentObject is OrgTeamViewModel model)
            {
                var nodes = new List<OrgTeamViewModel>() { model };
                AddCardToNodes(tv, nodes);
            }
        }

        /// <summary>
        /// 拖动放下的执行命令
        /// </summary>
        /// <param name="obj"></param>
        private void DropCommandExecute(object obj)
        {
            if (obj is DragEventArgs args)
            {
                object objectToMove = DropData.GetValue(args.Data);
                DragFormat? format = DropData.GetData(args.Data)?.Format;
                // An unrecognised payload still falls through as the unknown format, so the
                // branches below can run without a null check.
                if (format == null)
                {
                    format = DragFormat.未知;
                }

                Point targetPoint = args.GetPosition(DiagramSource.Diagram);
                NodeShapeBase shape = DiagramSource.Diagram.GetHitTestShape(targetPoint) as NodeShapeBase;
                // A node drop onto empty space lands on the virtual preview node left by
                // drag-over. A drop onto a shape uses that shape's view model as the target.
                if (shape == null && DiagramSource.GetVirtualNode() != null && format == DragFormat.节点)
                {
                    // The transaction groups the move, re-linking and refocus into one undo step.
                    using (var undoGroup = GetUndoRedoService.BeginTransaction(""))
                    {
                        DorpToShape(DiagramSource.GetVirtualNode(), objectToMove, format.Value);
                    }
                }
                else if (shape != null)
                {
                    if (shape.Content is OrgTeamViewModel target)
                    {
                        using (var undoGroup = GetUndoRedoService.BeginTransaction(""))
                        {
                            DorpToShape(target, objectToMove, format.Value);
                        }
                    }
                }
                // The preview node is removed after every drop, whether or not anything was
                // applied.
                DiagramSource.RemoveVirtualNode();
            }
        }

        /// <summary>
        /// 拖动进入的执行的命令
        /// </summary>
        /// <param name="obj"></param>
        private void DragEnterCommandExecute(object obj)
        {
            if (obj is DragEventArgs args)
            {
                DragFormat? format = DropData.GetData(args.Data)?.Format;
                // Drops are accepted only for payloads that DropData recognises.
                DiagramSource.Diagram.AllowDrop = format != null;
            }
        }

        /// <summary>
        /// 根据布局类型获取当前布局设置
        /// </summary>
        /// <param name="layoutType"></param>
        /// <returns></returns>
        public static TreeLayoutSettings GetLayoutSettingByLayoutType(TreeLayoutType layoutType)
        {
            // Horizontal layouts separate nodes by 28 horizontally and 8 vertically. Vertical
            // layouts use 10 and 28, giving more room along the direction in which the tree grows.
            // Unlisted layout types yield null.
            switch (layoutType)
            {
                case TreeLayoutType.LeftRight: return new TreeLayoutSettings()
                { HorizontalSeparation = 28, VerticalSeparation = 8, UnderneathVerticalTopOffset = 6, UnderneathHorizontalOffset = 6, UnderneathVerticalSeparation = 6, VerticalDistance = 0, TotalMargin = new Size(500, 350), TreeLayoutType = TreeLayoutType.LeftRight };
                case TreeLayoutType.RightLeft: return new TreeLayoutSettings()
                { HorizontalSeparation = 28, VerticalSeparation = 8, UnderneathVerticalTopOffset = 6, UnderneathHorizontalOffset = 6, UnderneathVerticalSeparation = 6, VerticalDistance = 0, TotalMargin = new Size(500, 350), TreeLayoutType = TreeLayoutType.RightLeft };
                case TreeLayoutType.TopDown: return new TreeLayoutSettings()
                { HorizontalSeparation = 10, VerticalSeparation = 28, UnderneathVerticalTopOffset = 6, UnderneathHorizontalOffset = 6, UnderneathVerticalSeparation = 6, VerticalDistance = 0, TotalMargin = new Size(500, 350), TreeLayoutType = TreeLayoutType.TopDown };
                case TreeLayoutType.DownTop: return new TreeLayoutSettings()
                { HorizontalSeparation = 10, VerticalSeparation = 28, UnderneathVerticalTopOffset = 6, UnderneathHorizontalOffset = 6, UnderneathVerticalSeparation = 6, VerticalDistance = 0, TotalMargin = new Size(500, 350), TreeLayoutType = TreeLayoutType.DownTop };
                default: return null;
            }
        }

        /// <summary>
        /// 布局设置
        /// </summary>
        /// <param name="layoutType"></param>
        private void LayoutSet(TreeLayoutType layoutType)
        {
            // The diagram's layout type and the cached settings used by AutoLayout are updated
            // together, so that they stay consistent.
            TreeLayoutSettings settings = GetLayoutSettingByLayoutType(layoutType);
            DiagramSource.LayoutType = layoutType;
            currentLayoutSetting = settings;
        }

        /// <summary>
        /// 当前布局设置
        /// </summary>
        public TreeLayoutSettings CurrentLayoutSettings => currentLayoutSetting;

        /// <summary>
        /// 当前布局类型
        /// </summary>
        public TreeLayoutType CurrentTreeLayoutType
        {
            // Setting this property rebuilds the layout settings before the change notification is
            // raised. CurrentLayoutSettings raises no notification of its own.
            get { return currentTreeLayoutType; }
            set
            {
                currentTreeLayoutType = value;
                LayoutSet(currentTreeLayoutType);
                OnPropertyChanged(nameof(CurrentTreeLayoutType));
            }
        }
        /// <summary>
        /// 自动布局
        /// </summary>
        internal void AutoLayout()
        {
            if (DiagramSource.Diagram == null) { return; }

            // Layout is queued at Background priority, so it runs after pending higher-priority
            // dispatcher work such as bindings and rendering. The callback re-checks for null
            // because the diagram may be gone by the time it runs.
            DiagramSource.Diagram?.Dispatcher?.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                DiagramSource?.Diagram?.SetLayout(CurrentLayoutSettings);
            }));
        }

        /// <summary>
        /// Runs after every executed undoable action. It marks the model changed, tells the tab,
        /// relayouts and returns keyboard focus to the diagram so shortcuts keep working.
        /// </summary>
        private void UndoRedoService_ActionExecuted(object sender, CommandEventArgs e)
        {
            IsChanged = true;

            //通知画布Tab样式变更
            if (ChangedEvent != null)
            {
                ChangedEvent(true, Id);
            }

            AutoLayout();
            Keyboard.Focus(DiagramSource.Diagram);
        }

        /// <summary>
        /// 是否是父节点
        /// </summary>
        /// <param name="parentId">父节点ID</param>
        /// <param name="child">子节点</param>
        /// <returns></returns>
        public bool IsParent(string parentId, OrgTeamViewModel child)
        {
            if (string.IsNullOrEmpty(parentId)) { return false; }
            if (child == null) { return false; }
            if (child.Id == parentId) { return true; }
            if (child.ParentNode == null) { return false; }
            if (child.ParentNode.Id == parentId) { return true; }
            return IsParent(parentId, child.ParentNode);
        }

        /// <summary>
        /// 计算节点个数
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="parentNodeId"></param>
        /// <returns></returns>
        public int CalculateNodeCount(List<NodeModel> nodes, string parentNodeId)
        {
            int result = 0;
            if (nodes == null) { return result; }
            List<NodeModel> child = new List<NodeModel>();

            if (string.IsNullOrEmpty(parentNodeId))
            {
                child = nodes.Where(t => string.IsNullOrEmpty(t.ParentNodeId)).ToList();
            }
            else
            {
                child = nodes.Where(t => t.ParentNodeId == parentNodeId).ToList();
            }

            child.AsParallel().ForEach(t =>
            {
                result++;
                if (t.IsExpanded)
                {
                    result += CalculateNodeCount(nodes, t.Id);
                }
            });
            return result;
        }
        /// <summary>
        /// 加载子节点
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="nodeModels"></param>
        public void InitChildNode(OrgTeamViewModel parentNode, List<NodeModel> nodeModels)
        {
            List<NodeModel> child = new List<NodeModel>();
            if (parentNode == null)
            {
                child = nodeModels.Where(t => string.IsNullOrEmpty(t.ParentNodeId)).ToList();
            }
            else
            {
                child = nodeModels.Where(t => t.ParentNodeId == parentNode.Id).ToList();
            }

            if (child != null)
            {
                foreach (var item in child)
                {
                    OrgTeamViewModel node = DiagramSource.AddNodeItem(parentNode, item, false);
                    if (item.DisplayItemSource != null && item.DisplayItemSource.Count > 0)
                    {
                        foreach (var it in item.DisplayItemSource)
                        {
                            // Saved checked state and sort order are copied only onto display
                            // items that already exist in the node's styles. Saved keys that have
                            // no matching style are ignored.
                            if (node.Styles.ContainsKey(it.Key))
                            {
                                if (node.Styles[it.Key] is CustomDisplayItem temp)
                                {
                                    temp.IsChecked = it.IsChecked;
                                    temp.Sort = it.Sort;
                                }
                            }

                        }
                    }

                    // ChildCount is computed after the recursive call, so the node's children are
                    // already loaded.
                    InitChildNode(node, nodeModels);

                    node.ChildCount = node.CalculateChildCount();
                }
            }
        }

        /// <summary>
        /// 添加同级节点
        /// </summary>
        /// <param name="currentNode"></param>
        public void AddSameNode(OrgTeamViewModel currentNode)
        {
            if (currentNode == null || currentNode.ParentNode == null) { return; }
            if (currentNode.CanAddSameLevel && currentNode.ParentNode.CanAddChildLevel)
            {
                if (currentNode.Content is ISysBaseModelSerialize)
                {
                    AddChildNode(currentNode.ParentNode);
                }
            }
        }

        /// <summary>
        /// 添加子节点
        /// </summary>
        /// <param name="currentNode"></param>
        public void AddChildNode(OrgTeamViewModel currentNode)
        {
            if (currentNode == null)
            {
                return;
            }

            if (currentNode.CanAddChildLevel)
            {
                if (currentNode.Content is ISysBaseModelSerialize temp)
                {
                    // The new model gets a fresh GUID id, so it never reuses the template's id.
                    ISysBaseModelSerialize nodemode = temp.CreateModel();
                    nodemode.Id = Guid.NewGuid().ToString();
                    // Node creation, linking, expansion and focus form one transaction, so a
                    // single undo removes all of them.
                    using (GetUndoRedoService.BeginTransaction(""))
                    {

                        OrgTeamViewModel newNode = DiagramSource.AddNodeItem(currentNode, nodemode);
                        ManualRelationLink link = new ManualRelationLink();
                        DiagramSource.AddLinkItem(link, currentNode, newNode);

                        bool isExp = currentNode.IsExpanded;

                        UndoableDelegateCommand pasteCommand = new UndoableDelegateCommand(AddNode, _ =>
                                {
                                    // Expansion is changed only if the node was collapsed. Undo
                                    // then collapses it again, leaving an already expanded parent
                                    // untouched.
                                    if (!isExp)
                                        currentNode.IsExpanded = true;
                                }, _ =>
                                {
                                    if (!isExp)
                                        currentNode.IsExpanded = false;
                                });
                        GetUndoRedoService.ExecuteCommand(pasteCommand);
                        FocusOneNode(newNode);
                    }
                }
            }
        }

        /// <summary>
        /// 聚焦某一节点
        /// </summary>
        /// <param name="node"></param>
        private void FocusOneNode(OrgTeamViewModel node, List<OrgTeamViewModel> oldSelected = null)
        {
            using (GetUndoRedoService.BeginTransaction(""))
            {
                if (oldSelected == null)
                {
                    oldSelected = DiagramSource.SelectedItems.ToList();
                }

                UndoableDelegateCommand pasteCommand = new UndoableDelegateCommand(UpdateItem, redo =>
                    {
                        DiagramSource.Diagram.DeselectAll();
                        node.IsSelected = true;
                    }, undo =>
                    {
                        DiagramSource.Diagram.DeselectAll();
                        oldSelected.ForEach(T => T.IsSelected = true);
                    });

                GetUndoRedoService.ExecuteCommand(pasteCommand);
            }
        }
       
        /// <summary>
        /// Raises a change notification on every set, even when the value is unchanged.
        /// </summary>
        public Font FontSource
        {
            get { return _FontSource; }
            set
            {
                _FontSource = value;
                OnPropertyChanged("FontSource");
            }
        }


        public Appearance AppearanceSource
        {
            get { return _AppearanceSource; }
            set
            {
                _AppearanceSource = value;
                OnPropertyChanged("AppearanceSource");
            }
        }

    }
}
