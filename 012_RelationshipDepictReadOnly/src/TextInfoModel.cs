/*
 * Holds the text of an item together with an optional schedule, and converts that schedule to and
 * from ScheduleDto for synchronization. Property setters raise change notifications. The five date
 * and time setters rebuild the display string TimeTips, which in turn sets HasTime, and the
 * reference setters set HasDiagaramReference. SyncData passes incoming schedule DTOs to
 * UpdateSchedule, which overwrites the model. GetScheduleDto builds the outgoing DTO, and the
 * SubjectText setter also publishes that DTO on the message bus when the text of a scheduled item
 * changes. RemoveSchedule clears the schedule's identity and sync state but leaves the time and
 * content fields in place.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Infrastructure.Core;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EvroNix.DataSynchronization;
using EvroNix.Schedules.ReadOnly.Interface;
using EvroNix.Schedules.ReadOnly.Model;
using EvroNix.Web.Contract;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 图形或日程模型表示文字的Model
    /// </summary>
    public class TextInfoModel: ViewModelBase, ISysBaseModelSerialize, ICopyModel, ISyncModelBase, IDisposable, IScheduleTime
    {
        /// <summary>
        /// Backing field that UpdateSchedule writes directly, so that applying a received schedule
        /// skips the publishing logic in the SubjectText setter.
        /// </summary>
        private string _SubjectText;
        /// <summary>
        /// Starts true, and UpdateSchedule sets it to true again; nothing in this class sets it to
        /// false.
        /// </summary>
        private bool _IsSendByMe = true;
        private string _SyncUserId;
        private SyncUserModel _Operator;
        private bool _HasSchedule;
        private string _ScheduleId;
        private string _CloudScheduleId;
        private ScheduleStates _ScheduleState;
        private int _ScheduleProgress;
        private bool _IsOfflineOperation;
        private bool _IsConflict = false;
        private bool _HasTime;
        /// <summary>
        /// Public field copied from incoming DTOs by UpdateSchedule. Unlike the properties, it
        /// raises no change notification, and GetScheduleDto does not send it back.
        /// </summary>
        public bool IsDelay = false;
        private DateTime? _OneDate;
        private DateTime? _BeginDate;
        private DateTime? _EndDate;
        private TimeSpan? _BeginTimes;
        private TimeSpan? _EndTimes;
        private string _TimeTips;

        /// <summary>
        /// Starts as an empty collection, not null. UpdateSchedule and RemoveSchedule replace it
        /// with new instances instead of clearing it, so handlers attached to the old collection's
        /// events no longer see changes.
        /// </summary>
        ObservableCollection<SyncScheduleParticipant> _Participants = new ObservableCollection<SyncScheduleParticipant>();
        /// <summary>
        /// Starts empty. UpdateSchedule replaces it only when the incoming DTO carries at least one
        /// remind time.
        /// </summary>
        List<RemindTimeModel> remindTimeModels = new List<RemindTimeModel>();
        private bool _HasFile;
        private ObservableCollection<FileInfoModel> _Files = new ObservableCollection<FileInfoModel>();
        private string quoteName;
        private ObservableCollection<IconModel> _Icons = new ObservableCollection<IconModel>();

        private bool _HasDiagaramReference = false;
        private string _ReferenceDiagramId;

        private string _CreatorId;
        private DateTime _CreateTime;
        private string _ModifierId;
        private DateTime? _ModifyTime;
        private DateTime _LocalModifyTime;

        private bool _HasPicture;
        private FileInfoModel _Picture;

        private bool _HasDescription;
        private bool _IsDescriptionChecked;
        private string _Description;

        /// <summary>
        /// Id and SyncId start as the same new GUID string. ChangeImportanceValue can later change
        /// Id without changing SyncId, so the two can drift apart.
        /// </summary>
        public TextInfoModel()
        {
            Id = Guid.NewGuid().ToString();
            SyncId = Id;
        }

        public string Id { get; set; }
        public string SubjectText
        {
            get { return this._SubjectText; }
            set
            {
                // Equality guard: assigning the same text again raises no notification and
                // publishes nothing.
                if (_SubjectText != value)
                {
                    this._SubjectText = value;
                    OnPropertyChanged("SubjectText");
                    // Only an item that has a schedule announces the change. It publishes
                    // LocalScheduleChanged with one freshly built ScheduleDto and the Update
                    // operation name, so listeners receive the full current schedule, not just the
                    // new text.
                    if (HasSchedule)
                    {
                        MessageEventArgs args = new MessageEventArgs()
                        {
                            Argument = new List<ScheduleDto> { GetScheduleDto() },
                            EventType = ScheduleOperateEnum.Update.ToString(),
                            Source = this
                        };
                        MessageEventBus.Instance.Publish(MessageTokens.LocalScheduleChanged, this, args);
                    }
                }
            }
        }

        public bool IsSendByMe
        {
            get { return _IsSendByMe; }
            set
            {
                _IsSendByMe = value;
                RaisePropertyChanged("IsSendByMe");
            }
        }

        public string SyncUserId
        {
            get { return _SyncUserId; }
            set
            {
                _SyncUserId = value;
                OnPropertyChanged("SyncUserId");
            }
        }

        public SyncUserModel Operator
        {
            get { return _Operator; }
            set
            {
                _Operator = value;
                RaisePropertyChanged("Operator");
            }
        }

        public bool HasSchedule
        {
            get { return _HasSchedule; }
            set
            {
                _HasSchedule = value;
                OnPropertyChanged("HasSchedule");
            }
        }

        public string ScheduleId
        {
            get { return _ScheduleId; }
            set
            {
                _ScheduleId = value;
                OnPropertyChanged("ScheduleId");
            }
        }

        public string CloudScheduleId
        {
            get { return _CloudScheduleId; }
            set
            {
                _CloudScheduleId = value;
                OnPropertyChanged("CloudScheduleId");
            }
        }

        public ScheduleStates ScheduleState
        {
            get { return _ScheduleState; }
            set
            {
                _ScheduleState = value;
                OnPropertyChanged("ScheduleState");
            }
        }

        public ScheduleStates LastScheduleState { get; set; }

        public int ScheduleProgress
        {
            get { return _ScheduleProgress; }
            set
            {
                _ScheduleProgress = value;
                OnPropertyChanged("ScheduleProgress");
            }
        }

        public ObservableCollection<SyncScheduleParticipant> Participants
        {
            get { return _Participants; }
            set
            {
                _Participants = value;
                OnPropertyChanged("Participants");
            }
        }

        public string MasterDiagramId { get; set; }
        public string DiagramId { get; set; }

        public bool IsOfflineOperation
        {
            get => _IsOfflineOperation;
            set
            {
                _IsOfflineOperation = value;
                OnPropertyChanged("IsOfflineOperation");
            }
        }

        public bool IsConflict
        {
            get => _IsConflict;
            set
            {
                _IsConflict = value;
                OnPropertyChanged("IsConflict");
            }
        }

        public bool IsRevertFromDeleted { get; set; }

        public bool HasTime
        {
            get => _HasTime;
            set
            {
                _HasTime = value;
                OnPropertyChanged("HasTime");
            }
        }
        /// <summary>
        /// Setting any of the five date and time properties rebuilds TimeTips from all five. The
        /// final text therefore does not depend on the order in which they are assigned.
        /// </summary>
        public DateTime? OneDate
        {
            get { return _OneDate; }
            set
            {
                _OneDate = value;
                OnPropertyChanged("OneDate");
                SetTimeTips();
            }
        }

        public DateTime? BeginDate
        {
            get { return _BeginDate; }
            set
            {
                _BeginDate = value;
                OnPropertyChanged("BeginDate");
                SetTimeTips();
            }
        }
        public DateTime? EndDate
        {
            get { return _EndDate; }
            set
            {
                _EndDate = value;
                OnPropertyChanged("EndDate");
                SetTimeTips();
            }
        }
        public TimeSpan? BeginTimes
        {
            get { return _BeginTimes; }
            set
            {
                _BeginTimes = value;
                OnPropertyChanged("BeginTimes");
                SetTimeTips();
            }
        }
        public TimeSpan? EndTimes
        {
            get { return _EndTimes; }
            set
            {
                _EndTimes = value;
                OnPropertyChanged("EndTimes");
                SetTimeTips();
            }
        }

        /// <summary>
        /// HasTime is derived here: null or empty text clears it, so a model with no dates reports
        /// no time.
        /// </summary>
        public string TimeTips
        {
            get => _TimeTips;
            set
            {
                _TimeTips = value;
                this.HasTime = !String.IsNullOrEmpty(value);
                OnPropertyChanged("TimeTips");
            }
        }

        /// <summary>
        /// Uses two formats. When OneDate is set, it takes precedence and BeginDate and EndDate are
        /// ignored; otherwise the begin and end dates are joined. Hours are not padded, while
        /// minutes are always padded to two digits.
        /// </summary>
        private void SetTimeTips()
        {
            string timeTips = "";
            // Example: OneDate 5 March, BeginTimes 9:05 and EndTimes null give "3月5日 9:05 开始".
            // With neither time set, the result is "3月5日 全天".
            if (OneDate != null)
            {
                timeTips += $"{OneDate.Value.Month}月{OneDate.Value.Day}日";
                if (BeginTimes == null && EndTimes == null)
                    timeTips += " 全天";
                if (BeginTimes != null && EndTimes!=null)
                {
                    timeTips += $" {BeginTimes.Value.Hours}:{BeginTimes.Value.Minutes:00} ~ {EndTimes.Value.Hours}:{EndTimes.Value.Minutes:00}";
                }
                else if(BeginTimes != null)
                {
                    timeTips += $" {BeginTimes.Value.Hours}:{BeginTimes.Value.Minutes:00} 开始";
                }
                else if (EndTimes != null)
                {
                    timeTips += $" {EndTimes.Value.Hours}:{EndTimes.Value.Minutes:00} 截止";
                }
                TimeTips = timeTips;
                return;
            }

            // Example: BeginDate 5 March with BeginTimes 9:00 and EndDate 7 March with no time
            // give "3月5日 9:00 ~ 3月7日". EndDate 7 March at 18:30 alone gives "3月7日 18:30 截止". Times
            // set without any date produce an empty string.
            if (BeginDate != null)
            {
                timeTips += $"{BeginDate.Value.Month}月{BeginDate.Value.Day}日";
                if (BeginTimes != null)
                    timeTips += $" {BeginTimes.Value.Hours}:{BeginTimes.Value.Minutes:00}";
                if(EndDate == null)
                timeTips += " 开始";
                else timeTips += " ~ ";
            }
            if (EndDate != null)
            {
                timeTips += $"{EndDate.Value.Month}月{EndDate.Value.Day}日";
                if (EndTimes != null)
                    timeTips += $" {EndTimes.Value.Hours}:{EndTimes.Value.Minutes:00}";
                if(BeginDate == null)
                timeTips += " 截止";

            }
            TimeTips = timeTips;

        }


        public List<RemindTimeModel> RemindTimeModels
        {
            get
            {
                return remindTimeModels;
            }
            set
            {
                remindTimeModels = value;
                OnPropertyChanged("RemindTimeModels");
            }
        }


        public bool HasFile
        {
            get => _HasFile;
            set
            {
                _HasFile = value;
                OnPropertyChanged("HasFile");
            }
        }

        public ObservableCollection<FileInfoModel> Files
        {
            get => _Files;
            set
            {
                _Files = value;
                OnPropertyChanged("Files");
            }
        }

        /// <summary>
        /// Empty input is stored as null. HasDiagaramReference follows this value, but
        /// ReferenceDiagramId also sets that flag, so whichever of the two is assigned last decides
        /// it.
        /// </summary>
        public string QuoteName
        {
            get => quoteName;
            set
            {
                quoteName = String.IsNullOrEmpty(value) ? null : value;
                this.HasDiagaramReference = !string.IsNullOrEmpty(value);
                OnPropertyChanged("QuoteName");
            }
        }

        public bool HasDiagaramReference
        {
            get => _HasDiagaramReference;
            set
            {
                _HasDiagaramReference = value;
                OnPropertyChanged("HasDiagaramReference");
            }
        }

        public string ReferenceDiagramId
        {
            get => _ReferenceDiagramId;
            set
            {
                _ReferenceDiagramId = value;
                this.HasDiagaramReference = !string.IsNullOrEmpty(value);
                OnPropertyChanged("ReferenceDiagramId");
            }
        }
        /// <summary>
        /// Plain property with no notification; it is carried as the third segment of TargetQuote.
        /// </summary>
        public string ReferenceDiagranBindUser { get; set; }
        public string CreatorId
        {
            get => _CreatorId;
            set
            {
                _CreatorId = value;
                OnPropertyChanged("CreatorId");
            }
        }
        public DateTime CreateTime
        {
            get => _CreateTime;
            set
            {
                _CreateTime = value;
                OnPropertyChanged("CreateTime");
            }
        }
        public string ModifierId
        {
            get => _ModifierId;
            set
            {
                _ModifierId = value;
                OnPropertyChanged("ModifierId");
            }
        }
        public DateTime? ModifyTime
        {
            get => _ModifyTime;
            set
            {
                _ModifyTime = value;
                OnPropertyChanged("ModifyTime");
            }
        }
        public DateTime LocalModifyTime
        {
            get => _LocalModifyTime;
            set
            {
                _LocalModifyTime = value;
                OnPropertyChanged("LocalModifyTime");
            }
        }

        public DateTime StateChangeTime { get; set; }

        public bool HasPicture
        {
            get => _HasPicture;
            set
            {
                _HasPicture = value;
                OnPropertyChanged("HasPicture");
            }
        }
        public FileInfoModel Picture
        {
            get => _Picture;
            set
            {
                _Picture = value;
                OnPropertyChanged("Picture");
            }
        }

        public ObservableCollection<IconModel> Icons
        {
            get => _Icons;
            set
            {
                _Icons = value;
                OnPropertyChanged("Icons");
            }
        }

        public string Position { get; set; }
        public bool HasDescription
        {
            get
            {
                return _HasDescription;
            }
            set
            {
                _HasDescription = value;
                OnPropertyChanged("HasDescription");
            }
        }
        public bool IsDescriptionChecked
         {
            get
            {
                return _IsDescriptionChecked;
            }
            set
            {
                _IsDescriptionChecked = value;
                OnPropertyChanged("IsDescriptionChecked");
            }
        }
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
                OnPropertyChanged("Description");
            }
        }

        public object GetData(bool ignoreOperationType = false)
        {
            return this;
        }

        public ISysBaseModelSerialize CreateModel()
        {
            var model = new TextInfoModel();

            return model;
        }

        /// <summary>
        /// MemberwiseClone copies fields only. The copy therefore keeps the same Id and SyncId and
        /// shares the Participants, Files, Icons and remind-time collections, as well as the
        /// Picture and Operator objects, with the original.
        /// </summary>
        public ICopyModel GetDeepCopyData()
        {
            return MemberwiseClone() as TextInfoModel;
        }

        /// <summary>
        /// Only an "Id" key is applied; every other key is ignored, and SyncId is left unchanged.
        /// </summary>
        public void ChangeImportanceValue(Dictionary<string, object> dic)
        {
            if (dic.ContainsKey("Id"))
                this.Id = dic["Id"].ToString();
        }


        public string SyncId { get; set; }

        /// <summary>
        /// Any DTO that is not a ScheduleDto, null included, is ignored.
        /// </summary>
        public void SyncData(ISyncDtoBase dtoBase)
        {
            var schedule = dtoBase as ScheduleDto;
            if (schedule != null)
            {
                UpdateSchedule(schedule);
            }
        }

        /// <summary>
        /// Builds the outgoing DTO from the current state; it is the counterpart of UpdateSchedule.
        /// </summary>
        public ScheduleDto GetScheduleDto()
        {
            ScheduleDto schedule = new ScheduleDto();
            schedule.MasterDiagramId = MasterDiagramId;
            schedule.CloudScheduleId = CloudScheduleId;
            schedule.DiagramId = DiagramId;
            schedule.Id = ScheduleId;
            schedule.Name = SubjectText;
            schedule.State = (int)ScheduleState;
            schedule.LastState = (int)LastScheduleState;
            schedule.OneDate = OneDate;
            schedule.StartDate = BeginDate;
            schedule.StartTime = BeginTimes;
            schedule.EndDate = EndDate;
            schedule.EndTime = EndTimes;
            schedule.NodeId = Id;
            schedule.Percentage = ScheduleProgress;

            if (Participants != null)
            {
                List<ScheduleParticipantDto> participants = new List<ScheduleParticipantDto>();
                // Participants are deduplicated by UserId and the first occurrence wins; for
                // example, two entries for the same user produce one DTO.
                foreach (SyncScheduleParticipant user in Participants)
                {
                    if (!participants.Any(p => p.UserId == user.UserId))
                    {
                        participants.Add(user.GetDto());
                    }
                }
                schedule.Participants = participants;
            }

            if (Files != null)
            {
                // Only files that already have a CloudFileId are sent, so local-only files are
                // left out. A null Files collection yields an empty list rather than null.
                schedule.ScheduleFiles = Files.Where(a=>!string.IsNullOrEmpty(a.CloudFileId)).Select(a => a.GetDto())?.ToList();
            }
            else
            {
                schedule.ScheduleFiles = new List<FileInfoDTO>();
            }

            schedule.ModifyTime = ModifyTime;
            schedule.Modifier = ModifierId;
            schedule.CreateTime = CreateTime;
            schedule.Creator = CreatorId;
            // IconsData is left unset when there are no icons. The icons are sent as one JSON
            // array string, which UpdateSchedule deserializes.
            if (Icons?.Count() > 0)
            {
                schedule.IconsData = JsonConvert.SerializeObject(Icons.ToList());
            }
            // Packs id, quote name and bind user with semicolons. Null parts become empty, so a
            // model with no reference sends ";;", which UpdateSchedule splits into three parts
            // with an empty id. A name containing ';' splits into more than three parts, which
            // UpdateSchedule does not apply.
            schedule.TargetQuote = $"{ReferenceDiagramId};{QuoteName};{ReferenceDiagranBindUser}";
            schedule.IsOfflineOperation = IsOfflineOperation;
            schedule.LocalModifyTime = LocalModifyTime;
            schedule.CloudScheduleId = this.CloudScheduleId;
            schedule.IsRevertFromDeleted = IsRevertFromDeleted;
            // Each remind time is converted with MapTo and appended to the DTO's RemindTimeDtos.
            if (RemindTimeModels != null && RemindTimeModels.Count > 0)
            {
                foreach (var item in RemindTimeModels)
                {
                    schedule.RemindTimeDtos.Add(item.MapTo<RemindTimeDto>());
                }
            }
            schedule.Description = Description;
            schedule.Position = Position;
            schedule.StateChangeTime = StateChangeTime;
            return schedule;
        }
        /// <summary>
        /// Overwrites this model from an incoming DTO. Most assignments go through setters, so each
        /// one raises its own notification, the date setters rebuild TimeTips, and HasSchedule
        /// becomes the inverse of IsDeleted.
        /// </summary>
        public void UpdateSchedule(ScheduleDto schedule)
        {
            IsSendByMe = true;
            // The creator id is looked up through SynchManage. The explicit cast throws
            // InvalidCastException if the lookup returns some other type, while a null result
            // passes through.
            Operator = (SyncUserModel)SynchManage.Instance.FindBySyncId(schedule.Creator);
            Description = schedule.Description;
            // HasDescription is only ever switched on here, never off, so an empty incoming
            // description leaves a flag that was already true still set.
            if (!HasDescription && !string.IsNullOrEmpty(Description)) HasDescription = true;
            Position = schedule.Position;
            MasterDiagramId = schedule.MasterDiagramId;
            DiagramId = schedule.DiagramId;
            ScheduleId = schedule.Id;
            CloudScheduleId = schedule.CloudScheduleId;
            CreateTime = schedule.CreateTime;
            CreatorId = schedule.Creator;
            ModifyTime = schedule.ModifyTime;
            ModifierId = schedule.Modifier;
            // Writing the backing field skips the SubjectText setter, so applying a received
            // schedule raises the notification below without publishing LocalScheduleChanged back
            // out.
            _SubjectText = schedule.Name;
            IsDelay = schedule.IsDelay;
            OnPropertyChanged("SubjectText");
            // Enum.Parse on the integer's text accepts numeric strings, so any int converts.
            // LastState, by contrast, uses a direct cast.
            ScheduleState = (ScheduleStates)Enum.Parse(typeof(ScheduleStates), schedule.State.ToString());
            LastScheduleState = (ScheduleStates)schedule.LastState;
            OneDate = schedule.OneDate;
            BeginDate = schedule.StartDate;
            BeginTimes = schedule.StartTime;
            EndDate = schedule.EndDate;
            EndTimes = schedule.EndTime;
            HasSchedule = !schedule.IsDeleted;
            IsOfflineOperation = schedule.IsOfflineOperation;
            LocalModifyTime = schedule.LocalModifyTime;
            IsRevertFromDeleted = schedule.IsRevertFromDeleted;
            ScheduleProgress = schedule.Percentage;
            StateChangeTime = schedule.StateChangeTime;
            // Incoming participants are deduplicated by UserId, as in GetScheduleDto, and a null
            // list yields an empty collection.
            ObservableCollection<SyncScheduleParticipant> participants = new ObservableCollection<SyncScheduleParticipant>();
            if (schedule.Participants != null)
            {
                foreach (ScheduleParticipantDto user in schedule.Participants)
                {
                    if (!participants.Any(a=>a.UserId == user.UserId))
                    {
                        participants.Add(new SyncScheduleParticipant(user));
                    }
                }
            }
            Participants = participants;
            ObservableCollection<FileInfoModel> files = new ObservableCollection<FileInfoModel>();
            if (schedule.ScheduleFiles != null)
            {
                foreach (FileInfoDTO file in schedule.ScheduleFiles)
                {
                    files.Add(new FileInfoModel(file));
                }
            }
            Files = files;
            // HasFile simply reflects whether any file arrived in this DTO.
            if (Files.Count > 0)
                HasFile = true;
            else
                HasFile = false;

            // A null or empty TargetQuote keeps the current reference. One part sets only the id.
            // Two or three parts update id, name and bind user only when the id differs from the
            // current one, and four or more parts are ignored. Example: "d1;Plan;u1" on a model
            // whose id is "d2" sets all three, and applying the same quote again changes nothing.
            if (!String.IsNullOrEmpty(schedule.TargetQuote))
            {
                var stringArray = schedule.TargetQuote.Split(';');
                if (stringArray.Count() == 1)
                {
                    this.ReferenceDiagramId = stringArray[0];
                }
                else if (stringArray.Count() == 2)
                {
                    if (ReferenceDiagramId != stringArray[0])
                    {
                        this.ReferenceDiagramId = stringArray[0];
                        if (!String.IsNullOrEmpty(ReferenceDiagramId))
                        {
                            QuoteName = stringArray[1];
                        }
                        else
                        {
                            // The field is assigned directly, so QuoteName raises no notification.
                            // HasDiagaramReference was already cleared by the ReferenceDiagramId
                            // setter just above.
                            quoteName = String.Empty;
                        }
                    }
                }
                else if (stringArray.Count() == 3)
                {
                    if(ReferenceDiagramId != stringArray[0])
                    {
                        this.ReferenceDiagramId = stringArray[0];
                        if (!String.IsNullOrEmpty(ReferenceDiagramId))
                        {
                            QuoteName = stringArray[1];
                            ReferenceDiagranBindUser = stringArray[2];
                        }
                        else
                        {
                            quoteName = String.Empty;
                            ReferenceDiagranBindUser = String.Empty;
                        }
                    }
                }
            }


            // Icons are replaced only when data is present; otherwise the current icons are kept.
            if (!string.IsNullOrEmpty(schedule.IconsData))
            {
                Icons = new ObservableCollection<IconModel>(JsonConvert.DeserializeObject<List<IconModel>>(schedule.IconsData));
            }

            // An empty or null list keeps the existing remind times instead of clearing them.
            if (schedule.RemindTimeDtos!=null && schedule.RemindTimeDtos.Count > 0)
            {
                List<RemindTimeModel> remindTimeModels = new List<RemindTimeModel>();
                schedule.RemindTimeDtos.ForEach(t => { remindTimeModels.Add(t.MapTo<RemindTimeModel>()); });
                RemindTimeModels = remindTimeModels;
            }
        }

        /// <summary>
        /// Drops the schedule's identity and sync state but keeps SubjectText, the dates and
        /// TimeTips, files, icons, remind times, description and LastScheduleState. Schedule ids
        /// become empty strings, while creator and modifier become null.
        /// </summary>
        public void RemoveSchedule()
        {
            HasSchedule = false;
            ScheduleId = string.Empty;
            CloudScheduleId = string.Empty;
            ModifierId = null;
            ModifyTime = null;
            Participants = new ObservableCollection<SyncScheduleParticipant>();
            CreatorId = null;
            ScheduleState = ScheduleStates.None;
            DiagramId = null;
            MasterDiagramId = null;
            IsOfflineOperation = false;
            IsRevertFromDeleted = false;
            ScheduleProgress = 0;
        }

        /// <summary>
        /// HasRemindTime is taken from HasSchedule, not from whether any remind times exist. Each
        /// remind time is passed through MapTo and added to the result's RemindTimeModels.
        /// </summary>
        public ScheduleTimeModel GetScheduleTimeModel()
        {
            var time = new ScheduleTimeModel
            {
                BeginDate = BeginDate,
                BeginTimes = BeginTimes,
                EndDate = EndDate,
                EndTimes = EndTimes,
                HasRemindTime = HasSchedule,
                OneDate = OneDate
            };

            if (RemindTimeModels != null && RemindTimeModels.Count != 0)
            {
                foreach (var item in RemindTimeModels)
                {
                    time.RemindTimeModels.Add(item.MapTo<RemindTimeModel>());
                }
            }

            return time;
        }
    }
}
