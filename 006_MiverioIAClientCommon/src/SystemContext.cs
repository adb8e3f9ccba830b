using System;
using System.Windows;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// State shared by every part of the client: the signed-in user, the product, the machine,
    /// the proxy factory and the application-wide change events.
    /// </summary>
    public static class SystemContext
    {
        public static AppUserInfo User { get; set; } = new AppUserInfo();

        public static ProductInfo Product { get; set; } = new ProductInfo();

        public static IProxyFactory ProxyFactory { get; set; }

        public static string MachineCode { get; set; }

        public static string OldMachineCodeUnder1_1_6 { get; set; }

        public static string SuperPassword { get; set; }

        public static bool IsLogined { get; set; }

        public static int MaxChartCount { get; set; }

        public static bool HasAdjustedChartCount { get; set; }

        public static Window MainWindow { get; set; }

        private static ResourceDictionary _iconResource;

        /// <summary>
        /// The icon dictionaries that IconResource merges; created on first use.
        /// </summary>
        public static ResourceDictionary IconResource => _iconResource ?? (_iconResource = new ResourceDictionary());

        public static event Action<UserStatueExecuteEnum> AppDataChangedEvent;

        /// <summary>
        /// Asked when the application is about to close; the argument is unused. Null or false
        /// from the handler keeps the application open.
        /// </summary>
        public static Func<object, bool?> AppClosingEvent;

        public static void AppDataChanged(UserStatueExecuteEnum state = UserStatueExecuteEnum.RefreshData)
        {
            AppDataChangedEvent?.Invoke(state);
        }
    }
}
