/*
 * A schedule view model built on SyncScheduleModel. The DTO constructor resolves creator and
 * operator through SynchManage, wraps participants and reminders, and picks the priority icon from
 * the icon JSON. It keeps its own Participants collection, which hides the base one; DelUser
 * removes from both, while AddUser touches only this one. SetOrderTime computes a sort key as the
 * time remaining until the next relevant start or end. SetTimeTips builds the date and time text
 * from the same OneDate, StartDate, EndDate, StartTime and EndTime values.
 */
using Miverio.IA.Client.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EvroNix.DataSynchronization;

namespace EvroNix.Schedules.ReadOnly.Model
{
    /// <summary>
    /// Adds display state, participant and reminder lists, and time-derived sort and label values
    /// on top of the synced schedule.
    /// </summary>
    public class ScheduleModel : SyncScheduleModel
    {


        /// <summary>
        /// A new schedule gets one fresh GUID used as SyncId, Id and ScheduleId alike.
        /// </summary>
        public ScheduleModel()
        {
            // These repeat the field initializers, so both lists start empty either way.
            _Participants = new ObservableCollection<SyncScheduleParticipant>();
            _RemindTimeModels = new List<RemindTimeModel>();

            StartDefault = new TimeSpan(9, 0, 0);
            EndDefault = new TimeSpan(19, 0, 0);

            var syncId = this.SyncId = Guid.NewGuid().ToString();
            var id = this.Id = syncId;
            this.ScheduleId = id;
        }

        /// <summary>
        /// 日程模型
        /// </summary>
        /// <param name="dto"></param>
        public ScheduleModel(ScheduleDto dto) : base(dto)
        {
            // Creator and Operator are both looked up from dto.Creator. The "as" cast yields null
            // when the lookup result is not a SyncUserModel.
            this.Creator = SynchManage.Instance.FindBySyncId(dto.Creator) as SyncUserModel;
            // Newlines are stripped so the name stays on one line; a null Name throws here.
            this.Name = dto.Name.Replace("\n", "");
            // Goes through the ScheduleState setter, which also copies the value into the base
            // State as an int.
            this.ScheduleState = (ScheduleStates)dto.State;
            this.Operator = SynchManage.Instance.FindBySyncId(dto.Creator) as SyncUserModel;

            // Each DTO participant is wrapped and added to this class's collection, not to
            // base.Participants; a null list throws.
            foreach (var x in dto.Participants)
            {
                Participants.Add(new SyncScheduleParticipant(x));
            }

            foreach (var item in dto.RemindTimeDtos)
            {
                RemindTimeModels.Add(new RemindTimeModel(item));
            }

            // IconsData holds a JSON list of IconModel. Find returns null when no icon has the
            // priority group name, which leaves IconPriority null.
            if (!string.IsNullOrEmpty(dto.IconsData))
            {
                var icons = JsonConvert.DeserializeObject<List<IconModel>>(dto.IconsData);
                IconPriority = icons.Find(x => x.Group == "优先级");
            }
        }

        /// <summary>
        /// 是否等待刷新
        /// </summary>
        public bool IsWaitRefresh { get; set; }
        SyncUserModel _Operator;
        /// <summary>
        /// 操作人
        /// </summary>
        public SyncUserModel Operator
        {
            get { return _Operator; }
            set { _Operator = value; OnPropertyChanged("Operator"); }
        }

        /// <summary>
        /// The enum is the view's state; the setter keeps the base integer State equal to
        /// (int)value.
        /// </summary>
        ScheduleStates _ScheduleState;
        /// <summary>
        /// 日程状态
        /// </summary>
        public ScheduleStates ScheduleState
        {
            get { return _ScheduleState; }
            set
            {
                _ScheduleState = value;
                OnPropertyChanged("ScheduleState");
                State = (int)value;
            }
        }

        DateTime _SendTime;
        /// <summary>
        /// 发送时间
        /// </summary>
        public DateTime SendTime
        {
            get { return _SendTime; }
            set { _SendTime = value; OnPropertyChanged("SendTime"); }
        }

        bool _IsSendByMe;
        /// <summary>
        /// 是否是我发送的
        /// </summary>
        public bool IsSendByMe
        {
            get { return _IsSendByMe; }
            set { _IsSendByMe = value; OnPropertyChanged("IsSendByMe"); }
        }

        bool _CanJump;
        /// <summary>
        /// 是否可以跳转
        /// </summary>
        public bool CanJump
        {
            get { return _CanJump; }
            set { _CanJump = value; OnPropertyChanged("CanJump"); }
        }

        /// <summary>
        /// Hides the base Participants. base.Participants is reached explicitly only in DelUser.
        /// </summary>
        private ObservableCollection<SyncScheduleParticipant> _Participants = new ObservableCollection<SyncScheduleParticipant>();
        /// <summary>
        /// 参与人
        /// </summary>
        public ObservableCollection<SyncScheduleParticipant> Participants
        {
            get
            {
                return _Participants;
            }
            set
            {
                _Participants = value;
                OnPropertyChanged("Participants");
            }
        }

        private List<RemindTimeModel> _RemindTimeModels = new List<RemindTimeModel>();
        /// <summary>
        /// 提醒时间数据
        /// </summary>
        public List<RemindTimeModel> RemindTimeModels
        {
            get
            {
                return _RemindTimeModels;
            }
            set
            {
                _RemindTimeModels = value;
                OnPropertyChanged("RemindTimeModels");
            }
        }

        /// <summary>
        /// Adds only to this collection; base.Participants is left unchanged.
        /// </summary>
        public void AddUser(SyncScheduleParticipant user)
        {
            Participants.Add(user);
        }

        /// <summary>
        /// Removes from this collection by reference, and from base.Participants the first entry
        /// with the same UserId.
        /// </summary>
        public void DelUser(SyncScheduleParticipant user)
        {
            if (user == null)
            {
                return;
            }

            Participants.Remove(user);
            var removeDto = base.Participants.FirstOrDefault(a => a.UserId == user?.UserId);
            if (removeDto != null)
            {
                base.Participants.Remove(removeDto);
            }

            // When the last participant is gone, the state resets to None, which also sets State
            // to 0 via the setter.
            if (Participants.Count == 0)
            {
                ScheduleState = ScheduleStates.None;
            }
        }


        IconModel _IconPriority;
        public IconModel IconPriority
        {
            get
            {
                return _IconPriority;
            }
            set
            {
                _IconPriority = value;
                OnPropertyChanged("IconPriority");
            }
        }

        SyncUserModel _Creator;
        public SyncUserModel Creator
        {
            get
            {
                return _Creator;
            }
            set
            {
                _Creator = value;
                OnPropertyChanged("Creator");
            }
        }

        string _TimeTips;
        public string TimeTips
        {
            get
            {
                return _TimeTips;
            }
            set
            {
                _TimeTips = value;
                OnPropertyChanged("TimeTips");
            }
        }

        /// <summary>
        /// 日程默认开始时间
        /// </summary>
        TimeSpan StartDefault = new TimeSpan(9, 0, 0);
        /// <summary>
        /// 日程默认截止时间
        /// </summary>
        TimeSpan EndDefault = new TimeSpan(19, 0, 0);

        /// <summary>
        /// Time from now to the schedule's relevant moment; negative once that moment has passed.
        /// Undated schedules get a very large value.
        /// </summary>
        public TimeSpan OrderByTime { get; private set; }

        /// <summary>
        /// 设置排序时间
        /// </summary>
        public void SetOrderTime()
        {
            // One-day schedules use the start (09:00 by default) while it is still ahead. After
            // that, the end is used (19:00 by default). Example: OneDate today with no times at
            // 10:00 gives today 19:00 - 10:00 = 9 hours.
            DateTime time;
            if (OneDate.HasValue)
            {
                time = OneDate.Value.Date;
                if (!StartTime.HasValue)
                {
                    time = time.Add(StartDefault);
                }
                else
                {
                    time = time.Add(StartTime.Value);
                }
                if (System.DateTime.Now < time)
                {
                    OrderByTime = time - System.DateTime.Now;
                    return;
                }
                else
                {
                    // With a StartTime but no EndTime, time keeps the passed start, so OrderByTime
                    // goes negative.
                    if (!EndTime.HasValue)
                    {
                        if (!StartTime.HasValue)
                        {
                            time = OneDate.Value.Date;
                            time = time.Add(EndDefault);
                        }
                    }
                    else
                    {
                        time = OneDate.Value.Date;
                        time = time.Add(EndTime.Value);
                    }
                    OrderByTime = time - System.DateTime.Now;
                    return;
                }
            }
            // For a date range, the start is used while it is ahead or when there is no EndDate;
            // otherwise control falls through to the end below.
            if (StartDate.HasValue)
            {
                time = StartDate.Value.Date;
                if (StartTime.HasValue)
                {
                    time = time.Add(StartTime.Value);
                }
                else
                {
                    time = time.Add(StartDefault);
                }
                OrderByTime = time - System.DateTime.Now;
                if (System.DateTime.Now < time)
                {
                    return;
                }
                else
                {
                    if (!EndDate.HasValue)
                    {
                        return;
                    }
                }
            }
            // Also reached when only EndDate is set: the end date plus EndTime, or 19:00 by
            // default.
            if (EndDate.HasValue)
            {
                time = EndDate.Value.Date;
                if (EndTime.HasValue)
                {
                    time = time.Add(EndTime.Value);
                }
                else
                {
                    time = time.Add(EndDefault);
                }
                OrderByTime = time - System.DateTime.Now;
                return;
            }
            // No dates at all: MaxValue minus SendTime is huge, and an earlier SendTime gives a
            // larger value.
            OrderByTime = DateTime.MaxValue - SendTime;
        }

        /// <summary>
        /// 展示的任务时间
        /// </summary>
        public override void SetTimeTips()
        {
            // Dates are shown as month and day without a year. Hours are not padded, while minutes
            // are padded to two digits, as in 9:05.
            var viewName = "";
            var now = DateTime.Now;
            // One-day form: no times adds the all-day word, both times show a range, and a single
            // time shows it with a start or end word.
            if (OneDate.HasValue)
            {
                viewName += string.Format("{0}月{1}日", OneDate.Value.Month, OneDate.Value.Day);
                if (!StartTime.HasValue)
                {
                    if (!EndTime.HasValue)
                    {
                        viewName += " 全天";
                    }
                }
                if (StartTime.HasValue && EndTime.HasValue)
                {
                    viewName += string.Format(" {0}:{1:00} ~ {2}:{3:00}", StartTime.Value.Hours, StartTime.Value.Minutes, EndTime.Value.Hours, EndTime.Value.Minutes);
                }
                else
                {
                    if (StartTime.HasValue)
                    {
                        viewName += string.Format(" {0}:{1:00} 开始", StartTime.Value.Hours, StartTime.Value.Minutes);
                    }
                    else if (EndTime.HasValue)
                    {
                        viewName += string.Format(" {0}:{1:00} 截止", EndTime.Value.Hours, EndTime.Value.Minutes);
                    }
                }
                TimeTips = viewName;
                return;
            }
            // Range form. Example: StartDate 3/5 with 09:00 and EndDate 3/7 without a time gives
            // "3月5日 9:00 ~ 3月7日". Only a start date gets the start word, and only an end date gets
            // the end word.
            if (StartDate.HasValue)
            {
                viewName += string.Format("{0}月{1}日", StartDate.Value.Month, StartDate.Value.Day);
                if (StartTime.HasValue)
                {
                    viewName += string.Format(" {0}:{1:00}", StartTime.Value.Hours, StartTime.Value.Minutes);
                }
                if (!EndDate.HasValue)
                {
                    viewName += " 开始";
                }
                else
                {
                    viewName += " ~ ";
                }
            }
            if (EndDate.HasValue)
            {
                viewName += string.Format("{0}月{1}日", EndDate.Value.Month, EndDate.Value.Day);
                if (EndTime.HasValue)
                {
                    viewName += string.Format(" {0}:{1:00}", EndTime.Value.Hours, EndTime.Value.Minutes);
                }
                if (!StartDate.HasValue)
                {
                    viewName += " 截止";
                }
            }
            // With no dates at all, TimeTips becomes an empty string.
            TimeTips = viewName;
        }
    }
}
