/*
 * Holds one schedule as a bindable model for synchronization. The dto constructor copies fields
 * from a ScheduleDto, and setters raise change notifications. The date and time setters also call
 * the SetTimeTips hook. GetScheduleDto builds a ScheduleDto back out and sends SyncId as its Id.
 * When CloudScheduleId is null on output, the cloud id is read from the model registered under the
 * same SyncId in SynchManage, so that registry must already hold such a model for the id to be
 * filled.
 */
using Miverio.IA.Client.Common;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using EvroNix.Web.Contract;

namespace EvroNix.DataSynchronization
{
    public class SyncScheduleModel : ViewModelBase, ISyncModelBase
    {
        public SyncScheduleModel()
        {
        }

        /// <summary>
        /// ScheduleId, HasAccept, GroupName, GroupSortTime and DelayTime are not set here and keep
        /// their defaults, so HasAccept stays true. A null list on the dto replaces the empty
        /// default list of the matching property.
        /// </summary>
        public SyncScheduleModel(ScheduleDto dto)
        {
            Id = dto.Id;
            // Id and SyncId both start as dto.Id. SyncId is the key GetScheduleDto uses for the
            // outgoing Id and for the registry lookup.
            SyncId = dto.Id;
            CloudScheduleId = dto.CloudScheduleId;
            DiagramId = dto.DiagramId;
            MasterDiagramId = dto.MasterDiagramId;
            NodeId = dto.NodeId;
            Name = dto.Name;
            CreateTime = dto.CreateTime;
            Creator = dto.Creator;
            // OneDate through EndTime go through setters that each call SetTimeTips, so an
            // override runs five times here and sees the fields filled in order. After the OneDate
            // call only OneDate is set, and StartDate through EndTime are still null until their
            // own lines run.
            OneDate = dto.OneDate;
            StartDate = dto.StartDate;
            EndDate = dto.EndDate;
            StartTime = dto.StartTime;
            EndTime = dto.EndTime;
            Participants = dto.Participants;
            State = dto.State;
            LastState = dto.LastState;
            Percentage = dto.Percentage;
            IsDeleted = dto.IsDeleted;
            IsSynced = dto.IsSynced;
            // The dto's Modifier becomes ModifierId here, and GetScheduleDto maps it back to
            // Modifier.
            ModifierId = dto.Modifier;
            ModifyTime = dto.ModifyTime;
            IconsData = dto.IconsData;
            TargetQuote = dto.TargetQuote;
            IsDelay = dto.IsDelay;
            LocalModifyTime = dto.LocalModifyTime; //本地专用属性
            IsOfflineOperation = dto.IsOfflineOperation;//本地专用属性
            IsRevertFromDeleted = dto.IsRevertFromDeleted;//本地专用属性
            ScheduleFiles = dto.ScheduleFiles;
            RemindTimeDtos = dto.RemindTimeDtos;
            Position = dto.Position;
            Description = dto.Description;
            IsChangedByOther = dto.IsChangedByOther;//本地专用属性
            StateChangeTime = dto.StateChangeTime;
        }

        public string Id { get; set; }

        private string _CloudScheduleId;
        /// <summary>
        /// 云端图形任务Id
        /// </summary>
        public string CloudScheduleId
        {
            get { return _CloudScheduleId; }
            set { _CloudScheduleId = value; RaisePropertyChanged(nameof(CloudScheduleId)); }
        }


        private string _MasterDiagramId;
        /// <summary>
        /// 所在专题Id
        /// </summary>
        public string MasterDiagramId
        {
            get { return _MasterDiagramId; }
            set { _MasterDiagramId = value; RaisePropertyChanged("MasterDiagramId"); }
        }
        /// <summary>
        /// These auto-properties, like the commented ones further down, raise no change
        /// notification, so a view bound to them does not refresh when they are set later.
        /// </summary>
        public string Creator { get; set; }
        public string DiagramId { get; set; }
        public string NodeId { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// IsSynced is a byte rather than a bool and passes between model and dto unchanged.
        /// </summary>
        public byte IsSynced { get; set; }
        public bool IsOfflineOperation { get; set; }
        public bool IsRevertFromDeleted { get; set; }

        private string _Description;
        public string Description
        {
            get { return _Description; }
            set
            {
                _Description = value;
                RaisePropertyChanged("Description");
            }
        }

        private string _Position;
        public string Position
        {
            get { return _Position; }
            set
            {
                _Position = value;
                RaisePropertyChanged("Position");
            }
        }

        private DateTime _CreateTime;
        public DateTime CreateTime
        {
            get => _CreateTime;
            set
            {
                _CreateTime = value;
                OnPropertyChanged(nameof(CreateTime));
            }
        }

        private string _ScheduleId;
        public string ScheduleId
        {
            get => _ScheduleId;
            set
            {
                _ScheduleId = value;
                OnPropertyChanged(nameof(ScheduleId));
            }
        }

        private string _Name;
        public string Name
        {
            get => _Name;
            set
            {
                _Name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        private int _State;
        public int State
        {
            get => _State;
            set
            {
                _State = value;
                OnPropertyChanged(nameof(State));
            }
        }

        private int _LastState;
        public int LastState
        {
            get => _LastState;
            set
            {
                _LastState = value;
                OnPropertyChanged(nameof(LastState));
            }
        }

        private int _Percentage;
        public int Percentage
        {
            get => _Percentage;
            set
            {
                _Percentage = value;
                OnPropertyChanged(nameof(Percentage));
            }
        }

        /// <summary>
        /// HasAccept starts true and is neither read from nor written to a ScheduleDto, so its
        /// value exists only on this model.
        /// </summary>
        private bool _HasAccept = true;
        public bool HasAccept
        {
            get => _HasAccept;
            set
            {
                _HasAccept = value;
                OnPropertyChanged(nameof(HasAccept));
            }
        }

        /// <summary>
        /// Starts as an empty list, but the dto constructor overwrites it with dto.Participants,
        /// which may be null.
        /// </summary>
        private List<ScheduleParticipantDto> _Participants = new List<ScheduleParticipantDto>();
        public List<ScheduleParticipantDto> Participants
        {
            get => _Participants;
            set
            {
                _Participants = value;
                OnPropertyChanged(nameof(Participants));
            }
        }

        private DateTime? _OneDate;
        public DateTime? OneDate
        {
            get => _OneDate;
            set
            {
                _OneDate = value;
                OnPropertyChanged(nameof(OneDate));

                // SetTimeTips runs after the notification on every set, even when the new value
                // equals the old one.
                SetTimeTips();
            }
        }

        private DateTime? _StartDate;
        public DateTime? StartDate
        {
            get => _StartDate;
            set
            {
                _StartDate = value;
                OnPropertyChanged(nameof(StartDate));
                SetTimeTips();
            }
        }

        private DateTime? _EndDate;
        public DateTime? EndDate
        {
            get => _EndDate;
            set
            {
                _EndDate = value;
                OnPropertyChanged(nameof(EndDate));
                SetTimeTips();
            }
        }

        private TimeSpan? _StartTime;
        public TimeSpan? StartTime
        {
            get => _StartTime;
            set
            {
                _StartTime = value;
                OnPropertyChanged(nameof(StartTime));
                SetTimeTips();
            }
        }

        private TimeSpan? _EndTime;
        public TimeSpan? EndTime
        {
            get => _EndTime;
            set
            {
                _EndTime = value;
                OnPropertyChanged(nameof(EndTime));
                SetTimeTips();
            }
        }

        /// <summary>
        /// Local entries without a CloudFileId stay on the model, but GetScheduleDto leaves them
        /// out of the dto.
        /// </summary>
        private List<FileInfoDTO> _ScheduleFiles = new List<FileInfoDTO>();
        public List<FileInfoDTO> ScheduleFiles
        {
            get => _ScheduleFiles;
            set
            {
                _ScheduleFiles = value;
                OnPropertyChanged(nameof(ScheduleFiles));
            }
        }

        private List<RemindTimeDto> _RemindTimeDtos = new List<RemindTimeDto>();
        public List<RemindTimeDto> RemindTimeDtos
        {
            get => _RemindTimeDtos;
            set
            {
                _RemindTimeDtos = value;
                OnPropertyChanged(nameof(RemindTimeDtos));
            }
        }

        /// <summary>
        /// 同步数据
        /// </summary>
        public void SyncData(ISyncDtoBase dtoBase)
        {

        }

        /// <summary>
        /// 用于SyncId映射的Id，每日任务的Id就是LocalId
        /// </summary>
        public string SyncId { get; set; }

        /// <summary>
        /// 修改人id
        /// </summary>
        public string ModifierId { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? ModifyTime { get; set; }

        /// <summary>
        /// 本地修改时间
        /// </summary>
        public DateTime LocalModifyTime { get; set; }
        /// <summary>
        /// 图标数据
        /// </summary>
        public string IconsData { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string TargetQuote { get; set; }
        /// <summary>
        /// 是否被推迟
        /// </summary>
        public bool IsDelay { get; set; }

        /// <summary>
        /// 本地列表任务分组属性
        /// </summary>
        public string GroupName { get; set; }
        /// <summary>
        /// 状态修改时间
        /// </summary>
        public DateTime? StateChangeTime { get; set; }
        /// <summary>
        /// 任务分组排序属性
        /// </summary>
        public DateTime GroupSortTime { get; set; }
        /// <summary>
        /// 任务推迟时间
        /// </summary>
        public DateTime DelayTime { get; set; }


        /// <summary>
        /// 是否被其他端修改过
        /// </summary>
        public bool IsChangedByOther { get; set; }

        /// <summary>
        /// Empty hook that the five date and time setters call after each change. A derived class
        /// can override it to recompute whatever depends on OneDate, StartDate, EndDate, StartTime
        /// and EndTime.
        /// </summary>
        public virtual void SetTimeTips()
        {
        }

        /// <summary>
        /// Builds a new dto from the current state. ScheduleId, HasAccept, GroupName,
        /// GroupSortTime, DelayTime and ModifyTime are not sent. Participants and RemindTimeDtos
        /// are assigned as they are.
        /// </summary>
        public ScheduleDto GetScheduleDto()
        {
            // ScheduleFiles keeps only entries with a non-empty CloudFileId, so three files where
            // one lacks a cloud id give a list of two, and a null list stays null. A null
            // StateChangeTime is sent as DateTime.MinValue.
            var dto = new ScheduleDto()
            {
                Id = SyncId,
                Name = Name,
                CloudScheduleId = CloudScheduleId,
                MasterDiagramId = MasterDiagramId,
                DiagramId = DiagramId,
                NodeId = NodeId,
                Creator = Creator,
                OneDate = OneDate,
                StartDate = StartDate,
                StartTime = StartTime,
                EndDate = EndDate,
                EndTime = EndTime,
                State = State,
                LastState = LastState,
                Percentage = Percentage,
                CreateTime = CreateTime,
                Description = Description,
                Position = Position,
                IsDeleted = IsDeleted,
                IsSynced = IsSynced,
                Participants = Participants,
                IconsData = IconsData,
                TargetQuote = TargetQuote,
                IsDelay = IsDelay,
                IsOfflineOperation = IsOfflineOperation,
                LocalModifyTime = LocalModifyTime,
                Modifier = this.ModifierId,
                IsRevertFromDeleted = IsRevertFromDeleted,
                ScheduleFiles = ScheduleFiles?.Where(a => !string.IsNullOrEmpty(a.CloudFileId)).ToList(),
                RemindTimeDtos = RemindTimeDtos,
                IsChangedByOther = IsChangedByOther,
                StateChangeTime = StateChangeTime ?? DateTime.MinValue,
            };

            // 如果云端任务 id 存在，把 id 存入 dto 的 CloudScheduleId 的属性，传给云端，方便云端处理完后，返回任务。
            if (dto.CloudScheduleId == null)
            {
                // Reached only when CloudScheduleId is null. An empty string skips this lookup and
                // is sent as it is. The as-cast gives null when nothing is registered under SyncId
                // or the entry is another type, and the dto then keeps a null cloud id. If the
                // registered entry is this same instance, its CloudScheduleId is also null, so
                // only a different instance with the same SyncId can supply one.
                var schedule = SynchManage.Instance.FindBySyncId(SyncId) as SyncScheduleModel;

                // An empty cloud id on the registered model is not copied, so the dto keeps null
                // rather than an empty string.
                if (schedule != null && !string.IsNullOrEmpty(schedule.CloudScheduleId))
                {
                    dto.CloudScheduleId = schedule.CloudScheduleId;
                }
            }

            // The caller gets the dto with any cloud id found in the registry already filled in.
            return dto;
        }
    }

}
