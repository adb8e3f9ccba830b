/*
 * Friend groups, friend entries and a minimal user record, passed to and from the friend-sync
 * methods of the local data service.
 */
using System;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 好友分组
    /// </summary>
    public class FriendTypeDto
    {
        public string Id { get; set; }
        public string FromUserId { get; set; }
        public string Name { get; set; }
        public bool CanEditAndDelete { get; set; }
        public DateTime Createtime { get; set; }
    }

    public class FriendDto
    {
        public string Id { get; set; }
        /// <summary>
        /// Links the friend to a FriendTypeDto by its Id; FriendType is a separate text field.
        /// </summary>
        public string FriendTypeId { get; set; }
        public string FriendType { get; set; }
        public string FromUserId { get; set; }
        public string UserId { get; set; }
        public string Remark { get; set; }
    }

    public class UserDto
    {
        public string Id { get; set; }
        public string Remark { get; set; }
        public string Phone { get; set; }
    }
}
