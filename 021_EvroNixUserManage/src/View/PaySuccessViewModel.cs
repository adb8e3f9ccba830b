/*
 * Backs the payment-success view with a list of the user's licensed editions and a command that
 * opens the order list on the main web site. VersionList is rebuilt from SystemContext.Product on
 * each read, so it shows the grants held when the view reads it. DeadLine is a plain settable
 * property that raises change notification.
 */
using System.Collections.Generic;
using System.Linq;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.WebApiClient;
using AltaRa.Admin.Security;

namespace EvroNix.UserManage.View
{
    [RegisterViewModelUrl(typeof(PaySuccessView))]
    public class PaySuccessViewModel : HViewModelBase
    {
        public PaySuccessViewModel()
        {
            // The command is created once here, routes to OrderDetialCommandExecute, and is
            // exposed through OrderDetialCommand.
            OrderDetialCommand = new Telerik.Windows.Controls.DelegateCommand(OrderDetialCommandExecute);

        }

        public List<string> VersionList
        {
            get
            {
                List<string> lst = new List<string>();
                var validGrants = SystemContext.Product.GetValidGrants();

                foreach (var item in validGrants)
                {
                    // Low-version grants are skipped. Each other valid grant adds one line in the
                    // form installed version/grant name, followed by the validity date as
                    // yyyy-MM-dd in parentheses; a null ValidityTime leaves that date empty.
                    if (!item.IsLowVersion)
                    {
                        if (item.IsExpire)
                        {
                            lst.Add(string.Format("{0}/{1} ({2}到期)", SystemContext.Product.InstalledVersion, item.GrantName,
                            item.ValidityTime?.ToString("yyyy-MM-dd")));
                        }
                        else
                        {
                            lst.Add(string.Format("{0}/{1} ({2}到期)", SystemContext.Product.InstalledVersion, item.GrantName,
                             item.ValidityTime?.ToString("yyyy-MM-dd")));
                        }
                    }
                }

                // With no qualifying grant, the lowest edition is taken from all grants, not only
                // valid ones, and shown without a date.
                if (lst.Count == 0)
                {
                    var lowGrant = SystemContext.Product.GetAllGrants().FirstOrDefault(t => t.GrantVerson == SystemContext.Product.LowestGrantVersionEnum);
                    lst.Add(string.Format("{0}/{1}", SystemContext.Product.InstalledVersion, lowGrant.GrantName));
                }

                return lst;
            }
        }

        public Telerik.Windows.Controls.DelegateCommand OrderDetialCommand { get; set; }


        private string _DeadLine;

        public string DeadLine
        {
            get { return _DeadLine; }
            set { _DeadLine = value; OnPropertyChanged(nameof(DeadLine)); }
        }

        private void OrderDetialCommandExecute(object obj )
        {
            // The login token is read from the user's data, with User null-conditional, and passed
            // along with the orderList address built from MainWebSite.
            var token = SystemContext.User?.Data["LoginToken"] as Miverio.IA.WebApiClient.Model.UserToken;
            WebApiClient.Navigate($"{Miverio.IA.Infrastructure.Core.Configuration.ApplicationSettingsFactory.GetApplicationSettings().MainWebSite}/orderList", token);
        }



    }
}
