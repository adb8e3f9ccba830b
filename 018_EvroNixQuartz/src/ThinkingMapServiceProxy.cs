/*
 * Every read of Instance calls CreateProxy on SystemContext's proxy factory again, and gives null
 * when no factory is set.
 */
using Miverio.IA.Client.Common;
using RelationshipDepict.Interface;

namespace EvroNix.Quartz
{
    public class ThinkingMapServiceProxy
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
