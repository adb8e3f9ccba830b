/*
 * Plain data carriers for three kinds of desktop alert: a partner's release notice, a cloud
 * message such as a friend request, and a scheduled reminder. None of them hold logic.
 * PartnerDataManage fills MessageAlertShowDataModel from a stored verification message and
 * publishes it on the message bus as the argument of the alert event.
 */
using System;
using System.Windows.Media;

namespace EvroNix.Messages
{
    /// <summary>
    /// 桌面提醒：伙伴发布了新版本等（由 DesktopAlertArgs 转来），可“查看”打开脑图
    /// </summary>
    public class HDesktopAlertShowDataModel
    {
        public string ShowFileName { get; set; }
        public DateTime UploadTime { get; set; }
        public DateTime MessageDate { get; set; }
        public string ActionName { get; set; }
        public string UserName { get; set; }
        public string Version { get; set; }
        public string ProjectName { get; set; }
        public ImageSource Avatar { get; set; }
        public string DiagramId { get; set; }
    }

    /// <summary>
    /// 桌面提醒：一条云端消息（加好友验证等），可同意、拒绝、知道了
    /// </summary>
    public class MessageAlertShowDataModel
    {
        /// <summary>
        /// Id of the stored message, copied from the message record so that later actions on the
        /// alert can refer back to it.
        /// </summary>
        public string MessageId { get; set; }
        public string FromAccountID { get; set; }
        public string ToAccountID { get; set; }
        /// <summary>
        /// MessageDataStateEnum
        /// </summary>
        public int DataState { get; set; }
        /// <summary>
        /// MessageReadStateEnum
        /// </summary>
        public int MsgState { get; set; }
        /// <summary>
        /// Copied from the message payload's ActionType; unlike the state fields around it, no enum
        /// is named for its values here.
        /// </summary>
        public int ActionType { get; set; }
        /// <summary>
        /// MessageActionStateEnum
        /// </summary>
        public int ActionState { get; set; }
        public string Msg { get; set; }
        public string TargetId { get; set; }
        public string VersionId { get; set; }
        /// <summary>
        /// Creation time of the stored message, copied as is rather than the time the alert is
        /// shown.
        /// </summary>
        public DateTime CreateTime { get; set; }
    }

    /// <summary>
    /// 桌面提醒：事项提醒时间到，可“查看”打开事项
    /// </summary>
    public class MessageAlertRemindTimeModel
    {
        public string FromAccountID { get; set; }
        public string ToAccountID { get; set; }
        public string ScheduleId { get; set; }
        public int DataState { get; set; }
        public int MsgState { get; set; }
        public string Msg { get; set; }
        public DateTime CreateTime { get; set; }
    }
}
