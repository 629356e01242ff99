/*
 * Tests that drive the running app through the shared AppFixture: each starts at the login page
 * with ArrancarEnLogin, submits credentials with Entrar, and then checks settings, the side menu
 * model, open alerts and the current page. The test server is read and changed directly through
 * Servidor, both to learn expected values and to change a password behind the app's back. Since
 * the fixture comes from an xUnit collection, the app state and any server-side change outlive a
 * single test, so changes are undone in a finally block.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using TempoMobile.Core.Enumerations;
using TempoMobile.ViewModels;
using TempoMobile.Views;
using Xunit;
using static TempoMobile.Core.TMSettings;
using Application = Xamarin.Forms.Application;

namespace TempoMobile.Tests
{
    // Log in with user and password, the side menu from the permissions, and log out (menu "Salir", a 401).
    [Collection(nameof(StartTests))]
    public class LoginJobTests
    {
        /// <summary>
        /// Shared app driver handed in by xUnit; it is not recreated per test, so one test's
        /// logged-in user can still be there when the next test starts.
        /// </summary>
        private readonly AppFixture _app;

        public LoginJobTests(AppFixture app) => _app = app;

        [Fact]
        public async Task BuenLogin_AbreElMenuConLasOpcionesDeSusPermisosYLasValidacionesPendientes()
        {
            Assert.True(_app.Entrar(_app.ArrancarEnLogin(), "luis", "luis1234"));
            // La contraseña que usan las llamadas no queda en claro en los ajustes.
            Assert.Equal("luis1234", AppFixture.Leer(() => UsuarioSettings.PASSWORD));
            // The getter returns the plain password, yet the raw settings file text lacks it, so
            // the stored form must differ from what the getter gives back.
            Assert.DoesNotContain("luis1234", File.ReadAllText(Path.Combine(_app.CarpetaDatos, "settings.json")));

            // luis valida a los demás: su menú tiene Validación con el número de pendientes que da el servidor.
            var pendientes = (int)(await _app.Servidor.LeerAsync("api/validacion/2/validacionespendientes", "luis", "luis1234"))["pendingValidations"];
            var menu = AppFixture.Leer(() => MenuPageVM.MenuPageVMInstance);
            // Guards against a false pass where the counter and the server both read zero.
            Assert.True(pendientes > 0);
            // Polls until the counter matches instead of reading once; Single also fails if
            // Validacion is missing or listed twice.
            Assert.True(AppFixture.Esperar(() => menu.MenuVerticalOptions.Single(m => m.MenuTargetType == eMenuTM.Validacion).ValueCounter == pendientes));
            _app.EnPrincipal(() =>
            {
                Assert.Equal(eMenuTM.Marcajes, menu.MenuOptionSelected.MenuTargetType);
                Assert.IsType<Views.Marcajes.MarcajesPage>(AppFixture.PaginaActual());
                Assert.Contains(menu.MenuHorizontalOptions, m => m.MenuTargetType == eMenuTM.Logout);
            });

            // marta no tiene el permiso de validar: no hay Validación en su menú.
            Assert.True(_app.Entrar(_app.ArrancarEnLogin(), "marta", "marta1234"));
            // Reads MenuPageVMInstance again instead of reusing the earlier menu variable, so the
            // check runs on whatever menu model is current after marta's login.
            _app.EnPrincipal(() => Assert.DoesNotContain(MenuPageVM.MenuPageVMInstance.MenuVerticalOptions, m => m.MenuTargetType == eMenuTM.Validacion));
        }

        [Fact]
        public void PasswordErronea_SeRechazaConElMensajeDelServidorYSinMenu()
        {
            var login = _app.ArrancarEnLogin();

            Assert.False(_app.Entrar(login, "ana", "otra"));

            // Single demands exactly one alert, the server's rejection text.
            Assert.Equal("Usuario o contraseña incorrectos.", AppFixture.Leer(() => UserDialogsDriver.Alerts.Single().Message));
            Assert.IsType<LoginPage>(AppFixture.PaginaActual());
            Assert.False(AppFixture.Leer(() => UsuarioSettings.CONECTADO));
        }

        [Fact]
        public void CampoVacio_SeRechazaAntesDeLlamarAlServidor()
        {
            var login = _app.ArrancarEnLogin();

            Assert.False(_app.Entrar(login, "ana", ""));

            // The expected text is the app's own required-field message, not the server message
            // checked in the wrong-password test.
            Assert.Equal(Textos.CAMPO_REQUERIDO, AppFixture.Leer(() => UserDialogsDriver.Alerts.Single().Message));
            Assert.IsType<LoginPage>(AppFixture.PaginaActual());
        }

        [Fact]
        public void Salir_VuelveAlLoginYElSiguienteArranqueNoReanudaLaSesion()
        {
            // Credentials are saved here, so the restart below must still land on LoginPage even
            // with them stored.
            Assert.True(_app.Entrar(_app.ArrancarEnLogin(), "ana", "ana1234", guardarCredenciales: true));

            Assert.True(_app.Salir());

            Assert.False(AppFixture.Leer(() => UsuarioSettings.CONECTADO));
            _app.Rearrancar();
            Assert.IsType<LoginPage>(AppFixture.PaginaActual());
        }

        [Fact]
        public async Task Un401EnUnaLlamadaPosterior_CierraLaSesionConSuAviso()
        {
            Assert.True(_app.Entrar(_app.ArrancarEnLogin(), "jorge", "jorge1234"));
            // the start page has loaded (its own calls would otherwise meet the 401 too)
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is ViewModels.Marcajes.MarcajesPageVM m && (m.SinMarcajes || m.ListParesMarcajes != null)));
            // La contraseña de jorge cambia en el servidor (otro dispositivo): las llamadas de la app reciben 401.
            Assert.True((await _app.Servidor.EnviarAsync(HttpMethod.Put, "api/perfiles/4", "jorge", "jorge1234", new { password = "nueva1234" })).IsSuccessStatusCode);
            // The finally block puts the old password back, because the server keeps the change
            // for later tests that log in as jorge.
            try
            {
                var menu = AppFixture.Leer(() => MenuPageVM.MenuPageVMInstance);
                // Cleared so the assertion below only sees alerts raised after this point.
                UserDialogsDriver.Alerts.Clear();
                _app.EnPrincipal(() => menu.MenuOptionSelected = menu.MenuVerticalOptions.First(m => m.MenuTargetType == eMenuTM.EquipoTM));

                Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual() is LoginPage));
                // Contains rather than Single, so other alerts shown at the same time do not fail
                // the test.
                Assert.Contains(Textos.NO_AUTORIZADO, AppFixture.Leer(() => UserDialogsDriver.Alerts.Select(a => a.Message).ToList()));
            }
            finally
            {
                // Authenticates with the new password, since the old one no longer works at this
                // point.
                await _app.Servidor.EnviarAsync(HttpMethod.Put, "api/perfiles/4", "jorge", "nueva1234", new { password = "jorge1234" });
            }
        }
    }
}
