namespace EvroNix.Web.Contract
{
    public class MessageDataDto
    {
        /// <summary>
        /// 消息发起时，发起者当前选择的目标版本【当ActionType属于版本处理类型的时候有效，否则为空】
        /// </summary>
        public string VersionId { get; set; }


        /// <summary>
        /// 消息发起时，发起者当前选择的目标【当ActionType属于版本或授权处理类型的时候有效，否则为空】
        /// </summary>
        public string TargetId { get; set; }

        /// <summary>
        /// 消息发起时，发起者当前目标的节点【当ActionType属于负责人处理类型的时候有效，否则为空】
        /// </summary>
        public string NodeId { get; set; }

        /// <summary>
        /// 消息发起时，发起者当前目标节点的日程【当ActionType属于日程或负责人处理类型的时候有效，否则为空】
        /// </summary>
        public string ScheduleId { get; set; }

        /// <summary>
        /// 消息内容
        /// </summary>
        public string Msg { get; set; }

        /// <summary>
        /// 消息发起者账号ID【可以使客户端在界面上展现是谁发送的消息】
        /// </summary>
        public string FromAccountId { get; set; }

        /// <summary>
        /// 消息接收者账号ID【使客户端知道自己的某个用户有来自其它用户的消息】，当ActionType属于版本或授权处理类型的时候有效，否则为空
        /// </summary>
        public string ToAccountId { get; set; }

        /// <summary>
        /// Friend group the message concerns, when it is about a friend group.
        /// </summary>
        public string GroupId { get; set; }


        /// <summary>
        /// 消息类型【必填】
        /// </summary>
        public int ActionType { get; set; }

        /// <summary>
        /// 消息状态，0未处理，1已处理，2已删除
        /// </summary>
        public int ActionState { get; set; }
    }
}
