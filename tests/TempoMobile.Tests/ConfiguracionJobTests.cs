/*
 * Drives the running app through its configuration and privacy-policy pages as marta, using the
 * shared app fixture and a second fake server before 9.0. ArrancarEnLoginAnterior restarts the app
 * against that older server. Abrir picks a side-menu option and waits until the page's view model
 * has the wanted type. Each test then acts on the main thread and reads results through
 * AppFixture.Leer and Esperar and the dialog and Essentials drivers. Tests that change device
 * settings or log in to the older server put things back or leave the session in finally blocks,
 * so the next test in the collection starts from login.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Acr.UserDialogs;
using Android.App;
using TempoMobile.Core.Enumerations;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.Droid;
using TempoMobile.ViewModels;
using TempoMobile.Views;
using TempoMobile.Views.Cells;
using Xamarin.Essentials;
using Xunit;
using static TempoMobile.Core.TMSettings;

namespace TempoMobile.Tests
{
    /// <summary>A server before 9.0 (ConfiguracionPage is in its menu), where marta has the permission CONFIGURACION and the configured privacy policy file is missing.</summary>
    public class ServidorAnteriorA9 : TempoServerFixture
    {
        public ServidorAnteriorA9() : base(datos =>
        {
            datos["version"]["assembly"] = "8.0.0.0";
            var marta = datos["personas"].AsArray().First(p => (string)p["username"] == "marta");
            marta["permisos"].AsArray().First(p => (int)p["id"] == (int)ePermisos.Configuracion)["valor"] = 1;
            datos["politicaPrivacidad"] = null;
        })
        {
        }
    }

    // Device settings (shared device, inactivity timeout) on ConfiguracionPage, and the privacy policy of LinkPage.
    [Collection(nameof(StartTests))]
    public class ConfiguracionJobTests : IClassFixture<ServidorAnteriorA9>
    {
        private readonly AppFixture _app;
        private readonly ServidorAnteriorA9 _anterior;

        public ConfiguracionJobTests(AppFixture app, ServidorAnteriorA9 anterior) => (_app, _anterior) = (app, anterior);

        // The login page of a start against the server before 9.0.
        private LoginPageVM ArrancarEnLoginAnterior()
        {
            // Settles the app at login on its usual server, then stores the older server's
            // address; only the restart picks that address up.
            _app.ArrancarEnLogin();
            AppFixture.GuardarServidor(_anterior.BaseUrl);
            _app.Rearrancar();
            return (LoginPageVM)Assert.IsType<LoginPage>(AppFixture.PaginaActual()).BindingContext;
        }

        /// <summary>
        /// Clears alerts first so the asserts see only what this page raises. First throws if the
        /// option is missing, and which options appear depends on the server version and
        /// permissions.
        /// </summary>
        private T Abrir<T>(eMenuTM opcion, bool horizontal = false)
        {
            var menu = MenuPageVM.MenuPageVMInstance;
            UserDialogsDriver.Alerts.Clear();
            // Chooses the option by setting the selected item, as a tap would, inside Navegar.
            PerfilJobTests.Navegar(_app, () =>
            {
                if (horizontal)
                    menu.MenuHorizontalOptionSelected = menu.MenuHorizontalOptions.First(m => m.MenuTargetType == opcion);
                else
                    menu.MenuOptionSelected = menu.MenuVerticalOptions.First(m => m.MenuTargetType == opcion);
            });
            object contexto = null;
            // Waits until the current page's BindingContext has the wanted type, keeping the last
            // one read.
            Assert.True(AppFixture.Esperar(() => (contexto = AppFixture.PaginaActual().BindingContext) is T));
            return (T)contexto;
        }

        [Fact]
        public void DispositivoCompartido_SeGuardaNoGuardaCredencialesYLaInactividadCierraLaSesion()
        {
            // Saves the service's Timeout so finally can restore it, since the test shortens it to
            // 4 seconds.
            var configuracionServicio = AppFixture.Resolver<IConfiguracionService>();
            var timeout = configuracionServicio.Timeout;
            try
            {
                // Credentials are saved at this login so the finally can show whether a restart
                // resumes the session.
                PerfilJobTests.EntrarEnMarcajes(_app, ArrancarEnLoginAnterior(), "marta", "marta1234", guardarCredenciales: true);
                // On the older server, Configuracion sits in the horizontal menu.
                var configuracion = Abrir<ConfiguracionPageVM>(eMenuTM.Configuracion, horizontal: true);
                _app.EnPrincipal(() =>
                {
                    // Sets the switch value, runs its change command, then sets the 4-second
                    // timeout, all before SaveCommand stores them.
                    configuracion.IsSharedDevice = true;
                    configuracion.IsSharedDeviceChangedCommand.Execute(null);
                    configuracion.Time = TimeSpan.FromSeconds(4);
                    configuracion.SaveCommand.Execute(null);
                });
                Assert.Equal(Textos.DATOS_GUARDADOS_TEXT, AppFixture.Leer(() => UserDialogsDriver.Alerts.Single().Message));
                Assert.True(AppFixture.Leer(() => configuracionServicio.DispositivoCompartido));

                // A touch starts the inactivity timeout; nothing else happens and the session closes.
                _app.EnPrincipal(() => ActivityHost.Running.OfType<MainActivity>().Last().DispatchTouchEvent(null));
                LoginPageVM login = null;
                Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual() is LoginPage pagina && (login = (LoginPageVM)pagina.BindingContext) != null));

                // The login page hides "save credentials", and a start after a login doesn't resume the session.
                Assert.False(AppFixture.Leer(() => login.ShowSaveCredentials));
                // Even with guardarCredenciales true, the restart lands on login with no username
                // filled in.
                Assert.True(_app.Entrar(login, "marta", "marta1234", guardarCredenciales: true));
                _app.Rearrancar();
                Assert.IsType<LoginPage>(AppFixture.PaginaActual());
                Assert.Equal(string.Empty, AppFixture.Leer(() => ((LoginPageVM)AppFixture.PaginaActual().BindingContext).Username));
            }
            finally
            {
                // Restored before restarting, so the restart runs with the device no longer
                // shared.
                configuracionServicio.DispositivoCompartido = false;
                configuracionServicio.Timeout = timeout;
                // Once the device is no longer shared, the credentials saved at the login resume the session: the user leaves.
                _app.Rearrancar();
                // Only a resumed session reaches RootPage. The test then waits for the clock-ins
                // page to reach PositionAccuracy 20 before leaving.
                if (AppFixture.Leer(() => Xamarin.Forms.Application.Current.MainPage is RootPage))
                {
                    AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is ViewModels.Marcajes.MarcajesPageVM m && m.PositionAccuracy == 20);
                    _app.Salir();
                }
            }
        }

        // The user flips "Dispositivo compartido" on the page itself: the switch's cell hands the value to the view model that saves it.
        [Fact]
        public void InterruptorDispositivoCompartido_LlegaAlModeloQueLoGuarda()
        {
            PerfilJobTests.EntrarEnMarcajes(_app, ArrancarEnLoginAnterior(), "marta", "marta1234");
            try
            {
                var configuracion = Abrir<ConfiguracionPageVM>(eMenuTM.Configuracion, horizontal: true);
                // Finds the switch as the page's only SMLinearTextAndSwitchCell in its TableView;
                // that cell's view is a Grid holding a single SMSwitch. Single throws if the
                // layout differs.
                var interruptor = AppFixture.Leer(() => ((Xamarin.Forms.Grid)((Xamarin.Forms.TableView)((Xamarin.Forms.ContentPage)AppFixture.PaginaActual()).Content)
                    .Root.SelectMany(s => s).OfType<SMLinearTextAndSwitchCell>().Single().View).Children.OfType<SMSwitch>().Single());

                // Each toggle is set on the main thread and read back from the view model, in both
                // directions.
                _app.EnPrincipal(() => interruptor.IsToggled = true);
                Assert.True(AppFixture.Leer(() => configuracion.IsSharedDevice));
                _app.EnPrincipal(() => interruptor.IsToggled = false);
                Assert.False(AppFixture.Leer(() => configuracion.IsSharedDevice));
            }
            finally
            {
                _app.Salir();
            }
        }

        [Fact]
        public void PoliticaDePrivacidad_SeGuardaYSeAbreConElVisor()
        {
            // Uses the usual server, whose data holds the policy file.
            PerfilJobTests.EntrarEnMarcajes(_app, _app.ArrancarEnLogin(), "marta", "marta1234");
            EssentialsDriver.LaunchedUris.Clear();

            var link = Abrir<LinkPageVM>(eMenuTM.Link);

            // The viewer gets a file URI whose local path is Textos.LINK plus .pdf in the app data
            // folder. The file's bytes are the server's base64 politicaPrivacidad, decoded.
            Assert.True(AppFixture.Esperar(() => EssentialsDriver.LaunchedUris.Any()));
            var fichero = new Uri(AppFixture.Leer(() => EssentialsDriver.LaunchedUris.Single())).LocalPath;
            Assert.Equal(Path.Combine(FileSystem.AppDataDirectory, Textos.LINK + ".pdf"), fichero);
            Assert.Equal(Convert.FromBase64String((string)_app.Servidor.Datos["politicaPrivacidad"]), File.ReadAllBytes(fichero));
            // Success leaves the opening message on the page and raises no alert.
            Assert.Equal(Textos.INFO_LINK_OPENING, AppFixture.Leer(() => link.StateMessage));
            Assert.Empty(AppFixture.Leer(() => UserDialogsDriver.Alerts.ToArray()));
        }

        [Fact]
        public void PoliticaSinFichero_MuestraElTextoDelErrorDelServidor()
        {
            // The older server has politicaPrivacidad set to null.
            PerfilJobTests.EntrarEnMarcajes(_app, ArrancarEnLoginAnterior(), "marta", "marta1234");
            EssentialsDriver.LaunchedUris.Clear();
            try
            {
                Abrir<LinkPageVM>(eMenuTM.Link);

                Assert.True(AppFixture.Esperar(() => UserDialogsDriver.Alerts.Any()));
                // The alert shows the server's es-ES text for the missing-file error, and nothing
                // is launched.
                Assert.Equal((string)_anterior.Datos["textos"]["es-ES"]["ap_error_PoliticaPrivacidadPDFPath_ElArchivoConfiguradoNoExiste"], AppFixture.Leer(() => UserDialogsDriver.Alerts.Single().Message));
                Assert.Empty(AppFixture.Leer(() => EssentialsDriver.LaunchedUris.ToArray()));
            }
            finally
            {
                _app.Salir();
            }
        }
    }
}
