/*
 * Exercises the server configuration page and the check the app makes at start-up against the
 * stored server. Each test boots to the login page through the shared AppFixture, then saves a
 * server, stores one directly or logs in, and may restart, asserting on dialog alerts, settings
 * and the current page. AbrirConfiguracion and Guardar are the common steps. The stored server
 * outlives a restart, so the test that points the app at another server puts the fixture's URL
 * back in a finally block.
 */
using System.IO;
using System.Linq;
using Acr.UserDialogs;
using TempoMobile.Core.Helpers;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.ViewModels;
using TempoMobile.Views;
using Xamarin.Forms;
using Xunit;
using static TempoMobile.Core.TMSettings;
using Application = Xamarin.Forms.Application;

namespace TempoMobile.Tests
{
    // The server the user types on the configuration page, and the start's check of it (version, break, saved session).
    [Collection(nameof(StartTests))]
    public class ConfigureServerJobTests
    {
        /// <summary>
        /// Shared app host, handed in by the collection and reused across tests.
        /// </summary>
        private readonly AppFixture _app;

        public ConfigureServerJobTests(AppFixture app) => _app = app;

        // The login page's gear opens the configuration page on the page's navigation.
        private ConfiguracionExternaPageVM AbrirConfiguracion(LoginPageVM login)
        {
            _app.EnPrincipal(() => login.NavigateToExternalConfigurationCommand.Execute(null));
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual() is ConfiguracionExternaPage));
            // The page's BindingContext is the view model that the save steps drive.
            return AppFixture.Leer(() => (ConfiguracionExternaPageVM)AppFixture.PaginaActual().BindingContext);
        }

        private void Guardar(ConfiguracionExternaPageVM configuracion, string servidor)
        {
            // Recorded alerts are cleared first, so the Any check below fires only for this save,
            // and later Single calls find exactly its alert.
            UserDialogsDriver.Alerts.Clear();
            _app.EnPrincipal(() =>
            {
                // The URL is set before the command runs, because the save reads the page's
                // current WebApiServer.
                configuracion.WebApiServer = servidor;
                configuracion.SaveCommand.Execute(null);
            });
            Assert.True(AppFixture.Esperar(() => UserDialogsDriver.Alerts.Any()));
        }

        [Fact]
        public void ServidorGuardado_SeRecuerdaYLoUsaElSiguienteArranque()
        {
            var login = _app.ArrancarEnLogin();
            // Overwrites the stored server before the page opens, so the settings.json check
            // further down depends on this save and not on an earlier value.
            AppFixture.GuardarServidor(string.Empty);
            var configuracion = AbrirConfiguracion(login);

            Guardar(configuracion, _app.Servidor.BaseUrl);

            _app.EnPrincipal(() =>
            {
                Assert.Equal(Textos.DATOS_GUARDADOS_TEXT, UserDialogsDriver.Alerts.Single().Message);
                // A successful save also fills the page's server and app versions.
                Assert.Equal("9.0.0.0", configuracion.ServerVersion);
                Assert.False(string.IsNullOrEmpty(configuracion.AppVersion));
            });
            // The saved URL must reach the settings file on disk, which is what lets the restart
            // below pick it up.
            Assert.Contains(_app.Servidor.BaseUrl, File.ReadAllText(Path.Combine(_app.CarpetaDatos, "settings.json")));

            // El siguiente arranque comprueba ese servidor sin avisos y entra en él.
            _app.Rearrancar();
            _app.EnPrincipal(() =>
            {
                Assert.Empty(UserDialogsDriver.Alerts);
                Assert.Equal("9.0.0.0", VersionSettings.ApiAssemblyVersion);
                login = (LoginPageVM)Assert.IsType<LoginPage>(AppFixture.PaginaActual()).BindingContext;
            });
            // Logging in proves that the restarted app talks to the saved server.
            Assert.True(_app.Entrar(login, "ana", "ana1234"));
        }

        [Fact]
        public void DireccionErronea_SeRechazaConSuMensajeYNoSeGuarda()
        {
            var configuracion = AbrirConfiguracion(_app.ArrancarEnLogin());

            // A value with no scheme fails the format check and gets its own message.
            Guardar(configuracion, "servidor sin esquema");
            Assert.Equal(Textos.URL_SERVIDOR_INCORRECTA, AppFixture.Leer(() => UserDialogsDriver.Alerts.Single().Message));

            // A well-formed URL gets past the format check and is rejected by the connection check
            // with a different message.
            Guardar(configuracion, "http://127.0.0.1:9");
            Assert.Equal(Textos.SIN_CONEXION_SERVIDOR, AppFixture.Leer(() => UserDialogsDriver.Alerts.Single().Message));

            // After both rejections the configuration service still holds the fixture's URL, so
            // neither failed save replaced it.
            Assert.Equal(_app.Servidor.BaseUrl, AppFixture.Leer(() => AppFixture.Resolver<IConfiguracionService>().Servidor));
        }

        [Fact]
        public void ServidorEnPausa_DejaAlUsuarioEnElLoginConWebApiNoDisponible()
        {
            _app.ArrancarEnLogin();
            // Disposed at the end of the block, after the finally has restored the working server.
            using (var enPausa = new ServidorEnPausa())
            {
                try
                {
                    AppFixture.GuardarServidor(enPausa.BaseUrl);
                    _app.Rearrancar();

                    var login = AppFixture.Leer(() => (LoginPageVM)Assert.IsType<LoginPage>(AppFixture.PaginaActual()).BindingContext);
                    // At start-up the break flag leaves the app on the login page with a single
                    // alert.
                    Assert.Equal(Textos.WEB_API_NO_DISPONIBLE, AppFixture.Leer(() => UserDialogsDriver.Alerts.Single().Message));

                    // Entrar queda rechazado con el mismo mensaje.
                    Assert.False(_app.Entrar(login, "ana", "ana1234"));
                    Assert.Equal(Textos.WEB_API_NO_DISPONIBLE, AppFixture.Leer(() => UserDialogsDriver.Alerts.Single().Message));
                }
                finally
                {
                    // Restores the fixture's server so later tests in the collection start against
                    // a server that is not on a break.
                    AppFixture.GuardarServidor(_app.Servidor.BaseUrl);
                }
            }
        }

        [Fact]
        public void SesionGuardada_ElSiguienteArranqueVaDirectoAlMenu()
        {
            // guardarCredenciales keeps the session, which is what lets the next start skip the
            // login page.
            Assert.True(_app.Entrar(_app.ArrancarEnLogin(), "marta", "marta1234", guardarCredenciales: true));

            _app.Rearrancar();

            // Sin pasar por el login: el menú abre en la página de inicio del usuario.
            Assert.IsType<RootPage>(AppFixture.Leer(() => Application.Current.MainPage));
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual() is Views.Marcajes.MarcajesPage));
            Assert.Equal("marta", AppFixture.Leer(() => UsuarioSettings.USERNAME));
        }

        /// <summary>
        /// Test server whose seed data sets version.webApiInBreak to true through the base
        /// constructor's callback.
        /// </summary>
        class ServidorEnPausa : TempoServerFixture
        {
            public ServidorEnPausa() : base(datos => datos["version"]["webApiInBreak"] = true)
            {
            }
        }
    }
}
