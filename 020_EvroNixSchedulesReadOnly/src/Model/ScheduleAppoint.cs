using Miverio.IA.Client.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using EvroNix.DataSynchronization;

namespace EvroNix.Schedules.ReadOnly.Model
{
    /// <summary>
    /// 指派参与人的结果：选人面板确定时作为命令参数交给事项，事项用 NewParticipants 替换参与人
    /// </summary>
    public class ScheduleAppoint : ViewModelBase
    {
        private readonly List<SyncScheduleParticipant> participants;

        /// <summary>
        /// 选人面板打开时：同步缓存里的人员各一行，已是参与人的勾上
        /// </summary>
        public ScheduleAppoint(IEnumerable<SyncScheduleParticipant> participants)
        {
            // Drops the trailing "add" placeholder (SyncId "-999"), so it is never matched against
            // users or returned in NewParticipants.
            this.participants = participants.Where(a => a.SyncId != "-999").ToList();
            // One row per cached user. ScheduleUser keeps the existing participant record, so Ok()
            // can reuse it instead of creating a duplicate.
            Users = SynchManage.Instance.GetSyncDatas<SyncUserModel>(null).Select(u => new ScheduleAssignItem
            {
                User = u,
                UserName = u.DisplayName,
                ScheduleUser = this.participants.FirstOrDefault(a => a.UserId == u.SyncId),
                IsChecked = this.participants.Any(a => a.UserId == u.SyncId),
            }).ToList();
        }

        /// <summary>
        /// 可选的人员
        /// </summary>
        public List<ScheduleAssignItem> Users { get; }

        /// <summary>
        /// 选定的参与人；SyncId 为 "-999" 的是列表末尾的"添加"占位项
        /// </summary>
        public List<SyncScheduleParticipant> NewParticipants { get; set; } = new List<SyncScheduleParticipant>();

        /// <summary>
        /// 确定：原有的参与人除去取消勾选的，再加上新勾选的人
        /// </summary>
        public ScheduleAppoint Ok()
        {
            // Keeps existing participants unless their user row is unticked. Participants whose
            // user is absent from the cache are kept as well.
            NewParticipants = participants.Where(a => !Users.Any(u => !u.IsChecked && u.User.SyncId == a.UserId)).ToList();
            // Only ticked users without an existing record are added. Creator is null when no user
            // is logged in.
            NewParticipants.AddRange(Users.Where(u => u.IsChecked && u.ScheduleUser == null).Select(u => new SyncScheduleParticipant
            {
                UserId = u.User.SyncId,
                DisplayName = u.UserName,
                UserRoleType = ScheduleParticipantRole.Partic,
                Creator = SystemContext.User?.UserID,
                CreateTime = DateTime.Now,
            }));
            // Returns itself so it can be passed straight on as the command parameter.
            return this;
        }
    }
}
