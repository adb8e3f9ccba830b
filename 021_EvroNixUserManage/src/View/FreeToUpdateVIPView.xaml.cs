/*
 * Code-behind for a WPF user control whose constructor only loads the layout defined in its XAML.
 */
using System.Windows.Controls;

namespace EvroNix.UserManage.View
{
    /// <summary>
    /// FreeToUpdateVIPView.xaml 的交互逻辑
    /// </summary>
    public partial class FreeToUpdateVIPView : UserControl
    {

        public FreeToUpdateVIPView()
        {
            InitializeComponent();
        }

    }
}
