/*
 * Wraps one schedule reminder for display. One constructor copies every field from a
 * RemindTimeDto, and GetDto builds a new DTO from the same eighteen fields, so the two mappings
 * must change together. ViewName turns ActionStatus and DelayTime into a label. For the day-based
 * statuses the label names an hour of the day; for the others it names a lead duration. The
 * properties are plain auto-properties that raise no change notification, while ViewName is
 * recomputed on every read.
 */
using Miverio.IA.Client.Common;
using RelationshipDepict.Dto;
using System;

namespace EvroNix.Schedules.ReadOnly.Model
{
    public class RemindTimeModel : ViewModelBase
    {


        /// <summary>
        /// 日程提醒数据模型
        /// </summary>
        public RemindTimeModel() { }


        /// <summary>
        /// Copies all eighteen fields one to one; a null dto throws NullReferenceException on the
        /// first access.
        /// </summary>
        public RemindTimeModel(RemindTimeDto dto)
        {
            this.Id = dto.Id;
            this.ActionStatus = dto.ActionStatus;
            this.IsSynced = dto.IsSynced;
            this.CloudModifyTime = dto.CloudModifyTime;
            this.CloudRemindId = dto.CloudRemindId;
            this.CreateTime = dto.CreateTime;
            this.Creator = dto.Creator;
            this.DelayTime = dto.DelayTime;
            this.DiagramId = dto.DiagramId;
            this.LocalRemindId = dto.LocalRemindId;
            this.MasterDiagramId = dto.MasterDiagramId;
            this.Modifier = dto.Modifier;
            this.ModifyTime = dto.ModifyTime;
            this.ObjectId = dto.ObjectId;
            this.ObjectType = dto.ObjectType;
            this.RemindTime = dto.RemindTime;
            this.RemindTimeOperationEnum = dto.RemindTimeOperationEnum;
            this.UserId = dto.UserId;
        }

        /// <summary>
        /// Local identifier; copied both ways with the DTO but not used by ViewName.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 云端提醒Id
        /// </summary>
        public string CloudRemindId { get; set; }
        /// <summary>
        /// 本地提醒Id
        /// </summary>
        public string LocalRemindId { get; set; }
        /// <summary>
        /// 是否已经同步
        /// </summary>
        public bool IsSynced { get; set; }

        /// <summary>
        /// Carried through the DTO mapping only; nothing in this class reads it.
        /// </summary>
        public string MasterDiagramId { get; set; }
        /// <summary>
        /// 视图Id
        /// </summary>
        public string DiagramId { get; set; }
        /// <summary>
        /// 对象Id
        /// </summary>
        public string ObjectId { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public sbyte ObjectType { get; set; }
        /// <summary>
        /// 动作状态
        /// </summary>
        public sbyte ActionStatus { get; set; }
        /// <summary>
        /// 提醒时间
        /// </summary>
        public DateTime RemindTime { get; set; }
        /// <summary>
        /// 延时时间
        /// </summary>
        public long DelayTime { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? CloudModifyTime { get; set; }
        /// <summary>
        /// Creator's identifier as a string, copied as-is to and from the DTO.
        /// </summary>
        public string Creator { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public string Modifier { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime ModifyTime { get; set; }
        /// <summary>
        /// 用户Id
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// 提醒时间类型：0自定义，24提前1天， 3 24提前3天，7提前7天
        /// </summary>
        public sbyte RemindTimeOperationEnum { get; set; }


        /// <summary>
        /// 展示的组合提醒时间
        /// </summary>
        public string ViewName
        {
            // DelayTime is read as ticks through TimeSpan.FromTicks. A negative value selects the
            // "day before" wording for statuses 3 to 5. Any ActionStatus outside 1 to 5 leaves
            // name empty and falls through to the duration branch.
            get
            {
                var name = "";
                //ActionStatus:1开始前 2结束前 3开始当天 4结束当天 5当天
                switch (ActionStatus)
                {
                    case 1:
                        name = "开始前";
                        break;
                    case 2:
                        name = "截止前";
                        break;
                    case 3:
                        if (DelayTime < 0)
                        {
                            name = "开始前一天";
                        }
                        else
                        {
                            name = "开始当天";
                        }
                        break;
                    case 4:
                        if (DelayTime < 0)
                        {
                            name = "截止前一天";
                        }
                        else
                        {
                            name = "截止当天";
                        }
                        break;
                    case 5:
                        if (DelayTime < 0)
                        {
                            name = "前一天";
                        }
                        else
                        {
                            name = "当天";
                        }
                        break;
                }
                // Day-based statuses show only an hour. DelayTime is added to today's midnight,
                // and a negative DelayTime rolls back into the previous day.
                if (ActionStatus == 3 ||
                    ActionStatus == 4 ||
                    ActionStatus == 5)
                {
                    var now = DateTime.Now;
                    var day = now.Date;
                    // Example: DelayTime of -15 hours gives yesterday 09:00, so the hour is 9. The
                    // minutes of the offset are dropped, so 8.5 hours also shows 8.
                    day = day.Add(TimeSpan.FromTicks(DelayTime));
                    var hour = day.Hour;
                    return string.Format(string.Format("{0}{1}点提醒", name, hour));
                }
                var time = "";
                // Whole minutes, truncated toward zero; sub-minute delays become 0 and produce no
                // duration text.
                var d = (int)TimeSpan.FromTicks(DelayTime).TotalMinutes;
                if (d == 0)
                {
                    time = "";
                }
                else if (d < 60)
                {
                    time = string.Format(string.Format("{0}分钟", d));
                }
                else if (d < 60 * 24)
                {
                    time = string.Format(string.Format("{0}小时", d / 60));
                }
                else
                {
                    time = string.Format(string.Format("{0}天", d / 60 / 24));
                }

                return string.Format($"{name}{time}提醒");
            }
        }
        /// <summary>
        /// 生成dto
        /// </summary>
        /// <returns></returns>
        public RemindTimeDto GetDto()
        {
            // Builds a new DTO each call, with the same fields the DTO constructor reads, so a
            // round trip keeps every value.
            return new RemindTimeDto()
            {
                Id = this.Id,
                ActionStatus = this.ActionStatus,
                IsSynced = this.IsSynced,
                CloudModifyTime = this.CloudModifyTime,
                CloudRemindId = this.CloudRemindId,
                CreateTime = this.CreateTime,
                Creator = this.Creator,
                DelayTime = this.DelayTime,
                DiagramId = this.DiagramId,
                LocalRemindId = this.LocalRemindId,
                MasterDiagramId = this.MasterDiagramId,
                Modifier = this.Modifier,
                ModifyTime = this.ModifyTime,
                ObjectId = this.ObjectId,
                ObjectType = this.ObjectType,
                RemindTime = this.RemindTime,
                RemindTimeOperationEnum = this.RemindTimeOperationEnum,
                UserId = this.UserId
            };
        }
    }
}
