/*
 * Code-behind for the chart-picking panel; the constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 添加引用时选图的面板（R_SelectQuoteViewModel 的视图）
    /// </summary>
    public partial class R_SelectQuoteView : UserControl
    {
        public R_SelectQuoteView()
        {
            InitializeComponent();
        }
    }
}
