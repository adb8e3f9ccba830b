/*
 * Code-behind for the user toolbar. It sets a UserToolBarViewModel as the data context so the XAML
 * bindings resolve against it, and it puts focus in the edit box whenever that box becomes
 * visible. A helper tests whether a ScrollViewer has reached its bottom.
 */
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using RelationshipDepict.Interface;
using RelationshipDepict.View.UserInfo;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Miverio.IA.Client.Common;
using Miverio.IA.WebApiClient;
using EvroNix.Web.Contract;
using ListBox = System.Windows.Controls.ListBox;
using MenuItem = System.Windows.Controls.MenuItem;
using Path = System.IO.Path;
using TextBox = System.Windows.Controls.TextBox;
using Thickness = System.Windows.Thickness;

namespace RelationshipDepict
{
    /// <summary>
    /// UserToolBar.xaml 的交互逻辑
    /// </summary>
    public partial class UserToolBar : UserControl
    {
        public UserToolBar()
        {
            InitializeComponent();
            this.DataContext = new UserToolBarViewModel();
        }
        private void edit_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TextBox txtEdit = sender as TextBox;
            // NewValue carries the new IsVisible value, so focus is taken only when the box
            // appears, not when it hides.
            if ((bool)e.NewValue)
            {
                txtEdit.Focus();
            }
        }


        private void edit_LostFocus(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// 判断滚动条已经移动到了最底端
        /// </summary>
        /// <param name="viewer"></param>
        /// <returns></returns>
        private bool IsBottonScrollView(ScrollViewer viewer)
        {
            bool isBotton = false;
            double verticialOffset = viewer.VerticalOffset; //垂直偏移量(代表滑块滚动到什么位置)
            double viewHeight = viewer.ViewportHeight;      //可见区域高度
            double extHeight = viewer.ExtentHeight;         //总的高度
            // Content that fits without scrolling has offset 0 and is reported as not at the
            // bottom.
            if (verticialOffset != 0) //等于为0的话， 表明滑块还未开始滚动
            {
                // This is an exact double comparison. For example, offset 300 plus viewport 200
                // against extent 500 gives true, but an extent of 500.5 gives false.
                if (verticialOffset + viewHeight == extHeight)      //已经到了最底端
                {
                    isBotton = true;
                }
                else
                {
                    isBotton = false;
                }
            }
            else
            {
                isBotton = false;
            }
            return isBotton;
        }


    }

}
