/*
 * WPF user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace RelationshipDepict
{
    public partial class BrainListEmptyView : UserControl
    {
        public BrainListEmptyView()
        {
            InitializeComponent();
        }
    }
}
