/*
 * Sets up the application's look and culture at startup. It applies the Telerik Office2013 theme
 * and a custom localization manager. It then merges the chosen theme's Generic.xaml, plus the
 * Generic.xaml of each module file found beside the executable, into the application resources.
 * Next it copies font and accent resources into the Windows8 palette, so the merges must come
 * first. Last, it fixes both thread cultures to zh-CN with year-month-day short dates.
 */
namespace Miverio.IA.Client.Themes
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using System.Windows.Media;
    using Telerik.Windows.Controls;
    using Miverio.IA.Client.Themes.Localization;
    using Telerik.Windows.Controls.Windows8Palette;

    public class ThemeController
    {
        public static void LoadTheme(string[] modules, ThemeTypes themeName = ThemeTypes.DefaultTheme)
        {
            StyleManager.ApplicationTheme = new Office2013Theme();

            LocalizationManager.Manager = new ThemeLocalizationManager();

            ResourceDictionary resource = new ResourceDictionary();
            // The enum value is formatted by its name, so DefaultTheme selects the DefaultTheme
            // folder.
            resource.Source = new Uri(string.Format("pack://application:,,,/Miverio.IA.Client.Themes;component/{0}/Styles/Generic.xaml", themeName), UriKind.Absolute);
            Application.Current.Resources.MergedDictionaries.Add(resource);

            foreach (var module in modules)
            {
                // Module files that are not found are skipped silently.
                if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, module)))
                {
                    resource = new ResourceDictionary();
                    // The assembly name is the file name up to its last dot, so Foo.Bar.dll
                    // becomes Foo.Bar; a name with no dot makes Substring throw.
                    resource.Source = new Uri("pack://application:,,,/" + module.Substring(0, module.LastIndexOf('.')) + ";component/Themes/Generic.xaml", UriKind.Absolute);

                    Application.Current.Resources.MergedDictionaries.Add(resource);
                }
            }

            // FindResource throws if a key is missing. When keys repeat, the dictionary merged
            // last wins.
            Palette.FontFamily = new FontFamily(Application.Current.FindResource("Vta_FontFamily_Default").ToString());
            Palette.FontSize = double.Parse(Application.Current.FindResource("Vta_FontSize_Default").ToString());
            Palette.AccentColor = (Color)ColorConverter.ConvertFromString(Application.Current.FindResource("Vta_Color_Primary").ToString());

            Thread.CurrentThread.CurrentCulture = new CultureInfo("zh-CN");
            // The clone gives the thread its own copy, and the short date pattern is then changed
            // on that copy.
            Thread.CurrentThread.CurrentCulture = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
            Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern = "yyyy-MM-dd";

            Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN");
            Thread.CurrentThread.CurrentUICulture = (CultureInfo)Thread.CurrentThread.CurrentUICulture.Clone();
            Thread.CurrentThread.CurrentUICulture.DateTimeFormat.ShortDatePattern = "yyyy-MM-dd";
        }
    }
}
