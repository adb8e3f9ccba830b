using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;

namespace Miverio.IA.Infrastructure.Core
{
    /// <summary>
    /// Picked up by FromAssembly.Instance(Miverio.IA.Infrastructure.Core.dll) in ApplicationHelper.Prepare:
    /// registers the services that ProxyFactory hands out.
    /// </summary>
    public class CoreInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            container.Register(Component.For<RelationshipDepict.Interface.IRelationshipDepict, RelationshipDepict.Interface.IAttachFileService>().ImplementedBy<LocalData.RelationshipDepictService>());
        }
    }
}
