/*
 * Code-behind for the template center view; it only loads its markup.
 */
using System.Windows.Controls;

namespace RelationshipDepict.View
{
    /// <summary>
    /// 模板中心
    /// </summary>
    public partial class TemplateCenterView : UserControl
    {
        public TemplateCenterView()
        {
            InitializeComponent();
        }
    }
}
