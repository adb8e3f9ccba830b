/*
 * Code-behind for the UpdateSurveyName view; it only loads the XAML-defined layout and adds no
 * logic.
 */
using Miverio.IA.Client.Common;
using RelationshipDepict.Interface;
using System.Windows.Controls;

namespace RelationshipDepict
{
    /// <summary>
    /// UpdateSurveyName.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateSurveyName : UserControl
        {
        public UpdateSurveyName()
        {
            InitializeComponent();
        }
    }
}
