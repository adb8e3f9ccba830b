/*
 * Holds, as WPF dependency properties, the collection of files whose upload failed and a command
 * for deleting one of them, so that a hosting view can bind both. Using dependency properties lets
 * either value be set through a binding rather than directly.
 */
namespace EvroNix.AttachFileManage
{
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class FailFileListControl : UserControl
    {
        public FailFileListControl()
        {
            // Loads the control's XAML layout, which must happen before any of its elements exist.
            InitializeComponent();

        }

        /// <summary>
        /// 上传失败文件集合
        /// </summary>
        public ObservableCollection<AttachFileInfoModel> FailAttachFiles
        {
            // Reads through the dependency property system, so it reflects bindings and is null
            // until a collection is assigned.
            get { return (ObservableCollection<AttachFileInfoModel>)GetValue(FailAttachFilesProperty); }
            set { SetValue(FailAttachFilesProperty, value); }
        }
        /// <summary>
        /// The fail attach files property
        /// </summary>
        public static readonly DependencyProperty FailAttachFilesProperty = DependencyProperty.Register("FailAttachFiles", typeof(ObservableCollection<AttachFileInfoModel>), typeof(FailFileListControl), new PropertyMetadata(null, new PropertyChangedCallback(FailAttachFilesPropertyChanged)));

        /// <summary>
        /// 属性值发生变化时激发
        /// </summary>
        private static void FailAttachFilesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// 删除上传失败文件命令
        /// </summary>
        public ICommand DeleteFailFileCommand
        {
            // Returns null until a command is set or bound, because the registered default is
            // null.
            get { return (ICommand)GetValue(DeleteFailFileCommandProperty); }
            set { SetValue(DeleteFailFileCommandProperty, value); }
        }
        /// <summary>
        /// The delete fail file command property
        /// </summary>

        public static readonly DependencyProperty DeleteFailFileCommandProperty = DependencyProperty.Register("DeleteFailFileCommand", typeof(ICommand), typeof(FailFileListControl), new PropertyMetadata(null));

    }
}
