/*
 * Tests the manual clock-in. It reuses MarcajesJobTests' helpers through the _usuario instance
 * built on the same fixture, so taps, picks and returns wait in the same way. AbrirMarcajeManual
 * logs in, opens the history and from there the manual page. It returns both view models, because
 * saving goes back to that history. The first test records a past date with a gallery document,
 * reads the stored entry from the server, and opens the document again to compare its bytes with
 * the file. The second test leaves the date empty and expects a refusal.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Media;
using TempoMobile.Models;
using TempoMobile.ViewModels;
using TempoMobile.ViewModels.Marcajes;
using Xunit;
using static TempoMobile.Core.TMSettings;

namespace TempoMobile.Tests
{
    // The manual clock-in (MarcajesManualPage) at a chosen date with its document, and the document read back (SelectorDocumentoPage).
    [Collection(nameof(StartTests))]
    public class MarcajesManualJobTests
    {
        private readonly AppFixture _app;
        /// <summary>
        /// Used only for its helper methods; it shares this class's fixture.
        /// </summary>
        private readonly MarcajesJobTests _usuario;

        public MarcajesManualJobTests(AppFixture app) => (_app, _usuario) = (app, new MarcajesJobTests(app));

        // luis (sin validador: su marcaje manual queda aprobado) abre el historial y, desde él, el marcaje manual.
        private (MarcajesHistorialViewModel, MarcajesManualVM) AbrirMarcajeManual()
        {
            var marcajes = _usuario.EntrarEnMarcajes("luis");
            _usuario.Tocar(() => marcajes.ShowHistoryListEntries.Execute(null));
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is MarcajesHistorialViewModel));
            var historial = AppFixture.Leer(() => (MarcajesHistorialViewModel)AppFixture.PaginaActual().BindingContext);
            _usuario.Tocar(() => historial.NavigateToMarcajeManualCommand.Execute(null));
            // Ready once Options exists, because Celda reads its first group.
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is MarcajesManualVM vm && vm.Options != null));
            return (historial, AppFixture.Leer(() => (MarcajesManualVM)AppFixture.PaginaActual().BindingContext));
        }

        /// <summary>
        /// The cell is cast to the requested type; the cast throws if the identifier belongs to
        /// another kind of cell.
        /// </summary>
        private static T Celda<T>(MarcajesManualVM manual, string identificador) => (T)manual.Options.Groups.First().First(i => i.Item.Identificador == identificador).Item;

        [Fact]
        public async Task MarcajeManual_SeGuardaConSuFechaYSuDocumento_SeListaEnSuDiaYSeVuelveALeerElDocumento()
        {
            var (historial, manual) = AbrirMarcajeManual();
            // A task is picked first, since this user must give one when clocking in.
            _usuario.Elegir<Core.Models.Tarea>(() => manual.NavigateToListTareasCommand.Execute(null), t => t.Nombre == "Soporte");
            _usuario.Tocar(() => manual.AttachDocumentoCommand.Execute(null));
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is SelectorDocumentoPageVM));
            var selector = AppFixture.Leer(() => (SelectorDocumentoPageVM)AppFixture.PaginaActual().BindingContext);
            // A unique temp file; the stored document name must equal its file name.
            var foto = Path.Combine(Path.GetTempPath(), $"parte-{Guid.NewGuid():N}.png");
            File.WriteAllBytes(foto, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
            UserDialogsDriver.ActionSheets.Enqueue(Textos.GALERIA);
            MediaDriver.HandPhoto(foto);
            _usuario.Tocar(() => selector.AttachDocumentCommand.Execute(null));
            Assert.True(AppFixture.Esperar(() => selector.ImageIsVisible));
            _usuario.Volver();
            // Twenty days back; the Single below expects this to be the only clock-in on that day.
            var dia = DateTime.Today.AddDays(-20);
            _usuario.Tocar(() =>
            {
                // Both cells are set in a single tap, after the loading mask has gone.
                Celda<SMNullableDatePickerCellModel>(manual, MarcajesManualVM.FECHA_IDENTIFICADOR).Date = dia;
                // 9:30 on that date, so the server should store dia plus 9.5 hours.
                Celda<SMNullableTimePickerCellModel>(manual, MarcajesManualVM.HORA_IDENTIFICADOR).Time = new TimeSpan(9, 30, 0);
            });

            _usuario.Marcar(manual.InCommand);

            // Vuelve al historial, que muestra ese día con el marcaje.
            Assert.True(AppFixture.Esperar(() => historial.ListGroupedMarcajes.Any(g => g.Fecha.Date == dia)));
            Assert.Empty(AppFixture.Leer(() => UserDialogsDriver.Alerts.ToList()));
            // Reads only that day; Single fails if any other clock-in is stored there.
            var guardado = (await _app.Servidor.LeerAsync($"api/marcajes/0?fechaInicio={dia:yyyy-MM-dd}&fechaFin={dia:yyyy-MM-dd}", "luis", "luis1234")).AsArray().Single();
            // For example, midnight of dia plus 9.5 hours gives 09:30 on the same day.
            Assert.Equal(dia.AddHours(9.5), (DateTime)guardado["fecha"]);
            Assert.Equal(Path.GetFileName(foto), (string)guardado["documento"]["nombreDocumento"]);

            // El documento guardado se vuelve a ver desde el marcaje del historial.
            var entrada = AppFixture.Leer(() => historial.ListGroupedMarcajes.First(g => g.Fecha.Date == dia).Single().Entrada);
            _usuario.Tocar(() => entrada.ClickCommand.Execute(null));
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is MarcajesEdicionViewModel));
            var edicion = AppFixture.Leer(() => (MarcajesEdicionViewModel)AppFixture.PaginaActual().BindingContext);
            // The document cell is the image cell that has an ImageSource. It is polled, because
            // Options may still be null or loading.
            Func<SMLinearTextCellAndImageModel> documento = () => edicion.Options?.Groups.SelectMany(g => g).Select(i => i.Item).OfType<SMLinearTextCellAndImageModel>().SingleOrDefault(c => c.ImageSource != null);
            Assert.True(AppFixture.Esperar(() => documento() != null));
            _usuario.Tocar(() => documento().ClickCommand.Execute(null));
            // The selector is ready once it holds the stored file.
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is SelectorDocumentoPageVM vm && vm.ImagenMediaFile != null));
            var leido = new MemoryStream();
            // The stream is copied on the main thread, where the view model is used.
            _app.EnPrincipal(() => ((SelectorDocumentoPageVM)AppFixture.PaginaActual().BindingContext).ImagenMediaFile.GetStream().CopyTo(leido));
            // Byte equality shows that the document came back unchanged.
            Assert.Equal(File.ReadAllBytes(foto), leido.ToArray());
        }

        [Fact]
        public async Task MarcajeManualSinFecha_SeRechazaConFechaIncorrecta()
        {
            var (_, manual) = AbrirMarcajeManual();
            var hoy = DateTime.Today.ToString("yyyy-MM-dd");
            // Today's count before the attempt, to show that the refused entry stored nothing.
            var antes = (await _app.Servidor.LeerAsync($"api/marcajes/0?fechaInicio={hoy}&fechaFin={hoy}", "luis", "luis1234")).AsArray().Count;
            // Only the hour is set; the date cell stays empty.
            _usuario.Tocar(() => Celda<SMNullableTimePickerCellModel>(manual, MarcajesManualVM.HORA_IDENTIFICADOR).Time = new TimeSpan(9, 30, 0));

            _usuario.Marcar(manual.InCommand);

            Assert.True(AppFixture.Esperar(() => UserDialogsDriver.Alerts.Any()));
            Assert.Equal(Textos.FECHA_INCORRECTA, AppFixture.Leer(() => UserDialogsDriver.Alerts.Single().Message));
            // The manual page is still current after the refusal.
            Assert.Same(manual, AppFixture.Leer(() => AppFixture.PaginaActual().BindingContext));
            Assert.Equal(antes, (await _app.Servidor.LeerAsync($"api/marcajes/0?fechaInicio={hoy}&fechaFin={hoy}", "luis", "luis1234")).AsArray().Count);
        }
    }
}
