/*
 * Code-behind for a user control that loads its XAML content and opens clicked hyperlink addresses
 * through the operating system shell.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvroNix.UserManage.View
{
    /// <summary>
    /// ProductInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class ProductInfoView : UserControl
    {
        public ProductInfoView()
        {
            InitializeComponent();
        }

        private void Hyperlink_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The sender must be a Hyperlink. UseShellExecute lets the shell's registered handler
            // open the address.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(((System.Windows.Documents.Hyperlink)sender).NavigateUri.ToString()) { UseShellExecute = true });
        }
    }
}
