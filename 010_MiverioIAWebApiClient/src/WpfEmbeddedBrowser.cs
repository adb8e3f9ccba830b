/*
 * Runs an OIDC client's sign-in page in a WPF WebBrowser and returns the address the page
 * redirects to. InvokeAsync hands the new browser to InitAsync so the host can show it, then
 * navigates to the start URL. It waits until a navigation toward the end URL is caught or the
 * token is cancelled. After that, InitAsync gets null, and a cancelled wait returns UserCancel.
 */
using IdentityModel.OidcClient.Browser;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace Miverio.IA.WebApiClient
{
    public class WpfEmbeddedBrowser : IBrowser
    {
        private BrowserOptions _options;

        public WpfEmbeddedBrowser()
        {
        }

        public Action<object> InitAsync;
        public Action ComplatedAsync;
        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Starts at 0 with a maximum of 1, so the wait ends when the redirect handler
            // releases it or the token is cancelled.
            var signal = new SemaphoreSlim(0, 1);
            _options = options;
            var webBrowser = new WebBrowser();
            InitAsync?.Invoke(webBrowser);
            var result = new BrowserResult
            {
                ResultType = BrowserResultType.UserCancel
            };
            webBrowser.Navigating += (s, e) =>
            {
                if (!BrowserIsNavigatingToRedirectUri(e.Uri))
                {
                    return;
                }

                // Cancelling stops the browser from loading the redirect; its full URI goes back
                // to the OIDC client as the response.
                e.Cancel = true;

                result = new BrowserResult
                {
                    ResultType = BrowserResultType.Success,
                    Response = e.Uri.AbsoluteUri
                };
                InitAsync?.Invoke(null);
                signal.Release();
            };
            webBrowser.Source = new Uri(_options.StartUrl);
            try
            {
                await signal.WaitAsync(cancellationToken);
            }
            catch (OperationCanceledException)
            {
                InitAsync?.Invoke(null);
            }
            return result;
        }
        private bool BrowserIsNavigatingToRedirectUri(System.Uri uri)
        {
            // A prefix test, so the end URL followed by a query such as ?code=x still matches.
            return uri.AbsoluteUri.StartsWith(_options.EndUrl);
        }
    }
}
