using System;
using System.Linq;
using System.Text.Json.Nodes;
using FenveRix.Behaviors;
using FenveRix.Controls;
using TempoMobile.Core.Enumerations;
using TempoMobile.Models;
using TempoMobile.ViewModels;
using TempoMobile.ViewModels.EquipoBloc;
using TempoMobile.ViewModels.Marcajes;
using TempoMobile.Views.Common;
using Xamarin.Forms;
using Xamarin.Essentials;
using Xunit;
using Persona = TempoMobile.Models.Equipo.Persona;

namespace TempoMobile.Tests
{
    /// <summary>The seed, with Nuria Herrera's last clock-in in Madrid: west of Greenwich, its longitude is negative.</summary>
    public class ServidorConUltimoMarcajeEnMadrid : TempoServerFixture
    {
        /// <summary>
        /// The seed is edited before the server starts. Single throws unless the seed holds exactly
        /// one clock-in with uid 140.
        /// </summary>
        public ServidorConUltimoMarcajeEnMadrid() : base(datos =>
        {
            var coordenadas = datos["marcajes"].AsArray().Single(m => (int)m["uid"] == 140)["coordenadas"];
            coordenadas["latitud"] = 40.4168;
            coordenadas["longitud"] = -3.7038;
        })
        {
        }
    }

    // The team (EquipoPage), the bloc (BlocTabbedPage) and a person's detail (PersonPage).
    // Seed: luis's team is ana, marta, jorge, Sara Ortega and Nuria Herrera (present: their last clock-in is an entry; Nuria's is geolocated,
    // and she has a status comment) and 37 "Equipo NN" (never clocked in): 42 people, two more than a page.
    [Collection(nameof(StartTests))]
    public class EquipoJobTests : IClassFixture<ServidorConUltimoMarcajeEnMadrid>
    {
        private readonly AppFixture _app;
        private readonly ServidorConUltimoMarcajeEnMadrid _madrid;

        public EquipoJobTests(AppFixture app, ServidorConUltimoMarcajeEnMadrid madrid) => (_app, _madrid) = (app, madrid);

        // Logs in (on a fresh start, or on the login page given) and, once the start page (Marcajes) has loaded (its loading dialog
        // keeps the menu shut), taps the menu item.
        internal static void EntrarYAbrir(AppFixture app, string usuario, eMenuTM opcion, LoginPageVM login = null)
        {
            // Every seeded password is the user name followed by "1234".
            Assert.True(app.Entrar(login ?? app.ArrancarEnLogin(), usuario, usuario + "1234"));
            // The start page has loaded once it shows either "no clock-ins" or its list.
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is MarcajesPageVM m && (m.SinMarcajes || m.ListParesMarcajes != null)));
            var menu = MenuPageVM.MenuPageVMInstance;
            app.EnPrincipal(() => menu.MenuOptionSelected = menu.MenuVerticalOptions.First(m => m.MenuTargetType == opcion));
        }

        // The page's first tab (all) is loaded, with the pages its rows ask for.
        private T Abrir<T>(string usuario, eMenuTM opcion, LoginPageVM login = null) where T : BaseEquipoPageVM<Persona>
        {
            EntrarYAbrir(_app, usuario, opcion, login);
            T equipo = null;
            // The lambda keeps the view model it finds, so the caller gets the instance that
            // passed the check.
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is T vm && (equipo = vm).IsActiveAllPersons && !vm.UpdatingList));
            Asentar(equipo);
            return equipo;
        }

        private void Pestana(BaseEquipoPageVM<Persona> vm, int pestana)
        {
            _app.EnPrincipal(() => vm.CurrentPageChangedCommand.Execute(pestana));
            // Tab 1 is the present people; any other value here waits for the absent tab.
            Assert.True(AppFixture.Esperar(() => (pestana == 1 ? vm.IsActivePresentPersons : vm.IsActiveAbsentPersons) && !vm.UpdatingList));
            Asentar(vm);
        }

        // The list shows its rows on the main thread's next pass and the last one asks for the next page (PagedListView), under the
        // loading mask, which keeps the user's taps off the tabs (a tab's load while another runs shares its page counter): the user
        // taps once the rows shown so far ask for no more.
        private static void Asentar(BaseEquipoPageVM<Persona> vm)
        {
            // The page is idle only when no list update runs and no loading dialog is up.
            Func<bool> quieta = () => !vm.UpdatingList && Acr.UserDialogs.UserDialogsDriver.LoadingsShowing == 0;
            do
            {
                // Idle can be seen between two page loads, so the state is read once more. If a
                // new load started, the loop waits again.
                Assert.True(AppFixture.Esperar(quieta));
            }
            while (!AppFixture.Leer(quieta));
        }

        // From the present tab, luis opens Nuria Herrera and taps her last clock-in (geolocated): the map shows it.
        private ExtendedMap UltimoMarcajeDeNuriaEnElMapa(EquipoPageVM equipo, out PersonPageVM persona)
        {
            Pestana(equipo, 1);
            // Single throws if the surname is missing or appears twice.
            _app.EnPrincipal(() => equipo.SelectedItem = equipo.PresentPersons.Single(p => p.Apellidos == "Herrera Campos"));
            PersonPageVM detalle = null;
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is PersonPageVM vm && (detalle = vm).Options != null));
            persona = detalle;
            // The detail has exactly one last-clock-in cell.
            var ultimo = AppFixture.Leer(() => detalle.Options.Groups.SelectMany(g => g).Select(i => i.Item).OfType<SMUltimoMarcajeCellPersonaModel>().Single());
            _app.EnPrincipal(() => ultimo.ClickCommand.Execute(null));
            var mapa = MarcajesJobTests.MapaMostrado();
            // The pin is added after the map page shows, so the test waits for it.
            Assert.True(AppFixture.Esperar(() => mapa.Pins.Any()));
            return mapa;
        }

        private static string[] Apellidos(System.Collections.Generic.IEnumerable<Persona> personas) => personas.Select(p => p.Apellidos).ToArray();

        [Fact]
        public void Equipo_CadaPersonaEnLaPestanaDeSuPresenciaConSuFoto()
        {
            var equipo = Abrir<EquipoPageVM>("luis", eMenuTM.EquipoTM);

            Pestana(equipo, 1);
            var presentes = AppFixture.Leer(() => Apellidos(equipo.PresentPersons));
            Assert.Contains("Ortega Vega", presentes);
            // People who never clocked in are all named "Equipo NN". None of them may be present.
            Assert.DoesNotContain(presentes, a => a.StartsWith("Equipo"));
            var sara = AppFixture.Leer(() => equipo.PresentPersons.Single(p => p.Apellidos == "Ortega Vega"));
            // The photo arrives after the row. A null stream makes the comparison false, so the
            // wait goes on.
            Assert.True(AppFixture.Esperar(() => sara.Stream?.Length > 0));

            Pestana(equipo, 2);
            var ausentes = AppFixture.Leer(() => Apellidos(equipo.AbsentPersons));
            Assert.Contains("Equipo 01", ausentes);
            Assert.DoesNotContain("Ortega Vega", ausentes);
        }

        [Fact]
        public void Equipo_CargaLaSiguientePaginaYLaBusquedaLoEstrecha()
        {
            var equipo = Abrir<EquipoPageVM>("luis", eMenuTM.EquipoTM);
            // The stand-in's list shows every row of the first page (40): its last row appearing loads the next one, as scrolling to the end does.
            Persona[] todas = null;
            // More than 40 rows means the second page has loaded.
            Assert.True(AppFixture.Esperar(() => (todas = equipo.AllPersons.ToArray()).Length > 40 && !equipo.UpdatingList));
            Assert.Contains("Sánchez Gil", Apellidos(todas));
            // No Id repeats, so the second page added no row twice.
            Assert.Equal(todas.Length, todas.Select(p => p.Id).Distinct().Count());

            _app.EnPrincipal(() =>
            {
                equipo.SearchText = "Ortega";
                equipo.ServerSearchCommand.Execute("Ortega");
            });
            // The server search leaves a single row, out of the 42 people.
            Assert.True(AppFixture.Esperar(() => equipo.AllPersons.Count == 1 && !equipo.UpdatingList));
            Assert.Equal("Sara", AppFixture.Leer(() => equipo.AllPersons.Single().Nombre));
        }

        [Fact]
        public void Persona_MuestraSuUltimoMarcajeYLlamaYEscribeConSusDatos()
        {
            var equipo = Abrir<EquipoPageVM>("luis", eMenuTM.EquipoTM);
            Pestana(equipo, 1);
            _app.EnPrincipal(() => equipo.SelectedItem = equipo.PresentPersons.Single(p => p.Apellidos == "Ortega Vega"));
            PersonPageVM persona = null;
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is PersonPageVM vm && (persona = vm).Options != null));

            // The date is day/month/year and the time 24-hour, followed by the entry text.
            Assert.Equal("10/12/2026 07:05 " + Core.TMSettings.Textos.ENTRADA, AppFixture.Leer(() => persona.UltimoMarcajeString));
            var celdas = AppFixture.Leer(() => persona.Options.Groups.SelectMany(g => g).Select(i => i.Item).OfType<SMLinearTextCellModel>().ToList());
            // Both records are cleared so only this test's call and email are counted.
            EssentialsDriver.LaunchedUris.Clear();
            EssentialsDriver.Emails.Clear();
            _app.EnPrincipal(() =>
            {
                persona.MakeCallCommand.Execute(celdas.Single(c => c.SecondaryLabel == "600000100"));
                persona.SendEmailCommand.Execute(celdas.Single(c => c.SecondaryLabel == "sara@tempo.example"));
            });
            // The email is checked first because it arrives asynchronously. The call is then read
            // as a "tel:" URI.
            Assert.True(AppFixture.Esperar(() => EssentialsDriver.Emails.Any()));
            Assert.Equal(new[] { "tel:600000100" }, AppFixture.Leer(() => EssentialsDriver.LaunchedUris.ToArray()));
            Assert.Equal(new[] { "sara@tempo.example" }, AppFixture.Leer(() => EssentialsDriver.Emails.Single().To.ToArray()));
        }

        [Fact]
        public void Persona_AbreSuUltimoMarcajeEnElMapaYSuComentario()
        {
            var equipo = Abrir<EquipoPageVM>("luis", eMenuTM.EquipoTM);
            var mapa = UltimoMarcajeDeNuriaEnElMapa(equipo, out var persona);
            // These are Nuria's seeded coordinates, with the pin labelled as the last clock-in.
            Assert.Equal((41.9794, 2.8214, Core.TMSettings.Textos.ULTIMO_MARCAJE), AppFixture.Leer(() => mapa.Pins.Select(p => (p.Position.Latitude, p.Position.Longitude, p.Label)).Single()));
            // The visible region ends up centred exactly on the pin.
            Assert.True(AppFixture.Esperar(() => mapa.VisibleRegion.Center.Latitude == 41.9794 && mapa.VisibleRegion.Center.Longitude == 2.8214));
            _app.EnPrincipal(() => AppFixture.PaginaActual().Navigation.PopAsync());
            // Going back shows the same detail view model, not a new one.
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext == persona));

            _app.EnPrincipal(() => persona.ClickComentarioCommand.Execute(null));
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual() is ComentarioPage));
            var texto = AppFixture.Leer(() => ((StackLayout)((ComentarioPage)AppFixture.PaginaActual()).Content).Children.OfType<Label>().Single().Text);
            Assert.Equal("En la obra de Girona hasta el viernes", texto);
        }

        [Fact]
        public void Persona_UnUltimoMarcajeAlOesteDeGreenwichTambienSeAbreEnElMapa()
        {
            _app.ArrancarEnLogin();
            // The Madrid server is stored while on the login page. The restart then starts against
            // it.
            AppFixture.GuardarServidor(_madrid.BaseUrl);
            _app.Rearrancar();
            try
            {
                // The restart already shows the login page, so that page is passed in rather than
                // starting again.
                var equipo = Abrir<EquipoPageVM>("luis", eMenuTM.EquipoTM, (LoginPageVM)AppFixture.PaginaActual().BindingContext);
                var mapa = UltimoMarcajeDeNuriaEnElMapa(equipo, out _);
                // The negative longitude reaches the pin unchanged.
                Assert.Equal((40.4168, -3.7038), AppFixture.Leer(() => mapa.Pins.Select(p => (p.Position.Latitude, p.Position.Longitude)).Single()));
            }
            finally
            {
                // Logs out even when an assertion above fails.
                _app.Salir();
            }
        }

        [Fact]
        public void Bloc_MuestraAPersonasDeFueraDelEquipoPorPresencia()
        {
            // marta no es responsable de nadie: el bloc le muestra a toda la plantilla.
            var bloc = Abrir<BlocTabbedPageVM>("marta", eMenuTM.BlocTMTabbedPage);

            Pestana(bloc, 1);
            Assert.Contains("Ortega Vega", AppFixture.Leer(() => Apellidos(bloc.PresentPersons)));
            Pestana(bloc, 2);
            var ausentes = AppFixture.Leer(() => Apellidos(bloc.AbsentPersons));
            Assert.Contains("Equipo 01", ausentes);
            Assert.DoesNotContain("Ortega Vega", ausentes);
        }
    }
}
