/*
 * Implements IProxyFactory by resolving the requested type from the shared Ioc container.
 */
using Miverio.IA.Infrastructure.Core;

namespace Miverio.IA.Client.Common
{
    public class ProxyFactory : IProxyFactory
    {
        public IProxyEntity CreateProxy<IProxyEntity>()
        {
            return Ioc.Container.Resolve<IProxyEntity>();
        }
    }
}
