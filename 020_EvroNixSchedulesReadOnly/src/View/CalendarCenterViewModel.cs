/*
 * Builds the month calendar's list of appointments from synchronized schedule records and turns
 * calendar gestures into schedule edits. InitData reads every synchronized schedule, filters it by
 * the current view mode, the excluded states and the hide-finished flag, and maps each remaining
 * record to a coloured CustomAppointment. The constructor, the IsHideFinish setter, the reload
 * event and a saved detail edit all rerun it. Creating from a calendar slot fills a ScheduleDto
 * from the slot's range and shows an add dialog through the message bus, and a finished creation
 * appends the new appointment. UpdateAppointment writes a dragged or resized appointment's range
 * back into its ScheduleDto and pushes the change.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using EvroNix.DataSynchronization;
using EvroNix.Schedules.ReadOnly.Model;
using EvroNix.Schedules.ReadOnly.Util;
using Telerik.Windows.Controls.ScheduleView;

namespace EvroNix.Schedules.ReadOnly.View
{
    /// <summary>
    /// 显示日历(月视图)控件
    /// </summary>
    [RegisterViewModelUrl(typeof(CalendarCenterView))]
    public class CalendarCenterViewModel : HViewModelBase
    {
        #region 声明
        /// <summary>
        /// Sentinel compared against an appointment's End in both mapping methods; an End equal to
        /// it is replaced by the midnight after Start's date.
        /// </summary>
        static DateTime DefaultMinDate = new DateTime(1000, 1, 1, 1, 0, 0);
        ScheduleModel schedule = new ScheduleModel();

        /// <summary>
        /// Master diagram ids used by the ToTarget view mode; the reload event replaces this list
        /// when it carries a source.
        /// </summary>
        public List<string> SelectedMasterIds { get; set; } = new List<string>();

        private string currentMonth;

        /// <summary>
        /// View mode set through the reload event; InitData picks its participant or diagram filter
        /// from it.
        /// </summary>
        private ScheduleSeeEnum SeeEnum = ScheduleSeeEnum.ScheduleToDo;

        private bool _IsHideFinish;
        private ObservableCollection<CustomAppointment> appointments = new ObservableCollection<CustomAppointment>();
        private DateTime currentDate = DateTime.Now.Date;

        /// <summary>
        /// InitData removes schedules whose state is in this list, so with these defaults running
        /// and finished schedules are not shown. A null or empty list turns this filter off.
        /// </summary>
        public List<int> FilterStates = new List<int> { TaskStates.TaskRunning, TaskStates.TaskFinish };


        /// <summary>
        /// Working list rebuilt on each InitData call; it holds the filtered schedules before they
        /// are mapped.
        /// </summary>
        private List<SyncScheduleModel> syncSchedules;
        #endregion

        #region 构造
        public CalendarCenterViewModel()
        {
            CreateDetailScheduleCommand = new HCommand(CreateDetailScheduleCommandExecute);
            OpenScheduleDetailCommand = new HCommand(OpenScheduleDetailCommandExecute);
            // Both handlers live on the shared bus, and UnSubscribe removes the creation handler.
            // Data is loaded at once so the calendar is filled on construction.
            MessageEventBus.Instance.Subscribe(MessageTokens.CreateScheduleFinishEvent, CreateScheduleFinishEventHandler);
            MessageEventBus.Instance.Subscribe(MessageTokens.ReloadCalendarDataEvent, ReloadCalendarDataEventHandler);
            InitData();
        }
        #endregion


        #region 属性
        public ScheduleModel Schedule
        {
            get
            {
                return schedule;
            }
            set
            {
                schedule = value;
                OnPropertyChanged(nameof(Schedule));
            }
        }
        public ObservableCollection<CustomAppointment> Appointments
        {
            get
            {
                return appointments;
            }
            set
            {
                appointments = value;
                OnPropertyChanged(nameof(Appointments));
            }
        }

        public string CurrentMonth
        {
            get
            {
                return string.Format("{0}月", CurrentDate.Month);
            }
            set
            {
                currentMonth = value;
                OnPropertyChanged(nameof(CurrentDate));
            }
        }

        public DateTime CurrentDate
        {
            get
            {
                return currentDate;
            }
            set
            {
                currentDate = value;
                OnPropertyChanged(nameof(CurrentDate));
            }
        }


        public bool IsHideFinish
        {
            get
            {
                return _IsHideFinish;
            }
            set
            {
                _IsHideFinish = value;
                OnPropertyChanged(nameof(IsHideFinish));
                // Toggling the flag rebuilds the whole appointment collection, so the change shows
                // at once.
                InitData();
            }
        }
        #endregion

        #region 命令
        public ICommand CreateDetailScheduleCommand
        {
            get; set;
        }
        public ICommand OpenScheduleDetailCommand
        {
            get; set;
        }

        #endregion



        #region 方法

        /// <summary>
        /// Starts a fresh ScheduleModel with the current user as a participant; it runs before each
        /// new creation.
        /// </summary>
        private void Rest()
        {
            Schedule = new ScheduleModel();
            AddMyselfToPartis();
        }
        private void AddMyselfToPartis()
        {
            // The current user's synchronized user record is looked up by id and added with the
            // plain participant role, keyed to the new schedule's Id.
            SyncUserModel user = (SyncUserModel)SynchManage.Instance.FindBySyncId(SystemContext.User?.UserID);
            SyncScheduleParticipant syncScheduleParticipant = new SyncScheduleParticipant
            {
                UserId = user.SyncId,
                ScheduleId = Schedule.Id,
                UserRoleType = ScheduleParticipantRole.Partic,
                Creator = SystemContext.User?.UserID,
                CreateTime = DateTime.Now
            };
            Schedule.Participants.Add(syncScheduleParticipant);
        }
        /// <summary>
        /// Handles a right-click create on the calendar. obj is the selected Slot when there is
        /// one; without a slot the dto keeps the fresh model's dates. The dialog is shown through
        /// ShowMask, and nothing is saved here.
        /// </summary>
        private void CreateDetailScheduleCommandExecute(object obj)
        {
            try
            {
                Rest();
                ScheduleDto dto = Schedule.GetScheduleDto();
                dto.Participants = Schedule.Participants.Select(a => (ScheduleParticipantDto)a.GetDto()).ToList();
                dto.State = ScheduleDto.StateOptions.ToDo;
                dto.Creator = SystemContext.User.UserID;
                dto.CreateTime = DateTime.Now;
                if (obj != null && obj is Slot dateSpan)
                {
                    // 如果是通过点击全天(上午,下午)或者点击某一天日期格子创建事项,创建为一天的事项
                    if (dateSpan.Start.TimeOfDay.TotalSeconds == 0 && dateSpan.End.TimeOfDay.TotalSeconds == 0
                            && (dateSpan.End.Date - dateSpan.Start.Date).TotalDays == 1)
                    {
                        // A slot from 00:00 on one day to 00:00 the next, e.g. 5 Mar 00:00 to 6
                        // Mar 00:00, becomes a single-day item with OneDate 5 Mar and no times.
                        dto.OneDate = dateSpan.Start.Date;

                    }
                    else
                    {
                        dto.StartDate = dateSpan.Start.Date;
                        // The exclusive end is turned into the last covered date. For example, a
                        // slot ending 8 Mar 00:00 gives EndDate = 7 Mar, and a timed end of 8 Mar
                        // 10:00 gives EndDate = 8 Mar with EndTime 10:00.
                        dto.EndDate = dateSpan.End.TimeOfDay.TotalSeconds != 0 ? dateSpan.End.Date : dateSpan.End.Date.AddDays(-1);
                        // Times are set only when they are not midnight. A slot from 5 Mar 09:00
                        // to 5 Mar 10:00 gives StartDate and EndDate 5 Mar with StartTime 09:00
                        // and EndTime 10:00, while a multi-day whole-day range keeps both times
                        // empty.
                        if (dateSpan.Start.TimeOfDay.TotalSeconds != 0)
                        {
                            dto.StartTime = dateSpan.Start.TimeOfDay;
                        }
                        if (dateSpan.End.TimeOfDay.TotalSeconds != 0)
                        {
                            dto.EndTime = dateSpan.End.TimeOfDay;
                        }
                    }


                }

                // The dialog's model gets the dto plus the fresh model's name and reminders, and
                // is opened as editable and sent by the current user.
                AddScheduleDetailViewModel viewModel = new AddScheduleDetailViewModel(dto);
                viewModel.Name = Schedule.Name;
                if (Schedule.RemindTimeModels != null)
                {
                    viewModel.RemindTimeModels = new ObservableCollection<RemindTimeModel>(schedule.RemindTimeModels);
                    viewModel.RemindTimeStr = string.Empty;
                    foreach (var item in schedule.RemindTimeModels)
                    {
                        // Reminder names are joined with a full-width comma, with no separator
                        // before the first one.
                        viewModel.RemindTimeStr += (string.IsNullOrWhiteSpace(viewModel.RemindTimeStr) ? "" : "，") + item.ViewName;
                    }
                    
                }
                viewModel.CanEdit = true;
                viewModel.IsSendByMe = true;
                AddScheduleDetailView addScheduleDetailView = new AddScheduleDetailView(viewModel);
               // 埋点:日历中右键新建事项
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new HCommandTracking { ModuleType = "事项面板", EventOpera = "日历", OperaType = "右键新建事项" } });
                // A tracking event is published first, then the view itself goes out as the
                // ShowMask argument for the host to display.
                MessageEventBus.Instance.Publish(MessageTokens.ShowMask, this, new MessageEventArgs() { Argument = addScheduleDetailView });
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "创建事项失败！");
            }
        }

        /// <summary>
        /// 打开详情页面
        /// </summary>
        /// <param name="obj"></param>
        private void OpenScheduleDetailCommandExecute(object obj)
        {
            if (obj != null)
            {
                if (obj is CustomAppointment app)
                {
                    // The detail view edits the ScheduleDto kept in the appointment's OldSource,
                    // and its callback reports which button ended the session.
                    ScheduleDetailView scheduleDetailView = new ScheduleDetailView(new ScheduleDetailViewModel(app.OldSource as ScheduleDto, ((dto, e) =>
                       {
                           switch (e)
                           {
                               case ScheduleDetailViewModel.BtnExecute.Save:
                                   // Save stamps the local modify time, pushes the change as
                                   // Modifying and swaps in a freshly mapped appointment. It then
                                   // rebuilds the whole collection from synchronized data.
                                   dto.LocalModifyTime = DateTime.Now;
                                   ScheduleManage.PushScheduleChanged(dto, ScheduleOperateEnum.Modifying);
                                   var appointment = ScheduleDtoMapToAppointment(dto);
                                   appointment.OldSource = dto;
                                   Appointments.Remove(app);
                                   Appointments.Add(appointment);
                                   InitData();
                                   break;
                               // Quit and Delete only take the appointment off the calendar;
                               // nothing is pushed here.
                               case ScheduleDetailViewModel.BtnExecute.Quit:
                                   Appointments.Remove(app);
                                   break;
                               case ScheduleDetailViewModel.BtnExecute.Delete:
                                   Appointments.Remove(app);
                                   break;
                               default:
                                   break;
                           }
                           // After any button, ShowMask is published with no argument.
                           MessageEventBus.Instance.Publish(MessageTokens.ShowMask, this, null);
                       })));
                    MessageEventBus.Instance.Publish(MessageTokens.ShowMask, this, new MessageEventArgs() { Argument = scheduleDetailView });
                }
            }



        }


        /// <summary>
        /// 因为业务重构，时间响应数据修改，改变月视图显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void ReloadCalendarDataEventHandler(object sender, MessageEventArgs args)
        {
            // Only an argument of type ScheduleSeeEnum switches the view mode and reloads; any
            // other argument is ignored.
            if (args.Argument != null)
            {
                if (args.Argument is ScheduleSeeEnum scheduleSee)
                {
                    SeeEnum = scheduleSee;
                    if (args.Source != null)
                    {
                        // Source is read as a list of master diagram ids; a Source that is not a
                        // List<string> sets this to null.
                        SelectedMasterIds = args.Source as List<string>;
                    }
                    InitData();
                }
            }
        }

        /// <summary>
        /// 获取 viewmodel内部的Dto,同步状态
        /// </summary>
        /// <returns></returns>
        public ScheduleDto GetScheduleDto()
        {
            return Schedule.GetScheduleDto();
        }

        /// <summary>
        /// 转换展示模型
        /// </summary>
        /// <param name="scheduleNode"></param>
        /// <returns></returns>
        public static CustomAppointment ScheduleNodeMapToAppointment(SyncScheduleModel scheduleNode)
        {
            // Maps a synchronized schedule to a calendar item, and OldSource keeps a ScheduleDto
            // taken from it so later edits work on the dto. StartDate wins over OneDate, and
            // CreateTime is the fallback start when neither is set.
            CustomAppointment appointment = new CustomAppointment
            {
                Subject = scheduleNode.Name,
                Location = scheduleNode.Position,
                OldSource = scheduleNode.GetScheduleDto(),
                State=scheduleNode.State,
            };
            if (scheduleNode.StartDate != null)
            {
                appointment.Start = scheduleNode.StartDate.Value;
            }
            else
            {
                if (scheduleNode.OneDate != null)
                {
                    // A one-day item gets Start and End on the same date at 00:00 unless EndDate
                    // or the times below change them.
                    appointment.Start = scheduleNode.OneDate.Value;
                    appointment.End = scheduleNode.OneDate.Value;
                }
                else
                {
                    appointment.Start = scheduleNode.CreateTime;
                }
            }
            // Without EndTime the end is exclusive: StartDate 5 Mar and EndDate 7 Mar give Start 5
            // Mar 00:00 and End 8 Mar 00:00. With EndTime 10:00, End becomes 7 Mar 10:00 once the
            // time is added below.
            if (scheduleNode.EndDate != null)
            {
                if (scheduleNode.EndTime == null)
                {
                    appointment.End = scheduleNode.EndDate.Value.AddDays(1);
                }
                else
                {
                    appointment.End = scheduleNode.EndDate.Value;
                }

            }

            // Times replace the time of day on the dates already chosen, so StartDate 5 Mar with
            // StartTime 09:00 gives 5 Mar 09:00.
            if (scheduleNode.StartTime != null)
            {
                appointment.Start = appointment.Start.Date.Add(scheduleNode.StartTime.Value);
            }
            if (scheduleNode.EndTime != null)
            {
                appointment.End = appointment.End.Date.Add(scheduleNode.EndTime.Value);
            }

            // 结束时间为明天00：00:00
            if (appointment.End == DefaultMinDate && appointment.Start != DefaultMinDate)
            {
                // For example, Start 5 Mar 09:00 with End still at DefaultMinDate gives End 6 Mar
                // 00:00. An item whose Start is also the sentinel keeps it.
                appointment.End = appointment.Start.Date.AddDays(1d);
            }

            // The background colour follows State; a state outside these five leaves
            // BackgroundBrush unset.
            switch (scheduleNode.State)
            {
                case TaskStates.TaskRunning:
                    appointment.BackgroundBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EF6666"));
                    break;
                case TaskStates.TaskFinish:
                    appointment.BackgroundBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#53AE50"));
                    break;
                case TaskStates.TaskObsolete:
                    appointment.BackgroundBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#B0B0B0"));
                    break;
                case TaskStates.TaskPlanned:
                    appointment.BackgroundBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5CA8FF"));
                    break;
                case TaskStates.TaskRegular:
                    appointment.BackgroundBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF9330"));
                    break;
                default:
                    break;
            }
            return appointment;
        }


        /// <summary>
        /// 转换展示模型
        /// </summary>
        public static CustomAppointment ScheduleDtoMapToAppointment(ScheduleDto scheduleDto)
        {
            // Uses the same date rules and colours as ScheduleNodeMapToAppointment, but OldSource
            // is the given dto itself, so edits made through the appointment reach the caller's
            // object.
            CustomAppointment appointment = new CustomAppointment
            {
                Subject = scheduleDto.Name,
                Location = scheduleDto.Position,
                OldSource = scheduleDto,
                State=scheduleDto.State
            };
            if (scheduleDto.StartDate != null)
            {
                appointment.Start = scheduleDto.StartDate.Value;
            }
            else
            {
                if (scheduleDto.OneDate != null)
                {
                    appointment.Start = scheduleDto.OneDate.Value;
                    appointment.End = scheduleDto.OneDate.Value;
                }
                else
                {
                    appointment.Start = scheduleDto.CreateTime;
                }
            }
            if (scheduleDto.EndDate != null)
            {
                if (scheduleDto.EndTime == null)
                {
                    appointment.End = scheduleDto.EndDate.Value.AddDays(1);
                }
                else
                {
                    appointment.End = scheduleDto.EndDate.Value;
                }

            }

            if (scheduleDto.StartTime != null)
            {
                appointment.Start = appointment.Start.Date.Add(scheduleDto.StartTime.Value);
            }
            if (scheduleDto.EndTime != null)
            {
                appointment.End = appointment.End.Date.Add(scheduleDto.EndTime.Value);
            }
            // 结束时间为明天00：00:00
            if (appointment.End == DefaultMinDate && appointment.Start != DefaultMinDate)
            {
                appointment.End = appointment.Start.Date.AddDays(1d);
            }
            switch (scheduleDto.State)
            {
                case TaskStates.TaskRunning:
                    appointment.BackgroundBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EF6666"));
                    break;
                case TaskStates.TaskFinish:
                    appointment.BackgroundBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#53AE50"));
                    break;
                case TaskStates.TaskObsolete:
                    appointment.BackgroundBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#B0B0B0"));
                    break;
                case TaskStates.TaskPlanned:
                    appointment.BackgroundBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5CA8FF"));
                    break;
                case TaskStates.TaskRegular:
                    appointment.BackgroundBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF9330"));
                    break;
                default:
                    break;
            }
            return appointment;
        }

        /// <summary>
        /// Rebuilds Appointments from the synchronized store. Records are dropped when they are
        /// deleted, null, not accepted or obsolete, then by the view mode, then by FilterStates and
        /// IsHideFinish. The result is assigned as a new collection so the property change reaches
        /// the calendar.
        /// </summary>
        public void InitData()
        {
            ObservableCollection<CustomAppointment> appointments = new ObservableCollection<CustomAppointment>();

            syncSchedules = new List<SyncScheduleModel>();
            foreach (SyncScheduleModel item in SynchManage.Instance.GetSyncDatas<SyncScheduleModel>(null).Where(t => !t.IsDeleted).ToList())
            {
                if (item != null)
                {
                    if (item.HasAccept && item.State!=TaskStates.TaskObsolete)
                    {
                        syncSchedules.Add(item);
                    }
                }
            }
            switch (SeeEnum)
            {
                case ScheduleSeeEnum.ScheduleToDo:
                    syncSchedules = syncSchedules.Where(T => T.Participants.Any(K => K.UserId == SystemContext.User.UserID)).ToList();
                    break;
                case ScheduleSeeEnum.ScheduleDistribute:
                    // Distribute keeps schedules with a participant that the current user created
                    // for someone other than themselves.
                    syncSchedules = syncSchedules.Where(T => T.Participants.Any(K => K.Creator == SystemContext.User.UserID && K.Creator != K.UserId)).ToList();
                    break;
                case ScheduleSeeEnum.ToTarget:
                    // ToTarget keeps schedules linked to one of the selected master diagrams, and
                    // schedules without a diagram id are dropped. ToType adds no filter.
                    syncSchedules = syncSchedules.Where(T => !string.IsNullOrEmpty(T.MasterDiagramId) && SelectedMasterIds.Contains(T.MasterDiagramId)).ToList();
                    break;
                case ScheduleSeeEnum.ToType:
                    break;
                default:
                    break;
            }
            if (FilterStates != null && FilterStates.Count > 0)
            {
                syncSchedules = syncSchedules.Where(t => !FilterStates.Contains(t.State)).ToList();
            }
            // The page's hide-finished option also hides finished tasks.
            if (IsHideFinish)
            {
                syncSchedules = syncSchedules.Where(t => t.State != TaskStates.TaskFinish).ToList();
            }

            foreach (var item in syncSchedules)
            {
                var appointment = ScheduleNodeMapToAppointment(item);
                appointments.Add(appointment);
            }
            Appointments = appointments;
            
        }
        #endregion

        /// <summary>
        /// Appends the schedule from a finished add dialog without rerunning the filters, so it
        /// shows even when InitData would hide it, until the next rebuild. Senders that are not
        /// AddScheduleDetailViewModel are ignored.
        /// </summary>
        private void CreateScheduleFinishEventHandler(object sender, MessageEventArgs args)
        {
            AddScheduleDetailViewModel viewModel = sender as AddScheduleDetailViewModel;
            if (viewModel != null)
            {
                var custom = ScheduleDtoMapToAppointment(viewModel.GetScheduleDto());
                Appointments.Add(custom);
            }
        }
        

        /// <summary>
        /// Removes the creation handler from the shared bus.
        /// </summary>
        public void UnSubscribe()
        {
            MessageEventBus.Instance.UnSubscribe(MessageTokens.CreateScheduleFinishEvent, CreateScheduleFinishEventHandler);
        }

        /// <summary>
        /// Writes a moved or resized appointment back to its ScheduleDto, records the current user
        /// and time as modifier, and pushes the change as TimeChanging. Appointments whose
        /// OldSource is not a ScheduleDto are left alone.
        /// </summary>
        public void UpdateAppointment(CustomAppointment custom)
        {
            if (custom != null)
            {
                ScheduleDto scheduleDto = custom.OldSource as ScheduleDto;
                if (scheduleDto != null)
                {
                    // A span from midnight to the next midnight, e.g. 5 Mar 00:00 to 6 Mar 00:00,
                    // is stored as OneDate 5 Mar with no start or end date.
                    if (custom.Start.TimeOfDay.TotalSeconds == 0 && custom.End.TimeOfDay.TotalSeconds == 0
                            && (custom.End.Date - custom.Start.Date).TotalDays == 1)
                    {
                        scheduleDto.OneDate = custom.Start.Date;
                        scheduleDto.StartDate = null;
                        scheduleDto.EndDate = null;
                    }
                    else
                    {
                        // StartDate keeps the full start including its time of day, whereas the
                        // slot-based creation stores only the date.
                        scheduleDto.StartDate = custom.Start;
                        scheduleDto.OneDate = null;
                        if (custom.Start.TimeOfDay.TotalSeconds != 0)
                        {
                            scheduleDto.StartTime = custom.Start.TimeOfDay;
                        }
                        if (custom.End.TimeOfDay.TotalSeconds != 0)
                        {
                            scheduleDto.EndTime = custom.End.TimeOfDay;
                            scheduleDto.EndDate = custom.End;
                        }
                        else
                        {
                            // A midnight end is exclusive, so End 8 Mar 00:00 is stored as EndDate
                            // 7 Mar 00:00; a timed end keeps both its date and its time.
                            scheduleDto.EndDate = custom.End.AddDays(-1);
                        }
                    }

                    // Times are written again for every case, so a midnight value clears the
                    // matching time and a one-day item ends with both times null. For example, 5
                    // Mar 09:00 to 7 Mar 00:00 gives StartTime 09:00 and EndTime null.
                    if (custom.Start.TimeOfDay.TotalSeconds == 0)
                    {
                        scheduleDto.StartTime = null;
                    }
                    else
                    {
                        scheduleDto.StartTime = custom.Start.TimeOfDay;
                    }
                    if (custom.End.TimeOfDay.TotalSeconds == 0)
                    {
                        scheduleDto.EndTime = null;
                    }
                    else
                    {
                        scheduleDto.EndTime = custom.End.TimeOfDay;
                    }

                    // 更新修改人及修改时间
                    scheduleDto.Modifier = SystemContext.User.UserID;
                    scheduleDto.ModifyTime = DateTime.Now;
                    ScheduleManage.PushScheduleChanged(scheduleDto, ScheduleOperateEnum.TimeChanging);
                }

            }
        }
    }
}
