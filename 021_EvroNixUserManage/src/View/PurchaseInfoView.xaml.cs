/*
 * Code-behind for a user control whose only logic is loading its XAML-defined content at
 * construction.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvroNix.UserManage.View
{
    /// <summary>
    /// PurchaseInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class PurchaseInfoView : UserControl
    {
        public PurchaseInfoView()
        {
            InitializeComponent();
        }
    }
}
