/*
 * Shows the recycle-bin list as a user control that creates its own FileRecycleBinViewModel as
 * DataContext and passes bound property changes on to it. Setting MasterDiagramId to a non-empty
 * value makes that view model reload the bin for the id. The back button hides the control and
 * shows the Grid stored in Tag.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace EvroNix.AttachFileManage
{
    public partial class FileRecycleBinView : UserControl
    {        

        public static readonly DependencyProperty AttachFilesProperty = DependencyProperty.Register("AttachFiles", typeof(ObservableCollection<AttachFileInfoModel>), typeof(FileRecycleBinView), new PropertyMetadata(null, AttachFilesPropertyChanged));
        /// <summary>
        /// Defaults to an empty string, so the change callback does nothing until a non-empty id is
        /// bound.
        /// </summary>
        public static readonly DependencyProperty MasterDiagramIdProperty = DependencyProperty.Register("MasterDiagramId", typeof(string), typeof(FileRecycleBinView), new PropertyMetadata("", MasterDiagramIdChanged));

        public FileRecycleBinView()
        {
            InitializeComponent();
            // Both property-changed callbacks find the view model through DataContext, so
            // replacing DataContext from outside changes which of them has any effect.
            DataContext = new FileRecycleBinViewModel();
        }

        public ObservableCollection<AttachFileInfoModel> AttachFiles
        {
            get { return (ObservableCollection<AttachFileInfoModel>)GetValue(AttachFilesProperty); }
            set { SetValue(AttachFilesProperty, value); }
        }


        /// <summary>
        /// 属性变更用于绑定数据
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void AttachFilesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FileRecycleBinView obj = d as FileRecycleBinView;
            if (obj != null)
            {
                // The new collection is handed over only when DataContext is an
                // AttachFileListViewModel; for any other DataContext the change is ignored.
                if (obj.DataContext is AttachFileListViewModel fileVm)
                {
                    fileVm.AttachFiles = e.NewValue as ObservableCollection<AttachFileInfoModel>;
                }
            }
        }

        /// <summary>
        /// 主脑图Id。用于刷新显示回收站内附件列表。
        /// </summary>
        public string MasterDiagramId
        {
            get { return (string)GetValue(MasterDiagramIdProperty); }
            set { SetValue(MasterDiagramIdProperty, value); }
        }

        /// <summary>
        /// 刷新显示回收站内附件列表
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void MasterDiagramIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FileRecycleBinView obj = d as FileRecycleBinView;
            if (obj != null)
            {
                if (obj.DataContext is FileRecycleBinViewModel fileVm)
                {
                    // Null and empty ids are skipped, so clearing the property keeps the last
                    // loaded list and the view model's remembered id.
                    if ((e.NewValue?.ToString() ?? "") != "")
                    {
                        fileVm.RefreshFileList(e.NewValue?.ToString() ?? "");
                    }
                }
            }
        }


        /// <summary>
        /// 从回收站返回
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tb_recycleBin_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
            // The control only hides itself; whoever shows it must put the Grid to return to in
            // Tag, otherwise nothing else becomes visible.
            Grid parentGrid = this.Tag as Grid;
            if (parentGrid != null)
            {
                parentGrid.Visibility = Visibility.Visible;
            }
        }

    }
}
