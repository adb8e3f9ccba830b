using System;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// DataState, MsgState and ActionType are raw integers whose meaning is decided by the sender
    /// and receiver. ActionState applies only when ActionType is 2 or 3. IsSend marks messages sent
    /// by the current user.
    /// </summary>
    public class MessageDesktopAlertArgs
    {
        /// <summary>
        /// 消息状态
        /// </summary>
        public int DataState { get; set; }
        /// <summary>
        /// 是否是我发送的
        /// </summary>
        public bool IsSend { get; set; }
        /// <summary>
        /// 已读仍未读
        /// </summary>
        public int MsgState { get; set; }
        /// <summary>
        /// 版本Id
        /// </summary>
        public string VersionId { get; set; }
        /// <summary>
        /// 目标
        /// </summary>
        public string TargetId { get; set; }
        /// <summary>
        /// 消息
        /// </summary>
        public string Msg { get; set; }
        /// <summary>
        /// 操作描述（添加了任务，修改了任务）
        /// </summary>
        public int ActionType { get; set; }
        /// <summary>
        /// 当ActionType == 3 || ActionType == 2时使用，表示修改
        /// </summary>
        public int ActionState { get; set; }
        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreateTime { get; set; }
    }
}
