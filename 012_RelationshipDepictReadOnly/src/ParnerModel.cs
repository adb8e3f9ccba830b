using EvroNix.DataSynchronization;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 拖到节点上的伙伴：加为目标的协作者（Role 为 TargetAuthorityEnum 的值）
    /// </summary>
    public class ParnerModel
    {
        public SyncUserModel SyncUser { get; set; }

        public int Role { get; set; }
    }
}
