/*
 * WPF user control code-behind; the constructor only builds the XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// R_OrgDiagramView.xaml 的交互逻辑
    /// </summary>
    public partial class R_OrgDiagramView : UserControl
    {
        public R_OrgDiagramView()
        {
            // Builds the visual tree from the XAML; named elements stay null until this call.
            InitializeComponent();
        }
    }
}
