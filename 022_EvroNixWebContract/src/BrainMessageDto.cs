/*
 * A message record between accounts or between the server and an account, holding response and
 * read states, a send flag and the MessageDataDto with the actual message content.
 */
namespace EvroNix.Web.Contract
{
    using System;

    public class BrainMessageDto
    {
        public string Id { get; set; }

        /// <summary>
        /// 消息发送者账号，如果是发送者服务端消息，存null
        /// </summary>
        public string FromAccountID { get; set; }

        /// <summary>
        /// 消息接收者账号，如果是接收者服务端消息，存null
        /// </summary>
        public string ToAccountID { get; set; }

        /// <summary>
        /// 0未响应，1已同意，2已拒绝
        /// </summary>
        public int DataState { get; set; }

        /// <summary>
        /// 是否需要发送告诉对方；如果服务器通知发送给客户端的，true；否则发送给服务器的，false
        /// </summary>
        public bool IsSend { get; set; }

        /// <summary>
        ///0未读，1已读
        /// </summary>
        public int MsgState { get; set; }

        public DateTime CreateTime { get; set; }

        /// <summary>
        /// Has no initializer, so it is null until a payload is assigned.
        /// </summary>
        public MessageDataDto messageDto { get; set; }

        /// <summary>
        /// 是否弹出过（可能因为esc退出软件，导致没有点击同意也没有点击拒绝），如果弹出过，但是没有处理，在弹出新弹出框时，不再弹出处理
        /// </summary>
        public bool IsPopuped { get; set; }
    }
}
