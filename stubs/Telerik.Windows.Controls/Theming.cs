// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): theme and localization hooks; no theme is drawn.
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public class Theme
    {
    }

    public class Office2013Theme : Theme
    {
    }

    public static class StyleManager
    {
        public static Theme ApplicationTheme { get; set; }
    }

    public class LocalizationManager
    {
        public static LocalizationManager Manager { get; set; }
    }
}

namespace Telerik.Windows.Controls.Windows8Palette
{
    /// <summary>Palette values the theme reads (stored, not applied to any drawing).</summary>
    public static class Palette
    {
        public static FontFamily FontFamily { get; set; }
        public static double FontSize { get; set; }
        public static Color AccentColor { get; set; }
    }
}
