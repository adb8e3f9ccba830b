/*
 * Pairs a friend's group entry with the friend's profile and the time the friend was added.
 */
namespace EvroNix.Web.Contract
{
    using System;

    public class FriendItemExtendDto
    {
        public FriendItemDto FriendItem { get; set; }

        public FriendInfoDto FriendInfo { get; set; }

        /// <summary>
        /// AddFriendTime.
        /// </summary>
        public DateTime AddFriendTime { get; set; }
    }
}
