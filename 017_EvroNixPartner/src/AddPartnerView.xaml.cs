using Miverio.IA.Client.Common.Events;
using Miverio.IA.Client.Common.Mvvm;
using Miverio.IA.Client.Common.Utils;
using Miverio.IA.Client.Navigation;
using Miverio.IA.WebApiClient.Core;
using Miverio.IA.WebApiClient.Core.Exceptions;
using RelationshipDepict;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Partner;
using RelationshipDepict.Interface;
using System.Windows;
using System.Windows.Controls;
using EvroNix.Controls.Dialogs;
using EvroNix.Controls.UserControls;
using EvroNix.Partner.Util.toPinYin;
using EvroNix.PartnerDataManager;

namespace EvroNix.Partner
{
    /// <summary>
    /// AddPartnerView.xaml 的交互逻辑
    /// </summary>
    public partial class AddPartnerView : UserControl
    {
        /// <summary>
        /// Code-behind for the add-partner dialog; the RadioButton and the two avatar Borders are
        /// declared in the paired XAML, so this class adds no logic of its own.
        /// </summary>
        public AddPartnerView()
        {
            // Must run first: it loads the XAML and assigns rdbButton, Path_avatar_i and
            // Path_avatar_t, which stay null until then.
            InitializeComponent();
        }



    }
}
