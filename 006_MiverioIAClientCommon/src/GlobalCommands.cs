/*
 * Declares routed commands shared by the whole client. Each is built once by a static initializer
 * and exposed through a get-only property, so every view that binds to or handles it uses the same
 * instance. The commands do nothing themselves and run only where a CommandBinding up the element
 * tree handles them.
 */
using System.Windows.Input;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// 全局命令
    /// </summary>
    public static class GlobalCommands
    {
        /// <summary>
        /// Arguments are display text, command name and owner type; the name passed here matches
        /// the property name.
        /// </summary>
        public static RoutedUICommand OpenPurchaseInfoCommand { get; } = new RoutedUICommand("试用模式按钮", "OpenPurchaseInfoCommand", typeof(GlobalCommands));

        public static RoutedUICommand FreeToUpdateVIPCommand { get; } = new RoutedUICommand("免费使用模式按钮", "FreeToUpdateVIPCommand", typeof(GlobalCommands));

        /// <summary>
        ///获取最新版本
        /// </summary>
        public static RoutedUICommand GetNewestVersionCommand { get; } = new RoutedUICommand("获取最新版本按钮", "GetNewestVersionCommand", typeof(GlobalCommands));


        /// <summary>
        /// A plain RoutedCommand carries a name but no display text.
        /// </summary>
        public static RoutedCommand Clear { get; } = new RoutedCommand("Clear", typeof(GlobalCommands));
        public static RoutedCommand Close { get; } = new RoutedCommand("Close", typeof(GlobalCommands));

        /// <summary>
        /// 显示人员详情信息
        /// </summary>
        public static RoutedUICommand ShowPersonInfoCommand { get; } = new RoutedUICommand("显示人员详情按钮", "ShowPersonInfoCommand", typeof(GlobalCommands));


        /// <summary>
        /// 显示开户详情信息
        /// </summary>
        public static RoutedUICommand ShowOpenAccountCommand { get; } = new RoutedUICommand("显示开户详情按钮", "ShowOpenAccountCommand", typeof(GlobalCommands));

        /// <summary>
        /// 显示手机详情信息
        /// </summary>
        public static RoutedUICommand ShowOpenPhoneNumberCommand { get; } = new RoutedUICommand("显示手机信息按钮", "ShowOpenPhoneNumberCommand", typeof(GlobalCommands));

        /// <summary>
        /// 显示财付通详情信息
        /// </summary>
        public static RoutedUICommand ShowWXRegisterInfoCommand { get; } = new RoutedUICommand("显示财付通注册详情按钮", "ShowWXRegisterInfoCommand", typeof(GlobalCommands));
    }
}
