/*
 * Groups the permission entries for one target id together with an authority type. The constructor
 * starts ClientAuths as an empty list, so entries can be added without creating the list first.
 */
using System.Collections.Generic;

namespace Miverio.IA.Client.Auth
{
    public class TargetFuncAuthModel
    {
        public TargetFuncAuthModel()
        {
            ClientAuths = new List<ClientAuthModel>();
        }

        /// <summary>
        /// 权限管理对象id
        /// </summary>
        public string targetId { get; set; }
        /// <summary>
        /// 权限集合
        /// </summary>
        public List<ClientAuthModel> ClientAuths { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public sbyte AuthorityType { get; set; }
    }
}
