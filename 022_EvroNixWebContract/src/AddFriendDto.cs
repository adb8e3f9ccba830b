/*
 * Request naming the friend to add and the group id to put them in.
 */
namespace EvroNix.Web.Contract
{
    public class AddFriendDto
    {
        public string GroupId { get; set; }

        public string FriendId { get; set; }
    }
}
