/*
 * Instance gets a new IRelationshipDepict proxy from SystemContext.ProxyFactory on each read, or
 * null when no factory is set.
 */
using Miverio.IA.Client.Common;
using RelationshipDepict.Interface;

namespace EvroNix.DataSynchronization
{
    public class ThinkingMapServiceProxy
    {
        static IRelationshipDepict _Instance;
        public static IRelationshipDepict Instance
        {
            get
            {
                // The static field is overwritten on every read, so it holds only the latest proxy
                // and is never reused.
                _Instance = SystemContext.ProxyFactory?.CreateProxy<IRelationshipDepict>();
                return _Instance;
            }
        }
    }
}
