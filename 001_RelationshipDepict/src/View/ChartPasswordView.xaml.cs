/*
 * Code-behind for the chart password dialog view; it only loads its markup.
 */
using System.Windows.Controls;

namespace RelationshipDepict.View
{
    /// <summary>
    /// 目标密码对话框（输入、设置、取消密码共用）
    /// </summary>
    public partial class ChartPasswordView : UserControl
    {
        public ChartPasswordView()
        {
            InitializeComponent();
        }
    }
}
