using System;

namespace Miverio.IA.Infrastructure.Core.Configuration
{
    /// <summary>
    /// The program's web addresses, as the host configures them in AppContext data
    /// ("mainwebsite", "brainwebsite"; e.g. runtimeconfig or AppContext.SetData).
    /// </summary>
    public class ApplicationSettings
    {
        public string MainWebSite { get; set; }

        public string BrainWebSite { get; set; }
    }

    public static class ApplicationSettingsFactory
    {
        /// <summary>
        /// Read afresh on each call; an absent entry reads as an empty string.
        /// </summary>
        public static ApplicationSettings GetApplicationSettings()
        {
            return new ApplicationSettings
            {
                MainWebSite = AppContext.GetData("mainwebsite") as string ?? string.Empty,
                BrainWebSite = AppContext.GetData("brainwebsite") as string ?? string.Empty,
            };
        }
    }
}
