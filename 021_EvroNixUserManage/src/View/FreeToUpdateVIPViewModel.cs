/*
 * Activates this machine's products with an exchange code. ActivateCommand posts the code, the
 * machine code and the activatable product ids, then shows the server's message. For each product
 * the server reports as activated, it publishes UpdateActivateInfo with that product's code and
 * id. Exceptions are shown in Message instead of propagating.
 */
using System;
using System.Collections.Generic;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.WebApiClient;
using EvroNix.Web.Contract;

namespace EvroNix.UserManage.View
{
    /// <summary>
    /// 免费版升级：用兑换码激活本机的产品；激活成功的产品发 UpdateActivateInfo
    /// </summary>
    [RegisterViewModelUrl(typeof(FreeToUpdateVIPView))]
    public class FreeToUpdateVIPViewModel : HViewModelBase
    {
        public FreeToUpdateVIPViewModel()
        {
            this.Name = "升级";
            this.Width = 460;
            this.Height = 300;
            ActivateCommand = new Telerik.Windows.Controls.DelegateCommand(ActivateCommandExecute);
        }

        private string _ExchangeCode;
        public string ExchangeCode
        {
            get { return _ExchangeCode; }
            set { _ExchangeCode = value; OnPropertyChanged(nameof(ExchangeCode)); }
        }

        private string _Message;
        public string Message
        {
            get { return _Message; }
            set { _Message = value; OnPropertyChanged(nameof(Message)); }
        }

        public Telerik.Windows.Controls.DelegateCommand ActivateCommand { get; set; }

        private void ActivateCommandExecute(object obj)
        {
            // A blank or whitespace-only code never reaches the server.
            if (string.IsNullOrWhiteSpace(ExchangeCode))
            {
                Message = "请输入兑换码";
                return;
            }
            try
            {
                var headers = new Dictionary<string, string>();
                // The Authorization header is added only when a logged-in user has an access
                // token; otherwise the request is sent without it.
                if (!string.IsNullOrEmpty(SystemContext.User?.AccessToken))
                {
                    headers.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken));
                }
                var body = new { exchangeCode = ExchangeCode.Trim(), machineCode = SystemContext.MachineCode, productIds = SystemContext.Product.GetActivateProductIds };
                ActiveV2OutPutDto result = WebApiClient.Post<ActiveV2OutPutDto>(WebApiUrl.ActiveByExchangeCode, null, body, headers);
                // Message shows the server's text whether or not activation succeeded; a null
                // result clears it.
                Message = result?.message;
                if (result != null && result.success)
                {
                    // ActiveInfos is walked only when the whole result reports success. Each entry
                    // is then checked on its own, so a partial activation publishes only the
                    // products that succeeded.
                    foreach (ActiveData activeData in result.ActiveInfos)
                    {
                        if (activeData.success)
                        {
                            MessageEventBus.Instance.Publish(MessageTokens.UpdateActivateInfo, null, new MessageEventArgs()
                            {
                                Argument = new List<object> { activeData.code, activeData.productId }
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Message = ex.Message;
            }
        }
    }
}
