using Miverio.IA.Client.Common;
using System.Collections.Generic;
using EvroNix.DataSynchronization;

namespace EvroNix.Schedules.ReadOnly.Model
{
    /// <summary>
    /// 指派参与人的结果：选人面板确定时作为命令参数交给事项，事项用 NewParticipants 替换参与人
    /// </summary>
    public class ScheduleAppoint : ViewModelBase
    {
        /// <summary>
        /// 选定的参与人；SyncId 为 "-999" 的是列表末尾的"添加"占位项
        /// </summary>
        public List<SyncScheduleParticipant> NewParticipants { get; set; } = new List<SyncScheduleParticipant>();
    }
}
