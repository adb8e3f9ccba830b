using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Themes.Localization
{
    /// <summary>
    /// Telerik 控件的本地化管理器
    /// </summary>
    public class ThemeLocalizationManager : LocalizationManager
    {
    }
}
