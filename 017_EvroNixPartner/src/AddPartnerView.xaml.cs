/*
 * Code-behind for a WPF user control whose constructor builds the layout declared in its XAML.
 */
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System.Windows;
using System.Windows.Controls;

namespace EvroNix.Partner
{
    /// <summary>
    /// AddPartnerView.xaml 的交互逻辑
    /// </summary>
    public partial class AddPartnerView : UserControl
    {
        public AddPartnerView()
        {
            // Builds the XAML-defined elements; named controls are unset until this call runs.
            InitializeComponent();
        }



    }
}
