/*
 * Gives a static IRelationshipDepict proxy; each read of Instance calls ProxyFactory.CreateProxy
 * again and yields null when SystemContext.ProxyFactory is null.
 */
using Miverio.IA.Client.Common;
using RelationshipDepict.Interface;

namespace EvroNix.Schedules.ReadOnly
{
    public   class RelationshipServiceProxy 
    {
        private static IRelationshipDepict _Instance;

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
