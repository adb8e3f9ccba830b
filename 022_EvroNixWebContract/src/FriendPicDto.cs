/*
 * A friend's avatar in the shape ISyncDtoBase asks for: the account id serves as the id and the
 * OSS tag as the ETag.
 */
namespace EvroNix.Web.Contract
{
    using System;

    public class FriendPicDto : ISyncDtoBase
    {
        public string AccountId { get; set; }

        public string OssTag { get; set; }

        public string OssUrl { get; set; }

        public string GetETag()
        {
            return OssTag;
        }

        public string GetId()
        {
            return AccountId;
        }

        /// <summary>
        /// No time or online state is carried, so both this and GetOnlineState always return null.
        /// </summary>
        public DateTime? GetModifyTime()
        {
            return null;
        }

        public bool? GetOnlineState()
        {
            return null;
        }
    }
}
