namespace Miverio.IA.Infrastructure.Core.Adapter
{
    /// <summary>
    /// Made once at start-up (ApplicationHelper.Prepare) to set up model/DTO mapping. AutoMapperHelper
    /// maps by property name and needs no maps registered, so there is nothing to configure.
    /// </summary>
    public class AutomapperTypeAdapterFactory
    {
    }
}
