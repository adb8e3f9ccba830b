/*
 * Role values for the participants of a target, the per-target role rows, and cached per-user
 * function permissions for targets.
 */
using System;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 目标参与人角色，数值同 TargetAuthorityEnum（10 创建者 ... 40 围观者）；围观者（GeneralUser）打开只读
    /// </summary>
    public enum SynergyRoleType
    {
        Owner = 10,
        ACLMemberUser = 20,
        Editer = 30,
        GeneralUser = 40,
        /// <summary>
        /// An alias: Observer and GeneralUser share the value 40, so comparing or switching on
        /// either matches the other, and ToString may print either name.
        /// </summary>
        Observer = GeneralUser
    }

    public class SynergyRoleDto
    {
        public string Id { get; set; }
        public string MasterDiagramId { get; set; }
        public string SynergyUserId { get; set; }
        /// <summary>
        /// An int holding a SynergyRoleType value, for example 30 for Editer.
        /// </summary>
        public int Role { get; set; }
        public string CreatorId { get; set; }
        public DateTime CreateTime { get; set; }
    }

    /// <summary>
    /// 本地缓存的目标功能权限
    /// </summary>
    public class ThinkingChartAuthCacheDto
    {
        public string Id { get; set; }
        public string masterId { get; set; }
        public string userId { get; set; }
        public string cloudId { get; set; }
        public byte AuthorityType { get; set; }
        public string AuthKey { get; set; }
        public string AuthName { get; set; }
        public string Condition { get; set; }
        public string PropertyName { get; set; }
        public string PropertyValue { get; set; }
    }
}
