/*
 * One friend-request message in the verification list. ActionState raises a change notification,
 * so the list updates when PartnerDataManage's Agree or Refuse changes it. ToString joins the
 * sender name and the message text.
 */
using System;
using Miverio.IA.Client.Common;

namespace EvroNix.Partner.Model
{
    /// <summary>
    /// 一条加好友的验证消息
    /// </summary>
    public class VerifyModel : ViewModelBase
    {
        private int _ActionState;

        public string MessageId { get; set; }
        /// <summary>
        /// 请求方账号 Id
        /// </summary>
        public string FromAccountID { get; set; }
        public string FromName { get; set; }
        public string Msg { get; set; }
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 0 未读，2 已读
        /// </summary>
        public int MsgState { get; set; }

        /// <summary>
        /// 0 未处理，1 已同意，2 已拒绝
        /// </summary>
        public int ActionState
        {
            get { return _ActionState; }
            set { _ActionState = value; RaisePropertyChanged(); }
        }

        public override string ToString()
        {
            // FromName is null when the sender has no synced user record, and then the text starts
            // with a space.
            return $"{FromName} {Msg}";
        }
    }
}
