/*
 * Plain holder for a group's display name, used as tree-node data.
 */
namespace EvroNix.Schedules.ReadOnly.Model
{
    class GroupInfoModel
    {
        public string Name { get; set; }
    }
}
