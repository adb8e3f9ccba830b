/*
 * One friend's entry in a group, with the group name, the friend's nickname and when the entry
 * last changed.
 */
namespace EvroNix.Web.Contract
{
    using System;

    public class FriendItemDto
    {
        public string GroupId { get; set; }

        public string GroupName { get; set; }

        public string FriendId { get; set; }

        public string FriendNick { get; set; }

        public DateTime ModifyTime { get; set; }
    }
}
