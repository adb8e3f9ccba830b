/*
 * Log entry as supplied for import; unlike BrainScheduleLogDto it has no Id and no operator name,
 * only the operator account.
 */
namespace EvroNix.Web.Contract
{
    using System;

    public class BrainScheduleLogImportDto
    {
        public string ScheduleId { get; set; }
        public sbyte OperationType { get; set; }
        public string Content { get; set; }
        public string OperationAccountId { get; set; }
        public DateTime OperationTime { get; set; }
    }
}
