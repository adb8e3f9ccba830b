/*
 * Describes a user-drawn relation between two nodes, adding node names and groups to the base link
 * data. It overrides the serialization hooks and copy behavior so copies and rebuilt instances
 * stay of this type.
 */
using Miverio.IA.Infrastructure.Core;
using System;
using System.Collections.Generic;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 手动关联
    /// </summary>
    public class ManualRelationLink : RelationLinkBase, ICopyModel
    {
        /// <summary>
        /// 源节点名称
        /// </summary>
        public string SourceName { get; set; }
        /// <summary>
        /// 目标节点名称
        /// </summary>
        public string TargetName { get; set; }

        /// <summary>
        /// 源节点部门
        /// </summary>
        public string SourceGroup { get; set; }

        /// <summary>
        /// 目标节点部门
        /// </summary>
        public string TargetGroup { get; set; }

        public override object GetData(bool ignoreOperationType)
        {
            return this.MapTo<ManualRelationLink, ManualRelationLink>();
        }

        public override ISysBaseModelSerialize CreateModel()
        {
            return new ManualRelationLink();
        }
        public int Index { get; set; } = int.MinValue;

        public ICopyModel GetDeepCopyData()
        {
            var item = this.MemberwiseClone() as ManualRelationLink;
            // A fresh Id keeps the copy from sharing identity with the original, while SourceId
            // and TargetId still point at the same nodes.
            item.Id = Guid.NewGuid().ToString();
            return item;
        }

        public void ChangeImportanceValue(Dictionary<string, dynamic> dic)
        {
            // Requires the Id, SourceId and TargetId keys; a missing key throws
            // KeyNotFoundException.
            this.Id = dic["Id"].ToString();
            this.SourceId = dic["SourceId"].ToString();
            this.TargetId = dic["TargetId"].ToString();
        }
    }
}
