/*
 * Runs the OpenID login against a separate server fixture set to login type 9, with the test
 * playing the browser. Arrancar saves that server's address and restarts the app on its login
 * page. Navegar takes the intent the app started and requests its page without following
 * redirects. It then hands the redirect's Location, the app's callback, to OidcCallbackActivity.
 * Each test calls Volver in finally to point the app back at the shared server. The first test
 * also checks that logout ends the provider session: it posts the saved refresh token to the token
 * endpoint and expects a failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Plugin.Geolocator;
using Position = Plugin.Geolocator.Abstractions.Position;
using TempoMobile.Droid.Browser;
using TempoMobile.ViewModels;
using TempoMobile.ViewModels.Marcajes;
using TempoMobile.Views;
using TempoMobile.Views.Marcajes;
using Xamarin.Essentials;
using Xunit;
using static TempoMobile.Core.TMSettings;
using Application = Xamarin.Forms.Application;

namespace TempoMobile.Tests
{
    // Log in with OpenID (login type 9) through the provider in the browser, and its configuration check.
    [Collection(nameof(StartTests))]
    public class OpenIdLoginJobTests
    {
        private readonly AppFixture _app;

        public OpenIdLoginJobTests(AppFixture app) => _app = app;

        [Fact]
        public async Task LoginOpenId_EntraPorElProveedorConElParBearerYSalirCierraSuSesion()
        {
            // Disposed at the end of the test, after Volver has pointed the app back.
            using (var servidor = new ServidorOpenId())
            {
                var login = Arrancar(servidor);
                try
                {
                    EssentialsDriver.Answer<Permissions.LocationWhenInUse>(PermissionStatus.Granted);
                    GeolocatorDriver.SetPosition(new Position { Latitude = 40.4168, Longitude = -3.7038, Accuracy = 15 });
                    // Intents started so far, so Navegar only looks at the one the login opens.
                    int abiertas = AppFixture.Leer(() => ActivityHost.StartedIntents.Count);
                    UserDialogsDriver.Alerts.Clear();
                    _app.EnPrincipal(() => login.LoginCommand.Execute(null));
                    // The first page opened is the provider's authorize endpoint; Navegar
                    // completes the round trip back into the app.
                    Assert.StartsWith(servidor.BaseUrl + "/oidc/authorize?", await Navegar(abiertas));

                    // ana, la usuaria del proveedor, sin contraseña en la app: cada llamada entra con el par Bearer o da 401.
                    Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual() is MarcajesPage));
                    var marcajes = AppFixture.Leer(() => (MarcajesPageVM)AppFixture.PaginaActual().BindingContext);
                    // Waits for the start page's first load, so its calls have finished before the
                    // alerts are checked.
                    Assert.True(AppFixture.Esperar(() => marcajes.SinMarcajes || marcajes.ListParesMarcajes != null));
                    _app.EnPrincipal(() =>
                    {
                        Assert.Equal("ana", UsuarioSettings.USERNAME);
                        // No password is kept after an OpenID login.
                        Assert.True(string.IsNullOrEmpty(UsuarioSettings.PASSWORD));
                        Assert.Empty(UserDialogsDriver.Alerts);
                    });

                    // Salir cierra también la sesión del proveedor: su refresh token deja de valer (se toca sin la máscara de carga).
                    Assert.True(AppFixture.Esperar(() => UserDialogsDriver.LoadingsShowing == 0));
                    // Kept, so it can be tried against the provider after logout.
                    var refresco = AppFixture.Leer(() => UsuarioSettings.REFRESHTOKEN);
                    // Counted again, so Navegar waits for the page the logout opens.
                    abiertas = AppFixture.Leer(() => ActivityHost.StartedIntents.Count);
                    var menu = AppFixture.Leer(() => MenuPageVM.MenuPageVMInstance);
                    // Choosing Logout in the horizontal menu opens the provider's endsession page.
                    _app.EnPrincipal(() => menu.MenuHorizontalOptionSelected = menu.MenuHorizontalOptions.First(m => m.MenuTargetType == Core.Enumerations.eMenuTM.Logout));
                    Assert.StartsWith(servidor.BaseUrl + "/oidc/endsession?", await Navegar(abiertas));
                    Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual() is LoginPage));
                    // A refresh-token grant with the client credentials configured for the
                    // provider.
                    var formulario = new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        ["grant_type"] = "refresh_token", ["refresh_token"] = refresco, ["client_id"] = "tempomobile", ["client_secret"] = "tempo-secreto"
                    });
                    using (var http = new HttpClient())
                    {
                        // The refused refresh shows that the provider session ended.
                        Assert.False((await http.PostAsync(servidor.BaseUrl + "/oidc/token", formulario)).IsSuccessStatusCode);
                    }
                }
                finally
                {
                    Volver();
                }
            }
        }

        [Fact]
        public void SinIssuer_ElMensajeDeLaAppSinAbrirElNavegador()
        {
            // Removes configuration entry 7; the app's alert then names IssuerUrl as the missing
            // parameter.
            using (var servidor = new ServidorOpenId(configuracion => configuracion.Remove(configuracion.Single(f => (int)f["id"] == 7))))
            {
                var login = Arrancar(servidor);
                try
                {
                    int abiertas = AppFixture.Leer(() => ActivityHost.StartedIntents.Count);
                    UserDialogsDriver.Alerts.Clear();
                    _app.EnPrincipal(() => login.LoginCommand.Execute(null));

                    _app.EnPrincipal(() =>
                    {
                        Assert.Equal(string.Format(Textos.OPEN_ID_PARAMETER_ERROR, "IssuerUrl"), UserDialogsDriver.Alerts.Single().Message);
                        // The intent count is unchanged, so no browser page was opened.
                        Assert.Equal(abiertas, ActivityHost.StartedIntents.Count);
                        Assert.IsType<LoginPage>(AppFixture.PaginaActual());
                    });
                }
                finally
                {
                    Volver();
                }
            }
        }

        /// <summary>The next start against the OpenID server: its login page.</summary>
        private LoginPageVM Arrancar(ServidorOpenId servidor)
        {
            // The address is saved while the app sits on its login page; the restart then uses it.
            _app.ArrancarEnLogin();
            AppFixture.GuardarServidor(servidor.BaseUrl);
            _app.Rearrancar();
            return AppFixture.Leer(() => (LoginPageVM)Assert.IsType<LoginPage>(AppFixture.PaginaActual()).BindingContext);
        }

        /// <summary>Back to the shared server (forms login) for the other tests.</summary>
        private void Volver()
        {
            AppFixture.GuardarServidor(_app.Servidor.BaseUrl);
            _app.Rearrancar();
        }

        /// <summary>
        /// The browser: waits for the page the app opens, follows it to the redirect back to the app and hands that to
        /// OidcCallbackActivity, as Android does with the com.obtavan.tempomobile scheme. Returns the page opened.
        /// </summary>
        private async Task<string> Navegar(int abiertas)
        {
            // Waits for a new intent beyond the previous count; the one at index abiertas is the
            // page opened.
            Assert.True(AppFixture.Esperar(() => ActivityHost.StartedIntents.Count > abiertas));
            var pagina = AppFixture.Leer(() => ActivityHost.StartedIntents[abiertas]);
            Assert.Equal(Intent.ActionView, pagina.Action);
            // Redirects are not followed, so the Location header with the app's callback can be
            // read.
            using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                var vuelta = (await http.GetAsync(pagina.Data.ToString())).Headers.Location.ToString();
                Assert.StartsWith("com.obtavan.tempomobile://callback", vuelta);
                // Launches the callback activity with the app's data folder and the callback URI,
                // as the system does after the redirect.
                _app.EnPrincipal(() => ActivityHost.Launch<OidcCallbackActivity>(_app.CarpetaDatos, new Intent(Intent.ActionView, Android.Net.Uri.Parse(vuelta))));
            }
            return pagina.Data.ToString();
        }

        /// <summary>The server stand-in with OpenID as login type (9): issuer its own /oidc, client tempomobile.</summary>
        class ServidorOpenId : TempoServerFixture
        {
            /// <summary>
            /// The base fixture receives a callback that edits its data: configuration entry 1
            /// becomes 9, then the optional change runs.
            /// </summary>
            public ServidorOpenId(Action<JsonArray> cambiarConfiguracion = null) : base(datos =>
            {
                var configuracion = datos["configuracion"].AsArray();
                configuracion.Single(f => (int)f["id"] == 1)["valor"] = "9";
                cambiarConfiguracion?.Invoke(configuracion);
            })
            {
            }
        }
    }
}
