/*
 * Exposes a static accessor that asks the system context's proxy factory for a new
 * IRelationshipDepict proxy on every read, yielding null when no factory is set.
 */
using Miverio.IA.Client.Common;
using RelationshipDepict.Interface;

namespace EvroNix.Schedules
{
    public class RelationshipServiceProxy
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
