/*
 * Code-behind for the progress view; its constructor only loads the XAML, and
 * ShowProgressViewModel supplies the bound state.
 */
using System.Windows.Controls;

namespace RelationshipDepict.View
{
    /// <summary>
    /// ShowProgressView.xaml 的交互逻辑
    /// </summary>
    public partial class ShowProgressView : UserControl
    {
        #region 构造方法
        public ShowProgressView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
