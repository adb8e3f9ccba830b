namespace Miverio.IA.Client.Themes
{
    /// <summary>
    /// 主题；名称即主题资源所在文件夹（{主题}/Styles/Generic.xaml）
    /// </summary>
    public enum ThemeTypes
    {
        /// <summary>
        /// Renaming this member changes the folder the theme resources are loaded from.
        /// </summary>
        DefaultTheme
    }
}
