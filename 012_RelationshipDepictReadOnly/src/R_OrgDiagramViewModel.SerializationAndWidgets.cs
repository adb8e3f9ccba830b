/*
 * Partial view-model code that turns diagram state to and from JSON and binds the time,
 * participant and icon widgets shown on diagram nodes. Serialization goes through the
 * JsonConverters list, which InitSerialize fills; Deserialize stores the result in Info, and
 * SetDiagramSourceInfo then copies it onto DiagramSource. InitWidgets creates the ICommand
 * instances the view binds to. Each edit handler reads the node's TextInfoModel, snapshots the
 * fields it will change, and wraps the change in an UndoableDelegateCommand run through
 * GetUndoRedoService. When the node has a schedule, both redo and undo call PushScheduleChanged so
 * schedule sync sees each change.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.IconResource;
using Miverio.IA.Client.Navigation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Diagrams.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Runtime.CompilerServices;
using EvroNix.Web.Contract;
using EvroNix.DataSynchronization;
using EvroNix.Schedules.ReadOnly;
using EvroNix.Schedules.ReadOnly.Controls;
using EvroNix.Schedules.ReadOnly.Model;

namespace RelationshipDepict.ReadOnly
{
    public partial class R_OrgDiagramViewModel : HViewModelBase
    {
        /// <summary>
        /// 从反序列化
        /// </summary>
        /// <param name="json"></param>
        public void Deserialize(string json)
        {
          
            // The converter list is copied into an array for Json.NET, so InitSerialize must have
            // run first or the custom converters are absent. The result replaces Info outright,
            // and SetDiagramSourceInfo reads it afterwards.
            var converters = JsonConverters.ToList();
            Info = JsonConvert.DeserializeObject<DiagramInfo>(json, converters.ToArray());

        }

       




        /// <summary>
        /// 设置图初始化信息
        /// </summary>
        public void SetDiagramSourceInfo()
        {
            // Info must be non-null here, which in practice means Deserialize has already run.
            // Zoom, viewport, layout type and grid visibility are copied straight across from Info
            // onto DiagramSource.
            DiagramSource.Zoom = Info.Zoom;
            DiagramSource.Viewport = Info.Viewport;
            DiagramSource.LayoutType = Info.LayoutType;
            DiagramSource.IsBackgroundSurfaceVisible = Info.IsGridding;
            // When no HBackground was serialized, a StyleColorModel is built from the plain
            // Background value so DiagramSource always receives a background model.
            if (Info.HBackground == null)
            {
                DiagramSource.HBackground = new StyleColorModel(Info.Background);
            }
            else
                DiagramSource.HBackground = Info.HBackground;
            // Info.Viewport is read through .Value, so the viewport must hold a value when this
            // runs, or the Nullable access throws.
            Console.WriteLine($"W Zomm {Info.Zoom} Viewport {Info.Viewport.Value.Location} W{Info.Viewport.Value.Width} H{Info.Viewport.Value.Height}");

        }
        /// <summary>
        /// Uses the same converter list as Deserialize, so any type a registered converter handles
        /// is written in the form that converter expects on the way back in.
        /// </summary>
        private string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj, this.JsonConverters.ToArray());
        }
        /// <summary>
        /// Generic counterpart of the public Deserialize. It returns the object to the caller
        /// instead of assigning Info.
        /// </summary>
        private T Deserialize<T>(string json)
        {
            var converters = JsonConverters.ToList();
            return JsonConvert.DeserializeObject<T>(json, converters.ToArray());
        }
        private void InitSerialize()
        {
            // The list order is the order the converters are handed to Json.NET. Each call appends
            // the four converters again, so calling this twice leaves duplicate entries in
            // JsonConverters.
            JsonConverters.Add(this.jsonConverter);
            JsonConverters.Add(this.TextInfoModelConverter);
            JsonConverters.Add(ManualRelationLinkConverter);
            JsonConverters.Add(OutlineModelConverter);
        }

        /// <summary>
        /// 注册操作
        /// </summary>
        private static void RegisterOperater()
        {
            // Fills the static HUndoRedoService.AllowOperater collection with operation names. The
            // name passed to UndoableDelegateCommand below, such as UpdateItem, is one of these
            // entries. The last two entries are literal strings instead of members.
            HUndoRedoService.AllowOperater.Add(DiagramLayout);
            HUndoRedoService.AllowOperater.Add(MoveItems);
            HUndoRedoService.AllowOperater.Add(AddNode);
            HUndoRedoService.AllowOperater.Add(AddOutlineNode);
            HUndoRedoService.AllowOperater.Add(AddLink);
            HUndoRedoService.AllowOperater.Add(HideItems);
            HUndoRedoService.AllowOperater.Add(ShowItems);
            HUndoRedoService.AllowOperater.Add(DeleteItems);
            HUndoRedoService.AllowOperater.Add(TransactionScope);
            HUndoRedoService.AllowOperater.Add(DeleteObject);
            HUndoRedoService.AllowOperater.Add(UpdateLink);
            HUndoRedoService.AllowOperater.Add(PasteItems);
            HUndoRedoService.AllowOperater.Add(ExpandMembers);
            HUndoRedoService.AllowOperater.Add(UpdateLineStyle);
            HUndoRedoService.AllowOperater.Add(UpdateDisplayItem);
            HUndoRedoService.AllowOperater.Add(UpdateFonts);
            HUndoRedoService.AllowOperater.Add(UpdateAppearance);
            HUndoRedoService.AllowOperater.Add(UpdateLineStyles);
            HUndoRedoService.AllowOperater.Add(UpdateDiagramStyles);
            HUndoRedoService.AllowOperater.Add(UpdateItem);
            HUndoRedoService.AllowOperater.Add(ContainerCollapsed);
            HUndoRedoService.AllowOperater.Add(DeleteLink);
            HUndoRedoService.AllowOperater.Add(CreateOrUpdateTags);
            HUndoRedoService.AllowOperater.Add(ChangeNode);
            HUndoRedoService.AllowOperater.Add("Modify Connection");
            HUndoRedoService.AllowOperater.Add("Modify Connection Points");
        }
        #region Commands

        /// <summary>
        /// 获取撤销重做服务
        /// </summary>
        public HUndoRedoService GetUndoRedoService => DiagramSource?.UndoRedoService as HUndoRedoService;

        /// <summary>
        /// These command properties stay null until InitWidgets assigns them, so bindings made
        /// before that call see no command.
        /// </summary>
        public ICommand FlagIconCheckedCommand
        {
            get;
            set;
        }

        public ICommand RbtnClickCommand
        {
            get;
            set;
        }
        #region 时间
        public ICommand ScheduleDelSyncUserCommand
        {
            get;
            set;
        }
        public ICommand IconCheckedCommand
        {
            get;
            set;
        }
      
        public ICommand DeleteIconCommand
        {
            get;set;
        }
        public ICommand TimeDeleteCommand
        {
            get;
            set;
        }
        public ICommand TimeOkCommand
        {
            get;
            set;
        }
        public ICommand TimeCancelCommand
        {
            get;
            set;
        }
        #endregion
        /// <summary>
        /// 初始化控件
        /// </summary>
        private void InitWidgets()
        {
            // Must run before the view invokes any of these commands. Each handler receives the
            // raw CommandParameter and checks its type itself.
            RbtnClickCommand = new DelegateCommand(RbtnClickCommandExecute);
            #region 时间      
            ScheduleStateChangeCommand = new LimitCommand(ScheduleStateClickCommandExecute);
            ScheduleDelSyncUserCommand = new DelegateCommand(ScheduleDelSyncUserCommandExecute);           
            FlagIconCheckedCommand = new DelegateCommand(FlagIconCheckedCommandExecute);
            IconCheckedCommand = new DelegateCommand(IconCheckedCommandExecute);
            DeleteIconCommand = new DelegateCommand(DeleteIconCommandExecute);
            TimeDeleteCommand = new DelegateCommand(TimeDeleteCommandExecute);
            TimeOkCommand = new DelegateCommand(TimeOkCommandExecute);
            TimeCancelCommand = new DelegateCommand(TimeCancelCommandExecute);
            TemplateApplyCommand = new DelegateCommand(TemplateApplyCommandexecute);
            TemplateDeleteCommand = new DelegateCommand(TemplateDeleteCommandExecute);
            TemplateRenameCommand = new DelegateCommand(TemplateRenameCommandExecute);
            #endregion
        }

        private void TimeCancelCommandExecute(object obj)
        {
            
        }

        /// <summary>
        /// Expects an object[] of exactly two items, an OrgTeamViewModel then an HDateTimePicker.
        /// Any other shape is ignored silently. The checks below reject invalid ranges before
        /// anything is changed, so a rejected input leaves no undo entry.
        /// </summary>
        private void TimeOkCommandExecute(object obj)
        {
            if (obj is object[] para)
            {
                if (para.Length == 2)
                {
                    if (para[0] is OrgTeamViewModel node)
                    {
                        if (para[1] is HDateTimePicker picker)
                        {
                            if (picker.BeginDate != null && picker.EndDate != null)
                            {
                                // With both dates set, a begin date after the end date aborts. On
                                // the same day, a begin time after the end time aborts: for
                                // example, BeginDate = EndDate with 10:00 to 09:00 returns here.
                                if (picker.BeginDate > picker.EndDate)
                                {
                                    return;
                                }
                                if (picker.BeginDate == picker.EndDate)
                                {
                                    if (picker.BeginTime != null)
                                    {

                                        if (picker.EndTime != null)
                                        {
                                            if (picker.BeginTime > picker.EndTime)
                                            {
                                                return;
                                            }
                                        }
                                    }

                                }
                            }
                            // The single-date case is checked on its own, so a OneDate with begin
                            // time 15:00 and end time 14:00 is rejected even when no range dates
                            // are set.
                            if (picker.OneDate != null)
                            {
                                if (picker.BeginTime != null)
                                {
                                    if (picker.EndTime != null)
                                    {
                                        if (picker.BeginTime > picker.EndTime)
                                        {
                                            return;
                                        }
                                    }
                                }
                            }

                            // The old values are captured outside the command so undo can restore
                            // them. RemindTimeModels is copied with ToList, which takes a new list
                            // of the same reminder objects and requires RemindTimeModels to be
                            // non-null.
                            var textInfoModel = node.Content as TextInfoModel;
                            if (textInfoModel != null)
                            {
                                var oldOneDate = textInfoModel.OneDate;
                                var oldBeginDate = textInfoModel.BeginDate;
                                var oldBeginTime = textInfoModel.BeginTimes;
                                var oldEndDate = textInfoModel.EndDate;
                                var oldEndTime = textInfoModel.EndTimes;
                                var oldModifier = textInfoModel.ModifierId;
                                var oldRemindTimes = textInfoModel.RemindTimeModels.ToList();

                                // Redo copies every picker value, nulls included, so clearing a
                                // field in the picker clears it on the model. ModifierId becomes
                                // the current user.
                                var updateTimeCommand = new UndoableDelegateCommand(UpdateItem, redo =>
                                {
                                    textInfoModel.OneDate = picker.OneDate;
                                    textInfoModel.BeginDate = picker.BeginDate;
                                    textInfoModel.BeginTimes = picker.BeginTime;
                                    textInfoModel.EndDate = picker.EndDate;
                                    textInfoModel.EndTimes = picker.EndTime;

                                    

                                    

                                    textInfoModel.ModifierId = SystemContext.User.UserID;
                                    if (textInfoModel.HasSchedule)
                                    {
                                        // The picker's reminders are cast with as, so they must
                                        // actually be a List<RemindTimeModel> for the loop to run.
                                        // Each reminder is stamped with the current user, the
                                        // schedule id and object type 2 before being stored.
                                        var remindTimes = picker.RemindTimes as List<RemindTimeModel>;
                                        foreach (var re in remindTimes)
                                        {
                                            re.UserId = SystemContext.User.UserID;
                                            re.ObjectId = textInfoModel.ScheduleId;
                                            re.ObjectType = (sbyte)2;
                                        }
                                        textInfoModel.RemindTimeModels = remindTimes;

                                    }
                                    // The push comes after every field is assigned, so schedule
                                    // sync sees the complete new time.
                                    if (textInfoModel.HasSchedule)
                                    {
                                        PushScheduleChanged(textInfoModel, ScheduleOperateEnum.UpdateTime);
                                    }
                                }, undo =>
                                {
                                    // Undo puts back the captured dates, times and modifier.
                                    // Reminders are restored only when the node has a schedule,
                                    // which mirrors redo, the only place that replaces them.
                                    textInfoModel.OneDate = oldOneDate;
                                    textInfoModel.BeginDate = oldBeginDate;
                                    textInfoModel.BeginTimes = oldBeginTime;
                                    textInfoModel.EndDate = oldEndDate;
                                    textInfoModel.EndTimes = oldEndTime;
                                    textInfoModel.ModifierId = oldModifier;
                                    if (textInfoModel.HasSchedule)
                                    {
                                        textInfoModel.RemindTimeModels = oldRemindTimes;
                                    }
                                    if (textInfoModel.HasSchedule)
                                    {
                                        PushScheduleChanged(textInfoModel, ScheduleOperateEnum.UpdateTime);
                                    }
                                });
                                // The change is routed through the undo service instead of being
                                // applied directly, so undo can later restore the snapshot taken
                                // above.
                                GetUndoRedoService.ExecuteCommand(updateTimeCommand);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The sender is a TextShape whose visual subtree is searched for a popup named
        /// popupSyncuser. The handler only ever closes that popup, and only when the node's
        /// TextInfoModel has no participants. After that it returns without looking at further
        /// popups.
        /// </summary>
        private void RbtnClickCommandExecute(object obj)
        {
            if (obj is TextShape shap)
            {
                var itemSync = shap.ChildrenOfType<Popup>();
                if (itemSync != null)
                {
                    foreach (var item in itemSync)
                    {
                        if (item.Name == "popupSyncuser")
                        {
                            if (shap.DataContext is OrgTeamViewModel node)
                            {
                                if (node.Content is TextInfoModel textInfo)
                                {
                                    // A participant popup on a node with no participants is closed
                                    // at once, including when the Participants list is null.
                                    if (textInfo.Participants == null || textInfo.Participants.Count == 0)
                                    {
                                        item.IsOpen = false;
                                        return;
                                    }
                                }
                            }

                        }
                    }
                }
            }
        }
        /// <summary>
        /// The button's enclosing popup is closed first, then the node is selected before the time
        /// is cleared. The final null argument is the state passed to ExecuteCommand.
        /// </summary>
        private void TimeDeleteCommandExecute(object obj)
        {
            if (obj is Button btn)
            {
                var popup = btn.ParentOfType<Popup>();

                if (popup != null)
                {
                    popup.IsOpen = false;
                }
                OrgTeamViewModel node = btn.DataContext as OrgTeamViewModel;
                if (node != null)
                {
                    node.IsSelected = true;
                    if (node.Content is TextInfoModel textInfoModel)
                    {
                        var oldModifier = textInfoModel.ModifierId;

                        var oldStartDate = textInfoModel.BeginDate;
                        var oldStartTime = textInfoModel.BeginTimes;

                        var oldOneDate = textInfoModel.OneDate;
                        var oldEndDate = textInfoModel.EndDate;
                        var oldEndTime = textInfoModel.EndTimes;
                        GetUndoRedoService.ExecuteCommand(new UndoableDelegateCommand(UpdateItem, redo =>
                        {
                            // Redo clears all five time fields and sets HasTime to false. Undo
                            // sets HasTime to true whatever its earlier value was, and pushes
                            // AddTime to schedule sync instead of DeleteTime.
                            textInfoModel.HasTime = false;
                            textInfoModel.BeginDate = null;
                            textInfoModel.BeginTimes = null;
                            textInfoModel.OneDate = null;
                            textInfoModel.EndDate = null;
                            textInfoModel.EndTimes = null;
                            textInfoModel.ModifierId = SystemContext.User.UserID;
                            if (textInfoModel.HasSchedule)
                            {
                                PushScheduleChanged(textInfoModel, ScheduleOperateEnum.DeleteTime);
                            }
                        }, undo =>
                        {
                            textInfoModel.HasTime = true;
                            textInfoModel.BeginDate = oldStartDate;
                            textInfoModel.BeginTimes = oldStartTime;
                            textInfoModel.OneDate = oldOneDate;
                            textInfoModel.EndDate = oldEndDate;
                            textInfoModel.EndTimes = oldEndTime;
                            textInfoModel.ModifierId = oldModifier;
                            if (textInfoModel.HasSchedule)
                            {
                                PushScheduleChanged(textInfoModel, ScheduleOperateEnum.AddTime);
                            }
                        }), null);


                    }
                }
            }
        }
 
        #region 时间管理
        /// <summary>
        /// 添加时间点对象
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="syncUser"></param>
        public void AddSyncUser(TextInfoModel txt, SyncUserModel syncUser, bool isTodoSchedule = false)
        {
            // The empty collection is created outside the undoable command, so undo removes the
            // participant but leaves the collection in place.
            if (txt.Participants == null)
            {
                txt.Participants = new ObservableCollection<SyncScheduleParticipant>();
            }
            // The schedule flag, state and id are snapshotted here. Undo restores them even though
            // redo itself does not assign them.
            var oldHasSchedule = txt.HasSchedule;
            var oldScheduleState = txt.ScheduleState;
            var oldScheduleId = txt.ScheduleId;
            var oldModifier = txt.ModifierId;
            // The cached schedule counts only when it exists and is not marked deleted. Only in
            // that case does undo put the old ScheduleId back.
            var scheduleModel =
                (SyncScheduleModel)EvroNix.DataSynchronization.SynchManage.Instance.FindScheduleByNodeId(txt.SyncId);

            var hasCache = scheduleModel != null && !scheduleModel.IsDeleted;

            // The participant takes the node's ScheduleId at call time. Creator is null when no
            // user is logged in, because of the null-conditional access.
            SyncScheduleParticipant participant = new SyncScheduleParticipant()
            {
                UserId = syncUser.SyncId,
                ScheduleId = txt.ScheduleId,
                UserRoleType = ScheduleParticipantRole.Partic,
                Creator = SystemContext.User?.UserID,
                CreateTime = DateTime.Now,
 
            };
            // Participants are matched by UserId. Adding a user who is already present does
            // nothing and records no undo step.
            if (!txt.Participants.Any(a => a.UserId == participant.UserId))
            {
                var command = new UndoableDelegateCommand(UpdateItem, redo =>
                {
                    txt.Participants.Add(participant);
                    if (txt.HasSchedule)
                    {
                        PushScheduleChanged(txt, ScheduleOperateEnum.AddSynUser);
                    }
                    

                }, undo =>
                {
                    // Undo removes every participant with this UserId and then restores the
                    // schedule fields. It pushes DeleteSynUser before ModifierId is reset, so the
                    // pushed state still carries the current modifier.
                    txt.Participants.RemoveAll(a => a.UserId == participant.UserId);
                    txt.HasSchedule = oldHasSchedule;
                  
                    txt.ScheduleState = oldScheduleState;
                    if (hasCache)
                    {
                        txt.ScheduleId = oldScheduleId;
                    }
                    if (txt.HasSchedule)
                    {
                        PushScheduleChanged(txt, ScheduleOperateEnum.DeleteSynUser);
                    }
                    txt.ModifierId = oldModifier;

                });
                GetUndoRedoService.ExecuteCommand(command);


            }

            
        }

       

      

        /// <summary>
        /// 日程管理二级菜单执行的时间节点执行的删除同步人的方法
        /// </summary>
        /// <param name="obj"></param>
        private void ScheduleDelSyncUserCommandExecute(object obj)
        {
            // The transaction groups the removal command together with the focus change that
            // follows. The empty string is the transaction name.
            using (GetUndoRedoService.BeginTransaction(""))
            {

                if (obj is object[] para && para.Length == 2)
                {
                    if (para[0] is OrgTeamViewModel node)
                    {
                        // The caller's array is overwritten in place, so after this call para[0]
                        // holds the node's content instead of the view model.
                        para[0] = node.Content;
                    }

                    var text = para[0] as TextInfoModel;

                    if (text != null)
                    {

                        // The second item must be the exact SyncScheduleParticipant object held in
                        // the list, because Contains and Remove below go by the list's equality on
                        // this object.
                        var syncUser = para[1] as SyncScheduleParticipant;
                        if (syncUser != null)
                        {
                            //这样写是为了防止if不起作用，把操作放外面  
                            var oldScheduleState = text.ScheduleState;
                            var oldModifier = text.ModifierId;
                            var command = new UndoableDelegateCommand(UpdateItem, redo =>
                            {
                                // Redo removes the participant and leaves ModifierId
                                // unchanged, while undo still restores the ModifierId captured
                                // beforehand.
                                if (text.Participants.Contains(syncUser))
                                {
                                    text.Participants.Remove(syncUser);//再设置人员
                                }
                                if (text.HasSchedule)
                                {
                                    PushScheduleChanged(text, ScheduleOperateEnum.DeleteSynUser);
                                }


                            }, undo =>
                            {
                                // Undo re-adds the participant only when it is missing, which
                                // keeps repeated undo from duplicating it. It pushes
                                // resetscheduler instead of an add operation.
                                if (!text.Participants.Contains(syncUser))
                                {
                                    if (text.Participants == null)
                                    {
                                        text.Participants = new ObservableCollection<SyncScheduleParticipant>();
                                    }
                                    text.Participants.Add(syncUser);//再设置人员
                                }

                                text.ModifierId = oldModifier;
                                
                                if (text.HasSchedule)
                                {
                                    PushScheduleChanged(text, ScheduleOperateEnum.resetscheduler);
                                }
                               
                            });
                            GetUndoRedoService.ExecuteCommand(command);
                            // After the command runs, the shape view model is looked up by the
                            // node's Id and focused, inside the same transaction.
                            OrgTeamViewModel nodevm = this.DiagramSource.Diagram.GetShapeVm(text.Id);
                            this.FocusOneNode(nodevm,null);
                        }
                    }
                }
            }
        }

        #endregion
      

        /// <summary>
        /// flagicon点击事件
        /// </summary>
        /// <param name="obj"></param>
        private void FlagIconCheckedCommandExecute(object obj)
        {
            // The parameter is either an IconModel or an R_CardWidget. Either one is applied to
            // the whole current selection, and with nothing selected nothing happens.
            if (obj is IconModel icon)

            {
                if (this.DiagramSource.SelectedItems?.Count() > 0)
                {
                    var nodes = this.DiagramSource.SelectedItems.ToList();
                    this.AddIconToNodes(icon, nodes);
                }
                
             
            }
            if (obj is R_CardWidget cardModel)
            {
                if (this.DiagramSource.SelectedItems?.Count() > 0)
                {
                    var nodes = this.DiagramSource.SelectedItems.ToList();
                    this.AddCardToNodes(cardModel, nodes);
                }

            }
        }
      
      
       

       

        /// <summary>
        /// 给节点添加图标
        /// </summary>
        /// <param name="iconModel"></param>
        /// <param name="nodes"></param>
        private void AddIconToNodes(IconModel iconModel, List<OrgTeamViewModel> nodes)
        {

            // The icon is serialized once with default settings. Each node below then gets its own
            // deserialized copy, so no two nodes share one IconModel instance.
            string iconStr = JsonConvert.SerializeObject(iconModel);

         

            using (GetUndoRedoService.BeginTransaction(""))
            {
                // Filled during redo, keyed by node Id. Every redo overwrites the entry with
                // clones of the icons taken just before the change, and stores null when the node
                // had no icons, so undo can return Icons to null.
                Dictionary<string, ObservableCollection<IconModel>> oldIconsDic= new Dictionary<string, ObservableCollection<IconModel>>();
                var command = new UndoableDelegateCommand(UpdateItem, redo =>
                {
                    foreach (var item in nodes)
                    {
                        if (item.Content is TextInfoModel titem)
                        {
                            var icon = JsonConvert.DeserializeObject<IconModel>(iconStr);



                            if (!oldIconsDic.ContainsKey(item.Id))
                            {
                                ObservableCollection<IconModel> oldIcons = titem.Icons == null ? null : new ObservableCollection<IconModel>(titem.Icons.Select(a => a.Clone() as IconModel));
                                oldIconsDic.Add(item.Id, oldIcons);
                            }
                            else
                            {
                                ObservableCollection<IconModel> oldIcons = titem.Icons == null ? null : new ObservableCollection<IconModel>(titem.Icons.Select(a => a.Clone() as IconModel));

                                oldIconsDic[item.Id] = oldIcons;
                            }

                            if (titem.Icons == null)
                            {
                                titem.Icons = new ObservableCollection<IconModel>();
                            }
                            // A node keeps at most one icon per Type. If the node already has an
                            // icon whose Type equals the new one's, that icon is replaced instead
                            // of a second one being added.
                            var oldIcon = titem.Icons.FirstOrDefault(a => a.Type == icon.Type);
                            
                            if(oldIcon!=null)
                            {
                                titem.Icons.Remove(oldIcon);
                            }
                            titem.Icons.Add(icon);


                        
                            // A new collection sorted by Source replaces the old one instead of
                            // being sorted in place. Anything bound to the Icons property
                            // therefore sees the whole collection change.
                            titem.Icons = new ObservableCollection<IconModel>(titem.Icons.OrderBy(x => x.Source));
                            if (titem.HasSchedule)
                            {
                                PushScheduleChanged(titem, ScheduleOperateEnum.PriorityAndProgress);
                            }

                            //埋点
                            if (iconModel.Group == "优先级")
                            {
                                Miverio.IA.Client.Common.MessageEventBus.Instance.Publish(Miverio.IA.Client.Common.MessageTokens.ByryingPoint, null,
                                new Miverio.IA.Client.Common.MessageEventArgs()
                                {
                                    Argument = new Miverio.IA.Client.Common.HCommandTracking { ModuleType = "组件面板", EventOpera = "添加图标", OperaType = "设置优先级" }
                                });
                            }
                            else if (iconModel.Group == "进度")
                            {
                                Miverio.IA.Client.Common.MessageEventBus.Instance.Publish(Miverio.IA.Client.Common.MessageTokens.ByryingPoint, null,
                                         new Miverio.IA.Client.Common.MessageEventArgs()
                                         {
                                             Argument = new Miverio.IA.Client.Common.HCommandTracking { ModuleType = "组件面板", EventOpera = "添加图标", OperaType = "设置进度" }
                                         });
                            }


                        }

                    }
                }, undo =>
                {
                    // Undo touches only nodes that got a snapshot during redo. Nodes whose content
                    // is not a TextInfoModel were never changed and are skipped.
                    foreach (var item in nodes)
                    {
                        if (item.Content is TextInfoModel titem)
                        {
                            if (oldIconsDic.ContainsKey(item.Id))
                            {
                                titem.Icons = oldIconsDic[item.Id];
                                if (titem.HasSchedule)
                                {
                                    PushScheduleChanged(titem, ScheduleOperateEnum.PriorityAndProgress);
                                }
                            }

                           
                        }

                    }
                });
                // Runs inside the transaction opened above, so the icon change is recorded as one
                // step for the whole selection.
                GetUndoRedoService.ExecuteCommand(command);
            }
            
        }
        #endregion
    }

}
