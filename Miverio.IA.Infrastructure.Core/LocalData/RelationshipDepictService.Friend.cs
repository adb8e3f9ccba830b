/*
 * Reads the friend groups and friends stored for one user; groups come back in creation order,
 * friends in no set order.
 */
using System.Collections.Generic;
using RelationshipDepict.Dto;

namespace Miverio.IA.Infrastructure.Core.LocalData
{
    /// <summary>
    /// 本地的好友分组与好友（SynchronFriends 写入的）。
    /// </summary>
    public partial class RelationshipDepictService
    {
        public List<FriendTypeDto> GetFriendTypes(string userId)
        {
            // Createtime is stored as fixed-width text, so ordering by it is chronological.
            return LocalDb.Query<FriendTypeDto>("SELECT * FROM t_rs_friendtype WHERE FromUserId = @p0 ORDER BY Createtime", userId);
        }

        public List<FriendDto> GetFriends(string userId)
        {
            return LocalDb.Query<FriendDto>("SELECT * FROM t_rs_friend WHERE FromUserId = @p0", userId);
        }
    }
}
