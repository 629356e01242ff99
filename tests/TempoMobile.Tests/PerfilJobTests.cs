/*
 * Drives the personal profile screen through its view models on the app's main thread and checks
 * each result both in the app and on the test server's REST API. Every test logs in as one seed
 * user, goes from the start page to the profile and, in a finally block, puts the server profile
 * back the way it was. Navigation goes through Navegar, which waits for the last-sync setting to
 * change before the next step, so two pages never store their resources at once. Taps that end in
 * a dialog go through Tocar, which clears the recorded alerts first so that a later Single() only
 * sees that tap's alert.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Media;
using SkiaSharp;
using TempoMobile.Core.Enumerations;
using TempoMobile.ViewModels;
using TempoMobile.ViewModels.Base;
using TempoMobile.ViewModels.Marcajes;
using Plugin.Geolocator;
using Xamarin.Essentials;
using Position = Plugin.Geolocator.Abstractions.Position;
using Xunit;
using static TempoMobile.Core.TMSettings;

namespace TempoMobile.Tests
{
    // Profile and photo, change password, language and start page, from PerfilPersonalPage (user marta, restored after each test).
    [Collection(nameof(StartTests))]
    public class PerfilJobTests
    {
        private readonly AppFixture _app;

        public PerfilJobTests(AppFixture app) => _app = app;

        /// <summary>
        /// Logs in and waits until the start page (MarcajesPage) has loaded the base data and the position: a page opened while
        /// it still stores the resources would store them at the same time.
        /// </summary>
        internal static void EntrarEnMarcajes(AppFixture app, LoginPageVM login, string usuario, string password, bool guardarCredenciales = false)
        {
            // Location permission and a fixed position are answered up front; the wait below
            // recognises the loaded start page by this same accuracy of 20.
            EssentialsDriver.Answer<Permissions.LocationWhenInUse>(PermissionStatus.Granted);
            GeolocatorDriver.SetPosition(new Position { Latitude = 40.4168, Longitude = -3.7038, Accuracy = 20 });
            Assert.True(app.Entrar(login, usuario, password, guardarCredenciales));
            // Holds until the current page's view model is the start page's and reports the
            // position set above, so the login has fully settled.
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is MarcajesPageVM m && m.PositionAccuracy == 20));
        }

        /// <summary>
        /// Runs a tap that shows a page and waits until that page has stored the resources that it reloads on appearing: a page
        /// shown while another still stores them would store them at the same time (the app's tables collide).
        /// </summary>
        internal static void Navegar(AppFixture app, Action accion)
        {
            // The setting is read on the main thread before the tap; any later value other than
            // this one counts as the sign that the new page has finished its reload.
            var antes = AppFixture.Leer(() => UsuarioSettings.FECHA_ULTIMA_SINCRONIZACION);
            app.EnPrincipal(accion);
            Assert.True(AppFixture.Esperar(() => UsuarioSettings.FECHA_ULTIMA_SINCRONIZACION != antes));
        }

        private PerfilPersonalPageVM EntrarEnPerfil()
        {
            EntrarEnMarcajes(_app, _app.ArrancarEnLogin(), "marta", "marta1234");
            return AbrirPerfil();
        }

        private PerfilPersonalPageVM AbrirPerfil()
        {
            var menu = MenuPageVM.MenuPageVMInstance;
            // Picks the horizontal menu entry whose target is the personal profile, through
            // Navegar because that page reloads on appearing.
            Navegar(_app, () => menu.MenuHorizontalOptionSelected = menu.MenuHorizontalOptions.First(m => m.MenuTargetType == eMenuTM.PerfilPersonal));
            PerfilPersonalPageVM perfil = null;
            // The assignment inside the wait keeps the view model once its language name is
            // filled; a null name means the profile hasn't loaded yet.
            Assert.True(AppFixture.Esperar(() => (perfil = AppFixture.PaginaActual().BindingContext as PerfilPersonalPageVM)?.LanguageName != null));
            return perfil;
        }

        // Opens a picker of the profile (SelectorIdiomaVM doesn't reload the resources), taps the item and goes back.
        private void Elegir<T>(System.Windows.Input.ICommand abrir, Func<T, bool> cual, bool recarga = true) where T : class
        {
            // Navegar would wait for a sync-date change that a non-reloading picker never makes,
            // so those are opened with a plain main-thread call.
            if (recarga)
                Navegar(_app, () => abrir.Execute(null));
            else
                _app.EnPrincipal(() => abrir.Execute(null));
            BaseSearchListVM<T> selector = null;
            // The null-conditional check stays false while the current page isn't yet the picker
            // or its list is still empty.
            Assert.True(AppFixture.Esperar(() => (selector = AppFixture.PaginaActual().BindingContext as BaseSearchListVM<T>)?.Items.Any() == true));
            // The first item matching the predicate is chosen on the main thread, and Volver then
            // goes back to the profile.
            _app.EnPrincipal(() => selector.SelectedItem = selector.Items.First(cual));
            Volver();
        }

        // Back to the profile, which reloads the resources.
        private void Volver()
        {
            var pagina = AppFixture.PaginaActual();
            Navegar(_app, () => pagina.Navigation.PopAsync());
            // Confirms the pop really left the page that was current before it.
            Assert.NotEqual(pagina, AppFixture.PaginaActual());
        }

        private void Tocar(System.Windows.Input.ICommand comando)
        {
            // Emptying the recorded alerts first makes the wait below depend only on this command.
            UserDialogsDriver.Alerts.Clear();
            _app.EnPrincipal(() => comando.Execute(null));
            Assert.True(AppFixture.Esperar(() => UserDialogsDriver.Alerts.Any()));
        }

        /// <summary>
        /// Downloads the user's current photo bytes from the server, with the same Basic
        /// credentials the other requests use.
        /// </summary>
        private async Task<byte[]> Foto() =>
            await (await _app.Servidor.EnviarAsync(HttpMethod.Get, "api/perfiles/3/imagen", "marta", "marta1234")).Content.ReadAsByteArrayAsync();

        // marta's seed profile, set back on the server (and in the app's texts, by logging in again) after a test changed it.
        private async Task RestaurarMarta(byte[] foto = null)
        {
            // Puts back the seed username, email and language, an empty comment and no start page.
            await _app.Servidor.EnviarAsync(HttpMethod.Put, "api/perfiles/3", "marta", "marta1234",
                new { usuarioId = 3, username = "marta", email = "marta@tempo.example", idioma = "es-ES", comentario = "", paginaInicial = (int?)null });
            if (foto != null)
            {
                // The photo goes up as a multipart form with an "image" part and a Basic
                // authorization header built from the user's credentials.
                var peticion = new HttpRequestMessage(HttpMethod.Post, _app.Servidor.BaseUrl + "/api/perfiles/3/imagen")
                {
                    Content = new MultipartFormDataContent { { new ByteArrayContent(foto), "image", "foto.png" } }
                };
                peticion.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("marta:marta1234")));
                await new HttpClient().SendAsync(peticion);
            }
            // Logging in again lets the app pick up the restored profile, and logging out leaves
            // the next test at the login page.
            EntrarEnMarcajes(_app, _app.ArrancarEnLogin(), "marta", "marta1234");
            _app.Salir();
        }

        [Fact]
        public async Task EmailYFotoNuevos_SeGuardanEnElServidorYLaFotoSeVeEnElMenu()
        {
            // The server photo from before the test is kept so the finally block can upload it
            // again.
            var original = await Foto();
            var perfil = EntrarEnPerfil();
            try
            {
                // A 300×300 PNG is written into the app's data folder and handed to the media
                // driver as the picked gallery photo.
                var ruta = Path.Combine(_app.CarpetaDatos, "galeria.png");
                using (var bitmap = new SKBitmap(300, 300))
                using (var png = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100))
                {
                    bitmap.Erase(SKColors.Teal);
                    File.WriteAllBytes(ruta, png.ToArray());
                }
                MediaDriver.HandPhoto(ruta);
                // The queued answer picks the gallery option when the photo command shows its
                // action sheet.
                UserDialogsDriver.ActionSheets.Enqueue(Textos.GALERIA);
                Navegar(_app, () => perfil.PickPhotoCommand.Execute(null));
                // The cast throws if the current page isn't the image selector.
                var selector = AppFixture.Leer(() => (SelectorImagenPageVM)AppFixture.PaginaActual().BindingContext);
                _app.EnPrincipal(() => selector.AttachPhotoCommand.Execute(null));
                Assert.True(AppFixture.Esperar(() => selector.ImageIsVisible));
                Volver();
                _app.EnPrincipal(() => perfil.UserMail = "marta.sanchez@tempo.example");

                Tocar(perfil.SaveCommand);

                // A single alert with the saved text shows the save ran without a validation
                // error.
                Assert.Equal(Textos.DATOS_GUARDADOS_TEXT, AppFixture.Leer(() => UserDialogsDriver.Alerts.Single().Message));
                Assert.Equal("marta.sanchez@tempo.example", (string)(await _app.Servidor.LeerAsync("api/perfiles/3", "marta", "marta1234"))["email"]);
                var nueva = await Foto();
                Assert.NotEqual(original, nueva);
                // The picture sent was 300 pixels high; the assertion expects the stored one to
                // come back at 150.
                Assert.Equal(150, SKBitmap.Decode(nueva).Height);
                var menu = MenuPageVM.MenuPageVMInstance;
                // The side menu's image is read as a stream and compared byte for byte with the
                // photo the server now returns.
                Assert.True(AppFixture.Esperar(() => menu.UserImageMenu is Xamarin.Forms.StreamImageSource s && Leer(s).SequenceEqual(nueva)));
            }
            finally
            {
                await RestaurarMarta(original);
            }
        }

        [Fact]
        public async Task EmailMalFormadoComentarioLargoOUsuarioVacio_SeRechazanConElTextoDeLaAppYNoSeEnvian()
        {
            var perfil = EntrarEnPerfil();
            try
            {
                // An address with two @ signs must be refused by the app's own check.
                _app.EnPrincipal(() => perfil.UserMail = "marta.sanchez@@obra");

                Tocar(perfil.SaveCommand);

                Assert.Equal(Textos.EMAIL_FORMATO_INCORRECTO, AppFixture.Leer(() => UserDialogsDriver.Alerts.Single().Message));
                // The server still holds the seed email, so the invalid save never reached it.
                Assert.Equal("marta@tempo.example", (string)(await _app.Servidor.LeerAsync("api/perfiles/3", "marta", "marta1234"))["email"]);

                // Un comentario de estado de más de 140 caracteres tampoco se envía.
                _app.EnPrincipal(() => { perfil.UserMail = "marta@tempo.example"; perfil.Estado = new string('x', 141); });
                Tocar(perfil.SaveCommand);

                Assert.Equal(Textos.COMENTARIO_ESTADO_LONGITUD_NO_PERMITIDA, AppFixture.Leer(() => UserDialogsDriver.Alerts.Single().Message));

                // Ni un nombre de usuario vacío, que el servicio no admitiría.
                _app.EnPrincipal(() => { perfil.Estado = ""; perfil.Username = ""; });
                Tocar(perfil.SaveCommand);

                Assert.Equal(Textos.USUARIO_LONGITUD_NO_PERMITIDA, AppFixture.Leer(() => UserDialogsDriver.Alerts.Single().Message));
                // After all three refusals the server still has the seed username.
                Assert.Equal("marta", (string)(await _app.Servidor.LeerAsync("api/perfiles/3", "marta", "marta1234"))["username"]);
            }
            finally
            {
                await RestaurarMarta();
            }
        }

        /// <summary>
        /// Reads a stream image source into a byte array, blocking on its stream task with a
        /// default cancellation token.
        /// </summary>
        private static byte[] Leer(Xamarin.Forms.StreamImageSource imagen)
        {
            using (var datos = new MemoryStream())
            {
                imagen.Stream(default).Result.CopyTo(datos);
                return datos.ToArray();
            }
        }

        [Fact]
        public async Task Password_DistintasOCortaSeRechazan_YLaNuevaSirveEnElSiguienteLogin()
        {
            var perfil = EntrarEnPerfil();
            // The change-password page reloads resources on appearing, so it is opened through
            // Navegar.
            Navegar(_app, () => perfil.ChangePasswordCoomand.Execute(null));
            var cambio = AppFixture.Leer(() => (ChangePasswordPageVM)AppFixture.PaginaActual().BindingContext);
            try
            {
                // Each pair must raise its own alert: first a mismatch, then a confirmed password
                // that is too short.
                foreach (var (nueva, confirmacion, mensaje) in new[] { ("marta5678", "marta5679", Textos.PASSWORDS_NO_COINCIDEN), ("abc", "abc", Textos.PASSWORD_VALIDACION_LONGITUD) })
                {
                    _app.EnPrincipal(() => (cambio.NewPassword, cambio.NewPasswordConfirmation) = (nueva, confirmacion));
                    Tocar(cambio.SaveCommand);
                    Assert.Equal(mensaje, AppFixture.Leer(() => UserDialogsDriver.Alerts.Single().Message));
                }
                // The old password still authenticates on the server, so neither refused attempt
                // changed it.
                Assert.True((await _app.Servidor.EnviarAsync(HttpMethod.Get, "api/perfiles/3", "marta", "marta1234")).IsSuccessStatusCode);

                // Navegar below doesn't clear alerts the way Tocar does, so it's done here.
                UserDialogsDriver.Alerts.Clear();
                _app.EnPrincipal(() => (cambio.NewPassword, cambio.NewPasswordConfirmation) = ("marta5678", "marta5678"));
                // A valid save returns to the profile, which reloads, hence Navegar rather than
                // Tocar.
                Navegar(_app, () => cambio.SaveCommand.Execute(null));

                Assert.Equal(Textos.DATOS_GUARDADOS_TEXT, AppFixture.Leer(() => UserDialogsDriver.Alerts.Single().Message));
                Assert.IsType<PerfilPersonalPageVM>(AppFixture.Leer(() => AppFixture.PaginaActual().BindingContext));
                Assert.True(_app.Salir());
                // After logging out, the old password must no longer log in, while the new one
                // must.
                Assert.False(_app.Entrar(_app.ArrancarEnLogin(), "marta", "marta1234"));
                EntrarEnMarcajes(_app, _app.ArrancarEnLogin(), "marta", "marta5678");
                _app.Salir();
            }
            finally
            {
                // Authenticates with the new password to set the seed password back.
                await _app.Servidor.EnviarAsync(HttpMethod.Put, "api/perfiles/3", "marta", "marta5678", new { password = "marta1234" });
            }
        }

        [Fact]
        public async Task IdiomaNuevo_LaAppMuestraSusTextos()
        {
            var perfil = EntrarEnPerfil();
            try
            {
                // The picker doesn't reload resources, so it is opened without waiting for a sync
                // change.
                Elegir<Core.Models.Idioma>(perfil.ChangeLanguageCommand, i => i.Cultura == "en-GB", recarga: false);
                Assert.Equal("English", AppFixture.Leer(() => perfil.LanguageName));

                Tocar(perfil.SaveCommand);

                Assert.Equal("en-GB", (string)(await _app.Servidor.LeerAsync("api/perfiles/3", "marta", "marta1234"))["idioma"]);
                var menu = MenuPageVM.MenuPageVMInstance;
                // Opening the start page from the vertical menu makes the app reload its texts,
                // now in the chosen language.
                Navegar(_app, () => menu.MenuOptionSelected = menu.MenuVerticalOptions.First(m => m.MenuTargetType == eMenuTM.MarcajesViewMenu));
                Assert.True(AppFixture.Esperar(() => MenuPageVM.MenuPageVMInstance.MenuHorizontalOptions.Any(m => m.Title == "Log out")));
                // The shared text table is read on the main thread and must already hold the
                // English word.
                Assert.Equal("Save", AppFixture.Leer(() => Textos.GUARDAR));
            }
            finally
            {
                await RestaurarMarta();
            }
        }

        [Fact]
        public async Task PaginaInicialElegida_LaAbreElSiguienteLogin()
        {
            var perfil = EntrarEnPerfil();
            try
            {
                Navegar(_app, () => perfil.ChangePaginaInicialCommand.Execute(null));
                var selector = AppFixture.Leer(() => (SelectorPaginaInicialVM)AppFixture.PaginaActual().BindingContext);
                Models.eMenuTMModel[] opciones = null;
                // Waits until the picker's items exist and copies them into an array.
                Assert.True(AppFixture.Esperar(() => (opciones = selector.Items?.ToArray())?.Length > 0));
                // Comparing the list with its distinct values checks that no start page is offered
                // twice.
                Assert.Equal(opciones.Select(o => o.eMenu).Distinct(), opciones.Select(o => o.eMenu));
                _app.EnPrincipal(() => selector.SelectedItem = opciones.First(m => m.eMenu == eMenuTM.Equipo));
                Volver();
                Tocar(perfil.SaveCommand);
                Assert.Equal(Textos.DATOS_GUARDADOS_TEXT, AppFixture.Leer(() => UserDialogsDriver.Alerts.Single().Message));
                Assert.True(_app.Salir());

                Assert.True(_app.Entrar(_app.ArrancarEnLogin(), "marta", "marta1234"));

                // The sync timestamp taken here lets the later wait tell when the start page's own
                // reload has finished.
                var sincronizado = AppFixture.Leer(() => UsuarioSettings.FECHA_ULTIMA_SINCRONIZACION);
                // The next login must open the menu on the start page saved in the profile.
                Assert.Equal(eMenuTM.Equipo, AppFixture.Leer(() => MenuPageVM.MenuPageVMInstance.MenuOptionSelected.MenuTargetType));
                Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is ViewModels.EquipoBloc.EquipoPageVM));

                // The start page is kept on the device: marta starts on Marcajes again.
                AppFixture.Esperar(() => UsuarioSettings.FECHA_ULTIMA_SINCRONIZACION != sincronizado);
                perfil = AbrirPerfil();
                // The start page is set back to the usual one on the device too, and this picker
                // does reload, so the default Navegar path is used.
                Elegir<Models.eMenuTMModel>(perfil.ChangePaginaInicialCommand, m => m.eMenu == eMenuTM.Marcajes);
                Tocar(perfil.SaveCommand);
            }
            finally
            {
                await RestaurarMarta();
            }
        }
    }
}
