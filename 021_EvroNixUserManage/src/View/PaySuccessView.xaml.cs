/*
 * Code-behind for a WPF user control that loads its XAML layout and opens clicked hyperlinks
 * externally.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace EvroNix.UserManage.View
{
    /// <summary>
    /// PaySuccessView.xaml 的交互逻辑
    /// </summary>
    public partial class PaySuccessView : UserControl
    {
        public PaySuccessView()
        {
            InitializeComponent();
        }


        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Shell execution hands the link's URI to the system's default handler, such as a
            // browser.
            Process.Start(new ProcessStartInfo((sender as Hyperlink).NavigateUri.ToString()) { UseShellExecute = true });
        }
    }
}
