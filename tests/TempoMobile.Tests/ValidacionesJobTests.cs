/*
 * Runs the app end to end against the test server. Each test first creates what it needs through
 * the server's HTTP API. It then logs into the app as a requester or validator, opens a menu
 * option and acts on that page's view model or controls on the UI thread. Finally it checks the
 * result both in the app and by reading the server's state back through the API. Lists, details
 * and photos load asynchronously, so every check polls with AppFixture.Esperar. Dialog answers are
 * queued on UserDialogsDriver before the command that shows the dialog, and each test ends by
 * calling Salir.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Acr.UserDialogs;
using TempoMobile.Controls;
using TempoMobile.Core.Enumerations;
using TempoMobile.Models.Anotaciones;
using TempoMobile.ViewModels;
using TempoMobile.ViewModels.Anotaciones;
using Xamarin.Forms;
using Xunit;

namespace TempoMobile.Tests
{
    // Jorge's requests under the tabs of My validations (delete a pending one), ana's variables, and luis
    // approving and denying them on the validation list (one, two at once, a cancelled comment) with the menu's badge.
    [Collection(nameof(StartTests))]
    public class ValidacionesJobTests
    {
        /// <summary>
        /// Annotation type number that Solicitar posts and EnServidor queries. On the app side, the
        /// same requests are matched as eTipoAnotacion.Incidencia, which is the default type in
        /// Esperar.
        /// </summary>
        private const int Incidencia = 7;
        private readonly AppFixture _app;

        public ValidacionesJobTests(AppFixture app) => _app = app;

        // jorge pide un día de asuntos propios por la API del servidor (cada prueba en su propio día).
        private async Task<int> Solicitar(DateTime dia)
        {
            // Posts as the requester. The reply carries the created annotation, and its id is read
            // from Annotations[0].Anotacion.Id. ConceptoId 11 comes back in the detail test named
            // "Asuntos propios".
            var respuesta = await _app.Servidor.EnviarAsync(HttpMethod.Post, "api/anotaciones/4", "jorge", "jorge1234",
                new { OrigenAnotacion = 3, TipoAnotacion = Incidencia, ConceptoId = 11, FechaInicio = dia, Comentario = "Prueba validaciones" });
            return (int)JsonNode.Parse(await respuesta.Content.ReadAsStringAsync())["Annotations"][0]["Anotacion"]["Id"];
        }

        /// <summary>
        /// Returns the Annotation node as the server now holds it. Tests read its Estado and the
        /// first Historico comment to see what the app actually sent.
        /// </summary>
        private async Task<JsonNode> EnServidor(int id) =>
            (await _app.Servidor.LeerAsync($"api/anotaciones/4?anotacionId={id}&tipoAnotacion={Incidencia}", "jorge", "jorge1234"))["Annotation"];

        // Entra como el usuario y abre la opción del menú; devuelve el view model de la página que abre.
        private T Abrir<T>(string usuario, eMenuTM opcion) where T : class
        {
            // Each call starts again from the login page. Entrar returning false fails the test
            // here, before any navigation.
            Assert.True(_app.Entrar(_app.ArrancarEnLogin(), usuario, usuario + "1234"));
            // Espera a que la página de inicio acabe de cargar (sus recursos y los marcajes del día) antes de ir al menú.
            Assert.True(AppFixture.Esperar(() => !(AppFixture.PaginaActual().BindingContext is ViewModels.Marcajes.MarcajesPageVM m) || m.SinMarcajes || m.ListParesMarcajes != null));
            // The menu view model is reached through its static instance. Setting
            // MenuOptionSelected is what a tap on the menu entry does.
            var menu = MenuPageVM.MenuPageVMInstance;
            // First throws if the logged-in user's menu lacks the option, which fails the test
            // early.
            _app.EnPrincipal(() => menu.MenuOptionSelected = menu.MenuVerticalOptions.First(m => m.MenuTargetType == opcion));
            // Navigation is asynchronous. The wait ends only when the current page's binding
            // context has the expected view model type, so the cast below cannot fail.
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is T));
            return AppFixture.Leer(() => (T)AppFixture.PaginaActual().BindingContext);
        }

        /// <summary>
        /// Polls until the list holds a cell with this id and type, then returns it. The type is
        /// part of the key because the pending list mixes incidences, hourly incidences and
        /// punches. lista is re-evaluated on every poll, so a replaced collection is still seen.
        /// </summary>
        private static ValidationCellModel Esperar(Func<IEnumerable<ValidationCellModel>> lista, int id, WebClient.PCL.Enumerations.eTipoAnotacion tipo = WebClient.PCL.Enumerations.eTipoAnotacion.Incidencia)
        {
            ValidationCellModel celda = null;
            Assert.True(AppFixture.Esperar(() => (celda = lista().FirstOrDefault(c => c.Id == id && c.Type == tipo)) != null));
            return celda;
        }

        /// <summary>
        /// Tab numbers as the tests use them: 1 shows AnnotationsPendientes, 2
        /// AnnotationsAprobadas, 4 AnnotationsEliminadas.
        /// </summary>
        private void Pestaña<T>(BaseValidationsPageVM<T> vm, int pestaña) where T : class, WebClient.PCL.Models.IValidationsResponse
        {
            // La máscara de carga (p. ej. la página siguiente que la lista pide tras un borrado) tapa las pestañas: el usuario espera a que se quite.
            Assert.True(AppFixture.Esperar(() => UserDialogsDriver.LoadingsShowing == 0));
            // Switching tabs makes the view model reload that tab's list.
            _app.EnPrincipal(() => vm.CurrentPageChangedCommand.Execute(pestaña));
            // UpdatingList going false means the reload has finished, so the caller can search the
            // new list at once.
            Assert.True(AppFixture.Esperar(() => !vm.UpdatingList));
        }

        // El usuario toca la fila de la celda en la lista de la pestaña que la muestra.
        private void Tocar(ValidationCellModel celda)
        {
            // Each tab page's Grid holds a BaseValidationsListView as its first child. The
            // ListView that contains this exact cell instance is the one to select in. Single
            // fails if the cell is in no list or in more than one.
            var lista = AppFixture.Leer(() => ((TabbedPage)AppFixture.PaginaActual()).Children.Select(p => ((Grid)((ContentPage)p).Content).Children[0]).OfType<BaseValidationsListView>()
                .SelectMany(v => v.Children).OfType<ListView>().Single(l => l.ItemsSource.Cast<object>().Contains(celda)));
            // Setting SelectedItem is what a row tap does. The page reacts by opening the detail.
            _app.EnPrincipal(() => lista.SelectedItem = celda);
        }

        [Fact]
        public async Task MisValidaciones_TocarSuFilaAbreElDetalleDeLaSolicitud()
        {
            var id = await Solicitar(new DateTime(2027, 4, 5));
            var vm = Abrir<MyValidationsPageVM>("jorge", eMenuTM.ConsultaValidaciones);
            Tocar(Esperar(() => vm.AnnotationsPendientes, id));
            // The detail page appears before its data. A non-null Detalle marks the end of the
            // load.
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual() is Views.Anotaciones.AnnotationDetailPage p && p.BindingContext is MyValidationsDetailPageVM d && d.Detalle != null));
            var detalle = AppFixture.Leer(() => (MyValidationsDetailPageVM)AppFixture.PaginaActual().BindingContext);
            // All three values are read on the UI thread in one tuple and compared against what
            // Solicitar posted.
            Assert.Equal((id, "Prueba validaciones", "Asuntos propios"), AppFixture.Leer(() => (detalle.Detalle.Id, detalle.Detalle.Comentario, detalle.Detalle.ConceptoNombre)));
            _app.Salir();
        }

        [Fact]
        public async Task Validacion_TocarUnaPendienteAbreSuDetalleConLaFotoYSeApruebaDesdeAhi()
        {
            var id = await Solicitar(new DateTime(2027, 4, 12));
            var vm = Abrir<ValidationsPageVM>("luis", eMenuTM.Validacion);
            Tocar(Esperar(() => vm.AnnotationsPendientes, id));
            // El detalle acaba de cargar cuando se quita su máscara de carga.
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual() is Views.Anotaciones.ValidationDetailPage p && p.BindingContext is ValidationsDetailPageVM d && d.Detalle?.Id == id && UserDialogsDriver.LoadingsShowing == 0));
            var detalle = AppFixture.Leer(() => (ValidationsDetailPageVM)AppFixture.PaginaActual().BindingContext);
            // A validator opening a pending request gets the approve and deny options.
            Assert.True(AppFixture.Leer(() => detalle.ShowValidationOptions));
            // The requester's photo is fetched straight from the server, to compare byte for byte
            // with what the detail shows.
            var foto = await (await _app.Servidor.EnviarAsync(HttpMethod.Get, "api/equipo/2/imagen/4", "luis", "luis1234")).Content.ReadAsByteArrayAsync();
            // La foto llega después del detalle: hasta entonces se ve el icono por defecto (sin bytes).
            byte[] datos = null;
            // Bytes returns an empty array while the default icon is shown, so the poll ends only
            // once the real photo is bound.
            Assert.True(AppFixture.Esperar(() => (datos = Bytes(detalle.Image)).Length > 0));
            Assert.Equal(foto, datos);

            // The approval command shows a comment prompt and consumes this queued answer. The
            // answer must therefore be queued before the command runs.
            UserDialogsDriver.Prompts.Enqueue(new PromptResult(true, "Aprobada en el detalle"));
            _app.EnPrincipal(() => detalle.ApprovalCommand.Execute(null));
            // After approving, the app goes back to the validation list, which keeps the same view
            // model instance.
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext == vm));
            var anotacion = await EnServidor(id);
            // After an approval the server reports state 2, and the prompt's text becomes the
            // first history comment.
            Assert.Equal(2, (int)anotacion["Estado"]);
            Assert.Equal("Aprobada en el detalle", (string)anotacion["Historico"][0]["Comentario"]);
            _app.Salir();
        }

        [Fact]
        public async Task UnMarcajeSolicitadoSeAbreTocandoSuFilaYElValidadorLoAbreConUnaPulsacionLarga()
        {
            var fecha = new DateTime(2027, 4, 19, 9, 0, 0);
            // The punch request's id is not read from the reply. It is found in the list by type
            // Movimiento and its exact date and time instead.
            Assert.True((await _app.Servidor.EnviarAsync(HttpMethod.Post, "api/marcajes", "jorge", "jorge1234", new { UID = 4, SentidoId = 2, Fecha = fecha, Comentario = "Olvidé marcar" })).IsSuccessStatusCode);
            var mias = Abrir<MyValidationsPageVM>("jorge", eMenuTM.ConsultaValidaciones);
            ValidationCellModel celda = null;
            Assert.True(AppFixture.Esperar(() => (celda = mias.AnnotationsPendientes.FirstOrDefault(c => c.Type == WebClient.PCL.Enumerations.eTipoAnotacion.Movimiento && c.InitialDate == fecha)) != null));
            Tocar(celda);
            // The requester's row opens the read-only punch view model, identified here by the
            // comment that was sent.
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is ViewModels.Marcajes.MarcajesEdicionConsultaValidacionesViewModel m && m.Comentario == "Olvidé marcar"));
            _app.Salir();

            var vm = Abrir<ValidationsPageVM>("luis", eMenuTM.Validacion);
            // The id and type taken from the requester's list find the same request in the
            // validator's list.
            var pendiente = Esperar(() => vm.AnnotationsPendientes, celda.Id, celda.Type);
            // Runs the cell's own SelectedItemCommand instead of selecting the row.
            _app.EnPrincipal(() => pendiente.SelectedItemCommand.Execute(null));
            // The validator gets a different view model from the requester, and it offers
            // validation options.
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is ViewModels.Marcajes.MarcajesEdicionValidacionViewModel m && m.Comentario == "Olvidé marcar" && m.ShowValidationOptions));
            _app.Salir();
        }

        // Lo que la página muestra: sus vistas visibles, dentro de las visibles.
        private static IEnumerable<View> Visibles(View vista) => !vista.IsVisible ? Enumerable.Empty<View>()
            : new[] { vista }.Concat(vista is Layout<View> layout ? layout.Children.SelectMany(Visibles) : Enumerable.Empty<View>());

        // Los bytes que muestra una imagen (ninguno si su recurso no existe).
        private static byte[] Bytes(ImageSource imagen)
        {
            // Reads the stream synchronously. A null stream, meaning no resource, leaves the
            // buffer empty, and the empty array is what callers treat as "not loaded yet". Any
            // ImageSource other than StreamImageSource makes the cast throw.
            var datos = new System.IO.MemoryStream();
            ((StreamImageSource)imagen).Stream(default).Result?.CopyTo(datos);
            return datos.ToArray();
        }

        // El marcaje solicitado, abierto desde su fila, muestra su hora, sentido, fecha y solicitante, y su botón Aprobar lo aprueba.
        [Fact]
        public async Task Validacion_UnMarcajeSolicitadoMuestraQuiénYQuéPideYSeApruebaConSuBotón()
        {
            var fecha = new DateTime(2027, 4, 26, 8, 45, 0);
            Assert.True((await _app.Servidor.EnviarAsync(HttpMethod.Post, "api/marcajes", "jorge", "jorge1234", new { UID = 4, SentidoId = 2, Fecha = fecha, Comentario = "Se me olvidó fichar al llegar" })).IsSuccessStatusCode);
            var vm = Abrir<ValidationsPageVM>("luis", eMenuTM.Validacion);
            ValidationCellModel celda = null;
            Assert.True(AppFixture.Esperar(() => (celda = vm.AnnotationsPendientes.FirstOrDefault(c => c.Type == WebClient.PCL.Enumerations.eTipoAnotacion.Movimiento && c.InitialDate == fecha)) != null));
            Tocar(celda);
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual() is Views.Anotaciones.ValidationDetailPage p && p.BindingContext is ViewModels.Marcajes.MarcajesEdicionValidacionViewModel m && !m.IsBusy && m.Marcaje != null));
            // The visible tree is collected once, on the UI thread. Labels, the photo and the
            // button are then searched only among what the user sees.
            var vistas = AppFixture.Leer(() => Visibles(((ContentPage)AppFixture.PaginaActual()).Content).ToList());
            var textos = AppFixture.Leer(() => vistas.OfType<Label>().Select(l => l.Text).ToList());
            Assert.Contains("08:45", textos);
            // One label combines direction, time and the weekday with its date. That is the
            // punch's summary line.
            Assert.Contains("Entrada 08:45 lunes 26/4/2027", textos);
            Assert.Contains("Jorge Pérez Díaz", textos);
            var foto = await (await _app.Servidor.EnviarAsync(HttpMethod.Get, "api/equipo/2/imagen/4", "luis", "luis1234")).Content.ReadAsByteArrayAsync();
            // Single also checks that exactly one visible circle image is on the page.
            var circulo = vistas.OfType<ImageCircle.Forms.Plugin.Abstractions.CircleImage>().Single();
            // The photo arrives after the punch data, so the comparison is polled.
            Assert.True(AppFixture.Esperar(() => Bytes(circulo.Source).SequenceEqual(foto)));

            // The button is found through the app's shared text constant, so the test follows any
            // change of wording.
            var aprobar = AppFixture.Leer(() => vistas.OfType<Button>().Single(b => b.Text == Core.TMSettings.Textos.APROBAR));
            // The loading mask covers the page. Tapping before it goes away would not match what a
            // user can do.
            Assert.True(AppFixture.Esperar(() => UserDialogsDriver.LoadingsShowing == 0));
            UserDialogsDriver.Prompts.Enqueue(new PromptResult(true, "Visto"));
            // SendClicked raises Clicked as a real tap would, which runs the button's handler and
            // its prompt.
            _app.EnPrincipal(() => aprobar.SendClicked());
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext == vm && !vm.AnnotationsPendientes.Contains(celda)));
            // Punches are read through their own endpoint by the id from the cell. Their JSON uses
            // lowercase names (estado, historico), unlike annotations.
            var marcaje = await _app.Servidor.LeerAsync($"api/marcajes/2?idEtempo={celda.Id}", "luis", "luis1234");
            Assert.Equal(2, (int)marcaje["estado"]);
            Assert.Equal("Visto", (string)marcaje["historico"][0]["comentario"]);
            _app.Salir();
        }

        [Fact]
        public async Task MisValidaciones_MuestranCadaSolicitudEnSuPestañaYPasaAAprobadaCuandoElValidadorLaAprueba()
        {
            var id = await Solicitar(new DateTime(2027, 3, 1));
            var vm = Abrir<MyValidationsPageVM>("jorge", eMenuTM.ConsultaValidaciones);
            var celda = Esperar(() => vm.AnnotationsPendientes, id);
            // A freshly created request is flagged as pending validation in the requester's list.
            Assert.True(AppFixture.Leer(() => celda.PendienteValidar));

            // Approves over the API, outside the app, so the app learns of it only when a tab
            // reloads its list.
            var aprobada = await _app.Servidor.EnviarAsync(HttpMethod.Post, "api/validacion/2/validar", "luis", "luis1234", new { Id = id, TipoAnotacion = Incidencia, TipoValidacion = 1, Comentario = "Vale" });
            Assert.True(aprobada.IsSuccessStatusCode);
            // Opening the approved tab makes it reload, and the request appears there.
            Pestaña(vm, 2);
            Esperar(() => vm.AnnotationsAprobadas, id);
            Pestaña(vm, 1);
            // Pending is reloaded on the way back, and the request is no longer listed. The check
            // runs on the UI thread, where the collection is updated.
            _app.EnPrincipal(() => Assert.DoesNotContain(vm.AnnotationsPendientes, c => c.Id == id && c.Type == WebClient.PCL.Enumerations.eTipoAnotacion.Incidencia));
            _app.Salir();
        }

        [Fact]
        public async Task MisValidaciones_UnaPendienteSeBorraYQuedaEliminadaEnElServidor()
        {
            var id = await Solicitar(new DateTime(2027, 3, 8));
            var vm = Abrir<MyValidationsPageVM>("jorge", eMenuTM.ConsultaValidaciones);
            var celda = Esperar(() => vm.AnnotationsPendientes, id);
            // The delete option is offered for the requester's own pending request.
            Assert.True(AppFixture.Leer(() => celda.CanDelete));

            // Answers the delete confirmation with yes before the command asks.
            UserDialogsDriver.Confirms.Enqueue(true);
            _app.EnPrincipal(() => celda.DeleteCommand.Execute(null));

            Assert.True(AppFixture.Esperar(() => !vm.AnnotationsPendientes.Contains(celda)));
            // After the delete the server keeps the annotation, now in state 4.
            Assert.Equal(4, (int)(await EnServidor(id))["Estado"]);
            Pestaña(vm, 4);
            Esperar(() => vm.AnnotationsEliminadas, id);
            _app.Salir();
        }

        [Fact]
        public void MisVariables_MuestranLasDelServidorConSusValoresFormateados()
        {
            Abrir<MisVariablesPageVM>("ana", eMenuTM.ConsultaVariablesPersona);
            // grid is the page's x:Name for its BindableGrid. Its children are added once the
            // variables arrive, hence the wait for two.
            var grid = AppFixture.Leer(() => AppFixture.PaginaActual().FindByName<FenveRix.Controls.BindableGrid>("grid"));
            Assert.True(AppFixture.Esperar(() => grid.Children.Count == 2));
            // Reads the text of a label inside a variable view, found by its x:Name.
            Func<SMVariableView, string, string> texto = (vista, etiqueta) => vista.FindByName<Label>(etiqueta).Text;
            _app.EnPrincipal(() =>
            {
                var vistas = grid.Children.OfType<SMVariableView>().ToList();
                // Titles and formatted values are compared in the order the grid shows them, so
                // order matters as well as content.
                Assert.Equal(new[] { "Saldo horario", "Vacaciones" }, vistas.Select(v => texto(v, "titleLabel")));
                Assert.Equal(new[] { "02:30", "12" }, vistas.Select(v => texto(v, "labelValue")));
                // The total label is checked only on the second variable.
                Assert.Equal("23", texto(vistas[1], "labelTotalValue"));
            });
            _app.Salir();
        }

        [Fact]
        public async Task Validacion_ConElComentarioCanceladoNoSeEnvia_YAprobadaSaleDePendientesYBajaElContador()
        {
            var id = await Solicitar(new DateTime(2027, 3, 15));
            var vm = Abrir<ValidationsPageVM>("luis", eMenuTM.Validacion);
            var celda = Esperar(() => vm.AnnotationsPendientes, id);
            // The menu entry for the validation option carries the pending-count badge.
            var badge = AppFixture.Leer(() => MenuPageVM.MenuPageVMInstance.MenuVerticalOptions.Single(m => m.MenuTargetType == eMenuTM.Validacion));
            // The expected count is read from the server rather than fixed, because other tests in
            // the collection add requests.
            var pendientes = (int)(await _app.Servidor.LeerAsync("api/validacion/2/validacionespendientes", "luis", "luis1234"))["pendingValidations"];
            Assert.True(AppFixture.Esperar(() => badge.ValueCounter == pendientes));

            // A cancelled prompt: not confirmed, no text.
            UserDialogsDriver.Prompts.Enqueue(new PromptResult(false, null));
            _app.EnPrincipal(() => celda.OnDenialCommand.Execute(null));
            // An empty queue shows that the denial command did show the prompt and consumed the
            // answer.
            Assert.Empty(AppFixture.Leer(() => UserDialogsDriver.Prompts.ToList()));
            // The request is still in state 1 on the server, so nothing was sent after the cancel.
            Assert.Equal(1, (int)(await EnServidor(id))["Estado"]);
            _app.EnPrincipal(() => Assert.Contains(celda, vm.AnnotationsPendientes));

            UserDialogsDriver.Prompts.Enqueue(new PromptResult(true, "De acuerdo"));
            _app.EnPrincipal(() => celda.OnApprovalCommand.Execute(null));
            Assert.True(AppFixture.Esperar(() => !vm.AnnotationsPendientes.Contains(celda)));
            var anotacion = await EnServidor(id);
            Assert.Equal(2, (int)anotacion["Estado"]);
            Assert.Equal("De acuerdo", (string)anotacion["Historico"][0]["Comentario"]);
            // Approving one pending request lowers the badge by exactly one from the count read
            // earlier.
            Assert.True(AppFixture.Esperar(() => badge.ValueCounter == pendientes - 1));
            _app.Salir();
        }

        [Fact]
        public void Validacion_LaFilaDeUnaSolicitudPorHorasMuestraSuFechaYSusHoras()
        {
            var vm = Abrir<ValidationsPageVM>("luis", eMenuTM.Validacion);
            // jorge's seeded request: "Consulta médica" on 15/12/2026 from 09:00 to 11:00, pending.
            var celda = Esperar(() => vm.AnnotationsPendientes, 1, WebClient.PCL.Enumerations.eTipoAnotacion.IncidenciaPorHoras);
            Label fecha = null;
            // TemplatedItems are the cells the ListView created. The one bound to this request
            // holds the date label, found by its x:Name. SingleOrDefault yields null until that
            // row exists, so the wait repeats.
            Assert.True(AppFixture.Esperar(() => (fecha = ((TabbedPage)AppFixture.PaginaActual()).Children.Select(p => ((Grid)((ContentPage)p).Content).Children[0])
                .OfType<BaseValidationsListView>().SelectMany(v => v.Children).OfType<ListView>().SelectMany(l => l.TemplatedItems)
                .SingleOrDefault(c => c.BindingContext == celda)?.FindByName<Label>("fechaAnnotationlabel")) != null));
            // An hourly request's row shows its date followed by the start and end times.
            Assert.Equal("15/12/2026, de 09:00 a 11:00", AppFixture.Leer(() => fecha.Text));
            _app.Salir();
        }

        [Fact]
        public async Task Validacion_DosSeleccionadasSeDeneganALaVezConUnComentario()
        {
            // Two requests on different days, created one after the other.
            var ids = new[] { await Solicitar(new DateTime(2027, 3, 22)), await Solicitar(new DateTime(2027, 3, 29)) };
            var vm = Abrir<ValidationsPageVM>("luis", eMenuTM.Validacion);
            // Each id is awaited separately, so both cells are in the pending list before mass
            // mode starts.
            var celdas = ids.Select(id => Esperar(() => vm.AnnotationsPendientes, id)).ToList();

            // Mass mode has to be on first. It shows the per-cell selection controls asserted
            // next.
            _app.EnPrincipal(() => vm.ChangeMasivoCommand.Execute(null));
            _app.EnPrincipal(() => Assert.All(celdas, c => Assert.True(c.MassiveModeVisible)));
            // Adds each cell to the set that the page-level commands act on.
            celdas.ForEach(c => _app.EnPrincipal(() => c.AnotToMassiveValidationCommand.Execute(null)));
            UserDialogsDriver.Prompts.Enqueue(new PromptResult(true, "Sin cobertura"));
            // Only one prompt answer is queued for both selected cells.
            _app.EnPrincipal(() => vm.DenialCommand.Execute(null));

            Assert.True(AppFixture.Esperar(() => !vm.AnnotationsPendientes.Intersect(celdas).Any()));
            foreach (var id in ids)
            {
                var anotacion = await EnServidor(id);
                // After a denial the server reports state 3. Both requests carry the same comment.
                Assert.Equal(3, (int)anotacion["Estado"]);
                Assert.Equal("Sin cobertura", (string)anotacion["Historico"][0]["Comentario"]);
            }
            _app.Salir();
        }
    }
}
