/*
 * Shows a list of failed attachments handed in by the opener and lets the user drop entries or
 * close the window. InitParm takes ExtraData as the collection itself, not a copy, so removals
 * made here also change the caller's collection. Each removal is also published as
 * DeleteFailFileEvent carrying the removed model.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using System;
using System.Collections.ObjectModel;

namespace EvroNix.AttachFileManage
{
    /// <summary>
    /// 失败文件列表
    /// </summary>
    [RegisterViewModelUrl(typeof(FailFileListView))]
    public class FailFileListViewModel : HViewModelBase
    {
        /// <summary>
        /// 文件列表
        /// </summary>
        public ObservableCollection<AttachFileInfoModel> FailAttachFiles
        {
            get { return _FailAttachFiles; }
            set
            {
                _FailAttachFiles = value;
                OnPropertyChanged("FailAttachFiles");
            }
        }

        private HCommand closeCommand;
        private HCommand deleteFailFileCommand;

        public HCommand CloseCommand
        {
            get
            {
                // Each command is created on first access and reused afterwards.
                return closeCommand ?? (closeCommand = new HCommand(CloseCommandExecute));
            }
        }

        private void CloseCommandExecute(object obj)
        {
            this.Windowbase.Close();
        }

        public HCommand DeleteFailFileCommand
        {
            get
            {
                return deleteFailFileCommand ?? (deleteFailFileCommand = new HCommand(DeleteFailFileCommandExecute));
            }
        }

        private void DeleteFailFileCommandExecute(object obj)
        {
            try
            {
                AttachFileInfoModel file = obj as AttachFileInfoModel;
                if (file == null)
                    return;

                // The item is removed before the publish, so subscribers see the list already
                // without it.
                this.FailAttachFiles.Remove(file);

                MessageEventBus.Instance.Publish(MessageTokens.DeleteFailFileEvent, this, new MessageEventArgs() { Argument = file });//删除通知
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex);
            }
        }

        #region Construction
        public FailFileListViewModel()
        {
            // Fixed width and height of this view.
            this.Width = 560;
            this.Height = 366;
        }
        #endregion
        ObservableCollection<AttachFileInfoModel> _FailAttachFiles = new ObservableCollection<AttachFileInfoModel>();
        public override void InitParm(System.Collections.Generic.Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            // A value of any other type yields null here, and the list becomes null.
            var files = this.ExtraData as ObservableCollection<AttachFileInfoModel>;
            FailAttachFiles = files;
        }
    }
}
