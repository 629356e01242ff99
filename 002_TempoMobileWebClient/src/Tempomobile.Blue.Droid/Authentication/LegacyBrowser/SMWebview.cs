using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using FenveRix.SharedUtils;
using IdentityModel.OidcClient.Browser;
using TempoMobile.Droid.Browser;

namespace TempoMobile.Droid.Authentication.LegacyBrowser
{
    /// <summary>
    /// Inicio de sesión OpenID en una vista web (servidores anteriores a la 9.0): abre la dirección y espera
    /// la redirección, que MainActivity.OnActivityResult reenvía a OidcCallbackActivity.
    /// </summary>
    public class SMWebview : IBrowser
    {
        public Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            var espera = OidcCallbackActivity.EsperarRespuesta(options, cancellationToken);

            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(options.StartUrl));
            intent.PutExtra("Url", options.StartUrl);
            Utils.GetActivityContext().StartActivity(intent);

            return espera;
        }
    }
}
