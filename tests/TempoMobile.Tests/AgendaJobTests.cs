using System;
using System.Linq;
using TempoMobile.Calendar;
using TempoMobile.Core.Enumerations;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.ViewModels;
using TempoMobile.ViewModels.Anotaciones;
using TempoMobile.ViewModels.Marcajes;
using TempoMobile.Views.Anotaciones;
using Xamarin.Forms;
using Xunit;
using static TempoMobile.Core.TMSettings;

namespace TempoMobile.Tests
{
    // The agenda (month, compact month, year) and its filter, on marta's seeded annotations of December 2026 and January 2027.
    [Collection(nameof(StartTests))]
    public class AgendaJobTests
    {
        /// <summary>
        /// Every test opens the agenda on this month; the seeded annotations and holidays checked
        /// below fall in it and in the month after.
        /// </summary>
        private static readonly DateTime Diciembre = new DateTime(2026, 12, 1);
        private readonly AppFixture _app;

        public AgendaJobTests(AppFixture app) => _app = app;

        // marta opens "Agenda" in the menu once her start page (MarcajesPage) is loaded, and moves from the current month to December 2026.
        private AgendaMonthPageVM AbrirAgendaEnDiciembre()
        {
            Assert.True(_app.Entrar(_app.ArrancarEnLogin(), "marta", "marta1234"));
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is MarcajesPageVM inicio && (inicio.SinMarcajes || inicio.ListParesMarcajes != null)));
            var menu = MenuPageVM.MenuPageVMInstance;
            Abrir(() => menu.MenuOptionSelected = menu.MenuVerticalOptions.Single(m => m.MenuTargetType == eMenuTM.AgendaTM));
            var agenda = AppFixture.Leer(() => (AgendaMonthPageVM)Assert.IsType<AgendaPage>(AppFixture.PaginaActual()).BindingContext);
            var hoy = AppFixture.Leer(() => agenda.MonthModel.Date);
            // The move to December waits until this year's events are in the agenda service and
            // the page has stopped syncing.
            Assert.True(AppFixture.Esperar(() => AppFixture.Resolver<IAgendaService>().DictionaryEvents.ContainsKey(hoy.Year) && !agenda.syncing));
            // This is the number of months from today's month to December 2026, and it is negative
            // once today is past it. From March 2025: (2026 - 2025) * 12 + 12 - 3 = 21.
            _app.EnPrincipal(() => agenda.ChangeMonthCommand.Execute((Diciembre.Year - hoy.Year) * 12 + Diciembre.Month - hoy.Month));
            // December counts as shown once the 28th has its event; the other days are read after
            // this.
            Assert.True(AppFixture.Esperar(() => Eventos(agenda.MonthModel, 28) == "Vacaciones"));
            return agenda;
        }

        // Each page shown loads the base data again (profile and resources, written to the one database): the user waits for it before tapping on.
        private void Abrir(Action accion)
        {
            // The action must start a reload that changes this timestamp, or the wait fails after
            // 10 s.
            long antes = UsuarioSettings.FECHA_ULTIMA_SINCRONIZACION;
            _app.EnPrincipal(accion);
            Assert.True(AppFixture.Esperar(() => UsuarioSettings.FECHA_ULTIMA_SINCRONIZACION != antes));
        }

        // The incidences shown on that day of the month, in the calendar's order.
        private static string Eventos(MonthDataModel mes, int dia) =>
            string.Join(",", mes.Days.Single(d => d.Date == new DateTime(mes.Date.Year, mes.Date.Month, dia)).Events.Select(e => e.Text));

        // The "?" that the month's cell of that December day shows while one of its events is pending.
        private static bool Interrogacion(int dia)
        {
            // The casts follow AgendaPage's layout: a ContentPage whose ScrollView holds the grid
            // named monthGrid.
            var mes = ((ScrollView)((ContentPage)AppFixture.PaginaActual()).Content).Content.FindByName<Grid>("monthGrid");
            var celda = (Grid)mes.Children.Single(v => ((DayDataModel)v.BindingContext).Date == new DateTime(2026, 12, dia));
            // Each day cell must hold exactly one CachedImage, the sign.
            return celda.Children.OfType<FFImageLoading.Forms.CachedImage>().Single().IsVisible;
        }

        /// <summary>
        /// As in Eventos, Single throws for a day outside the shown month; inside Esperar that
        /// counts as not yet.
        /// </summary>
        private static bool Festivo(MonthDataModel mes, int dia) => mes.Days.Single(d => d.Date == new DateTime(mes.Date.Year, mes.Date.Month, dia)).IsHoliday;

        private void Volver()
        {
            var pagina = AppFixture.PaginaActual();
            // PopAsync is not awaited here; the wait for another current page is what ends the
            // step.
            _app.EnPrincipal(() => pagina.Navigation.PopAsync());
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual() != pagina));
        }

        [Fact]
        public void Mes_MuestraLasAnotacionesYFestivosDelServidor_YAlAvanzarCargaElSiguiente()
        {
            var agenda = AbrirAgendaEnDiciembre();

            _app.EnPrincipal(() =>
            {
                Assert.Equal("Consulta médica,Vacaciones", Eventos(agenda.MonthModel, 29));
                Assert.Equal("Vacaciones", Eventos(agenda.MonthModel, 30));
                // A day with no events joins to the empty string.
                Assert.Equal("", Eventos(agenda.MonthModel, 31));
                Assert.True(Festivo(agenda.MonthModel, 8) && Festivo(agenda.MonthModel, 25));
                Assert.False(Festivo(agenda.MonthModel, 28));
            });

            // Enero de 2027 es de otro año: se pide al servidor al pasar al mes siguiente.
            _app.EnPrincipal(() => agenda.ChangeMonthCommand.Execute(1));

            Assert.True(AppFixture.Esperar(() => agenda.MonthModel.Date == Diciembre.AddMonths(1) && Eventos(agenda.MonthModel, 19) == "Asuntos propios"));
            Assert.True(AppFixture.Esperar(() => Festivo(agenda.MonthModel, 1) && Festivo(agenda.MonthModel, 6)));
            Assert.False(AppFixture.Leer(() => Festivo(agenda.MonthModel, 19)));
        }

        [Fact]
        public void Mes_LaAnotacionPendienteLlevaLaInterrogacionYLaAprobadaNo()
        {
            AbrirAgendaEnDiciembre();

            // Día 22: "Asuntos propios", pendiente de validar; día 28: "Vacaciones", aprobadas.
            Assert.True(AppFixture.Esperar(() => Interrogacion(22)));
            // This is read once, after the 22nd's sign has shown, so the page has had the same
            // time to draw the 28th.
            Assert.False(AppFixture.Leer(() => Interrogacion(28)));
        }

        [Fact]
        public void DiaYAnyo_ListanLosEventosDelDiaYLosDiasConEventos()
        {
            var agenda = AbrirAgendaEnDiciembre();

            // Un día con eventos abre el mes compacto con la lista de ese día (sus filas se reparten el alto de la pantalla).
            Abrir(() => agenda.SelectedDayCommand.Execute(agenda.MonthModel.Days.Single(d => d.Date == new DateTime(2026, 12, 29))));
            var compacto = AppFixture.Leer(() => (AgendaCompactMonthPageVM)Assert.IsType<AgendaCompactMonthPage>(AppFixture.PaginaActual()).BindingContext);
            Assert.True(AppFixture.Esperar(() => compacto.Events.Count == 2));
            // The compact list gives the 29th's events in the opposite order to the month cell.
            Assert.Equal(new[] { "Vacaciones", "Consulta médica" }, AppFixture.Leer(() => compacto.Events.Select(e => e.Text).ToList()));

            // El año: un evento por día con eventos, y sus festivos.
            _app.EnPrincipal(() => compacto.ChangeYearCommand.Execute(null));
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual() is AgendaYearPage));
            var anyo = AppFixture.Leer(() => (AgendaYearPageVM)AppFixture.PaginaActual().BindingContext);
            Assert.True(AppFixture.Esperar(() => anyo.Events.Any(e => e.Date == new DateTime(2026, 12, 30))));
            _app.EnPrincipal(() =>
            {
                Assert.Equal(new[] { "Vacaciones", "Vacaciones", "Vacaciones" }, new[] { 28, 29, 30 }.Select(d => anyo.Events.Single(e => e.Date == new DateTime(2026, 12, d)).Text));
                Assert.DoesNotContain(anyo.Events, e => e.Date == new DateTime(2026, 12, 31));
            });
            // Holidays stays null until loaded; comparing with true makes null count as not yet.
            Assert.True(AppFixture.Esperar(() => anyo.Holidays?.Contains(new DateTime(2026, 12, 8)) == true));

            // Un día del año vuelve al mes compacto en ese día; atrás, al mes (el mes compacto no queda en la pila).
            Abrir(() => anyo.ShowMonthCommand.Execute(new DateTime(2026, 12, 28)));
            // This reads the earlier compact view model, so the year page must show the 28th
            // through that same instance.
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual() is AgendaCompactMonthPage && compacto.Events.Count == 1));
            Volver();
        }

        [Fact]
        public void Filtro_DejaSoloLosEventosDeLaIncidenciaElegida()
        {
            var agenda = AbrirAgendaEnDiciembre();

            Abrir(() => agenda.FilterAnnotationsCommand.Execute(null));
            var filtro = AppFixture.Leer(() => (FiltroAnotacionesPageVM)Assert.IsType<FiltroAnotacionesPage>(AppFixture.PaginaActual()).BindingContext);
            // Unchecking the incidence is enough; the filter takes effect when the user goes back
            // to the month.
            _app.EnPrincipal(() => filtro.Incidencias.Single(i => i.IncidenciaName == "Vacaciones").Checked = false);
            Volver();

            // The 28th, 29th and 30th as the wait saw them, in one look once the 28th is filtered.
            string[] eventos = null;
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual() is AgendaPage && (eventos = new[] { 28, 29, 30 }.Select(d => Eventos(agenda.MonthModel, d)).ToArray())[0] == ""));
            Assert.Equal(new[] { "", "Consulta médica", "" }, eventos);
        }
    }
}
