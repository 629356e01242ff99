/*
 * Checks the muster roll: the list of meeting points, the present people at one point, confirming
 * and un-confirming them, and one person's contact. Each test logs in, opens the meeting points
 * from the menu and then the point with id 3, waiting on the main thread until lists and loading
 * dialogs settle. Results are compared with the point's pending count shown in the app and with
 * the confirmed list the server returns.
 */
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using TempoMobile.Core.Enumerations;
using TempoMobile.Models;
using TempoMobile.ViewModels.PersonasPresentes;
using Xamarin.Essentials;
using Xunit;

namespace TempoMobile.Tests
{
    // The muster roll. Seed: meeting point 3 "Comedor" holds two present visitors, Irene Blanco (1003) and Tomás Cano (1004),
    // whose contact is Sara Ortega (600000100). luis may un-confirm everybody.
    [Collection(nameof(StartTests))]
    public class PersonasPresentesJobTests
    {
        private readonly AppFixture _app;

        public PersonasPresentesJobTests(AppFixture app) => _app = app;

        private PuntosReunionPageVM AbrirPuntos()
        {
            // Logs in with the given user and opens the present-people menu option through a
            // helper from the team tests.
            EquipoJobTests.EntrarYAbrir(_app, "luis", eMenuTM.PersonasPresentesTM);
            PuntosReunionPageVM puntos = null;
            // Waits until the points include id 3 and the un-confirm-all action is visible,
            // keeping the view model for the test.
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is PuntosReunionPageVM vm && (puntos = vm).PuntosDeReunion.Any(p => p.Id == "3") && vm.IsVisibleDesconfirmarTodos));
            return puntos;
        }

        /// <summary>
        /// Pending count of point 3, or null while that point isn't listed.
        /// </summary>
        private static int? PendientesDelComedor(PuntosReunionPageVM puntos) => puntos.PuntosDeReunion.FirstOrDefault(p => p.Id == "3")?.PendientesConfirmacion;

        // Taps the point; waits until its list and the page timer's first refresh (posted to the main thread) have loaded.
        private PersonasPresentesPageVM AbrirComedor(PuntosReunionPageVM puntos)
        {
            _app.EnPrincipal(() => puntos.SelectedPuntoDeReunion = puntos.PuntosDeReunion.Single(p => p.Id == "3"));
            PersonasPresentesPageVM personas = null;
            // The new page is ready when its present-people tab is active.
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is PersonasPresentesPageVM vm && (personas = vm).IsActivePresentPeople));
            Asentar(personas);
            return personas;
        }

        private void Asentar(PersonasPresentesPageVM personas)
        {
            // Each empty call waits behind whatever was queued on the main thread before it, so a
            // refresh posted there earlier has run before the wait below checks the list.
            _app.EnPrincipal(() => { });
            _app.EnPrincipal(() => { });
            Assert.True(AppFixture.Esperar(() => !personas.UpdatingList && UserDialogsDriver.LoadingsShowing == 0));
        }

        private void Volver()
        {
            var pagina = AppFixture.PaginaActual();
            // Back navigation here doesn't wait for a sync change; it only waits for the current
            // page to change.
            _app.EnPrincipal(() => pagina.Navigation.PopAsync());
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual() != pagina));
        }

        /// <summary>
        /// Asks the server for point 3's people in confirmation state 1 and returns their ids.
        /// </summary>
        private async Task<int[]> Confirmados()
        {
            var lista = await _app.Servidor.EnviarAsync(System.Net.Http.HttpMethod.Post, "api/personaspresentes/2/puntosreunion/3", "luis", "luis1234", new { estadoConfirmacion = 1 });
            var json = System.Text.Json.Nodes.JsonNode.Parse(await lista.Content.ReadAsStringAsync());
            return json["personas"].AsArray().Select(p => (int)p["id"]).ToArray();
        }

        [Fact]
        public async Task ConfirmarYDevolverAPendiente_MueveLaPersonaDePestanaYCambiaLosPendientesDelPunto()
        {
            var puntos = AbrirPuntos();
            // The seed's two present people are both pending at first.
            Assert.Equal(2, AppFixture.Leer(() => PendientesDelComedor(puntos)));
            var personas = AbrirComedor(puntos);
            var irene = AppFixture.Leer(() => personas.PresentPeople.Single(p => p.Id == 1003));

            _app.EnPrincipal(() => irene.ConfirmCommand.Execute(null));
            Assert.True(AppFixture.Esperar(() => personas.ConfirmedPeople.Contains(irene) && PendientesDelComedor(puntos) == 1));
            Assert.DoesNotContain(irene, AppFixture.Leer(() => personas.PresentPeople.ToArray()));
            // The server must now list exactly the one confirmed person.
            Assert.Equal(new[] { 1003 }, await Confirmados());

            // Index 1 switches to the confirmed tab.
            _app.EnPrincipal(() => personas.CurrentPageChangedCommand.Execute(1));
            Assert.True(AppFixture.Esperar(() => personas.IsActiveConfirmedPersons && !personas.UpdatingList));
            var confirmada = AppFixture.Leer(() => personas.ConfirmedPeople.Single());
            _app.EnPrincipal(() => confirmada.PendienteCommand.Execute(null));
            // Setting the person back to pending returns them to the present tab and brings the
            // count back to two.
            Assert.True(AppFixture.Esperar(() => personas.PresentPeople.Contains(confirmada) && PendientesDelComedor(puntos) == 2));
            Assert.Empty(AppFixture.Leer(() => personas.ConfirmedPeople.ToArray()));
            Assert.Empty(await Confirmados());
            Volver();
        }

        [Fact]
        public async Task DesconfirmarTodos_VaciaLaPestanaDeConfirmados()
        {
            var puntos = AbrirPuntos();
            var personas = AbrirComedor(puntos);
            _app.EnPrincipal(() => personas.PresentPeople.Single(p => p.Id == 1004).ConfirmCommand.Execute(null));
            Assert.True(AppFixture.Esperar(() => PendientesDelComedor(puntos) == 1));
            Volver();

            // The queued answer accepts the confirmation dialog that un-confirm-all shows.
            UserDialogsDriver.Confirms.Enqueue(true);
            _app.EnPrincipal(() => puntos.DesconfirmarTodosCommand.Execute(null));

            Assert.True(AppFixture.Esperar(() => PendientesDelComedor(puntos) == 2));
            Assert.Empty(await Confirmados());
            // Reopening the point shows that the server's state, not just the old page, has no
            // confirmed people.
            personas = AbrirComedor(puntos);
            _app.EnPrincipal(() => personas.CurrentPageChangedCommand.Execute(1));
            Assert.True(AppFixture.Esperar(() => personas.IsActiveConfirmedPersons && !personas.UpdatingList));
            Assert.Empty(AppFixture.Leer(() => personas.ConfirmedPeople.ToArray()));
            Volver();
        }

        [Fact]
        public void PersonaPresente_MuestraSuContactoYLoLlama()
        {
            var personas = AbrirComedor(AbrirPuntos());
            _app.EnPrincipal(() => personas.SelectedItem = personas.PresentPeople.Single(p => p.Id == 1003));
            PersonaPresentePageVM persona = null;
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is PersonaPresentePageVM vm && (persona = vm).Options != null));

            // Flattens the option groups and expects exactly one contact cell.
            var contacto = AppFixture.Leer(() => persona.Options.Groups.SelectMany(g => g).Select(i => i.Item).OfType<SMPersonaContactoCellModel>().Single());
            Assert.Equal(("Sara Ortega Vega", "600000100"), AppFixture.Leer(() => (contacto.NombreCompleto, contacto.Telefono)));
            EssentialsDriver.LaunchedUris.Clear();
            _app.EnPrincipal(() => persona.MakeCallCommand.Execute(contacto));
            // Calling the contact must launch a tel: URI with the contact's number.
            Assert.True(AppFixture.Esperar(() => EssentialsDriver.LaunchedUris.Contains("tel:600000100")));
            // Two backs: from the person page to the list, then to the meeting points.
            Volver();
            Volver();
        }
    }
}
