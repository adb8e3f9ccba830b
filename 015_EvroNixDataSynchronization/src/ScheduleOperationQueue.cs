/*
 * Pairs a schedule with the operation to apply to it, under an Id, as one queued entry.
 */
using RelationshipDepict.Dto;

namespace EvroNix.DataSynchronization
{
    public class ScheduleOperationQueue
    {
        public string Id { get; set; }
        public ScheduleDto Schedule { get; set; }
        public ScheduleOperateEnum OperationEnum { get; set; }
    }
}
