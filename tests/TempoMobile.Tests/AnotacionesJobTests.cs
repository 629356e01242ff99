/*
 * Every tap or typed value runs on the app's main thread through the fixture's EnPrincipal, and
 * every look at the app's state goes through Leer, Esperar or an EnPrincipal block, where Esperar
 * polls until the app's asynchronous work has landed. Each test logs in through EntrarEnAgenda. It
 * then either fills in a request page (NuevaSolicitud, then Rellenar and ElegirIncidencia, which
 * reach the table's cells by identifier through Celda) or opens an annotation's detail from the
 * compact month. Results are checked twice: in the app's view models, and through AnotacionesDeAna
 * in what the test server stored. Dates come from Dia, so they all fall in the month the agenda
 * first shows, and no test has to change month.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Geolocator;
using TempoMobile.Calendar;
using TempoMobile.Core.Enumerations;
using TempoMobile.Core.Models.Calendar.Month;
using TempoMobile.Models;
using TempoMobile.Models.Anotaciones;
using TempoMobile.ViewModels;
using TempoMobile.ViewModels.Anotaciones;
using Xamarin.Essentials;
using Xunit;
using static TempoMobile.Core.TMSettings;
using Position = Plugin.Geolocator.Abstractions.Position;

namespace TempoMobile.Tests
{
    // Request an annotation on RequestAnnotationPage (from the agenda), and an annotation's detail (AnnotationDetailPage).
    // ana's requests go pending to luis; ana has the permissions that make the end date mandatory (550, 7001).
    [Collection(nameof(StartTests))]
    public class AnotacionesJobTests
    {
        private readonly AppFixture _app;

        public AnotacionesJobTests(AppFixture app) => _app = app;

        /// <summary>
        /// Builds a day of the current month. Only days 3, 4, 5, 10 and 20 are used, and every
        /// month has them, so the tests run in any month.
        /// </summary>
        private static DateTime Dia(int dia) => new DateTime(DateTime.Today.Year, DateTime.Today.Month, dia);

        // ana logs in (her start page clocks in with position) and opens the agenda from the menu; it has loaded this year.
        private AgendaMonthPageVM EntrarEnAgenda()
        {
            // Both answers are set before Entrar, so they are already in place when the start page
            // asks for location right after login.
            EssentialsDriver.Answer<Permissions.LocationWhenInUse>(PermissionStatus.Granted);
            GeolocatorDriver.SetPosition(new Position { Latitude = 40.4168, Longitude = -3.7038, Accuracy = 15 });
            Assert.True(_app.Entrar(_app.ArrancarEnLogin(), "ana", "ana1234"));
            // The start page has loaded the user's resources (two pages loading them at once collide in SQLite).
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is ViewModels.Marcajes.MarcajesPageVM m && (m.SinMarcajes || m.ListParesMarcajes != null)));
            var menu = AppFixture.Leer(() => MenuPageVM.MenuPageVMInstance);
            _app.EnPrincipal(() => menu.MenuOptionSelected = menu.MenuVerticalOptions.First(m => m.MenuTargetType == eMenuTM.AgendaTM));
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is AgendaMonthPageVM));
            var agenda = AppFixture.Leer(() => (AgendaMonthPageVM)AppFixture.PaginaActual().BindingContext);
            // Waits until the agenda service holds this year's events and the page has stopped
            // syncing, so the cells of each Dia(n) are filled before any test looks at them.
            Assert.True(AppFixture.Esperar(() => Agenda().DictionaryEvents.ContainsKey(DateTime.Today.Year) && !agenda.syncing));
            return agenda;
        }

        private static Core.Services.Interfaces.IAgendaService Agenda() => AppFixture.Resolver<Core.Services.Interfaces.IAgendaService>();

        private RequestAnnotationPageVM NuevaSolicitud(AgendaMonthPageVM agenda)
        {
            _app.EnPrincipal(() => agenda.NewAnnotationCommand.Execute(null));
            // The page counts as ready only once its Options table exists, since Celda and
            // Rellenar read that table.
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is RequestAnnotationPageVM vm && vm.Options != null));
            return AppFixture.Leer(() => (RequestAnnotationPageVM)AppFixture.PaginaActual().BindingContext);
        }

        // The cell of the request's table with that identifier, once the table shows it.
        private static T Celda<T>(RequestAnnotationPageVM solicitud, string identificador) where T : class
        {
            // Only the first group of the table is searched. With Options still null the ?. gives
            // null, which is not true, so Esperar keeps polling and the assert fails after 10 s if
            // the cell never appears.
            Assert.True(AppFixture.Esperar(() => solicitud.Options?.Groups[0].Any(i => i.Item.Identificador == identificador) == true));
            // Unlike a read inside Esperar, a wrong T here throws InvalidCastException straight
            // out of Leer and fails the test.
            return AppFixture.Leer(() => (T)solicitud.Options.Groups[0].First(i => i.Item.Identificador == identificador).Item);
        }

        // The user picks the dates (and hours) on the table's pickers.
        private void Rellenar(RequestAnnotationPageVM solicitud, DateTime inicio, DateTime? fin, TimeSpan? horaInicio = null, TimeSpan? horaFin = null)
        {
            // The cells are looked up before the main-thread block because Celda polls through
            // Esperar, and only plain assignments run inside EnPrincipal.
            var desde = Celda<SMNullableDatePickerCellModel>(solicitud, RequestAnnotationPageVM.FECHA_INICIO_IDENTIFICADOR);
            var hasta = Celda<SMNullableDatePickerCellModel>(solicitud, RequestAnnotationPageVM.FECHA_FIN_IDENTIFICADOR);
            // The hour cells are looked up only when horaInicio is given, so a horaFin passed
            // alone is ignored. Array order makes horas[0] the start and horas[1] the end.
            var horas = horaInicio == null ? null : new[] { RequestAnnotationPageVM.HORA_INICIO_IDENTIFICADOR, RequestAnnotationPageVM.HORA_FIN_IDENTIFICADOR }
                .Select(h => Celda<SMNullableTimePickerCellModel>(solicitud, h)).ToArray();
            _app.EnPrincipal(() =>
            {
                // Each date is set and ValueChangedCommand is then run with the same value, for
                // both pickers. The time cells below get only their Time, with no command.
                desde.Date = inicio;
                desde.ValueChangedCommand.Execute(inicio);
                hasta.Date = fin;
                hasta.ValueChangedCommand.Execute(fin);
                if (horas != null)
                {
                    horas[0].Time = horaInicio;
                    horas[1].Time = horaFin;
                }
            });
        }

        // Opens the incidence picker of the request, taps the one named so, and goes back.
        private void ElegirIncidencia<T>(RequestAnnotationPageVM solicitud, string nombre) where T : Core.Models.Incidencia
        {
            // The list page's view model type comes from T: IncidenciaDiaria for whole-day
            // requests and IncidenciaPorHoras for hourly ones. With a type that does not match,
            // the wait at the next line fails.
            _app.EnPrincipal(() => solicitud.NavigateToListIncidencesCommand.Execute(null));
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is ViewModels.Base.BaseSearchListVM<T> vm && vm.Items.Any()));
            var selector = AppFixture.Leer(() => (ViewModels.Base.BaseSearchListVM<T>)AppFixture.PaginaActual().BindingContext);
            _app.EnPrincipal(() => selector.SelectedItem = selector.Items.First(i => i.Nombre == nombre));
            Volver();
            // Confirms that the choice reached the request's view model after going back, not only
            // the picker.
            Assert.True(AppFixture.Esperar(() => solicitud.IncidenceName == nombre));
        }

        private void Volver()
        {
            // The page is taken before the pop, so the wait can tell when a different page is on
            // top.
            var pagina = AppFixture.PaginaActual();
            _app.EnPrincipal(() => pagina.Navigation.PopAsync());
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual() != pagina));
        }

        /// <summary>
        /// Reads ana's annotations for the date range from the server's API, with dates as
        /// yyyy-MM-dd, and returns the Annotations array.
        /// </summary>
        private async Task<JsonArray> AnotacionesDeAna(DateTime desde, DateTime hasta) =>
            (await _app.Servidor.LeerAsync($"api/anotaciones/1?fechaInicio={desde:yyyy-MM-dd}&fechaFin={hasta:yyyy-MM-dd}", "ana", "ana1234"))["Annotations"].AsArray();

        /// <summary>
        /// First throws InvalidOperationException when the day is not in the month shown. Inside
        /// Esperar that counts as not yet, but inside EnPrincipal or Leer it fails the test.
        /// </summary>
        private static DayDataModel DiaDeAgenda(AgendaMonthPageVM agenda, DateTime dia) => agenda.MonthModel.Days.First(d => d.Date == dia);

        [Fact]
        public async Task SolicitudesDeDiaCompletoYPorHoras_SeGuardanPendientesYSeVenEnLaAgenda()
        {
            var agenda = EntrarEnAgenda();

            var diaria = NuevaSolicitud(agenda);
            Rellenar(diaria, Dia(3), Dia(4));
            ElegirIncidencia<Core.Models.IncidenciaDiaria>(diaria, "Asuntos propios");
            _app.EnPrincipal(() => diaria.NavigateToEditorCommand.Execute(null));
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is EditorPageVM));
            _app.EnPrincipal(() => ((EditorPageVM)AppFixture.PaginaActual().BindingContext).Text = "Mudanza");
            Volver();
            // Cleared before the first send, so the empty check after both sends covers the alerts
            // raised by either request.
            UserDialogsDriver.Alerts.Clear();
            _app.EnPrincipal(() => diaria.SendRequestCommand.Execute(null));
            // Being back on the agenda with an event on day 4 shows that the send finished and the
            // agenda reloaded.
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext == agenda && DiaDeAgenda(agenda, Dia(4)).Events.Any()));

            var porHoras = NuevaSolicitud(agenda);
            // The switch is turned off before Rellenar, which then waits through Celda until the
            // hour cells show in the table.
            var diaCompleto = Celda<SMSwitchCellModel>(porHoras, RequestAnnotationPageVM.DIA_COMPLETO);
            // The user flips the switch: the cell showing it runs IsToggledChangedCommand (once: a second run rebuilds the table again).
            _app.EnPrincipal(() => diaCompleto.IsToggled = false);
            // 9:00 and 11:30 come back from the server as minutes: 9·60 = 540 and 11·60+30 = 690,
            // the values checked below.
            Rellenar(porHoras, Dia(5), Dia(5), new TimeSpan(9, 0, 0), new TimeSpan(11, 30, 0));
            ElegirIncidencia<Core.Models.IncidenciaPorHoras>(porHoras, "Formación");
            _app.EnPrincipal(() => porHoras.SendRequestCommand.Execute(null));
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext == agenda && DiaDeAgenda(agenda, Dia(5)).Events.Any()));

            Assert.Empty(AppFixture.Leer(() => UserDialogsDriver.Alerts.ToList()));
            // One read from day 3 to day 5 covers both requests.
            var guardadas = await AnotacionesDeAna(Dia(3), Dia(5));
            // The server lists a multi-day annotation once per day it covers.
            var dia = guardadas.Where(a => (int)a["TipoAnotacion"] == 7).DistinctBy(a => (int)a["Id"]).Single();
            // One tuple holds all four fields, so a mismatch shows them side by side.
            Assert.Equal((11, 1, "Mudanza", Dia(4)), ((int)dia["ConceptoId"], (int)dia["Estado"], (string)dia["Comentario"], (DateTime)dia["FechaFin"]));
            // Single works here because the hourly request covers one day, and the server lists it
            // once.
            var horas = guardadas.Single(a => (int)a["TipoAnotacion"] == 11);
            Assert.Equal((21, 1, 540, 690), ((int)horas["ConceptoId"], (int)horas["Estado"], (int)horas["HoraInicio"], (int)horas["HoraFin"]));
            _app.EnPrincipal(() =>
            {
                // Day 3 must hold exactly the whole-day annotation and nothing else, compared by
                // id.
                Assert.Equal(new[] { (int)dia["Id"] }, DiaDeAgenda(agenda, Dia(3)).Events.Select(e => e.Id));
                // Contains allows other events on day 5; the hourly one must be there with both
                // its id and the HourRange type.
                Assert.Contains(DiaDeAgenda(agenda, Dia(5)).Events, e => e.Id == (int)horas["Id"] && e.Type == eEventType.HourRange);
            });
        }

        [Fact]
        public async Task Detalle_MuestraSuHistoricoYEliminarLaBorraDelServidor()
        {
            // ana's request for the 20th, approved by luis with a comment (through the server's API).
            var solicitud = new { Ids = new[] { 1 }, OrigenAnotacion = 3, TipoAnotacion = 7, FechaInicio = Dia(20), FechaFin = Dia(20), ConceptoId = 10, Comentario = "Puente" };
            var creada = JsonNode.Parse(await (await _app.Servidor.EnviarAsync(HttpMethod.Post, "api/anotaciones/1", "ana", "ana1234", solicitud)).Content.ReadAsStringAsync());
            int id = (int)creada["Annotations"][0]["Anotacion"]["Id"];
            var validacion = new { Id = id, TipoAnotacion = 7, TipoValidacion = 1, Comentario = "De acuerdo" };
            (await _app.Servidor.EnviarAsync(HttpMethod.Post, "api/validacion/2/validar", "luis", "luis1234", validacion)).EnsureSuccessStatusCode();

            var agenda = EntrarEnAgenda();
            Assert.True(AppFixture.Esperar(() => DiaDeAgenda(agenda, Dia(20)).Events.Any(e => e.Id == id)));
            _app.EnPrincipal(() => agenda.SelectedDayCommand.Execute(DiaDeAgenda(agenda, Dia(20))));
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is AgendaCompactMonthPageVM c && c.Events.Any(e => e.Id == id)));
            var mes = AppFixture.Leer(() => (AgendaCompactMonthPageVM)AppFixture.PaginaActual().BindingContext);
            // Setting the ListView's SelectedItem stands for the user's tap on the row, which
            // opens the detail page.
            var lista = AppFixture.Leer(() => Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.ListView>(AppFixture.PaginaActual(), "listView"));
            _app.EnPrincipal(() => lista.SelectedItem = mes.Events.First(e => e.Id == id));
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is AnnotationDetailPageVM d && d.Options != null));
            var detalle = AppFixture.Leer(() => (AnnotationDetailPageVM)AppFixture.PaginaActual().BindingContext);

            Assert.Equal(("Puente", "Vacaciones", true), AppFixture.Leer(() => (detalle.Detalle.Comentario, detalle.Detalle.ConceptoNombre, detalle.CanDeleteAnnotation)));
            // The status cell is the first item of the second group. Clicking it adds history rows
            // to that group, and Single below expects exactly one.
            var estado = AppFixture.Leer(() => (SMLinearTextCellModel)detalle.Options.Groups[1][0].Item);
            Assert.Equal((Textos.APROBADA, "Luis Martín Ruiz"), AppFixture.Leer(() => (estado.MainLabel, estado.SecondaryLabel)));
            _app.EnPrincipal(() => estado.ClickCommand.Execute(null));
            var historico = AppFixture.Leer(() => detalle.Options.Groups[1].Select(i => i.Item).OfType<AnnotationHistoryCellModel>().Single());
            Assert.Equal(("Luis Martín Ruiz", "De acuerdo"), AppFixture.Leer(() => (historico.Name, historico.Comment)));

            // The answer is queued before the delete, so the confirmation dialog returns yes.
            UserDialogsDriver.Confirms.Enqueue(true);
            _app.EnPrincipal(() => detalle.DeleteCommand.Execute(null));
            // Deleting brings the user back to the same compact month view model, mes.
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext == mes));
            Assert.DoesNotContain(await AnotacionesDeAna(Dia(20), Dia(20)), a => (int)a["Id"] == id && (int)a["TipoAnotacion"] == 7);
            // Indexing the dictionary by this year also requires the year to still be loaded; a
            // missing key throws and fails the test.
            _app.EnPrincipal(() => Assert.DoesNotContain(Agenda().DictionaryEventsFiltered[DateTime.Today.Year], e => e.Id == id));
        }

        [Fact]
        public async Task SolicitudSinFechaFin_SeRechazaConElMensajeDeLaAppSinLlegarAlServidor()
        {
            var solicitud = NuevaSolicitud(EntrarEnAgenda());
            // A null end date is what ana's permissions forbid, so sending must fail inside the
            // app.
            Rellenar(solicitud, Dia(10), null);
            ElegirIncidencia<Core.Models.IncidenciaDiaria>(solicitud, "Vacaciones");
            UserDialogsDriver.Alerts.Clear();

            _app.EnPrincipal(() => solicitud.SendRequestCommand.Execute(null));

            Assert.True(AppFixture.Esperar(() => UserDialogsDriver.Alerts.Any()));
            Assert.Equal(Textos.FECHA_FIN_OBLIGADA, AppFixture.Leer(() => UserDialogsDriver.Alerts.Single().Message));
            // Assert.Same shows the user is still on the same request page and was not sent back.
            Assert.Same(solicitud, AppFixture.Leer(() => AppFixture.PaginaActual().BindingContext));
            // An empty server read for day 10 shows that the request never reached the server.
            Assert.Empty(await AnotacionesDeAna(Dia(10), Dia(10)));
        }
    }
}
