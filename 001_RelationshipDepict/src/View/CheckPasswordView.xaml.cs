/*
 * Code-behind for the password check view; whenever the password box's visibility changes, it
 * calls Focus on that box so typing can start at once.
 */
using RelationshipDepict.Interface;
using System.Windows;
using System.Windows.Controls;

namespace RelationshipDepict.View
{
    /// <summary>
    /// CheckPasswordView.xaml 的交互逻辑
    /// </summary>
    public partial class CheckPasswordView : UserControl
    {
        public CheckPasswordView()
        {
            InitializeComponent();
        }

        private void txtPassword_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as PasswordBox).Focus();
        }
    }
}
