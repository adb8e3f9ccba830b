using System.Windows;
using EvroNix.Partner.Model;

namespace EvroNix.Partner.View
{
    /// <summary>
    /// 搜索到的用户的资料，可加为伙伴
    /// </summary>
    public partial class PartnerDetailView : Window
    {
        public PartnerDetailView(PartnerDetailModel model)
        {
            InitializeComponent();
            DataContext = model;
            Owner = Application.Current?.MainWindow;
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
