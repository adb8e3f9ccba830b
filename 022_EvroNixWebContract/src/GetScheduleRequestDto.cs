/*
 * Query for schedules of the given targets between a start and end time; the target list starts
 * empty.
 */
namespace EvroNix.Web.Contract
{
    using System;
    using System.Collections.Generic;

    public class GetScheduleRequestDto
    {
        public GetScheduleRequestDto()
        {
            TargetIds = new List<string>();
        }

        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public List<string> TargetIds { get; set; }
    }
}
