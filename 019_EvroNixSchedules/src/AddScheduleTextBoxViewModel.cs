/*
 * Backs a quick-entry box for creating a schedule. Commands bound to the time, participant and
 * priority pickers fill in a ScheduleModel. That model is then either pushed as a new schedule
 * through ScheduleManage or handed to a detail editor shown in a mask. Priority icons come from a
 * cached JSON setting, loaded once per type into a static dictionary that every instance shares.
 * Rest replaces the model, clears priority and time, and re-adds the current user as a
 * participant; it runs after a quick create, on the create-finished bus message, and when app data
 * changes.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.IconResource;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Cache;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using EvroNix.DataSynchronization;
using EvroNix.Schedules.Controls;
using EvroNix.Schedules.ReadOnly.Interface;
using EvroNix.Schedules.ReadOnly.Model;
using EvroNix.Schedules.View;
using AddScheduleDetailViewModel = EvroNix.Schedules.ReadOnly.View.AddScheduleDetailViewModel;

namespace EvroNix.Schedules
{
    [RegisterViewModelUrl(typeof(AddScheduleTextBoxView))]
    public class AddScheduleTextBoxViewModel : ViewModelBase, IScheduleTime
    {
        /// <summary>
        /// Seeds the starting model with the current user as a participant. Both subscriptions made
        /// here lead to Rest and are removed again in Dispose.
        /// </summary>
        public AddScheduleTextBoxViewModel()
        {
            AddMyselfToPartis();
            SystemContext.AppDataChangedEvent += SystemContext_AppDataChangedEvent;
            MessageEventBus.Instance.Subscribe(MessageTokens.CreateScheduleFinishEvent, CreateScheduleFinishEventHandler);
        }

        /// <summary>
        /// Rest replaces this whole instance, so bindings must follow the Schedule property and not
        /// hold on to an earlier model.
        /// </summary>
        private ScheduleModel schedule = new ScheduleModel();
        public ScheduleModel Schedule
        {
            get { return schedule; }
            set
            {
                schedule = value;
                OnPropertyChanged("Schedule");
            }
        }

        /// <summary>
        /// Static and filled only by the static constructor, so every instance shares it. Keyed by
        /// icon Key, and the first icon seen for a key wins.
        /// </summary>
        private static Dictionary<string, IconModel> PriorityIconDic = new Dictionary<string, IconModel>();

        /// <summary>
        /// 优先级弹框列出的优先级
        /// </summary>
        public List<IconModel> PriorityIcons => PriorityIconDic.Values.ToList();

        private string schedulePriorityKey;
        /// <summary>
        /// An empty key clears the priority icon. An unknown non-empty key is still stored and
        /// raised, but Schedule.IconPriority keeps its previous value.
        /// </summary>
        public string SchedulePriorityKey
        {
            get { return schedulePriorityKey; }
            set
            {
                schedulePriorityKey = value;
                if (string.IsNullOrEmpty(value))
                {
                    Schedule.IconPriority = null;
                }
                else
                {
                    if (PriorityIconDic.ContainsKey(value))
                    {
                        Schedule.IconPriority = PriorityIconDic[value];
                    }
                }
                OnPropertyChanged("SchedulePriorityKey");

                // Tracking fires on every set through this property; Rest writes the backing field
                // directly, so a reset publishes nothing here.
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null,
                    new MessageEventArgs
                    {
                        Argument = new HCommandTracking
                        {
                            ModuleType = "事项面板",
                            EventOpera = "快速新建事项",
                            OperaType = "选择优先级"
                        }
                    });
            }
        }

        /// <summary>
        /// Runs once before the type is first used. If the FlagIcons cache entry is missing or
        /// empty, the dictionary stays empty and PriorityIcons offers nothing. Only icons whose
        /// Group equals the priority label are copied, each marked visible.
        /// </summary>
        static AddScheduleTextBoxViewModel()
        {
            string setting = DataCache.Get<string>("FlagIcons");
            if (!string.IsNullOrEmpty(setting))
            {
                var list = JsonConvert.DeserializeObject<List<Miverio.IA.Client.Common.Icon>>(setting).Where(a => a.Group == "优先级")?.ToList();
                if (list == null)
                {
                    return;
                }
                foreach (var a in list)
                {
                    var model = new IconModel();
                    model.Key = a.Key;
                    model.Type = a.Type;
                    model.Name = a.Name;
                    model.Classify = a.Classify;
                    model.Group = a.Group;
                    model.Source = a.Source;
                    model.Sort = a.Sort;
                    model.Visibility = Visibility.Visible;
                    // Duplicate keys in the cached list are skipped rather than overwritten.
                    if (!PriorityIconDic.ContainsKey(model.Key))
                    {
                        PriorityIconDic[model.Key] = model;
                    }
                }
            }
        }

        private HCommand selectTimeCommand;
        public HCommand SelectTimeCommand
        {
            get
            {
                return selectTimeCommand ?? (selectTimeCommand = new HCommand(SelectTimeCommandExecute));
            }
        }

        /// <summary>
        /// Non-array input returns without tracking. An array of the wrong length, or one whose
        /// second element is not an HDateTimePicker, breaks out of the switch, so tracking still
        /// publishes though nothing is copied. Three checks return early without copying or
        /// tracking: begin date after end date; equal dates with begin time after end time; or a
        /// single date with begin time after end time, e.g. 10:00 to 09:00.
        /// </summary>
        private void SelectTimeCommandExecute(object obj)
        {
            switch (obj)
            {
                case object[] array:
                    {
                        if (array.Length != 2)
                        {
                            break;
                        }
                        if (!(array[1] is HDateTimePicker popup))
                        {
                            break;
                        }
                        if (
                            popup.BeginDate != null && popup.EndDate != null &&
                            popup.BeginDate.Value > popup.EndDate.Value)
                        {
                            return;
                        }

                        if ((
                                popup.BeginDate != null && popup.EndDate != null &&
                                popup.BeginDate.Value == popup.EndDate.Value
                            ) && (
                                popup.BeginTime != null && popup.EndTime != null &&
                                popup.BeginTime.Value > popup.EndTime.Value)
                        )
                        {
                            return;
                        }
                        if (
                            popup.OneDate != null && popup.BeginTime != null && popup.EndTime != null &&
                            popup.BeginTime.Value > popup.EndTime.Value)
                        {
                            return;
                        }
                        // All five fields are copied as they are, so a field left empty in the
                        // picker clears the model's value.
                        Schedule.OneDate = popup.OneDate; 
                        Schedule.StartDate = popup.BeginDate;
                        Schedule.StartTime = popup.BeginTime;
                        Schedule.EndDate = popup.EndDate;
                        Schedule.EndTime = popup.EndTime;
                        // The cast keeps the picker's own list instance. Each reminder is stamped
                        // with the current user, the current schedule Id and ObjectType 2 before
                        // being attached.
                        List<RemindTimeModel> collection = popup.RemindTimes as List<RemindTimeModel>;
                        foreach (var con in collection)
                        {
                            con.UserId = SystemContext.User.UserID;
                            con.ObjectId = Schedule.Id;
                            con.ObjectType = 2;
                        }
                        Schedule.RemindTimeModels = collection;
                        break;
                    }
                default:
                    return;
            }

            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null,
                new MessageEventArgs
                {
                    Argument = new HCommandTracking
                    {
                        ModuleType = "事项面板",
                        EventOpera = "快速新建事项",
                        OperaType = "选择时间"
                    }
                });
        }

        private HCommand selectPersonCommand;
        public HCommand SelectPersonCommand
        {
            get
            {
                return selectPersonCommand ?? (selectPersonCommand = new HCommand(SelectPersonCommandExecute));
            }
        }

        /// <summary>
        /// Replaces the whole participant collection with the picker's NewParticipants, excluding
        /// any whose SyncId is "-999". Input of any other type is ignored and publishes no
        /// tracking.
        /// </summary>
        private void SelectPersonCommandExecute(object obj)
        {
            if (obj is ScheduleAppoint popup)
            {
                Schedule.Participants = new ObservableCollection<SyncScheduleParticipant>(popup.NewParticipants.Where(a => a.SyncId != "-999"));
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null,
                    new MessageEventArgs
                    {
                        Argument = new HCommandTracking
                        {
                            ModuleType = "事项面板",
                            EventOpera = "快速新建事项",
                            OperaType = "选择参与人"
                        }
                    });
            }
        }

        private HCommand createScheduleCommand;
        public HCommand CreateScheduleCommand
        {
            get
            {
                return createScheduleCommand ?? (createScheduleCommand = new HCommand(CreateScheduleCommandExecute));
            }
        }

        /// <summary>
        /// Validates the name, converts the model to a ScheduleDto, pushes it as a create
        /// operation, then resets the form. Participants are always converted; reminder DTOs are
        /// set only when there is at least one reminder. Any exception is shown to the user, and
        /// the form is then left as it was.
        /// </summary>
        private void CreateScheduleCommandExecute(object obj)
        {
            try
            {
                if (!CheckCanAddSchedule())
                {
                    return;
                }

                ScheduleDto schedule = Schedule.GetScheduleDto();
                schedule.Participants = new List<ScheduleParticipantDto>(Schedule.Participants.Select(a => a.GetDto()));
                if (Schedule.RemindTimeModels?.Count > 0)
                {
                    schedule.RemindTimeDtos = new List<RemindTimeDto>(Schedule.RemindTimeModels.Select(a => a.GetDto()));
                }

                List<IconModel> icons = new List<IconModel>();
                // The key is looked up again in the shared dictionary. A key not found there
                // leaves IconsData unassigned; a found one is serialized as a one-element JSON
                // array.
                if (!string.IsNullOrWhiteSpace(Schedule.IconPriority?.Key))
                {
                    if (PriorityIconDic.ContainsKey(Schedule.IconPriority?.Key))
                    {
                        icons.Add(PriorityIconDic[Schedule.IconPriority.Key]);
                        schedule.IconsData = JsonConvert.SerializeObject(icons.ToList());
                    }
                }
                // State, creator and creation time are stamped at send time.
                schedule.State = 1;
                schedule.Creator = SystemContext.User.UserID;
                schedule.CreateTime = DateTime.Now;
                ScheduleManage.PushScheduleChanged(schedule, ScheduleOperateEnum.创建事项);

                // The reset runs after the push and before tracking, so a failed push skips both.
                Rest();

                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null,
                    new MessageEventArgs
                    {
                        Argument = new HCommandTracking
                        {
                            ModuleType = "事项面板",
                            EventOpera = "快速新建事项",
                            OperaType = "创建"
                        }
                    });
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "创建事项失败！");
            }
        }

        /// <summary>
        /// Only the name is required; a whitespace-only name passes because the check is
        /// IsNullOrEmpty.
        /// </summary>
        private bool CheckCanAddSchedule()
        {
            if (string.IsNullOrEmpty(Schedule?.Name))
            {
                SendLightMessage("请输入事项名称", MessageImages.warning);
                return false;
            }
            return true;
        }
        private void SendLightMessage(string message, MessageImages messageImages)
        {
            MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent,
                new LightMessageArgs { Message = message, MessageImage = messageImages }, new MessageEventArgs());
        }

        private HCommand createDetailScheduleCommand;
        public HCommand CreateDetailScheduleCommand
        {
            get
            {
                return createDetailScheduleCommand ?? (createDetailScheduleCommand = new HCommand(CreateDetailScheduleCommandExecute));
            }
        }

        /// <summary>
        /// Builds the same DTO but skips name validation and sets no reminders or icons on it.
        /// Instead, name, priority icon and reminders are carried on the detail view model, and the
        /// detail view is shown through ShowMask. The form is not reset here; it is reset when
        /// CreateScheduleFinishEvent arrives.
        /// </summary>
        private void CreateDetailScheduleCommandExecute(object obj)
        {
            try
            {
                ScheduleDto schedule = Schedule.GetScheduleDto();
                schedule.Participants = new List<ScheduleParticipantDto>(Schedule.Participants.Select(a => a.GetDto()));

                schedule.State = 1;
                schedule.Creator = SystemContext.User.UserID;
                schedule.CreateTime = DateTime.Now;
                var addScheduleDetailViewModel = new AddScheduleDetailViewModel(schedule);
                addScheduleDetailViewModel.Name = Schedule.Name;
                if (!string.IsNullOrEmpty(SchedulePriorityKey))
                {
                    // Indexes the dictionary directly by SchedulePriorityKey.
                    addScheduleDetailViewModel.IconPriority = PriorityIconDic[SchedulePriorityKey];
                }
                if (Schedule.RemindTimeModels != null)
                {
                    // RemindTimeStr joins the ViewName values with a full-width comma; reminders
                    // named A and B give "A，B".
                    addScheduleDetailViewModel.RemindTimeModels = new ObservableCollection<RemindTimeModel>(Schedule.RemindTimeModels);
                    addScheduleDetailViewModel.RemindTimeStr = string.Empty;
                    foreach (var remindTimeModel in Schedule.RemindTimeModels)
                    {
                        addScheduleDetailViewModel.RemindTimeStr += (string.IsNullOrWhiteSpace(addScheduleDetailViewModel.RemindTimeStr) ? "" : "，") + remindTimeModel.ViewName;
                    }
                }
                addScheduleDetailViewModel.CanEdit = true;
                addScheduleDetailViewModel.IsSendByMe = true;
                var addScheduleDetailView = new AddScheduleDetailView(addScheduleDetailViewModel);
                MessageEventBus.Instance.Publish(MessageTokens.ShowMask, this, new MessageEventArgs() { Argument = addScheduleDetailView });

                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null,
                    new MessageEventArgs
                    {
                        Argument = new HCommandTracking
                        {
                            ModuleType = "事项面板",
                            EventOpera = "快速新建事项",
                            OperaType = "详细创建"
                        }
                    });
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "创建事项失败！");
            }
        }

        private void CreateScheduleFinishEventHandler(object sender, MessageEventArgs args)
        {
            Rest();
        }

        /// <summary>
        /// 清空属性
        /// </summary>
        private void Rest()
        {
            // The new model must exist before AddMyselfToPartis so the participant gets the new
            // Schedule.Id. The key field is cleared directly and then raised by hand, which
            // bypasses the setter's lookup and tracking.
            Schedule = new ScheduleModel();
            schedulePriorityKey = null;

            Schedule.IconPriority = null;
            OnPropertyChanged("SchedulePriorityKey");

            AddMyselfToPartis();
            // ClearTime leaves RemindTimeModels as an empty list, not null.
            ClearTime();
        }

        /// <summary>
        /// Looks up the current user in the sync store. If no user is found, nothing is added, so
        /// after Rest the participant list stays empty.
        /// </summary>
        private void AddMyselfToPartis()
        {
            SyncUserModel sender = (SyncUserModel)SynchManage.Instance.FindBySyncId(SystemContext.User?.UserID);
            if (sender == null)
            {
                return;
            }
            SyncScheduleParticipant participantModel = new SyncScheduleParticipant()
            {
                UserId = sender.SyncId,
                ScheduleId = Schedule.Id,
                UserRoleType = ScheduleParticipantRole.Partic,
                Creator = SystemContext.User?.UserID,
                CreateTime = DateTime.Now,
            };
            Schedule.Participants.Add(participantModel);
        }

        /// <summary>
        /// Returns a new ScheduleTimeModel built from the model's current dates, times and
        /// reminders. HasRemindTime is always true, and each reminder is passed through MapTo.
        /// </summary>
        public ScheduleTimeModel GetScheduleTimeModel()
        {
            ScheduleTimeModel time = new ScheduleTimeModel();
            time.HasRemindTime = true;
            time.BeginDate = Schedule.StartDate;
            time.BeginTimes = Schedule.StartTime;
            time.EndDate = Schedule.EndDate;
            time.EndTimes = Schedule.EndTime;
            time.OneDate = Schedule.OneDate;
            if (Schedule.RemindTimeModels == null || Schedule.RemindTimeModels.Count == 0)
            {
                return time;
            }
            foreach (var model in Schedule.RemindTimeModels)
            {
                time.RemindTimeModels.Add(model.MapTo<RemindTimeModel>());
            }
            return time;
        }

        /// <summary>
        /// Reminders are reset to an empty list, so later Count checks see zero rather than null.
        /// </summary>
        public void ClearTime()
        {
            Schedule.StartDate = null;
            Schedule.StartTime = null;
            Schedule.EndDate = null;
            Schedule.EndTime = null;
            Schedule.OneDate = null;
            Schedule.RemindTimeModels = new List<RemindTimeModel>();
        }

        private void SystemContext_AppDataChangedEvent(UserStatueExecuteEnum obj)
        {
            Rest();
        }

        /// <summary>
        /// Removes both subscriptions added in the constructor before the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            SystemContext.AppDataChangedEvent -= SystemContext_AppDataChangedEvent;
            MessageEventBus.Instance.UnSubscribe(MessageTokens.CreateScheduleFinishEvent, CreateScheduleFinishEventHandler);

            base.Dispose(disposing);
        }
    }
}
