/*
 * Hosts an attachment list and a recycle-bin view, and passes its two dependency properties to a
 * view model it creates for itself. A new AttachFiles collection is handed straight to the view
 * model. A new MasterDiagramId, or the list becoming visible, makes the view model reload files
 * for that id. Hiding the list reloads with an empty id. The recycle-bin button hides the list and
 * points the bin view at the current id.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using EvroNix.Controls;
using EvroNix.Web.Contract.Dto;

namespace EvroNix.AttachFileManage
{
    /// <summary>
    /// AttachFileList.xaml 的交互逻辑
    /// </summary>
    public partial class AttachFileList : UserControl
    {
        public static readonly DependencyProperty AttachFilesProperty =
                DependencyProperty.Register("AttachFiles", typeof(ObservableCollection<AttachFileInfoModel>),
             typeof(AttachFileList), new PropertyMetadata(null, AttachFilesPropertyChanged));
        public static readonly DependencyProperty MasterDiagramIdProperty =
                DependencyProperty.Register("MasterDiagramId", typeof(string),
                     typeof(AttachFileList), new PropertyMetadata("", MasterDiagramIdChanged));

        /// <summary>
        /// The property callbacks and the visibility handler only reach the view model while
        /// DataContext is still the AttachFileListViewModel set here. If a binding replaces
        /// DataContext, they silently do nothing.
        /// </summary>
        public AttachFileList()
        {
            InitializeComponent();
            this.DataContext = new AttachFileListViewModel();
        }

        public ObservableCollection<AttachFileInfoModel> AttachFiles
        {
            get { return (ObservableCollection<AttachFileInfoModel>)GetValue(AttachFilesProperty); }
            set { SetValue(AttachFilesProperty, value); }
        }

        public string MasterDiagramId
        {
            get { return (string)GetValue(MasterDiagramIdProperty); }
            set { SetValue(MasterDiagramIdProperty, value); }
        }

        private static void AttachFilesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var datePicker = d as AttachFileList;
            if (datePicker != null)
            {
                var vm = datePicker.DataContext as AttachFileListViewModel;
                if (vm != null)
                {
                    // The collection instance is handed over as is. A null or differently typed
                    // value becomes null in the view model.
                    vm.AttachFiles = e.NewValue as ObservableCollection<AttachFileInfoModel>;
                }
            }
        }

        private static void MasterDiagramIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var datePicker = d as AttachFileList;
            if (datePicker != null)
            {
                var vm = datePicker.DataContext as AttachFileListViewModel;
                // A null id is turned into an empty string before the reload.
                vm?.RefreshFileList(e.NewValue?.ToString() ?? "");
            }
        }

        /// <summary>
        /// 回收站。
        /// </summary>
        private void tb_recycleBin_Click(object sender, RoutedEventArgs e)
        {
            this.attachFileList.Visibility = Visibility.Collapsed;
            this.fileRecyleBinView.Visibility = Visibility.Visible;
            // Dependency property callbacks fire only when the value changes. Setting "" first
            // makes the bin view see a change, and reload, even when it already held the same id.
            this.fileRecyleBinView.MasterDiagramId = "";
            this.fileRecyleBinView.MasterDiagramId = MasterDiagramId;
        }

        private void attachFileList_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(this.DataContext is AttachFileListViewModel vm))
            {
                return;
            }
            // For IsVisibleChanged, NewValue is a boolean, so the cast picks between the two
            // reload calls.
            if ((bool)e.NewValue)
            {
                vm.RefreshFileList(MasterDiagramId);
            }
            else
            {
                vm.RefreshFileList("");
            }
        }
    }
}
