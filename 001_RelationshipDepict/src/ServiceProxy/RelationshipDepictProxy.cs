/*
 * Gives access to the IRelationshipDepict service. Each read of Instance asks
 * SystemContext.ProxyFactory for a new proxy and stores it, and yields null when no factory is
 * set.
 */
using Miverio.IA.Client.Common;
using RelationshipDepict.Interface;

namespace RelationshipDepict.ServiceProxy
{
    /// <summary>
    /// 图示配置服务代理
    /// </summary>
    public class RelationshipDepictProxy
    {
        /// <summary>
        /// 图示配置服务代理实例
        /// </summary>
        private static IRelationshipDepict _Instance = null;

        /// <summary>
        /// 图示配置服务代理
        /// </summary>
        public static IRelationshipDepict Instance
        {
            get
            {
                _Instance = SystemContext.ProxyFactory?.CreateProxy<IRelationshipDepict>();
                return _Instance;
            }
        }
    }
}
