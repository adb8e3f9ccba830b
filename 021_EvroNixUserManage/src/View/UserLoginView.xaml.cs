/*
 * Code-behind for a WPF UserControl whose layout is defined in its XAML; the constructor only
 * loads that markup, and a Grid's DataContextChanged event is routed to a handler here.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using System.Windows;
using System.Windows.Controls;
using EvroNix.UserManage.Controls;

namespace EvroNix.UserManage.View
{
    /// <summary>
    /// 用户授权登录窗体
    /// </summary>    
    public partial class UserLoginView : UserControl
    {
        /// <summary>
        /// 初始化窗体
        /// </summary>
        public UserLoginView()
        {
            // Builds the XAML-defined controls; it must run before any named element is used,
            // because those fields stay null until then.
            InitializeComponent();
        }

        /// <summary>
        /// 当DataContext属性值更改时发生。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
