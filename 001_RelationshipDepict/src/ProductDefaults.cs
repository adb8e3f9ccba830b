using System.Runtime.CompilerServices;
using Miverio.IA.Client.Common;

namespace RelationshipDepict
{
    /// <summary>
    /// The product as this program knows it before start-up reads the installation: its name (the
    /// single-instance mutex is named after it) and, until the uninstall entry gives one, the
    /// version of this assembly as the installed version (ExecutedDB compares it with the
    /// database's "version" setting).
    /// </summary>
    internal static class ProductDefaults
    {
        [ModuleInitializer]
        internal static void Init()
        {
            SystemContext.Product.ProductName = "BrainMap";
            SystemContext.Product.InstalledVersion = typeof(ProductDefaults).Assembly.GetName().Version;
        }
    }
}
