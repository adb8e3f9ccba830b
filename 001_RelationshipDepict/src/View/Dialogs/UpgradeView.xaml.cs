/*
 * Code-behind for the upgrade dialog view; it only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace RelationshipDepict.View.Dialogs
{
    /// <summary>
    /// 升级更新对话框
    /// </summary>
    public partial class UpgradeView : UserControl
    {
        public UpgradeView()
        {
            InitializeComponent();
        }
    }
}
