/*
 * View model for a dialog that asks which file type to import. The constructor sizes the dialog,
 * fills the list with two choices and wires the commands. Confirm refuses to go on without a
 * selection. Otherwise it closes the dialog and passes the choice to SelectedFileTypeAction, which
 * the caller sets beforehand. Cancel only closes, so the callback is not invoked.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;

using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Common;
using EvroNix.Windows;

namespace RelationshipDepict.View
{
    [RegisterViewModelUrl(typeof(SelectImportFileTypeView))]
    public class SelectImportFileTypeViewModel : HViewModelBase
    {
        #region 属性 
        private ObservableCollection<ImportFileType> _ImportFileTypes;
        private ImportFileType _SelectedFileType;

        /// <summary>
        /// 可选的导入文件类型
        /// </summary>
        public ObservableCollection<ImportFileType> ImportFileTypes
        {
            get { return _ImportFileTypes; }
            set { _ImportFileTypes = value; OnPropertyChanged("ImportFileTypes"); }
        }
        /// <summary>
        /// 选中的导入文件类型
        /// </summary>
        public ImportFileType SelectedFileType
        {
            get { return _SelectedFileType; }
            set { _SelectedFileType = value; OnPropertyChanged("SelectedFileType"); }
        }
        #endregion

        #region 回调方法

        /// <summary>
        /// 导入文件类型选择回调方法
        /// </summary>
        public Action<ImportFileType> SelectedFileTypeAction;

        #endregion

        #region 命令

        /// <summary>
        /// 取消命令
        /// </summary>
        public HCommand CancelCommand { get; set; }

        /// <summary>
        /// 确定命令
        /// </summary>
        public HCommand ConfirmCommand { get; set; }

        #endregion

        public SelectImportFileTypeViewModel()
        {            
            // Name, Width and Height are inherited from the base view model and are set here for
            // this dialog, at 375 by 282.
            Name = "导入文件";
            Width = 375;
            Height = 282;

            //默认可选的导入文件类型
            ObservableCollection<ImportFileType> _ImportFileTypes = new ObservableCollection<ImportFileType> { 
                new ImportFileType {Name="脑力图",FileType=ImportFileTypeEnum.脑力图,Extentison=".brain",Icon="pack://application:,,,/BrainMap;component/Resources/Images/brain_file.png"},
                new ImportFileType {Name="XMind",FileType=ImportFileTypeEnum.XMind,Extentison=".xmind",Icon="pack://application:,,,/BrainMap;component/Resources/Images/xmind_file.png"}
            };
            // The local list shadows the field of the same name. Assigning through the property
            // rather than the field raises the change notification the bound list needs.
            ImportFileTypes = _ImportFileTypes;

            CancelCommand = new HCommand(CancelCommandExecuted);
            ConfirmCommand = new HCommand(ConfirmCommandExecuted);
        }

        /// <summary>
        /// 取消命令执行方法
        /// </summary>
        /// <param name="obj"></param>
        private void CancelCommandExecuted(object obj)
        {
            this.Windowbase.Close();
        }

        /// <summary>
        /// 确定命令执行方法
        /// </summary>
        /// <param name="obj"></param>
        private void ConfirmCommandExecuted(object obj)
        {
            // When nothing is selected, warn and keep the dialog open so the user can pick a type.
            if (SelectedFileType == null)
            {
                VTAMessageBox.ShowInfo("请选择要导入的文件类型!",DialogInfoTypes.Warning);
                return;
            }
            
            // The dialog closes before the callback runs, so anything the callback opens is shown
            // after this dialog is already gone.
            this.Windowbase.Close();

            //执行回调方法
            if (SelectedFileTypeAction != null)
            {
                // The callback gets the instance chosen from ImportFileTypes, carrying its enum
                // value and an extension such as .xmind.
                SelectedFileTypeAction(SelectedFileType);
            }
        }
    }

    /// <summary>
    /// 导入文件类型
    /// </summary>
    public class ImportFileType
    {
        /// <summary>
        /// 文件名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 文件类型
        /// </summary>
        public ImportFileTypeEnum FileType { get; set; }

        /// <summary>
        /// 扩展名
        /// </summary>
        public string Extentison { get; set; }

        /// <summary>
        /// 图标
        /// </summary>
        public string Icon { get; set; }
    }
}
