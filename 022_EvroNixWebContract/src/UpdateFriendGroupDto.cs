/*
 * Request to rename a friend group to the given name.
 */
namespace EvroNix.Web.Contract
{
    public class UpdateFriendGroupDto
    {
        public string groupId { get; set; }

        public string groupName { get; set; }
    }
}
