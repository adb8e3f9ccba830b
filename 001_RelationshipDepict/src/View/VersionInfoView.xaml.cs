/*
 * Code-behind for the version-information view; its constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace RelationshipDepict.View
{
    /// <summary>
    /// VersionInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class VersionInfoView : UserControl
    {
        #region 构造方法
        public VersionInfoView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
