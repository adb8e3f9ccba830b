/*
 * A friend group owned by an account, with its team name, creation and modification times, hidden
 * flag and member list.
 */
namespace EvroNix.Web.Contract
{
    using System;
    using System.Collections.Generic;

    public class FriendGroupDto
    {
        public FriendGroupDto()
        {
            // The friend list starts empty so a new group can be filled without a null check.
            Friends = new List<FriendItemDto>();
        }

        public string Id { get; set; }

        public string AccountID { get; set; }

        public string TeamName { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime ModifyTime { get; set; }

        public bool IsHide { get; set; }

        public List<FriendItemDto> Friends { get; set; }
    }
}
