/*
 * Backs the quick-add box for a new schedule item. It keeps one ScheduleModel that the bound
 * commands fill in: the time picker copies dates and reminders into it, the participant picker
 * replaces its participants, and the priority key picks an icon from a static dictionary built
 * once from the cached "FlagIcons" JSON. The quick-create command checks the name, builds a DTO,
 * pushes it through ScheduleManage and then resets the form. The detail-create command hands the
 * DTO to AddScheduleDetailViewModel and shows it on a mask. Rest also runs on app data changes and
 * on the create-finish bus event, and each user action publishes a tracking message.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Cache;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using EvroNix.DataSynchronization;
using EvroNix.Schedules.ReadOnly.Controls;
using EvroNix.Schedules.ReadOnly.Interface;
using EvroNix.Schedules.ReadOnly.Model;
using EvroNix.Schedules.ReadOnly.View;

namespace EvroNix.Schedules.ReadOnly
{
    [RegisterViewModelUrl(typeof(AddScheduleTextBoxView))]
    public partial class AddScheduleTextBoxViewModel : ViewModelBase, IScheduleTime
    {
        #region 优先级
        /// <summary>
        /// 优先级图标
        /// </summary>
        internal static Dictionary<string, IconModel> PriorityIconDic;
        /// <summary>
        /// Rest writes this field directly, so a reset skips the setter's icon lookup and tracking
        /// publish.
        /// </summary>
        private string schedulePriorityKey;
        /// <summary>
        /// 计划中的优先级key
        /// </summary>
        public string SchedulePriorityKey
        {
            get { return schedulePriorityKey; }
            // An empty value clears the icon. A key missing from PriorityIconDic still changes the
            // stored key but leaves the previous icon in place. Every assignment publishes a
            // tracking message, including a null one.
            set
            {
                schedulePriorityKey = value;
                if (string.IsNullOrEmpty(value))
                {
                    this.Schedule.IconPriority = null;
                }
                else
                {
                    if (PriorityIconDic.ContainsKey(value))
                        this.Schedule.IconPriority = PriorityIconDic[value];
                }
                OnPropertyChanged("SchedulePriorityKey");
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                {
                    Argument = new HCommandTracking()
                    {
                        ModuleType = "事项面板",
                        EventOpera = "快速新建事项",
                        OperaType = "选择优先级"
                    },
                });
            }
        }
        #endregion

        /// <summary>
        /// Rest replaces this whole object, so bindings rely on the "Schedule" change notification
        /// rather than on edits to the old instance.
        /// </summary>
        private ScheduleModel schedule = new ScheduleModel();
        /// <summary>
        /// 计划对象
        /// </summary>
        public ScheduleModel Schedule
        {
            get { return schedule; }
            set
            {
                schedule = value;
                OnPropertyChanged("Schedule");
            }
        }

        #region 命令
        private HCommand selectTimeCommand;
        public HCommand SelectTimeCommand
        {
            // Created on first access; later reads return the same command instance.
            get { return selectTimeCommand ?? (selectTimeCommand = new HCommand(SelectTimeCommandExecute)); }
        }

        /// <summary>
        /// 选择时间
        /// </summary>
        /// <param name="obj"></param>
        private void SelectTimeCommandExecute(object obj)
        {
            // Expects a two-element array whose second element is the HDateTimePicker; the first
            // element is not read here. A non-array argument does nothing at all.
            object[] Objs = obj as object[];
            if (Objs != null)
            {
                if (Objs.Length == 2)
                {
                    if (Objs[1] is HDateTimePicker datetimePicker)
                    {
                        // Rejects a reversed range: a begin date after the end date, or the same
                        // date with the begin time after the end time. For example, 10:00 to 09:00
                        // on one day returns with the schedule untouched.
                        if (datetimePicker.BeginDate != null && datetimePicker.EndDate != null)
                        {
                            if (datetimePicker.BeginDate.Value > datetimePicker.EndDate.Value)
                            {
                                return;
                            }
                            else if (datetimePicker.BeginDate == datetimePicker.EndDate)
                            {
                                if (datetimePicker.BeginTime != null && datetimePicker.EndTime != null)
                                {
                                    if (datetimePicker.BeginTime.Value > datetimePicker.EndTime.Value)
                                    {
                                        return;
                                    }
                                }
                            }
                        }

                        // In single-date mode only the two times are compared.
                        if (datetimePicker.OneDate != null)
                        {
                            if (datetimePicker.BeginTime != null && datetimePicker.EndTime != null)
                            {
                                if (datetimePicker.BeginTime.Value > datetimePicker.EndTime.Value)
                                {
                                    return;
                                }
                            }
                        }
                        // All five values are copied as they stand, nulls included, so choosing
                        // only OneDate clears any earlier start and end.
                        this.Schedule.OneDate = datetimePicker.OneDate;
                        this.Schedule.StartDate = datetimePicker.BeginDate;
                        this.Schedule.StartTime = datetimePicker.BeginTime;
                        this.Schedule.EndDate = datetimePicker.EndDate;
                        this.Schedule.EndTime = datetimePicker.EndTime;
                        // Each reminder is stamped with the current user, this schedule's Id and
                        // ObjectType 2. The list produced by the cast is then stored on the
                        // schedule itself.
                        var remindTimes = datetimePicker.RemindTimes as List<RemindTimeModel>;
                        foreach (var remindTimeModel in remindTimes)
                        {
                            remindTimeModel.UserId = SystemContext.User.UserID;
                            remindTimeModel.ObjectId = this.Schedule.Id;
                            remindTimeModel.ObjectType = 2;
                        }
                        this.Schedule.RemindTimeModels = remindTimes;
                    }
                }

                // Published whenever the argument is an array, even if its length is not 2 or no
                // picker was found.
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                {
                    Argument = new HCommandTracking()
                    {
                        ModuleType = "事项面板",
                        EventOpera = "快速新建事项",
                        OperaType = "选择时间"
                    },
                });
            }
        }

        private HCommand selectPersonCommand;
        public HCommand SelectPersonCommand
        {
            get { return selectPersonCommand ?? (selectPersonCommand = new HCommand(SelectPersonCommandExecute)); }
        }

        /// <summary>
        /// 选择参与人
        /// </summary>
        /// <param name="obj"></param>
        private void SelectPersonCommandExecute(object obj)
        {
            // Replaces the participants entirely and drops entries whose SyncId is "-999". The
            // self participant added by AddMyselfToPartis remains only if the picker's list
            // contains it.
            if (obj is ScheduleAppoint appoint)
            {
                Schedule.Participants = new ObservableCollection<SyncScheduleParticipant>(appoint.NewParticipants.Where(a => a.SyncId != "-999"));
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                {
                    Argument = new HCommandTracking()
                    {
                        ModuleType = "事项面板",
                        EventOpera = "快速新建事项",
                        OperaType = "选择参与人"
                    },
                });
            }
        }

        private HCommand createScheduleCommand;
        public HCommand CreateScheduleCommand
        {
            get { return createScheduleCommand ?? (createScheduleCommand = new HCommand(CreateScheduleCommandExecute)); }
        }

        /// <summary>
        /// 创建计划
        /// </summary>
        /// <param name="obj"></param>
        private void CreateScheduleCommandExecute(object obj)
        {
            try
            {
                // Only the name is required. Without it a notice is shown and nothing is pushed.
                if (!CheckCanAddSchedule())
                    return;
                var scheduleDto = Schedule.GetScheduleDto();
                // Reminder DTOs are set only when there is at least one reminder; otherwise the
                // field keeps what GetScheduleDto produced.
                scheduleDto.Participants = new List<ScheduleParticipantDto>(Schedule.Participants.Select(a => a.GetDto()));
                if (Schedule.RemindTimeModels?.Count > 0)
                {
                    scheduleDto.RemindTimeDtos = new List<RemindTimeDto>(Schedule.RemindTimeModels.Select(a => a.GetDto()));
                }
                List<IconModel> iconsList = new List<IconModel>();
                // When the key is known, IconsData becomes a JSON array holding that single icon.
                // Otherwise it is left as GetScheduleDto set it.
                if (!string.IsNullOrWhiteSpace(Schedule.IconPriority?.Key))
                {
                    if (PriorityIconDic.ContainsKey(Schedule.IconPriority?.Key))
                    {
                        iconsList.Add(PriorityIconDic[Schedule.IconPriority.Key]);
                        scheduleDto.IconsData = JsonConvert.SerializeObject(iconsList.ToList());
                    }
                }
                // State, creator and create time are stamped here and override anything
                // GetScheduleDto filled in.
                scheduleDto.State = 1;
                scheduleDto.Creator = SystemContext.User.UserID;
                scheduleDto.CreateTime = DateTime.Now;
                // The DTO is already built from the old Schedule, so Rest can replace it safely
                // afterwards. If the push throws, the catch shows the error, the form keeps its
                // contents and no tracking is sent.
                ScheduleManage.PushScheduleChanged(scheduleDto, ScheduleOperateEnum.新增删除);
                Rest();
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                {
                    Argument = new HCommandTracking()
                    {
                        ModuleType = "事项面板",
                        EventOpera = "快速新建事项",
                        OperaType = "创建"
                    },
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "创建事项失败！");
            }
        }

        /// <summary>
        /// 判断是否可以提交
        /// </summary>
        /// <returns></returns>
        private bool CheckCanAddSchedule()
        {
            // A null Schedule is treated the same as an empty name.
            if (string.IsNullOrEmpty(Schedule?.Name))
            {
                this.SendLightMessage("请输入事项名称", MessageImages.Notice);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 发送提示信息
        /// </summary>
        /// <param name="message">提示内容</param>
        /// <param name="messageImages">消息图像</param>
        private void SendLightMessage(string message, MessageImages messageImages)
        {
            // The args travel as the sender argument of the bus publish; the MessageEventArgs is
            // empty.
            var args = new LightMessageArgs { Message = message, MessageImage = messageImages };
            MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent, args, new MessageEventArgs());
        }

        private HCommand createDetailScheduleCommand;
        public HCommand CreateDetailScheduleCommand
        {
            get { return createDetailScheduleCommand ?? (createDetailScheduleCommand = new HCommand(CreateDetailScheduleCommandExecute)); }
        }
        // 快捷操作框中 详细创建
        private void CreateDetailScheduleCommandExecute(object obj)
        {
            try
            {
                // Unlike the quick create, there is no name check here. Reminders and the icon are
                // not put on the DTO; they are passed to the detail view model below.
                var scheduleDto = Schedule.GetScheduleDto();
                scheduleDto.Participants = new List<ScheduleParticipantDto>(Schedule.Participants.Select(a => a.GetDto()));
                scheduleDto.State = 1;
                scheduleDto.Creator = SystemContext.User.UserID;
                scheduleDto.CreateTime = DateTime.Now;

                var scheduleviewmodel = new AddScheduleDetailViewModel(scheduleDto);
                scheduleviewmodel.Name = Schedule.Name;
                // The icon comes from SchedulePriorityKey rather than Schedule.IconPriority.
                if (!string.IsNullOrEmpty(this.SchedulePriorityKey))
                {
                    scheduleviewmodel.IconPriority = PriorityIconDic[this.SchedulePriorityKey];
                }
                if (Schedule.RemindTimeModels != null)
                {
                    // Builds the display text by joining ViewName values with a full-width comma.
                    // For reminders "A" and "B", the first pass sees an empty string and adds no
                    // separator, giving "A，B".
                    scheduleviewmodel.RemindTimeModels = new ObservableCollection<RemindTimeModel>(schedule.RemindTimeModels);
                    scheduleviewmodel.RemindTimeStr = string.Empty;
                    foreach (var item in schedule.RemindTimeModels)
                    {
                        scheduleviewmodel.RemindTimeStr += (string.IsNullOrWhiteSpace(scheduleviewmodel.RemindTimeStr) ? "" : "，") + item.ViewName;
                    }
                }
                scheduleviewmodel.CanEdit = true;
                scheduleviewmodel.IsSendByMe = true;
                // This view model is not reset here. Its reset comes later, from
                // CreateScheduleFinishEvent.
                var scheduleview = new AddScheduleDetailView(scheduleviewmodel);

                MessageEventBus.Instance.Publish(MessageTokens.ShowMask, this, new MessageEventArgs() { Argument = scheduleview });
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                {
                    Argument = new HCommandTracking()
                    {
                        ModuleType = "事项面板",
                        EventOpera = "快速新建事项",
                        OperaType = "详细创建"
                    },
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "创建事项失败！");
            }
        }
        #endregion

        public AddScheduleTextBoxViewModel()
        {
            // Adds the self participant before subscribing. Both subscriptions are released in
            // Dispose.
            AddMyselfToPartis();
            SystemContext.AppDataChangedEvent += SystemContext_AppDataChangedEvent;
            MessageEventBus.Instance.Subscribe(MessageTokens.CreateScheduleFinishEvent, CreateScheduleFinishEventHandler);
        }


        /// <summary>
        /// Runs once per type load. A missing or empty cache entry leaves the dictionary empty, so
        /// the priority setter never assigns an icon.
        /// </summary>
        static AddScheduleTextBoxViewModel()
        {
            PriorityIconDic = new Dictionary<string, IconModel>();
            var str = DataCache.Get<string>("FlagIcons");
            if (!string.IsNullOrEmpty(str))
            {
                var icons = JsonConvert.DeserializeObject<List<Icon>>(str);
                icons = icons.Where(a => a.Group == "优先级")?.ToList();
                if (icons == null)
                    return;
                IconModel icon;
                foreach (var itemicon in icons)
                {
                    icon = new IconModel();
                    icon.Key = itemicon.Key;
                    icon.Type = itemicon.Type;
                    icon.Name = itemicon.Name;
                    icon.Classify = itemicon.Classify;
                    icon.Group = itemicon.Group;
                    icon.Source = itemicon.Source;
                    icon.Sort = itemicon.Sort;
                    icon.Visibility = Visibility.Visible;
                    // When keys repeat, the first icon with that key is kept.
                    if (!PriorityIconDic.ContainsKey(icon.Key))
                    {
                        PriorityIconDic[icon.Key] = icon;
                    }
                }
            }
        }

        /// <summary>
        /// 添加自己
        /// </summary>
        private void AddMyselfToPartis()
        {
            // If the current user is not found in the sync store, no self participant is added.
            var myself = (SyncUserModel)SynchManage.Instance.FindBySyncId(SystemContext.User?.UserID);
            if (myself == null)
                return;
            // Tied to the current Schedule.Id, so after a reset it must run only once the new
            // Schedule exists, as Rest does.
            var myPaticipant = new SyncScheduleParticipant
            {
                UserId = myself.SyncId,
                ScheduleId = this.Schedule.Id,
                UserRoleType = ScheduleParticipantRole.Partic,
                Creator = SystemContext.User?.UserID,
                CreateTime = DateTime.Now
            };
            Schedule.Participants.Add(myPaticipant);
        }

        /// <summary>
        /// Returns a snapshot for the time picker with HasRemindTime always true. Each reminder is
        /// passed through MapTo into the model's own list.
        /// </summary>
        public ScheduleTimeModel GetScheduleTimeModel()
        {
            var model = new ScheduleTimeModel
            {
                HasRemindTime = true,
                BeginDate = this.Schedule.StartDate,
                BeginTimes = this.Schedule.StartTime,
                EndDate = this.Schedule.EndDate,
                EndTimes = this.Schedule.EndTime,
                OneDate = this.Schedule.OneDate,
            };
            if (this.Schedule.RemindTimeModels != null && this.Schedule.RemindTimeModels.Count > 0)
            {
                foreach (var item in this.Schedule.RemindTimeModels)
                {
                    model.RemindTimeModels.Add(item.MapTo<RemindTimeModel>());
                }
            }
            return model;
        }

        /// <summary>
        /// Reminders become an empty list rather than null, so later count checks see zero.
        /// </summary>
        public void ClearTime()
        {
            this.Schedule.StartDate = null;
            this.Schedule.StartTime = null;
            this.Schedule.EndDate = null;
            this.Schedule.EndTime = null;
            this.Schedule.OneDate = null;
            this.Schedule.RemindTimeModels = new List<RemindTimeModel>();
        }

        #region 事件处理
        /// <summary>
        /// Any app data change resets the form, whatever the enum value.
        /// </summary>
        private void SystemContext_AppDataChangedEvent(UserStatueExecuteEnum obj)
        {
            Rest();
        }

        private void CreateScheduleFinishEventHandler(object sender, MessageEventArgs args)
        {
            Rest();
        }
        #endregion

        #region 辅助方法
        /// <summary>
        /// 重置
        /// </summary>
        void Rest()
        {
            // Order matters. The new Schedule is created first, then the key and icon are cleared
            // and the key change is raised by hand. The self participant is added to the new
            // schedule's list, and finally the times are cleared.
            Schedule = new ScheduleModel();
            this.schedulePriorityKey = null;
            this.Schedule.IconPriority = null;
            this.OnPropertyChanged("SchedulePriorityKey");
            AddMyselfToPartis();
            ClearTime();
        }
        #endregion

        /// <summary>
        /// Without these removals, the event source and the message bus would keep references to
        /// this instance and keep calling Rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            SystemContext.AppDataChangedEvent -= SystemContext_AppDataChangedEvent;
            MessageEventBus.Instance.UnSubscribe(MessageTokens.CreateScheduleFinishEvent, CreateScheduleFinishEventHandler);
            base.Dispose(disposing);
        }
    }
}
