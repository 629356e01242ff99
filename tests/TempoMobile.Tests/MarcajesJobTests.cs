/*
 * Clocks in and out on MarcajesPage and checks each result against the server's list of today's
 * clock-ins for the same user. EntrarEnMarcajes sets a granted location and a position, logs in,
 * and waits until the page has taken that position. Tocar waits for the loading mask to clear
 * before each tap. Elegir, Volver and Marcar build on Tocar, so their taps pass through the same
 * wait. These helpers are internal, so MarcajesManualJobTests reuses them through an instance of
 * this class. MapaMostrado waits until MapaPage has laid out its map.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FenveRix.Controls;
using Plugin.Geolocator;
using Plugin.Media;
using TempoMobile.ViewModels;
using TempoMobile.ViewModels.Marcajes;
using TempoMobile.Views;
using TempoMobile.Views.Marcajes;
using Xamarin.Essentials;
using Xunit;
using static TempoMobile.Core.TMSettings;
using Position = Plugin.Geolocator.Abstractions.Position;

namespace TempoMobile.Tests
{
    // Clock in and out on MarcajesPage (geolocated, mandatory task), with the options of MarcajesOpcionesPage.
    [Collection(nameof(StartTests))]
    public class MarcajesJobTests
    {
        private readonly AppFixture _app;

        public MarcajesJobTests(AppFixture app) => _app = app;

        // The user allows the location, the phone has a fix, and the login opens MarcajesPage (every user has MARCAJE_GEOLOCALIZACION).
        internal MarcajesPageVM EntrarEnMarcajes(string usuario)
        {
            EssentialsDriver.Answer<Permissions.LocationWhenInUse>(PermissionStatus.Granted);
            GeolocatorDriver.SetPosition(new Position { Latitude = 40.4168, Longitude = -3.7038, Accuracy = 15 });
            Assert.True(_app.Entrar(_app.ArrancarEnLogin(), usuario, usuario + "1234"));
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual() is MarcajesPage));
            var marcajes = AppFixture.Leer(() => (MarcajesPageVM)AppFixture.PaginaActual().BindingContext);
            // Accuracy 15 only appears once the view model has read the given position, so the
            // clock-ins below carry it.
            Assert.True(AppFixture.Esperar(() => marcajes.PositionAccuracy == 15));
            return marcajes;
        }

        // The user taps once the loading mask (the page's refresh of the server's data) has gone: it keeps taps off the page below.
        internal void Tocar(Action accion)
        {
            // LoadingsShowing counts loading dialogs still open; zero means nothing covers the
            // page.
            Assert.True(AppFixture.Esperar(() => UserDialogsDriver.LoadingsShowing == 0));
            _app.EnPrincipal(accion);
        }

        // Opens a picker from the page, taps the item named so, and goes back.
        internal void Elegir<T>(Action abrir, Func<T, bool> cual) where T : class
        {
            Tocar(abrir);
            // The picker is recognised by its binding context type. It is awaited until its items
            // load, because First below needs a match.
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is ViewModels.Base.BaseSearchListVM<T> vm && vm.Items.Any()));
            var selector = AppFixture.Leer(() => (ViewModels.Base.BaseSearchListVM<T>)AppFixture.PaginaActual().BindingContext);
            // First throws if no item satisfies cual, which fails the test.
            Tocar(() => selector.SelectedItem = selector.Items.First(cual));
            Volver();
        }

        // Back: a modal page goes off the modal stack, any other off its navigation.
        internal void Volver()
        {
            var pagina = AppFixture.PaginaActual();
            // The discard lets the conditional choose between two Task-returning pops inside an
            // Action.
            Tocar(() => _ = pagina.Navigation.ModalStack.Contains(pagina) ? pagina.Navigation.PopModalAsync() : pagina.Navigation.PopAsync());
            // Waits until another page is current, so the next step works on the page underneath.
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual() != pagina));
        }

        internal void Marcar(System.Windows.Input.ICommand comando)
        {
            // Clearing first lets the tests check that a clock-in raised no alert, or exactly one.
            UserDialogsDriver.Alerts.Clear();
            Tocar(() => comando.Execute(null));
        }

        // The map MapaPage shows once it has laid it out (a moment after appearing, as on Android).
        internal static ExtendedMap MapaMostrado()
        {
            // Ready once the page's Grid has a child; Single then expects exactly one ExtendedMap.
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual() is MapaPage p && ((Xamarin.Forms.Grid)p.Content).Children.Any()));
            return AppFixture.Leer(() => (ExtendedMap)((Xamarin.Forms.Grid)((MapaPage)AppFixture.PaginaActual()).Content).Children.Single());
        }

        private async Task<JsonArray> MarcajesDeHoy(string usuario)
        {
            // Today in local time as yyyy-MM-dd, used for both ends of the range, so only today's
            // clock-ins come back.
            var hoy = DateTime.Today.ToString("yyyy-MM-dd");
            // Each helper here logs in with the username plus "1234" as the password.
            return (await _app.Servidor.LeerAsync($"api/marcajes/0?fechaInicio={hoy}&fechaFin={hoy}", usuario, usuario + "1234")).AsArray();
        }

        [Fact]
        public async Task EntradaYSalida_SeGuardanConSuPosicionYSeListanComoUnPar()
        {
            var marcajes = EntrarEnMarcajes("ana");

            // A task is picked because this user must give one; without it the entry is refused,
            // as the last test shows.
            Elegir<Core.Models.Tarea>(() => marcajes.NavigateToListTareasCommand.Execute(null), t => t.Nombre == "Soporte");
            Marcar(marcajes.InCommand);
            // One pair after the entry; IsBusy false means the page has finished refreshing.
            Assert.True(AppFixture.Esperar(() => marcajes.ListParesMarcajes?.Count() == 1 && !marcajes.IsBusy));
            Marcar(marcajes.OutCommand);
            // EsHueco false means the exit is a real clock-in, not an empty slot in the pair.
            Assert.True(AppFixture.Esperar(() => marcajes.ListParesMarcajes.Single().Salida?.EsHueco == false && !marcajes.IsBusy));

            Assert.Empty(AppFixture.Leer(() => UserDialogsDriver.Alerts.ToList()));
            var guardados = await MarcajesDeHoy("ana");
            // Stored in the order of the two taps: the entry with sentido 2, then the exit with
            // sentido 3.
            Assert.Equal(new[] { 2, 3 }, guardados.Select(m => (int)m["sentidoId"]));
            // Both carry the latitude given to the geolocator.
            Assert.All(guardados, m => Assert.Equal(40.4168, (double)m["coordenadas"]["latitud"]));
            // Task id 3 is the Soporte picked before the entry.
            Assert.Equal(3, (int)guardados[0]["tareaId"]);
            _app.EnPrincipal(() =>
            {
                var par = marcajes.ListParesMarcajes.Single();
                // The listed pair holds the server's ids, so the page shows what was stored.
                Assert.Equal((int?)guardados[0]["idEtempo"], par.Entrada.IdEtempo);
                Assert.Equal((int?)guardados[1]["idEtempo"], par.Salida.IdEtempo);
            });
        }

        [Fact]
        public async Task EntradaConOpciones_GuardaSuIncidenciaTareaComentarioYFoto()
        {
            // jorge no tiene la tarea obligada: elige incidencia, tarea, comentario y foto (de la galería) en las opciones del marcaje.
            var marcajes = EntrarEnMarcajes("jorge");
            // The options page collects the incidence, task, comment and photo before the entry.
            Tocar(() => marcajes.NavigateToEntriesOptionsCommand.Execute(null));
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is MarcajesOpcionesPageVM));
            var opciones = AppFixture.Leer(() => (MarcajesOpcionesPageVM)AppFixture.PaginaActual().BindingContext);
            Elegir<Core.Models.Incidencia>(() => opciones.NavigateToListIncidencesCommand.Execute(null), i => i.Nombre == "Formación");
            Elegir<Core.Models.Tarea>(() => opciones.NavigateToListTareasCommand.Execute(null), t => t.Nombre == "Reuniones");
            Tocar(() => opciones.NavigateToEditorCommand.Execute(null));
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is EditorPageVM));
            // Setting Text on the editor's view model stands for the typed comment.
            Tocar(() => ((EditorPageVM)AppFixture.PaginaActual().BindingContext).Text = "Curso de seguridad");
            Volver();
            Tocar(() => opciones.AttachPhotoCommand.Execute(null));
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is SelectorImagenPageVM));
            // A unique name in the temp folder; the server must later store this file name as the
            // document name.
            var foto = System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"obra-{Guid.NewGuid():N}.png");
            // Fixed image bytes are written to the file that the media driver will hand over.
            System.IO.File.WriteAllBytes(foto, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
            // Queued answers: the gallery choice for the action sheet, then the file the media
            // driver returns.
            UserDialogsDriver.ActionSheets.Enqueue(Textos.GALERIA);
            MediaDriver.HandPhoto(foto);
            var selector = AppFixture.Leer(() => (SelectorImagenPageVM)AppFixture.PaginaActual().BindingContext);
            Tocar(() => selector.AttachPhotoCommand.Execute(null));
            // ImageIsVisible becomes true once the photo is attached.
            Assert.True(AppFixture.Esperar(() => selector.ImageIsVisible));
            Volver();
            // Back on the options, the page reloads its list (and then tells MarcajesPage the options): the user sees the photo in it.
            Assert.True(AppFixture.Esperar(() => opciones.Options.Groups.Single().Any(i => i.Item is Models.SMLinearTextCellAndImageModel m && m.ImageSource != null)));
            Volver();
            // EntryHasOptions shows that the chosen options reached MarcajesPage.
            Assert.True(AppFixture.Leer(() => marcajes.EntryHasOptions));
            // The count before the entry; a null list counts as zero, since this user may have no
            // pair yet.
            var pares = AppFixture.Leer(() => marcajes.ListParesMarcajes?.Count() ?? 0);

            Marcar(marcajes.InCommand);

            // Exactly one more pair after the entry.
            Assert.True(AppFixture.Esperar(() => marcajes.ListParesMarcajes?.Count() == pares + 1 && !marcajes.IsBusy));
            Assert.Empty(AppFixture.Leer(() => UserDialogsDriver.Alerts.ToList()));
            // The last of today's stored clock-ins is the new entry.
            var entrada = (await MarcajesDeHoy("jorge")).Last();
            // Ids 3 and 2 are the Formación incidence and the Reuniones task chosen above.
            Assert.Equal(3, (int)entrada["incidenciaId"]);
            Assert.Equal(2, (int)entrada["tareaId"]);
            Assert.Equal("Curso de seguridad", (string)entrada["comentario"]);
            Assert.Equal(System.IO.Path.GetFileName(foto), (string)entrada["documento"]["nombreDocumento"]);
            // After the entry, the page clears the options it was holding.
            Assert.False(AppFixture.Leer(() => marcajes.EntryHasOptions));
        }

        [Fact]
        public void Posicion_SeAbreEnElMapaDondeElTelefonoLaSitua()
        {
            var marcajes = EntrarEnMarcajes("ana");

            // The position command opens MapaPage.
            Tocar(() => marcajes.NavigateToPositionCommand.Execute(null));

            var mapa = MapaMostrado();
            // The map shows the user and centres on the coordinates given to the geolocator.
            Assert.True(AppFixture.Leer(() => mapa.IsShowingUser));
            Assert.True(AppFixture.Esperar(() => mapa.VisibleRegion?.Center.Latitude == 40.4168 && mapa.VisibleRegion.Center.Longitude == -3.7038));
            Volver();
        }

        [Fact]
        public async Task EntradaSinTareaObligatoria_SeRechazaSinLlegarAlServidor()
        {
            var marcajes = EntrarEnMarcajes("luis");
            // Today's count before the tap, to show afterwards that nothing was stored.
            var antes = (await MarcajesDeHoy("luis")).Count;

            Marcar(marcajes.InCommand);

            Assert.True(AppFixture.Esperar(() => UserDialogsDriver.Alerts.Any()));
            // The only alert is the mandatory-task message.
            Assert.Equal(Textos.MARCAJE_TAREA_OBLIGADA, AppFixture.Leer(() => UserDialogsDriver.Alerts.Single().Message));
            // The same count after the tap: the entry was refused before any server call.
            Assert.Equal(antes, (await MarcajesDeHoy("luis")).Count);
        }
    }
}
