/*
 * Every read of Instance calls CreateProxy on SystemContext.ProxyFactory and stores the result.
 * With no factory set, it returns null.
 */
using Miverio.IA.Client.Common;
using RelationshipDepict.Interface;

namespace Miverio.IA.Client.Auth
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
