using Miverio.IA.Client.Common;

namespace EvroNix.Schedules.ReadOnly.Model
{
    /// <summary>
    /// 事项页左侧"按目标"列表里的一个目标(专题)，由 ScheduleTargetDto 映射而来
    /// </summary>
    public class TargetRelation : ViewModelBase
    {
        /// <summary>
        /// 专题Id，事项的 MasterDiagramId
        /// </summary>
        public string MasterId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 目标已结束(归档)
        /// </summary>
        public bool IsEnd { get; set; }
    }
}
