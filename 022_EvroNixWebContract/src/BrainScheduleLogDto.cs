/*
 * One entry in a schedule's operation log: which schedule, the operation type, its content, and
 * the operator's account, name and time.
 */
namespace EvroNix.Web.Contract
{
    using System;

    public class BrainScheduleLogDto
    {
        public string Id { get; set; }
        public string ScheduleId { get; set; }
        public sbyte OperationType { get; set; }
        public string Content { get; set; }
        public string OperationAccountId { get; set; }
        public string OperationName { get; set; }
        public DateTime OperationTime { get; set; }
    }
}
