/*
 * Friend data for sync: when friend relationships last changed and the state entries of friends
 * needing refresh. The list has no initializer and is null until set.
 */
namespace EvroNix.Web.Contract
{
    using System;
    using System.Collections.Generic;

    public class BrainUserFriendsDto
    {
        /// <summary>
        /// 好友关系更新时间
        /// </summary>
        public DateTime? FriendModifyTime { get; set; }

        /// <summary>
        /// 好友列表中需要更新的好友的冗余数据
        /// </summary>
        public List<BrainUserStateDto> BrainUserStateModelList { get; set; }
    }
}
