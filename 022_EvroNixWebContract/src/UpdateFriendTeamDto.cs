/*
 * Request to move a friend to another team by team id.
 */
namespace EvroNix.Web.Contract
{
    public class UpdateFriendTeamDto
    {
        public string toTeamId { get; set; }

        public string FriendId { get; set; }
    }
}
