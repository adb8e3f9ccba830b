/*
 * A friend's online state in the shape ISyncDtoBase asks for: the id is the account id, the modify
 * time is the online state change time, and the online state is the login flag.
 */
namespace EvroNix.Web.Contract
{
    using System;

    public class BrainUserStateDto : ISyncDtoBase
    {
        public string AccountId { get; set; }
        public bool IsUserLogin { get; set; }
        /// <summary>
        /// 用户在线状态变更时间
        /// </summary>
        public DateTime? UserInfoModifyTime { get; set; }

        /// <summary>
        /// Always returns null; this class carries no ETag value.
        /// </summary>
        public string GetETag()
        {
            return null;
        }

        public string GetId()
        {
            return AccountId;
        }

        public DateTime? GetModifyTime()
        {
            return UserInfoModifyTime;
        }

        /// <summary>
        /// Wraps the non-nullable login flag, so this never returns null.
        /// </summary>
        public bool? GetOnlineState()
        {
            return IsUserLogin;
        }
    }
}
