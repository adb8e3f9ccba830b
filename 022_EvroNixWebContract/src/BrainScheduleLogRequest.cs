/*
 * Query for schedule log entries filtered by schedule ids and operation types; both lists start
 * empty rather than null.
 */
namespace EvroNix.Web.Contract
{
    using System.Collections.Generic;

    public class BrainScheduleLogRequest
    {
        public BrainScheduleLogRequest()
        {
            ScheduleIds = new List<string>();
            OperationTypes = new List<sbyte>();
        }

        public List<string> ScheduleIds { get; set; }

        public List<sbyte> OperationTypes { get; set; }
    }
}
