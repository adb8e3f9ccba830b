/*
 * Holds the toolbar state for the user area: whether the product is a trial, whether a newer
 * version exists, and whether chart counts were adjusted. License flags are computed once at
 * construction and again on every AppDataChangedEvent. The version flag comes from a callback on
 * the nested UserViewModel. The commands open purchase and upgrade dialogs by navigation URI, or
 * hand off to UserView.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.WebApiClient;
using System;
using System.Windows.Input;
using EvroNix.Windows;

namespace RelationshipDepict.View.UserInfo
{
    [RegisterViewModelUrlAttribute(typeof(UserToolBar))]
    public class UserToolBarViewModel : HViewModelBase
    {
        /// <summary>
        /// These defaults are overwritten when the constructor runs the data-changed handler; the
        /// new-version flag keeps its default until UserView reports otherwise.
        /// </summary>
        private bool _isTrial = true;
        private bool _IsNewVersion = true;
        private bool _hasAdjustedChartCount = false;

        public UserViewModel UserView { get; set; }

        /// <summary>
        /// 是否试用
        /// </summary>
        public bool IsTrial
        {
            get
            {
                return _isTrial;
            }
            set
            {
                this._isTrial = value;
                this.RaisePropertyChanged("IsTrial");
            }
        }

        /// <summary>
        /// 最新版本
        /// </summary>
        public bool IsNewestVersion
        {
            get
            {
                return _IsNewVersion;
            }
            set
            {
                this._IsNewVersion = value;
                this.OnPropertyChanged("IsNewestVersion");
            }
        }

        /// <summary>
        ///  是否有试用调级信息
        /// </summary>
        public bool HasAdjustedChartCount
        {
            get
            {
                return _hasAdjustedChartCount;
            }
            set
            {
                this._hasAdjustedChartCount = value;
                this.RaisePropertyChanged("HasAdjustedChartCount");
            }
        }

        /// <summary>
        /// 打开购买信息
        /// </summary>
        public ICommand OpenPurchaseInfoCommand { get; set; }

        /// <summary>
        /// 免费升级VIP
        /// </summary>
        public ICommand FreeToUpdateVIPCommand { get; set; }

        /// <summary>
        /// 获取最新版本
        /// </summary>
        public ICommand GetNewestVersionCommand { get; set; }

        /// <summary>
        /// 全部设为已读
        /// </summary>
        public ICommand SetAllMessageReadStateCommand { get; set; }

        public UserToolBarViewModel()
        {
            // The handler is called directly before subscribing so the flags are right before the
            // first login or logout event. It does not use UserView, so running it before UserView
            // is created is fine.
            SystemContext_AppDataChangedEvent(UserStatueExecuteEnum.Login);
            SystemContext.AppDataChangedEvent += SystemContext_AppDataChangedEvent;
            UserView = new UserViewModel();
            // The callback sets IsNewestVersion to the bool that UserView reports.
            UserView.GetNewVersionCallbackEvent += (e) =>
            {
                IsNewestVersion = e;
            };
            this.OpenPurchaseInfoCommand = new HCommand(OpenPurchaseInfoCommandExecute);
            this.FreeToUpdateVIPCommand = new HCommand(FreeToUpdateVIPCommandExecute);
            this.GetNewestVersionCommand = new HCommand(GetNewestVersionCommandExecute);
        }

        /// <summary> SystemContext_AppDataChangedEvent </summary>
        /// <param name="obj"></param>
        private void SystemContext_AppDataChangedEvent(UserStatueExecuteEnum obj)
        {
            // IsTrial is true only when the product's maximum level equals its minimum level; any
            // other level range counts as a full license.
            if (!SystemContext.Product.MaxLevelIsMinLevel())
            {
                IsTrial = false;
            }
            else
            {
                IsTrial = true;
            }
            // The adjusted-chart flag is copied from SystemContext on every change, so the toolbar
            // follows the latest login data.
            HasAdjustedChartCount = SystemContext.HasAdjustedChartCount;
        }

        /// <summary> OpenPurchaseInfoCommandExecute </summary>
        /// <param name="obj"></param>
        private void OpenPurchaseInfoCommandExecute(object obj)
        {
            // The dialog is resolved from the view model name in the URI and opened without an
            // argument.
            this.NavigationService.OpenWindow<DialogWindow>(
                new Uri("vta://PurchaseInfoViewModel"));
        }

        /// <summary> FreeToUpdateVIPCommandExecute </summary>
        /// <param name="obj"></param>
        private void FreeToUpdateVIPCommandExecute(object obj)
        {
            this.NavigationService.OpenWindow<DialogWindow>(
                new Uri("vta://FreeToUpdateVIPViewModel"));
        }

        /// <summary> GetNewestVersionCommandExecute </summary>
        /// <param name="obj"></param>
        private void GetNewestVersionCommandExecute(object obj)
        {
            // Reuses UserView's command so the version dialog and the IsNewestVersion callback
            // stay in one place.
            UserView.OpenVersionInfoCommand.Execute(null);
        }

        protected override void Dispose(bool disposing)
        {
            // Only the base disposal runs; the static AppDataChangedEvent subscription made in the
            // constructor is not removed here.
            base.Dispose(disposing);
        }
    }
}
