/*
 * Exercises the clock-in history and the edit page opened from it. The tests drive view models on
 * the main thread and compare what they show with what the server fixture returns. AbrirHistorial
 * is the common start: it grants location, logs in, opens the history from MarcajesPage and
 * filters on the 14th. After that, the history holds the two seeded days. Abrir, Tocar and Volver
 * move between pages and wait until the new page and its view model are ready. Celda finds a cell
 * of the edit page's first option group by its Identificador. The saving test reads the stored
 * clock-in back through Marcaje.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Geolocator;
using TempoMobile.Models;
using TempoMobile.Models.Marcajes;
using TempoMobile.ViewModels;
using TempoMobile.ViewModels.Marcajes;
using TempoMobile.Views.Cells;
using TempoMobile.Views.Marcajes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using Position = Plugin.Geolocator.Abstractions.Position;

namespace TempoMobile.Tests
{
    // The clock-in history (MarcajesHistorialPage) and a clock-in opened from it (MarcajesEdicionPage).
    // Marta's clock-ins of 13 and 14 October 2026 (data.json, idEtempo 1701-1704) are this job's only.
    [Collection(nameof(StartTests))]
    public class MarcajesHistorialJobTests
    {
        /// <summary>
        /// Midnight values, so group dates are compared with no time part.
        /// </summary>
        private static readonly DateTime Dia13 = new DateTime(2026, 10, 13), Dia14 = new DateTime(2026, 10, 14);
        private readonly AppFixture _app;

        public MarcajesHistorialJobTests(AppFixture app) => _app = app;

        // Marta logs in (MarcajesPage), taps the history button and picks 14 October in the date filter.
        private MarcajesHistorialViewModel AbrirHistorial()
        {
            // Location permission and a position are set before login, so MarcajesPage can finish
            // loading without a prompt.
            EssentialsDriver.Answer<Permissions.LocationWhenInUse>(PermissionStatus.Granted);
            GeolocatorDriver.SetPosition(new Position { Latitude = 40.4168, Longitude = -3.7038, Accuracy = 15 });
            Assert.True(_app.Entrar(_app.ArrancarEnLogin(), "marta", "marta1234"));
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual() is MarcajesPage));
            var marcajes = AppFixture.Leer(() => (MarcajesPageVM)AppFixture.PaginaActual().BindingContext);
            // The history button shows once the page has loaded its data and today's clock-ins.
            Assert.True(AppFixture.Esperar(() => marcajes.ShowHistory));
            // The command runs on the main thread through EnPrincipal; the new page is then
            // awaited, not assumed.
            _app.EnPrincipal(() => marcajes.ShowHistoryListEntries.Execute(null));
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual() is MarcajesHistorialPage));
            var historial = AppFixture.Leer(() => (MarcajesHistorialViewModel)AppFixture.PaginaActual().BindingContext);
            // Waits for the first load to end, empty or not, before touching the date filter.
            Assert.True(AppFixture.Esperar(() => historial.SinMarcajes || historial.ListGroupedMarcajes.Any()));
            _app.EnPrincipal(() =>
            {
                // DateFilter is set between two runs of the filter command. The wait below then
                // expects two day groups.
                historial.ShowDateFilterCommand.Execute(null);
                historial.DateFilter = Dia14;
                historial.ShowDateFilterCommand.Execute(null);
            });
            // Two groups: the chosen day and the earlier seeded day. The first test checks their
            // order.
            Assert.True(AppFixture.Esperar(() => historial.ListGroupedMarcajes.Count == 2));
            return historial;
        }

        // Taps a clock-in of the history and waits until MarcajesEdicionPage shows it.
        private MarcajesEdicionViewModel Abrir(MarcajeModel marcaje)
        {
            _app.EnPrincipal(() => marcaje.ClickCommand.Execute(null));
            // Ready once the view model is no longer busy and has built Options; reading cells
            // sooner would find none.
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual() is MarcajesEdicionPage p && p.BindingContext is MarcajesEdicionViewModel vm && !vm.IsBusy && vm.Options != null));
            return AppFixture.Leer(() => (MarcajesEdicionViewModel)AppFixture.PaginaActual().BindingContext);
        }

        /// <summary>
        /// Single fails if the identifier is missing from the first group or appears there twice.
        /// </summary>
        private static SMLinearTextCellModel Celda(MarcajesEdicionViewModel edicion, string identificador) =>
            edicion.Options.Groups[0].Select(i => i.Item).OfType<SMLinearTextCellModel>().Single(c => c.Identificador == identificador);

        /// <summary>
        /// A generic tap: runs the command and waits until the current page's binding context is a
        /// T, which is how the pushed page is recognised.
        /// </summary>
        private T Tocar<T>(System.Windows.Input.ICommand comando) where T : class
        {
            _app.EnPrincipal(() => comando.Execute(null));
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is T));
            return AppFixture.Leer(() => (T)AppFixture.PaginaActual().BindingContext);
        }

        private void Volver()
        {
            // The page is captured before the pop, so the wait can tell when another page is on
            // top.
            var pagina = AppFixture.PaginaActual();
            // The PopAsync task is not awaited; the wait below covers its completion.
            _app.EnPrincipal(() => pagina.Navigation.PopAsync());
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual() != pagina));
        }

        /// <summary>
        /// Reads one stored clock-in by its idEtempo, with the same user's credentials.
        /// </summary>
        private async Task<JsonNode> Marcaje(int idEtempo) => await _app.Servidor.LeerAsync($"api/marcajes/0?idEtempo={idEtempo}", "marta", "marta1234");

        [Fact]
        public async Task Historial_MuestraLosMarcajesDelServidorAgrupadosPorDia()
        {
            var historial = AbrirHistorial();

            // The stored clock-ins of both days, used below to check the listed ids.
            var guardados = (await _app.Servidor.LeerAsync("api/marcajes/0?fechaInicio=2026-10-13&fechaFin=2026-10-14", "marta", "marta1234")).AsArray();
            _app.EnPrincipal(() =>
            {
                // Days are listed newest first.
                Assert.Equal(new[] { Dia14, Dia13 }, historial.ListGroupedMarcajes.Select(g => g.Fecha));
                var pares = historial.ListGroupedMarcajes.Select(g => g.Single()).ToList();
                // The server order, reversed, must match each pair's Salida then Entrada, newest
                // day first. For example, stored ids a, b, c, d must appear as d, c, b, a.
                Assert.Equal(guardados.Select(m => (int?)m["idEtempo"]).Reverse(), pares.SelectMany(p => new[] { p.Salida.IdEtempo, p.Entrada.IdEtempo }));
                // Hours are read Entrada then Salida for each pair: 08:15 to 15:00 on the 14th,
                // then 08:00 to 14:30 on the 13th.
                Assert.Equal(new[] { "08:15", "15:00", "08:00", "14:30" }, pares.SelectMany(p => new[] { p.Entrada.Hour, p.Salida.Hour }));
                Assert.Equal("Médico", pares[0].Entrada.IncidenciaTareaName);
            });
        }

        [Fact]
        public void Historial_CadaDiaMuestraSuFecha_YUnMarcajeAbiertoSuSentidoYFecha()
        {
            var historial = AbrirHistorial();

            // Each day's header (GroupedEntryHeaderCell) shows its date.
            var lista = AppFixture.Leer(() => ((StackLayout)((StackLayout)((ContentPage)AppFixture.PaginaActual()).Content).Children[1]).Children.OfType<ListView>().Single());
            // The ListView is the second child of the page's root StackLayout. Its group headers
            // are polled until both dates show, newest first, in dd/MM/yyyy form.
            Assert.True(AppFixture.Esperar(() => lista.TemplatedItems.OfType<GroupedEntryHeaderCell>()
                .Select(c => ((Label)((StackLayout)c.View).Children.Single()).Text).SequenceEqual(new[] { "14/10/2026", "13/10/2026" })));

            // The exit of the 14th, opened, shows its direction and date on the strip under the hour (Marcaje.Detalle).
            Abrir(AppFixture.Leer(() => historial.ListGroupedMarcajes.Single(g => g.Fecha == Dia14).Single().Salida));
            // The hour strip is the first child of the edit page's root layout. Its last child
            // holds a single Label.
            var hora = AppFixture.Leer(() => (StackLayout)((StackLayout)((ContentPage)AppFixture.PaginaActual()).Content).Children[0]);
            // For the exit at 15:00 on 14/10/2026, the label reads the SALIDA text, the hour, the
            // Spanish weekday and the date.
            Assert.Equal($"{Core.TMSettings.Textos.SALIDA} 15:00 miércoles 14/10/2026", AppFixture.Leer(() => ((Label)((StackLayout)hora.Children.Last()).Children.Single()).Text));
        }

        [Fact]
        public async Task MarcajeAbierto_CambiaSuIncidenciaYSuComentarioYElServidorLosGuarda()
        {
            var historial = AbrirHistorial();
            // The entry of the 13th is editable; the next test uses the 14th's entry, which is
            // not.
            var edicion = Abrir(AppFixture.Leer(() => historial.ListGroupedMarcajes.Single(g => g.Fecha == Dia13).Single().Entrada));

            // The incidence cell opens a searchable list of Incidencia items.
            var selector = Tocar<ViewModels.Base.BaseSearchListVM<Core.Models.Incidencia>>(AppFixture.Leer(() => Celda(edicion, "Incidencia").ClickCommand));
            Assert.True(AppFixture.Esperar(() => selector.Items.Any()));
            // Setting SelectedItem is the pick; Volver then returns to the edit page.
            _app.EnPrincipal(() => selector.SelectedItem = selector.Items.First(i => i.Nombre == "Formación"));
            Volver();
            var editor = Tocar<EditorPageVM>(AppFixture.Leer(() => Celda(edicion, "Comentario").ClickCommand));
            // For this clock-in, the comment editor opens for writing.
            Assert.True(AppFixture.Leer(() => editor.Editable));
            _app.EnPrincipal(() => editor.Text = "Curso de prevención");
            Volver();
            // The cell only shows the new text after the return, so the wait polls for it.
            Assert.True(AppFixture.Esperar(() => Celda(edicion, "Comentario").SecondaryLabel == "Curso de prevención"));
            // Cleared so that the empty check after saving only sees alerts raised by the save.
            UserDialogsDriver.Alerts.Clear();
            _app.EnPrincipal(() => edicion.SaveCommand.Execute(null));

            // Saved, the page goes back to the history, which reloads that day.
            Assert.True(AppFixture.Esperar(() => historial.ListGroupedMarcajes.FirstOrDefault(g => g.Fecha == Dia13)?.Single().Entrada.IncidenciaTareaName == "Formación"));
            // No alert after saving, so the save raised no error message.
            Assert.Empty(AppFixture.Leer(() => UserDialogsDriver.Alerts.ToList()));
            Assert.IsType<MarcajesHistorialPage>(AppFixture.PaginaActual());
            // The 13th's entry, read back from the server by its idEtempo.
            var guardado = await Marcaje(1701);
            // Incidence id 3 is Formación, the one picked above.
            Assert.Equal(3, (int)guardado["incidenciaId"]);
            Assert.Equal("Curso de prevención", (string)guardado["comentario"]);
        }

        [Fact]
        public void MarcajeQueNoPuedeEditar_SeMuestraSoloParaLeer()
        {
            var historial = AbrirHistorial();
            // The 14th's entry, whose incidence, task and comment come from the seeded data.
            var edicion = Abrir(AppFixture.Leer(() => historial.ListGroupedMarcajes.Single(g => g.Fecha == Dia14).Single().Entrada));

            _app.EnPrincipal(() =>
            {
                Assert.Equal("Médico", Celda(edicion, "Incidencia").SecondaryLabel);
                Assert.Equal("Reuniones", Celda(edicion, "Tarea").SecondaryLabel);
                Assert.Equal("Cita médica", Celda(edicion, "Comentario").SecondaryLabel);
                // Every text cell except Comentario has no command, so it cannot be tapped; the
                // image cell has none either.
                Assert.All(edicion.Options.Groups[0].Select(i => i.Item).OfType<SMLinearTextCellModel>().Where(c => c.Identificador != "Comentario"),
                    c => Assert.Null(c.ClickCommand));
                Assert.Null(edicion.Options.Groups[0].Select(i => i.Item).OfType<SMLinearTextCellAndImageModel>().Single().ClickCommand);
            });
            // Comentario still opens, but the editor is read-only.
            var editor = Tocar<EditorPageVM>(AppFixture.Leer(() => Celda(edicion, "Comentario").ClickCommand));
            Assert.False(AppFixture.Leer(() => editor.Editable));
            // Two pops: first the editor, then the edit page, which leaves the history current.
            Volver();
            Volver();
        }
    }
}
