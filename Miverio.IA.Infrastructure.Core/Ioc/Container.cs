using Castle.Windsor;

namespace Miverio.IA.Infrastructure.Core
{
    /// <summary>
    /// The one Windsor container of the process: ApplicationHelper installs into Container.Current.
    /// </summary>
    public static class Container
    {
        public static IWindsorContainer Current { get; } = new WindsorContainer();
    }

    /// <summary>
    /// ProxyFactory resolves through Ioc.Container: the same container as Container.Current.
    /// </summary>
    public static class Ioc
    {
        public static IWindsorContainer Container => Core.Container.Current;
    }
}
