/*
 * Starts the WPF application: it records the running instance, keeps the process alive until an
 * explicit shutdown, shows a login dialog when the session lacks a user, token or login flag, then
 * opens the main window and registers it with both the application and the shared system context.
 */
using Miverio.IA.Client.Common;
using System.Windows;
using Telerik.Windows.Controls;
using System;
using Miverio.IA.Client.Navigation;
using EvroNix.Windows;

namespace RelationshipDepict
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        public static string[] modules = new string[]
        {
            "EvroNix.UserManage.dll",
            "RelationshipDepict.ThinkingMap.dll",
            "BrainMap.dll",
            "EvroNix.AttachFileManage.dll",
            "RelationshipDepict.ReadOnly.dll",
            "EvroNix.Messages.dll",
            "EvroNix.Schedules.dll",
            "EvroNix.Partner.dll"
        };

        public static App Current { get; private set; }

        public App()
        {
            Current = this;
            // With OnExplicitShutdown, closing the login dialog or the main window does not end
            // the process; Shutdown must be called.
            this.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            ApplicationHelper.Startup(this); //防止多开
                                             //判断是否登录
            if (SystemContext.User == null || string.IsNullOrEmpty(SystemContext.User.AccessToken) || !SystemContext.IsLogined)
            {
                MessageEventBus.Instance.Publish(MessageTokens.WindowStartComplete);
                NavigationService.OpenRootWindow<DialogWindow>(new Uri("vta://UserLoginViewModel"));
            }
            #region 修改主窗体页面关联
            NavigationService.OpenRootWindow<MainWindow>(new Uri("vta://MainViewModel"), (vm) =>
            {
                // The callback's view model supplies the actual window, which becomes the
                // application's main window and is copied into SystemContext.
                App.Current.MainWindow = vm.Windowbase.Current;
                SystemContext.MainWindow = App.Current.MainWindow;
            }, false);
            #endregion
        }
    }
}
