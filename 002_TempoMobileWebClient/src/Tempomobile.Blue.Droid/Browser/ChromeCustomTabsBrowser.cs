/*
 * Runs the OpenID Connect browser step in a Chrome Custom Tab: it obtains a pending result from
 * OidcCallbackActivity, opens the start address in a tab, and returns that pending task.
 */
using System.Threading;
using System.Threading.Tasks;
using AndroidX.Browser.CustomTabs;
using FenveRix.SharedUtils;
using IdentityModel.OidcClient.Browser;

namespace TempoMobile.Droid.Browser
{
    /// <summary>
    /// Inicio de sesión OpenID en una pestaña personalizada de Chrome (Custom Tabs).
    /// </summary>
    public class ChromeCustomTabsBrowser : IBrowser
    {
        public Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            // The wait is obtained before the tab is launched.
            var espera = OidcCallbackActivity.EsperarRespuesta(options, cancellationToken);

            var customTabsIntent = new CustomTabsIntent.Builder().Build();
            // The tab is launched from the activity that Utils.GetActivityContext returns.
            customTabsIntent.LaunchUrl(Utils.GetActivityContext(), Android.Net.Uri.Parse(options.StartUrl));

            return espera;
        }
    }
}
