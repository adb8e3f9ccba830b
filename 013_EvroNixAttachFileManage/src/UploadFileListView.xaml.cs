/*
 * Forwards two attachment collections from the WPF control to its view model. Each dependency
 * property's change callback copies the new collection into the DataContext, but only when that is
 * an UploadFileListViewModel. Assigning a non-empty uploading collection also calls UploadFiles. A
 * value set before the DataContext is in place is not forwarded later.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace EvroNix.AttachFileManage
{
    /// <summary>
    /// UploadFileListView.xaml 的交互逻辑
    /// </summary>
    public partial class UploadFileListView : UserControl
    {
        public UploadFileListView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 上传中的附件集合
        /// </summary>
        public ObservableCollection<AttachFileInfoModel> UploadingAttachFiles
        {
            get { return (ObservableCollection<AttachFileInfoModel>)GetValue(UploadingAttachFilesProperty); }
            set { SetValue(UploadingAttachFilesProperty, value); }
        }

        /// <summary>
        /// The default is null. WPF only runs the callback when the value changes, so assigning the
        /// same collection instance again does not restart the upload.
        /// </summary>
        public static readonly DependencyProperty UploadingAttachFilesProperty =
            DependencyProperty.Register("UploadingAttachFiles", typeof(ObservableCollection<AttachFileInfoModel>), typeof(UploadFileListView), new PropertyMetadata(null, UploadingAttachFilesPropertyChanged));


        private static void UploadingAttachFilesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uc = d as UploadFileListView;
            if (uc != null)
            {
                var viewModel = uc.DataContext as UploadFileListViewModel;
                // A null new value is ignored here, so the view model keeps whatever collection it
                // had before.
                if (viewModel != null && e.NewValue != null)
                {
                    viewModel.UploadingAttachFiles = e.NewValue as ObservableCollection<AttachFileInfoModel>;
                    // Count is compared as int?, so a null cast result gives false. An empty
                    // collection is stored, but items added to it later start no upload, because
                    // only property changes reach this callback.
                    if (viewModel.UploadingAttachFiles?.Count > 0)
                    {
                        viewModel.UploadFiles();
                    }
                }
            }
        }


        /// <summary>
        /// 上传失败附件集合
        /// </summary>
        public ObservableCollection<AttachFileInfoModel> FailAttachFiles
        {
            get { return (ObservableCollection<AttachFileInfoModel>)GetValue(FailAttachFilesProperty); }
            set { SetValue(FailAttachFilesProperty, value); }
        }

        public static readonly DependencyProperty FailAttachFilesProperty =
            DependencyProperty.Register("FailAttachFiles", typeof(ObservableCollection<AttachFileInfoModel>), typeof(UploadFileListView), new PropertyMetadata(null, FailAttachFilesPropertyChanged));

        private static void FailAttachFilesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uc = d as UploadFileListView;
            if (uc != null)
            {
                var viewModel = uc.DataContext as UploadFileListViewModel;
                if (viewModel != null)
                {
                    // Unlike the uploading callback, null is passed through here and clears the
                    // view model's collection.
                    viewModel.FailAttachFiles = e.NewValue as ObservableCollection<AttachFileInfoModel>;
                }
            }
        }
    }
}
