/*
 * Supplies the product-information view with the licensed editions, the old and current machine
 * codes, and the main web site address. Each property reads SystemContext or application settings
 * on every access rather than caching a value. VersionList formats grants the same way as the
 * payment-success view. It also leaves out the Free edition, and its fallback still produces a
 * line when no lowest-edition grant exists.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core.Configuration;
using Miverio.IA.WebApiClient;
using System;
using System.Collections.Generic;
using System.Linq;
using AltaRa.Admin.Security;
using ThinkingTools.Admin.Security.Enum;

namespace EvroNix.UserManage.View
{
    [RegisterViewModelUrl(typeof(ProductInfoView))]
    public class ProductInfoViewModel : HViewModelBase
    {
        public List<string> VersionList
        {
            get
            {
                List<string> lst = new List<string>();
                var validGrants = SystemContext.Product.GetValidGrants();

                foreach (var item in validGrants)
                {
                    // Both low-version and Free grants are excluded. Every remaining valid grant
                    // yields installed version/grant name plus its yyyy-MM-dd date in parentheses,
                    // which is empty when ValidityTime is null.
                    if (!item.IsLowVersion && item.GrantVerson != GrantVersonEnum.Free)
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

                // Falls back to the lowest edition, shown without a date; with no grant of it, the
                // installed version alone.
                if (lst.Count == 0)
                {
                    var lowGrant = SystemContext.Product.GetAllGrants().FirstOrDefault(t => t.GrantVerson == SystemContext.Product.LowestGrantVersionEnum);
                    // TrimEnd strips every trailing '/'. With installed version 2.0 and no grant,
                    // "2.0/" becomes "2.0"; a grant name ending in '/' also loses it.
                    lst.Add(string.Format("{0}/{1}", SystemContext.Product.InstalledVersion, lowGrant?.GrantName).TrimEnd('/'));
                }

                return lst;
            }
        }

        public string OldMachineCode
        {
            get
            {
                // The machine code from the older scheme is exposed beside the current one, so the
                // view can show both.
                return SystemContext.OldMachineCodeUnder1_1_6;
            }
        }

        public string NewMachineCode
        {
            get
            {
                return SystemContext.MachineCode;
            }
        }

        public ProductInfoViewModel()
        {

        }


        /// <summary>
        /// Read from application settings on each access; UrlShow is derived from it.
        /// </summary>
        public string Url
        {
            get 
            {
                return ApplicationSettingsFactory.GetApplicationSettings().MainWebSite;
            }
        }

        public string UrlShow
        {
            get
            {
                return Url.Replace("https://", "");
            }
        }

    }
}
