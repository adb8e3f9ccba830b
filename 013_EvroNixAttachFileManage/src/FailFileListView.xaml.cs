/*
 * A WPF user control whose constructor only loads its XAML layout.
 */
namespace EvroNix.AttachFileManage
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// FailFileListView.xaml 的交互逻辑
    /// </summary>
    public partial class FailFileListView : UserControl
    {
        public FailFileListView()
        {
            InitializeComponent();
        }
    }
}
