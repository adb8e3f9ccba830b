/*
 * Request to set a new nickname for a friend.
 */
namespace EvroNix.Web.Contract
{
    public class UpdateFriendNickNameDto
    {
        public string toNickName { get; set; }

        public string FriendId { get; set; }
    }
}
