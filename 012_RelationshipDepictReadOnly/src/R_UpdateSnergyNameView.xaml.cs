/*
 * Code-behind of the rename dialog view; it only loads its XAML, and R_UpdateSnergyNameViewModel
 * supplies the behaviour.
 */
using System.Windows.Controls;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// R_UpdateSnergyNameView.xaml 的交互逻辑
    /// </summary>

    public partial class R_UpdateSnergyNameView : UserControl
    {
        public R_UpdateSnergyNameView()
        {
            InitializeComponent();
        }
    }
}
