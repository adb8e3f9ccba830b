/*
 * Shows version upgrade details in a 560 by 430 window with no title and with closing disabled.
 * InitParm copies the current version, the target version and the change text from an
 * UpgradeInfoModel passed in ExtraData into bindable properties. OkCommand, which the constructor
 * also assigns to the window's ClosedCommand, raises ConfirmAction for subscribers and then closes
 * the window.
 */
using System.Windows.Controls;
using EvroNix.DataSynchronization.Model;

namespace RelationshipDepict.View.Dialogs
{
    /// <summary>
    /// 升级更新对话框
    /// </summary>
    [Miverio.IA.Client.Navigation.RegisterViewModelUrl(typeof(RelationshipDepict.View.Dialogs.UpgradeView), null, false)]
    public class UpgradeViewModel : Miverio.IA.Client.Navigation.HViewModelBase
    {
        public UpgradeViewModel()
        {
            this.Name = "版本更新";
            this.Width = 560;
            this.Height = 430;
            this.IsShowTitle = false;
            this.AllowCloseWindow = false;
            // Reading OkCommand here creates the command, so every later read of OkCommand returns
            // this same instance.
            this.Windowbase.ClosedCommand = OkCommand;
        }

        /// <summary>
        /// 初始化参数
        /// </summary>
        /// <param name="param">参数集合</param>
        public override void InitParm(System.Collections.Generic.Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            // ExtraData must hold an UpgradeInfoModel once base.InitParm returns. The as-cast
            // gives null for any other type, and the three fields are read from it directly.
            var view = this.ExtraData as UpgradeInfoModel;
            this.VerNow = view.VerNow;
            this.VerUpgrade = view.VerUpgrade;
            this.UpgradeContent = view.UpgradeContent;
        }

        /// <summary>
        /// 当前版本字段
        /// </summary>
        private string _VerNow;

        /// <summary>
        /// 版本更新字段
        /// </summary>
        private string _VerUpgrade;

        /// <summary>
        /// 更新内容字段
        /// </summary>
        private string _UpgradeContent;

        /// <summary>
        /// 当前版本
        /// </summary>
        public string VerNow
        {
            get { return _VerNow; }
            set
            {
                _VerNow = value;
                this.RaisePropertyChanged("VerNow");
            }
        }

        /// <summary>
        /// 版本更新
        /// </summary>
        public string VerUpgrade
        {
            set
            {
                _VerUpgrade = value;
                this.RaisePropertyChanged("VerUpgrade");
            }
            get
            {
                return _VerUpgrade;
            }
        }

        /// <summary>
        /// 更新内容
        /// </summary>
        public string UpgradeContent
        {
            get
            {
                return _UpgradeContent;
            }
            set
            {
                _UpgradeContent = value;
                this.RaisePropertyChanged("UpgradeContent");
            }
        }

        /// <summary>
        /// 取消按钮命令
        /// </summary>
        private Miverio.IA.Client.Common.HCommand cancelCommand;

        /// <summary>
        /// 取消按钮命令执行
        /// </summary>
        /// <param name="obj"></param>
        private void OkCommandExecute(object obj)
        {
            //更新
            if (ConfirmAction != null)
            {
                // Subscribers run before the window closes. The null check skips the call when
                // nothing has subscribed to the event.
                ConfirmAction();
            }
            //关闭窗口
            Windowbase.Close();
        }

        /// <summary>
        /// 取消按钮命令
        /// </summary>
        public Miverio.IA.Client.Common.HCommand OkCommand
        {
            get
            {
                // The command is stored in cancelCommand on first read and reused on every later
                // read, including the constructor's assignment.
                return cancelCommand ?? (cancelCommand = new Miverio.IA.Client.Common.HCommand(OkCommandExecute, null));
            }
        }

        /// <summary>
        /// 更新操作
        /// </summary>
        public event System.Action ConfirmAction;
    }
}
