/*
 * Wraps a ScheduleParticipantDto as a bindable participant. The dto constructor copies ids, role
 * and creator fields and fills DisplayName by looking up the user in SynchManage. GetDto writes
 * back only Id, UserId, UserRoleType, Creator and CreateTime. DisplayName is a snapshot taken at
 * construction, while User repeats the lookup on every read.
 */
using Miverio.IA.Client.Common;
using RelationshipDepict.Dto;
using EvroNix.Web.Contract;

namespace EvroNix.DataSynchronization
{
    public class SyncScheduleParticipant : ViewModelBase, ISyncModelBase
    {
        public SyncScheduleParticipant()
        {
        }

        public SyncScheduleParticipant(ScheduleParticipantDto dto)
        {
            Id = dto.Id;
            SyncId = dto.Id;
            UserId = dto.UserId;
            // The as-cast leaves DisplayName null when no user is registered under dto.UserId or
            // the entry is another type, so the user must be registered before the participant is
            // built for a name to appear.
            DisplayName = (SynchManage.Instance.FindBySyncId(dto.UserId) as SyncUserModel)?.DisplayName;
            UserRoleType = dto.UserRoleType;
            Creator = dto.Creator;
            CreateTime = dto.CreateTime;
        }
        public string Id { get; set; }

        /// <summary>
        /// ScheduleId is neither set by the dto constructor nor sent by GetDto.
        /// </summary>
        public string ScheduleId { get; set; }

        public string UserId { get; set; }

        public int UserRoleType { get; set; }

        public string Creator { get; set; }

        public System.DateTime CreateTime { get; set; }
        /// <summary>
        /// This direct cast throws InvalidCastException when the entry under UserId is not a
        /// SyncUserModel, and it yields null when the lookup returns null.
        /// </summary>
        public SyncUserModel User => (SyncUserModel)SynchManage.Instance.FindBySyncId(UserId);

        private string _DisplayName;

        public string DisplayName
        {
            get => _DisplayName;
            set
            {
                _DisplayName = value;
                OnPropertyChanged(nameof(DisplayName));
            }
        }
        /// <summary>
        /// 同步数据
        /// </summary>
        public void SyncData(ISyncDtoBase dtoBase)
        {

        }

        /// <summary>
        /// 用于SyncId映射的Id
        /// </summary>
        public string SyncId { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public System.DateTime? ModifyTime { get; set; }

        /// <summary>
        /// GetDto sends Id rather than SyncId, which match only when built from a dto. ScheduleId,
        /// DisplayName and ModifyTime are not sent.
        /// </summary>
        public ScheduleParticipantDto GetDto()
        {
            return new ScheduleParticipantDto()
            {
                Id = Id,
                UserId = UserId,
                UserRoleType = UserRoleType,
                Creator = Creator,
                CreateTime = CreateTime
            };
        }
    }
}
