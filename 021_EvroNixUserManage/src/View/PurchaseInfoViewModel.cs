/*
 * Lists the purchasable editions of the current product and opens the website's purchase page for
 * the one chosen. Initialized loads Products from the web API, and BuyCommand expects a Product as
 * its parameter.
 */
using System;
using System.Collections.Generic;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core.Configuration;
using Miverio.IA.WebApiClient;
using Miverio.IA.WebApiClient.Model;

namespace EvroNix.UserManage.View
{
    /// <summary>
    /// 购买：列出本产品可购买的版本，选中后到网站下单支付（登录态带过去）
    /// </summary>
    [RegisterViewModelUrl(typeof(PurchaseInfoView))]
    public class PurchaseInfoViewModel : HViewModelBase
    {
        public PurchaseInfoViewModel()
        {
            this.Name = "购买";
            this.Width = 720;
            this.Height = 520;
            BuyCommand = new Telerik.Windows.Controls.DelegateCommand(BuyCommandExecute);
        }

        private List<Product> _Products = new List<Product>();
        public List<Product> Products
        {
            get { return _Products; }
            set { _Products = value; OnPropertyChanged(nameof(Products)); }
        }

        public Telerik.Windows.Controls.DelegateCommand BuyCommand { get; set; }

        public override void Initialized()
        {
            try
            {
                // A null reply becomes an empty list, so bindings never see null. On an exception,
                // Products keeps its previous value and the error goes to ExceptionHelper.
                Products = WebApiClient.Post<List<Product>>(WebApiUrl.GetProductDimensionList, new Dictionary<string, object>() { { "productId", SystemContext.Product.ProductId } }, null) ?? new List<Product>();
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "获取商品信息失败");
            }
        }

        private void BuyCommandExecute(object obj)
        {
            if (!(obj is Product product))
            {
                return;
            }
            // If the user's Data holds a UserToken under LoginToken, that token is passed to
            // Navigate; otherwise null is passed.
            var token = SystemContext.User?.Data != null && SystemContext.User.Data.TryGetValue("LoginToken", out object value) ? value as UserToken : null;
            // Both ids are URL-escaped and a null id becomes empty; for example, productID "a b"
            // yields productId=a%20b.
            WebApiClient.Navigate($"{ApplicationSettingsFactory.GetApplicationSettings().MainWebSite}/purchase?productId={Uri.EscapeDataString(product.productID ?? string.Empty)}&id={Uri.EscapeDataString(product.id ?? string.Empty)}", token);
        }
    }
}
