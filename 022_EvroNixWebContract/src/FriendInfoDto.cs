/*
 * Profile data of one friend, exposed for sync through ISyncDtoBase: the account id serves as the
 * id, the picture ETag as the tag and ModifyTime as the modify time. Online state is not carried
 * by this class.
 */
namespace EvroNix.Web.Contract
{
    using System;

    public class FriendInfoDto : ISyncDtoBase
    {
        public string AccountId { get; set; }
        public string Mobile { get; set; }
        public string LoginName { get; set; }
        public string NickName { get; set; }
        public string PicETag { get; set; }
        public DateTime ModifyTime { get; set; }
        public string AvatarOSSUrl { get; set; }
        public string Signature { get; set; }
        public int Sex { get; set; }
        public DateTime? BirthDate { get; set; }
        public string IDCard { get; set; }
        public string Email { get; set; }
        public string Area { get; set; }
        public string Company { get; set; }
        public string Major { get; set; }
        public string Grade { get; set; }
        public string Promotion { get; set; }
        public string IdentityId { get; set; }

        public string GetETag()
        {
            return PicETag;
        }

        public string GetId()
        {
            return AccountId;
        }

        /// <summary>
        /// ModifyTime is non-nullable, so this always returns a value, unlike FriendPicDto, which
        /// returns null here.
        /// </summary>
        public DateTime? GetModifyTime()
        {
            return ModifyTime;
        }

        /// <summary>
        /// Always null; this profile holds no online state.
        /// </summary>
        public bool? GetOnlineState()
        {
            return null;
        }
    }
}
