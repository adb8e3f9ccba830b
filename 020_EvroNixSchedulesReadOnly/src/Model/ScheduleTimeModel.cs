using System;
using System.Collections.Generic;

namespace EvroNix.Schedules.ReadOnly.Model
{
    /// <summary>
    /// A plain holder with no change notification. HasRemindTime is stored separately and not
    /// derived from RemindTimeModels.
    /// </summary>
    public class ScheduleTimeModel
    {
        public ScheduleTimeModel()
        {
            // The list is created up front, so RemindTimeModels is non-null unless reassigned.
            RemindTimeModels = new List<RemindTimeModel>();
        }

        /// <summary>
        /// 单日日期
        /// </summary>
        public DateTime? OneDate { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime? BeginDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public TimeSpan? BeginTimes { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public TimeSpan? EndTimes { get; set; }
        /// <summary>
        /// 是否有提醒时间
        /// </summary>
        public bool HasRemindTime { get; set; }
        /// <summary>
        /// 组合提醒时间
        /// </summary>
        public List<RemindTimeModel> RemindTimeModels { get; set; }
    }
}
