using Miverio.IA.Client.Navigation;
using System.Collections.ObjectModel;
using EvroNix.Partner.Model;

namespace EvroNix.Partner.View
{
    [RegisterViewModelUrl(typeof(PartnerVerify), null, true)]
    public class PartnerVerifyViewModel : HViewModelBase
    {
        /// <summary>
        /// 验证信息集合
        /// </summary>
        public ObservableCollection<VerifyModel> VerifyMessageList
        {
            get { return _verifyMessageList; }
            set
            {
                _verifyMessageList = value;
                // The collection is replaced here as a whole, so bindings need this notice;
                // ObservableCollection itself reports only item changes.
                RaisePropertyChanged("VerifyMessageList");
            }
        }
        private ObservableCollection<VerifyModel> _verifyMessageList = new ObservableCollection<VerifyModel>();

    }
}
