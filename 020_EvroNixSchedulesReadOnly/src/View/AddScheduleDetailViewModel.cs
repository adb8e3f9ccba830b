/*
 * Backs a detailed schedule-creation form. It keeps its own copies of the name, description,
 * position, participants, reminders, attachments and priority, and mirrors several of them into
 * the SyncScheduleModel base. On confirm it builds a ScheduleDto from that state and pushes it as
 * a create operation. Both constructors run Init first, which wires the commands, loads the cached
 * flag icons and sets Creator and Operator to the current user. Each command handler updates this
 * state and then publishes a tracking event on MessageEventBus. SetTimeTips and SetOrderTime
 * derive display text and a sort span from either OneDate or the StartDate/EndDate pair, each with
 * optional times.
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
using System.Windows.Input;
using EvroNix.AttachFileManage;
using EvroNix.DataSynchronization;
using EvroNix.Schedules.ReadOnly.Controls;
using EvroNix.Schedules.ReadOnly.Interface;
using EvroNix.Schedules.ReadOnly.Model;

namespace EvroNix.Schedules.ReadOnly.View
{
    /// <summary>
    /// View model registered for AddScheduleDetailView; it is a SyncScheduleModel itself, so the
    /// base fields it shadows must be kept in step through the setters below.
    /// </summary>
    [RegisterViewModelUrl(typeof(AddScheduleDetailView))]
    public class AddScheduleDetailViewModel : SyncScheduleModel, IScheduleTime
    {
        /// <summary>
        /// Filled once by InitIcons from the cache. PriorityIcons filters it for the combo, and
        /// GetScheduleDto looks up the full icon here by the chosen priority key.
        /// </summary>
        private List<IconModel> IconAllList = new List<IconModel>();
        private SyncUserModel _Operator;
        private ScheduleStates _ScheduleState;
        private string _ScheduleStateStr;
        private DateTime _SendTime;
        private bool _CanEdit;
        private bool _IsSendByMe;
        private bool _CanJump;
        private string _Name;
        private string _Description;
        private string _Position;
        private ObservableCollection<SyncScheduleParticipant> _Participants = new ObservableCollection<SyncScheduleParticipant>();
        private ObservableCollection<RemindTimeModel> _RemindTimeModels = new ObservableCollection<RemindTimeModel>();
        private bool _HasRemindTime;
        private string _RemindTimeStr;
        private ObservableCollection<AttachFileInfoModel> _AttachFiles = new ObservableCollection<AttachFileInfoModel>();
        private IconModel _IconPriority = new IconModel();
        private SyncUserModel _Creator;
        private bool _HasTime;
        private string _TimeTips;
        /// <summary>
        /// Fallback times used only by SetOrderTime: 09:00 stands in for a missing start time and
        /// 19:00 for a missing end time.
        /// </summary>
        private TimeSpan StartDefault = new TimeSpan(9, 0, 0);
        private TimeSpan EndDefault = new TimeSpan(19, 0, 0);
        /// <summary>
        /// New-schedule constructor. Init must run first because the participant built below reads
        /// Creator, which Init assigns.
        /// </summary>
        public AddScheduleDetailViewModel()
        {
            this.Init();
            // One fresh GUID becomes Id, SyncId and ScheduleId. TimePickerOkCommandExecute later
            // stamps ScheduleId onto each reminder as its ObjectId.
            this.Id = (this.SyncId = this.ScheduleId = Guid.NewGuid().ToString());
            SyncScheduleParticipant participant = new SyncScheduleParticipant
            {
                UserId = SystemContext.User?.UserID,
                DisplayName = this.Creator?.DisplayName,
                ScheduleId = this.Id,
                UserRoleType = ScheduleParticipantRole.Partic,
                Creator = SystemContext.User?.UserID,
                CreateTime = DateTime.Now,
            };
            // The current user starts as the sole participant. Unlike the DTO constructor, no
            // entry with SyncId "-999" is appended here.
            this.Participants.Add(participant);
        }

        /// <summary>
        /// Builds the form from an existing ScheduleDto. Every incoming participant is recreated
        /// with the Partic role, the current user as Creator and the current time, rather than
        /// keeping the values from the DTO.
        /// </summary>
        public AddScheduleDetailViewModel(ScheduleDto dto):base(dto)
        {
            this.Init();
            this.Id = (this.SyncId = this.ScheduleId = dto.Id);
            foreach (var item in dto.Participants)
            {
                SyncScheduleParticipant participant = new SyncScheduleParticipant
                {
                    UserId = item.UserId,
                    DisplayName = (SynchManage.Instance.FindBySyncId(item.UserId) as SyncUserModel)?.DisplayName,
                    ScheduleId = this.Id,
                    UserRoleType = ScheduleParticipantRole.Partic,
                    Creator = SystemContext.User?.UserID,
                    CreateTime = DateTime.Now,
                };
                this.Participants.Add(participant);
            }
            // Appends an entry whose ids are all "-999". GetScheduleDto, OkCommandExecute and
            // IsOnlyOneUser filter on SyncId "-999", so this entry never reaches a DTO or the
            // participant count.
            this.Participants.Add(new SyncScheduleParticipant { SyncId = "-999", UserId = "-999", Id = "-999" });
        }

        private void Init()
        {
            this.InitCommand();
            this.InitIcons();
            // Explicit cast: a null lookup result passes through as null, but a non-null result of
            // another type throws here.
            SyncUserModel user = (SyncUserModel)SynchManage.Instance.FindBySyncId(SystemContext.User?.UserID);
            Creator = user;
            Operator = user;
        }
        private void InitIcons()
        {
            // When the "FlagIcons" cache entry is missing or empty, IconAllList stays empty and
            // PriorityIcons returns an empty list.
            string iconData = DataCache.Get<string>("FlagIcons");
            if (!string.IsNullOrEmpty(iconData))
            {
                var iconList = JsonConvert.DeserializeObject<List<Miverio.IA.Client.Common.Icon>>(iconData);
                foreach (var item in iconList)
                {
                    IconModel iconModel = new IconModel();
                    iconModel.Key = item.Key;
                    iconModel.Type = item.Type;
                    iconModel.Name = item.Name;
                    iconModel.Classify = item.Classify;
                    iconModel.Group = item.Group;
                    iconModel.Source = item.Source;
                    iconModel.Sort = item.Sort;
                    // Every cached icon is made visible regardless of its source data.
                    iconModel.Visibility = Visibility.Visible;
                    IconAllList.Add(iconModel);
                }
            }
        }

        /// <summary>
        /// Handles the participant picker's confirm. It replaces the whole collection, which raises
        /// a Participants change. Any "-999" entries are dropped from the picker result and exactly
        /// one is re-added at the end. base.Participants is not touched here, and any other
        /// argument type is ignored without tracking.
        /// </summary>
        private void ScheduleAppointOkCommandExecute(object obj)
        {
            if (obj is ScheduleAppoint appoint)
            {
                this.Participants = new ObservableCollection<SyncScheduleParticipant>(appoint.NewParticipants.Where(a => a.SyncId != "-999"));
                this.Participants.Add(new SyncScheduleParticipant { SyncId = "-999", UserId = "-999", Id = "-999" });
                HCommandTracking argument = new HCommandTracking
                {
                    ModuleType = "事项面板",
                    EventOpera = "详细创建",
                    OperaType = "添加参与人",
                };
                // Records an add-participant tracking event; the payload travels in
                // MessageEventArgs.Argument with a null sender argument.
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs { Argument = argument });
            }
        }

        /// <summary>
        /// Runs from Init, so both constructors get fresh HCommand instances bound to this object.
        /// </summary>
        private void InitCommand()
        {
            this.OkCommand = new HCommand(this.OkCommandExecute);
            this.CancelCommand = new HCommand(this.CancelCommandExecute);
            this.ScheduleDelUserCommand = new HCommand(this.ScheduleDelUserCommandExecute);
            this.ScheduleAppointOkCommand = new HCommand(this.ScheduleAppointOkCommandExecute);
            this.TimePickerOkCommand = new HCommand(this.TimePickerOkCommandExecute);
        }

        public ICommand ScheduleDelUserCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand OkCommand { get; set; }
        public ICommand ScheduleAppointOkCommand { get; set; }
        public ICommand TimePickerOkCommand { get; set; }

        /// <summary>
        /// Confirm handler. Validation comes first, so an empty name publishes nothing and pushes
        /// nothing. Otherwise it builds the DTO, pushes it as a Create, then raises the finish and
        /// mask events and a tracking event, in that order.
        /// </summary>
        private void OkCommandExecute(object obj)
        {
            if (!this.CheckCanAddSchedule())
            {
                return;
            }
            // A zero count clears ScheduleState, which also writes base.State through its setter
            // before GetScheduleDto runs.
            if (this.Participants.Count() == 0)
            {
                this.ScheduleState = ScheduleStates.None;
            }
            ScheduleDto scheduleDto = GetScheduleDto();
            scheduleDto.Participants = this.Participants.Where(a => a.SyncId != "-999").Select(a => a.GetDto()).ToList();
            // The outgoing State is set to 1 regardless of ScheduleState.
            scheduleDto.State = 1;
            scheduleDto.Creator = SystemContext.User.UserID;
            scheduleDto.CreateTime = DateTime.Now;
            ScheduleManage.PushScheduleChanged(scheduleDto, ScheduleOperateEnum.Create);
            MessageEventBus.Instance.Publish(MessageTokens.CreateScheduleFinishEvent, this);
            MessageEventBus.Instance.Publish(MessageTokens.ShowMask, this);

            HCommandTracking argument = new HCommandTracking
            {
                ModuleType = "事项面板",
                EventOpera = "详细创建",
                OperaType = "创建事项",
            };
            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs { Argument = argument });
        }

        /// <summary>
        /// Cancel only raises the mask event and a tracking event; no form state is reset.
        /// </summary>
        private void CancelCommandExecute(object obj)
        {
            MessageEventBus.Instance.Publish(MessageTokens.ShowMask, this);
            HCommandTracking argument = new HCommandTracking
            {
                ModuleType = "事项面板",
                EventOpera = "详细创建",
                OperaType = "取消创建",
            };
            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs { Argument = argument });
        }

        /// <summary>
        /// The only rule checked is a non-empty Name. A whitespace-only name such as "  " passes,
        /// because IsNullOrEmpty is used rather than IsNullOrWhiteSpace.
        /// </summary>
        private bool CheckCanAddSchedule()
        {
            if (string.IsNullOrEmpty(this.Name))
            {
                this.SendLightMessage("请输入事项名称", MessageImages.Error);
                return false;
            }
            return true;
        }

        private void SendLightMessage(string message, MessageImages messageImages)
        {
            MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent, new LightMessageArgs { Message = message, MessageImage = messageImages }, new MessageEventArgs());
        }

        /// <summary>
        /// Removes a participant chip. The view collection is matched by reference, while
        /// base.Participants is matched on UserId. The base entry is removed even when the object
        /// was not in the view collection.
        /// </summary>
        private void ScheduleDelUserCommandExecute(object obj)
        {
            if (obj is SyncScheduleParticipant ssp)
            {
                if (Participants.Contains(ssp))
                {
                    Participants.Remove(ssp);
                    // IsOnlyOneUser is computed, so removal must raise its change explicitly for
                    // bindings to refresh.
                    this.OnPropertyChanged("IsOnlyOneUser");
                }
                // base.Participants supports FindIndex, so it is a List; only the first entry with
                // the same UserId is removed.
                int index = base.Participants.FindIndex(x => x.UserId == ssp.UserId);
                if (index >= 0)
                {
                    base.Participants.RemoveAt(index);
                }
                if (this.Participants.Count() == 0)
                {
                    this.ScheduleState = ScheduleStates.None;
                }
                HCommandTracking argument = new HCommandTracking
                {
                    ModuleType = "事项面板",
                    EventOpera = "详细创建",
                    OperaType = "移除参与人",
                };
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs { Argument = argument });
            }
        }

        /// <summary>
        /// Expects an object[] of length 2 with the HDateTimePicker at index 1. An invalid range
        /// returns before anything is copied or tracked. An argument of the wrong shape skips the
        /// copy but still publishes the tracking event.
        /// </summary>
        private void TimePickerOkCommandExecute(object obj)
        {
            if (obj is object[] objects)
            {
                if (objects.Length==2)
                {
                    if (objects[1] is HDateTimePicker dateTimePicker)
                    {
                        // Rejects a start date after the end date. Time of day is compared below
                        // only when both dates are the same day.
                        if (dateTimePicker.BeginDate != null && dateTimePicker.EndDate != null && dateTimePicker.BeginDate > dateTimePicker.EndDate)
                        {
                            return;
                        }
                        // Example: BeginDate and EndDate both on the 5th, BeginTime 15:00 and
                        // EndTime 09:00 makes the comparison true, so the picker values are
                        // discarded.
                        if (dateTimePicker.BeginDate == dateTimePicker.EndDate && dateTimePicker.BeginDate != null)
                        {
                            if (dateTimePicker.BeginTime != null && dateTimePicker.EndTime != null && dateTimePicker.BeginTime.Value > dateTimePicker.EndTime.Value)
                            {
                                return;
                            }
                        }
                        // A single-date schedule uses the same start-before-end time rule.
                        if (dateTimePicker.OneDate != null)
                        {
                            if (dateTimePicker.BeginTime != null && dateTimePicker.EndTime != null && dateTimePicker.BeginTime.Value > dateTimePicker.EndTime.Value)
                            {
                                return;
                            }
                        }
                        // All five values are copied even when null, so clearing a field in the
                        // picker clears it here too.
                        this.OneDate = dateTimePicker.OneDate;
                        this.StartDate = dateTimePicker.BeginDate;
                        this.StartTime = dateTimePicker.BeginTime;
                        this.EndDate = dateTimePicker.EndDate;
                        this.EndTime = dateTimePicker.EndTime;
                        // Each reminder is stamped with the current user, this schedule's id and
                        // ObjectType 2 before being wrapped in a new collection.
                        List<RemindTimeModel> remindTimeModels = dateTimePicker.RemindTimes as List<RemindTimeModel>;
                        foreach (var item in remindTimeModels)
                        {
                            item.UserId = SystemContext.User.UserID;
                            item.ObjectId = this.ScheduleId;
                            item.ObjectType = 2;
                        }
                        this.RemindTimeModels = new ObservableCollection<RemindTimeModel>(remindTimeModels);
                        // Rebuilt through the setter on every append, so HasRemindTime follows
                        // each step. Names are joined with a full-width comma; for example,
                        // ViewNames "A" and "B" produce "A，B".
                        this.RemindTimeStr = string.Empty;
                        foreach (var remind in this.RemindTimeModels)
                        {
                            this.RemindTimeStr += (string.IsNullOrWhiteSpace(this.RemindTimeStr) ? "" : "，") + remind.ViewName;
                        }
                    }
                }
                HCommandTracking argument = new HCommandTracking
                {
                    ModuleType = "事项面板",
                    EventOpera = "详细创建",
                    OperaType = "添加时间",
                };
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs { Argument = argument });
            }
        }

        /// <summary>
        /// 一个人参与
        /// </summary>
        public bool IsOnlyOneUser
        {
            // Counts participants excluding the "-999" entry. The setter ignores the value and
            // only raises the change notification.
            get => Participants.Where(a => a.SyncId != "-999").Count() == 1;

            set => this.RaisePropertyChanged("IsOnlyOneUser");
        }
        /// <summary>
        /// 修改责任人
        /// </summary>
        public SyncUserModel Operator
        {
            get => this._Operator;
            set
            {
                this._Operator = value;
                this.OnPropertyChanged("Operator");
            }
        }
        public ScheduleStates ScheduleState
        {
            get { return _ScheduleState; }
            set
            {
                this._ScheduleState = value;
                this.OnPropertyChanged("ScheduleState");
                // The enum is mirrored into base.State as an int, so the base model sees each
                // state change.
                base.State = (int)value;
            }
        }

        public string ScheduleStateStr
        {
            get { return _ScheduleStateStr; }
            set
            {
                _ScheduleStateStr = value;
                RaisePropertyChanged("ScheduleStateStr");
            }
        }

        /// <summary>
        /// 发起时间
        /// </summary>
        public DateTime SendTime
        {
            get => this._SendTime;
            set
            {
                this._SendTime = value;
                this.OnPropertyChanged("SendTime");
            }
        }
        /// <summary>
        /// 是否能编辑
        /// </summary>
        public bool CanEdit
        {
            get => this._CanEdit;
            set
            {
                this._CanEdit = value;
                this.OnPropertyChanged("CanEdit");
            }
        }
        /// <summary>
        /// 是否是我发起的
        /// </summary>
        public bool IsSendByMe
        {
            get => this._IsSendByMe;
            set
            {
                this._IsSendByMe = value;
                this.OnPropertyChanged("IsSendByMe");
            }
        }
        /// <summary>
        /// 是否显示跳转到预览按钮
        /// </summary>
        public bool CanJump
        {
            get => this._CanJump;
            set
            {
                this._CanJump = value;
                this.OnPropertyChanged("CanJump");
            }
        }

        public string Name
        {
            get => this._Name;
            set
            {
                this._Name = value;
                // The getter reads _Name, so a value reaches base.Name only through this setter,
                // not the other way round.
                base.Name = value;
                this.OnPropertyChanged("Name");
            }
        }

        public string Description
        {
            get => this._Description;
            set
            {
                this._Description = value;
                // Same mirroring as Name: the local field serves bindings and base.Description is
                // kept equal.
                base.Description = value;
                this.OnPropertyChanged("Description");
            }
        }

        public string Position
        {
            get => this._Position;
            set
            {
                this._Position = value;
                // Position is mirrored into the base model the same way.
                base.Position = value;
                this.RaisePropertyChanged("Position");
            }
        }

        public ObservableCollection<SyncScheduleParticipant> Participants
        {
            get => this._Participants;
            set
            {
                this._Participants = value;
                this.OnPropertyChanged("Participants");
            }
        }

        public ObservableCollection<RemindTimeModel> RemindTimeModels
        {
            get => this._RemindTimeModels;
            set
            {
                this._RemindTimeModels = value;
                this.OnPropertyChanged("RemindTimeModels");
            }
        }

        public bool HasRemindTime
        {
            get => this._HasRemindTime;
            set
            {
                this._HasRemindTime = value;
                this.RaisePropertyChanged("HasRemindTime");
            }
        }
        public string RemindTimeStr
        {
            get => this._RemindTimeStr;
            set
            {
                this._RemindTimeStr = value;
                // HasRemindTime is derived here, so it changes before the RemindTimeStr
                // notification fires.
                this.HasRemindTime = !string.IsNullOrWhiteSpace(value);
                this.RaisePropertyChanged("RemindTimeStr");
            }
        }
        public ObservableCollection<AttachFileInfoModel> AttachFiles
        {
            get => this._AttachFiles;
            set
            {
                this._AttachFiles = value;
                this.OnPropertyChanged("AttachFiles");
            }
        }

        /// <summary>
        /// Appends with no duplicate check. When the "-999" entry is present, the new user lands
        /// after it.
        /// </summary>
        public void AddUser(SyncScheduleParticipant user)
        {
            this.Participants.Add(user);
        }

        /// <summary>
        /// Programmatic counterpart of ScheduleDelUserCommandExecute. It does the same two-list
        /// removal and state reset, but raises no IsOnlyOneUser notification and no tracking event.
        /// </summary>
        public void DelUser(SyncScheduleParticipant user)
        {
            if (user == null)
            {
                return;
            }
            this.Participants.Remove(user);
            var participant = base.Participants.FirstOrDefault(a => a.UserId == user?.UserId);
            if (participant != null)
            {
                base.Participants.Remove(participant);
            }
            // An empty view collection resets ScheduleState, which also sets base.State.
            if (this.Participants.Count() == 0)
            {
                this.ScheduleState = ScheduleStates.None;
            }
        }


        /// <summary>
        /// The priority icons the priority combo offers (group "优先级" of the cached flag icons); the
        /// priority chosen in the quick-add box stands in for the icon with its key, so the combo shows it.
        /// </summary>
        public List<IconModel> PriorityIcons => this.IconAllList.Where(x => x.Group == "优先级").Select(x => x.Key == this.IconPriority?.Key ? this.IconPriority : x).ToList();

        /// <summary>
        /// GetScheduleDto uses only this icon's Key, resolving the full icon from IconAllList.
        /// </summary>
        public IconModel IconPriority
        {
            get => this._IconPriority;
            set
            {
                this._IconPriority = value;
                this.RaisePropertyChanged("IconPriority");
            }
        }

        public SyncUserModel Creator
        {
            get => this._Creator;
            set
            {
                this._Creator = value;
                this.OnPropertyChanged("Creator");
            }
        }

        public bool HasTime
        {
            get => this._HasTime;
            set
            {
                this._HasTime = value;
                this.RaisePropertyChanged("HasTime");
            }
        }
        public string TimeTips
        {
            get => this._TimeTips;
            set
            {
                this._TimeTips = value;
                this.OnPropertyChanged("TimeTips");
                // HasTime is set after the TimeTips notification, so bindings see the new text
                // before the flag flips.
                this.HasTime = !string.IsNullOrWhiteSpace(value);
            }
        }

        /// <summary>
        /// Written only by SetOrderTime.
        /// </summary>
        public TimeSpan OrderByTime { get; private set; }

        /// <summary>
        /// Computes the span from now to the schedule's next relevant moment. The start moment is
        /// used while it lies ahead; after that the end moment is used. Missing times fall back to
        /// 09:00 and 19:00. Example: OneDate today with no times and now 10:00 gives a start of
        /// 09:00 (past), then an end of 19:00, so the span is 9 hours.
        /// </summary>
        public void SetOrderTime()
        {
            if (this.OneDate != null)
            {
                DateTime dateTime = this.OneDate.Value.Date;
                if (this.StartTime == null)
                {
                    dateTime = dateTime.Add(this.StartDefault);
                }
                else
                {
                    dateTime = dateTime.Add(this.StartTime.Value);
                }

                if (DateTime.Now < dateTime)
                {
                    this.OrderByTime = dateTime-DateTime.Now;
                    return;
                }

                // With OneDate, a set StartTime and no EndTime, dateTime keeps the start moment,
                // so the span goes negative once the start has passed.
                if (this.EndTime == null)
                {
                    if (this.StartTime == null)
                    {
                        dateTime = this.OneDate.Value.Date;
                        dateTime = dateTime.Add(this.EndDefault);
                    }
                }
                else
                {
                    dateTime = this.OneDate.Value.Date;
                    dateTime = dateTime.Add(this.EndTime.Value);
                }
                this.OrderByTime = dateTime-DateTime.Now;
                return;
            }
            if (this.StartDate != null)
            {
                var dateTime = this.StartDate.Value.Date;
                if (this.StartTime != null)
                {
                    dateTime = dateTime.Add(this.StartTime.Value); 
                }
                else
                {
                    dateTime = dateTime.Add(this.StartDefault);
                }
                // Assigned before the check, so a past start with no EndDate leaves a negative
                // span.
                this.OrderByTime = dateTime-DateTime.Now;
                if (DateTime.Now < dateTime)
                {
                    return;
                }
                if (this.EndDate == null)
                {
                    return;
                }
            }
            // Reached for a range whose start has passed, or when only EndDate is set. The end
            // moment is EndDate plus EndTime, or plus 19:00 when no end time is set.
            if (this.EndDate!=null) 
            {
                var dateTime = this.EndDate.Value.Date;
                if (this.EndTime != null)
                {
                    dateTime = dateTime.Add(this.EndTime.Value);
                }
                else
                {
                    dateTime = dateTime.Add(this.EndDefault);
                }
                this.OrderByTime = dateTime-DateTime.Now;
                return;
            }
            // Without any date, the span is DateTime.MaxValue minus SendTime. It is far larger
            // than spans computed from near dates, and smaller for later SendTime values.
            this.OrderByTime = DateTime.MaxValue - this.SendTime;
        }

        /// <summary>
        /// Builds the time label. Hours are not zero-padded but minutes are. For example, OneDate
        /// March 5 with times 9:05 and 18:00 gives "3月5日 9:05 ~ 18:00", and with neither time it
        /// gives "3月5日 全天".
        /// </summary>
        public override void SetTimeTips()
        {
            string timetips = "";
            if (this.OneDate != null)
            {
                timetips += $"{this.OneDate.Value.Month}月{this.OneDate.Value.Day}日";
                if (this.StartTime == null)
                {
                    if (this.EndTime == null)
                    {
                        timetips += " 全天";
                    }
                }
                // With only one of the two times set, the label ends with " 开始" for a start time
                // or " 截止" for an end time.
                if (this.StartTime != null && this.EndTime != null)
                {
                    timetips += $" {this.StartTime.Value.Hours}:{this.StartTime.Value.Minutes:00} ~ {this.EndTime.Value.Hours}:{this.EndTime.Value.Minutes:00}";
                }
                else if (this.StartTime != null)
                {
                    timetips += $" {this.StartTime.Value.Hours}:{this.StartTime.Value.Minutes:00} 开始";
                }
                else if (this.EndTime != null)
                {
                    timetips += $" {this.EndTime.Value.Hours}:{this.EndTime.Value.Minutes:00} 截止";
                }
                this.TimeTips = timetips;
                return;
            }
            // Range case. StartDate March 5 at 14:30 with EndDate March 7 and no end time gives
            // "3月5日 14:30 ~ 3月7日". With no dates at all the text is empty, so HasTime becomes
            // false.
            if (this.StartDate != null)
            {
                timetips += $"{ this.StartDate.Value.Month}月{ this.StartDate.Value.Day}日";
                if (this.StartTime != null)
                {
                    timetips += $" { this.StartTime.Value.Hours}:{this.StartTime.Value.Minutes:00}";
                }
                if (this.EndDate == null)
                {
                    timetips += " 开始";
                }
                else
                {
                    timetips += " ~ ";
                }
            }
            if (this.EndDate != null)
            {
                timetips += $"{ this.EndDate.Value.Month}月{ this.EndDate.Value.Day}日";
                if (this.EndTime != null)
                {
                    timetips += $" { this.EndTime.Value.Hours}:{this.EndTime.Value.Minutes:00}";
                }
                if (this.StartDate == null)
                {
                    timetips += " 截止";
                }
            }
            this.TimeTips = timetips;
        }

        /// <summary>
        /// Starts from the base DTO and overwrites the fields this view model owns: name, delay
        /// flag, description, participants, files, icons and reminders.
        /// </summary>
        public ScheduleDto GetScheduleDto()
        {

            ScheduleDto scheduleDto = base.GetScheduleDto();
            // Newlines are removed from the name, so "a\nb" is sent as "ab"; a null name stays
            // null.
            scheduleDto.Name = this.Name?.Replace("\n","");
            scheduleDto.IsDelay = this.IsDelay;
            scheduleDto.Description = this.Description;
            scheduleDto.Participants = new List<ScheduleParticipantDto>();
            foreach (var item in this.Participants.Where(a => a.SyncId != "-999"))
            {
                scheduleDto.Participants.Add(item.GetDto());
            }
            scheduleDto.ScheduleFiles = new List<FileInfoDTO>();
            foreach (var item in this.AttachFiles)
            {
                scheduleDto.ScheduleFiles.Add(item.GetDto());
            }
            List<IconModel> iconModels = new List<IconModel>();
            // The icon list already stored on the DTO is kept, except that its first icon in the
            // priority group is removed so the current choice can replace it.
            if (!string.IsNullOrEmpty(scheduleDto.IconsData))
            {
                iconModels = JsonConvert.DeserializeObject<List<IconModel>>(scheduleDto.IconsData);
                var icon = iconModels.Find(x => x.Group == "优先级");
                if (icon != null)
                {
                    _ = iconModels.Remove(icon);
                }
            }
            if (!string.IsNullOrWhiteSpace(this.IconPriority?.Key))
            {
                // Resolves the full cached icon by key, so the stored entry carries all its fields
                // rather than the possibly partial IconPriority object.
                iconModels.Add(this.IconAllList.Find(x => x.Key == this.IconPriority.Key));
            }
            scheduleDto.IconsData = JsonConvert.SerializeObject(iconModels.ToList());
            // Cleared and rebuilt from RemindTimeModels, so only the reminders last set by the
            // time picker are sent.
            scheduleDto.RemindTimeDtos.Clear();
            foreach (var item in this.RemindTimeModels)
            {
                scheduleDto.RemindTimeDtos.Add(item.GetDto());
            }
            return scheduleDto;
        }

        /// <summary>
        /// Packs the current dates, times and reminders into a ScheduleTimeModel with HasRemindTime
        /// always true. Each reminder is passed through MapTo&lt;RemindTimeModel&gt;() before being
        /// added.
        /// </summary>
        public ScheduleTimeModel GetScheduleTimeModel()
        {
            ScheduleTimeModel scheduleTimeModel = new ScheduleTimeModel()
            {
                HasRemindTime = true,
                BeginDate = StartDate,
                BeginTimes = StartTime,
                EndDate = EndDate,
                EndTimes = EndTime,
                OneDate = OneDate
            };
            if (this.RemindTimeModels != null && RemindTimeModels.Count != 0)
            {

                foreach (RemindTimeModel item in RemindTimeModels)
                {
                    scheduleTimeModel.RemindTimeModels.Add(item.MapTo<RemindTimeModel>());
                }
            }
            return scheduleTimeModel;
        }
    }
}
