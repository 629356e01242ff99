// App (001): the day's clock-ins in entry/exit rows, the calendar's event order, counter values as shown, the menu's permission names.
using System;
using Autofac;
using System.Collections.Generic;
using System.Linq;
using TempoMobile.Calendar.Month;
using TempoMobile.Core.Attributes;
using TempoMobile.Core.Enumerations;
using TempoMobile.Core.Models.Calendar.Month;
using TempoMobile.Helpers;
using TempoMobile.Models.Marcajes;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Extensions;
using TempoMobile.WebClient.PCL.Models;
using Xunit;

namespace TempoMobile.Tests
{
    /// <summary>
    /// Checks app rules through static helpers, comparers, models and enum attributes alone; it
    /// takes no fixture and starts nothing.
    /// </summary>
    public class AppRulesTests
    {
        /// <summary>
        /// Builds a clock-in on the given day of December 2026 at hour:minute with zero seconds, so
        /// every clock-in in these tests shares a month and days order by their number.
        /// </summary>
        static MarcajeModel M(int dia, int hora, int minuto, SentidosDePaso sentido) =>
            new MarcajeModel { Fecha = new DateTime(2026, 12, dia, hora, minuto, 0), SentidoPaso = sentido };

        [Fact]
        public void MarcajesHelper_PairsEachDaysClockInsIntoEntryExitRows_NewestDayFirst()
        {
            // Sorted by time, day 9 runs exit 7:55, entry 8:00, entry 10:00, exit 14:00, entry
            // 15:00. Day 10 is a plain entry at 9:00 and exit at 13:00.
            var salidaSinEntrada = M(9, 7, 55, SentidosDePaso.Salida);
            var entrada1 = M(9, 8, 0, SentidosDePaso.Entrada);
            var entrada2 = M(9, 10, 0, SentidosDePaso.Entrada);
            var salida2 = M(9, 14, 0, SentidosDePaso.Salida);
            var entrada3 = M(9, 15, 0, SentidosDePaso.Entrada);
            var entradaHoy = M(10, 9, 0, SentidosDePaso.Entrada);
            var salidaHoy = M(10, 13, 0, SentidosDePaso.Salida);

            // The list is passed out of order, so both the grouping and the order within each day
            // must come from the helper.
            var grupos = MarcajesHelper.SetupListaMarcajes(
                new List<MarcajeModel> { salida2, entradaHoy, entrada3, salidaSinEntrada, salidaHoy, entrada2, entrada1 }, visibleMarcajeManual: true);

            // Groups are keyed by the day at midnight, newest first, so day 10 leads.
            Assert.Equal(new[] { new DateTime(2026, 12, 10), new DateTime(2026, 12, 9) }, grupos.Select(g => g.Fecha));

            var hoy = Assert.Single(grupos[0]);
            Assert.Same(entradaHoy, hoy.Entrada);
            Assert.Same(salidaHoy, hoy.Salida);

            var ayer = grupos[1];
            // Day 9's five clock-ins give four rows. The 7:55 exit has no open entry, so it gets a
            // gap entry. The 8:00 entry meets another entry before any exit, so it gets a gap
            // exit. The 10:00 entry pairs with the 14:00 exit. The 15:00 entry ends the day open
            // and gets a gap exit.
            Assert.Equal(4, ayer.Count);
            Assert.True(ayer[0].Entrada.EsHueco);
            Assert.Same(salidaSinEntrada, ayer[0].Salida);
            Assert.Same(entrada1, ayer[1].Entrada);
            Assert.True(ayer[1].Salida.EsHueco);
            Assert.Same(entrada2, ayer[2].Entrada);
            Assert.Same(salida2, ayer[2].Salida);
            Assert.Same(entrada3, ayer[3].Entrada);
            Assert.True(ayer[3].Salida.EsHueco);

            // a gap is the manual clock-in of that day when the user may clock in by hand
            Assert.All(new[] { ayer[0].Entrada, ayer[1].Salida, ayer[3].Salida }, hueco =>
            {
                // Gaps carry the Hueco cell type and the manual flag. Their date is the day at
                // midnight, not the time of the clock-in beside them.
                Assert.Equal(eTipoCeldaMarcaje.Hueco, hueco.TipoCeldaMarcaje);
                Assert.True(hueco.MostrarMarcajeManual);
                Assert.Equal(new DateTime(2026, 12, 9), hueco.Fecha);
            });
            // The flag is set only on gaps; the real clock-ins passed in keep it false.
            Assert.False(entrada1.MostrarMarcajeManual);
            // Called without visibleMarcajeManual, the gap closing a lone entry is not offered for
            // manual clock-in.
            Assert.False(MarcajesHelper.SetupListaMarcajes(new List<MarcajeModel> { M(9, 8, 0, SentidosDePaso.Entrada) })[0][0].Salida.MostrarMarcajeManual);
        }

        /// <summary>
        /// Builds an event on 9 December 2026 that starts at horaInicio and ends 60 later; the
        /// tests pass hours times 60. prioridad sets the annotation priority, and every event gets
        /// concept priority 0 and the same priority start date.
        /// </summary>
        static DayEventModel Evento(eEventType tipo, int concepto = 0, int? prioridad = null, int horaInicio = 0) =>
            new DayEventModel(concepto, 0, 0, new DateTime(2026, 12, 9), 2, null, false, eTipoAnotacion.Incidencia, tipo)
            {
                EventConceptCI = concepto,
                InitialHour = horaInicio,
                FinalHour = horaInicio + 60,
                Priority = new Priority { FechaInicio = new DateTime(2026, 12, 9), PrioridadAnotacion = prioridad, PrioridadConcepto = 0 }
            };

        [Fact]
        public void CalendarComparers_PutTimedEventsFirstByHour_ThenDayAnnotationsByPriority()
        {
            // Two timed events and two full-day ones with annotation priorities 1 and 5, given
            // shuffled.
            var tarde = Evento(eEventType.HourRange, horaInicio: 10 * 60);
            var temprano = Evento(eEventType.HourRange, horaInicio: 8 * 60);
            var poco = Evento(eEventType.FullDay, concepto: 1, prioridad: 1);
            var mucho = Evento(eEventType.FullDay, concepto: 2, prioridad: 5);
            var eventos = new[] { poco, tarde, mucho, temprano };

            // Timed events come first, by start (8 * 60 before 10 * 60). Full-day annotations
            // follow, higher priority first (5 before 1). Both comparers must give this same
            // order.
            var esperado = new[] { temprano, tarde, mucho, poco };
            Assert.Equal(esperado, eventos.OrderBy(e => e, new MonthEventComparer()));
            Assert.Equal(esperado, eventos.OrderBy(e => e, new YearEventComparer()));
        }

        [Fact]
        public void DayEventModel_UpdateWithTheServersStateAfterADelete_KeepsThatState()
        {
            // An approved eTempo annotation, before the server reports the delete.
            var evento = new DayEventModel(1, 0, (int)eAplicacion.eTempo, new DateTime(2026, 12, 9), EstadoAnotacionETempo.Aprobado.Id, null, true, eTipoAnotacion.Incidencia);

            // The server's answer after a delete request puts the annotation in
            // PendienteEliminado, and Update must keep that state.
            evento.Update(1, EstadoAnotacionETempo.PendienteEliminado.Id, (int)eAplicacion.eTempo);

            Assert.Equal(EstadoAnotacionETempo.PendienteEliminado.Id, evento.Estado);
            // CanDelete returns false for an annotation already pending deletion.
            Assert.False(evento.CanDelete());
        }

        [Fact]
        public void ContadorHelper_ShowsMinutesInTheCountersFormat()
        {
            // HorasMinuto shows hours and two-digit minutes: 90 gives 1:30, and -30 keeps its sign
            // with zero hours as -0:30.
            Assert.Equal("1:30", ContadorHelper.MinutosToStringFormateado(90, eFormatoHorario.HorasMinuto));
            Assert.Equal("-0:30", ContadorHelper.MinutosToStringFormateado(-30, eFormatoHorario.HorasMinuto));
            // HorasDecimal shows hours as a decimal: 90 / 60 = 1.5, written with two decimals and
            // a dot as 1.50.
            Assert.Equal("1.50", ContadorHelper.MinutosToStringFormateado(90, eFormatoHorario.HorasDecimal));
            // In the hhdmm format, 205 comes out as 2.05, not as 205 minutes turned into hours
            // (3:25).
            Assert.Equal("2.05", ContadorHelper.MinutosToStringFormateado(205, eFormatoHorario.HorasMinutos2Dig_FormatoDecimal_hhdmm_HoraCompleta));
        }

        [Fact]
        public void MenuPermissionNames_LandOnTheSettingsOfTheIdsTheServerSends()
        {
            // Reads the settings key from the member's KeySettingsAttribute. Casting a raw number
            // stands for the id as the server sends it.
            static string Clave(ePermisos permiso) => permiso.GetAttribute<KeySettingsAttribute>().Key;

            // the server sends ids of the existing permissions; the menu names them otherwise
            Assert.Equal("EQUIPO", Clave((ePermisos)8000));
            // Each pair must share a key, so a permission stored under the server's id is found by
            // the name the menu uses.
            Assert.Equal(Clave((ePermisos)8000), Clave(ePermisos.ComponentesTM));
            Assert.Equal(Clave((ePermisos)8100), Clave(ePermisos.BlockTable));
            Assert.Equal(Clave((ePermisos)8101), Clave(ePermisos.BlockFull));
            Assert.Equal(Clave((ePermisos)201), Clave(ePermisos.MarcajeView));
            Assert.Equal(Clave((ePermisos)205), Clave(ePermisos.ValidacionTM));
            Assert.Equal(Clave((ePermisos)202), Clave(ePermisos.ConsultaSolicitudesTM));
            Assert.Equal(Clave((ePermisos)7000), Clave(ePermisos.RegistroSolicitudesTM));
            // A menu option needing no permission reads the same key as None.
            Assert.Equal(Clave(ePermisos.PermisoNoRequerido), Clave(ePermisos.None));

            // a stored start page (eMenuTM value) opens the option the menu names, with that option's permission
            Assert.Equal(eMenuTM.MarcajesViewMenu, (eMenuTM)0);
            // Closing the session and logging out are one enum value.
            Assert.Equal(eMenuTM.CloseSession, eMenuTM.Logout);
            // The permission each option requires is read from its PermisoAttribute.
            Assert.Equal(new[] { ePermisos.Equipo }, eMenuTM.EquipoTM.GetAttribute<PermisoAttribute>().Permisos);
            Assert.Equal(new[] { ePermisos.VerPresenteAusente }, eMenuTM.BlocTMTabbedPage.GetAttribute<PermisoAttribute>().Permisos);
            // The history is a separate value from the clock-ins page, so a stored start page
            // tells the two apart.
            Assert.NotEqual(eMenuTM.MarcajesViewMenu, eMenuTM.MarcajesViewHistorialMenu);
        }
    }
}

namespace TempoMobile.Tests
{
    // The side menu as MenuStrategy builds it, with the app's modules registered as MainActivity does; in the started app's
    // collection, with that app settled at the login page first (a logged user's refresh would rewrite the permissions).
    [Collection(nameof(StartTests))]
    public class AppMenuTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with the shared app at
        /// its login page.
        /// </summary>
        public AppMenuTests(AppFixture app) => app.ArrancarEnLogin();

        /// <summary>
        /// Runs once for the class. It points TEMPO_DATA_DIR at a fresh folder under the temp path,
        /// unless the environment already sets it.
        /// </summary>
        static AppMenuTests()
        {
            if (Environment.GetEnvironmentVariable("TEMPO_DATA_DIR") == null)
                Environment.SetEnvironmentVariable("TEMPO_DATA_DIR", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tempo-menu-tests-" + Guid.NewGuid().ToString("N")));
        }

        /// <summary>
        /// A permission as the server sends it, with Valor 1 when granted and 0 otherwise.
        /// </summary>
        static Core.Models.Permiso P(int id, bool valor) => new Core.Models.Permiso { Id = id, Valor = valor ? 1 : 0 };

        /// <summary>
        /// Sets the server version and dumps the permissions into settings before BuildMenu runs,
        /// so each call's menu reflects that version and those permissions. It returns only each
        /// option's target page.
        /// </summary>
        static (List<eMenuTM> verticales, List<eMenuTM> horizontales) Menu(string versionServidor, params Core.Models.Permiso[] permisos)
        {
            Core.Helpers.VersionSettings.ApiAssemblyVersion = versionServidor;
            Core.Helpers.SettingsHelpers.VolcadoDePermisosASettings(permisos.ToList());
            new Strategies.MenuStrategy().BuildMenu(out var verticales, out var horizontales);
            return (verticales.Select(o => o.MenuTargetType).ToList(), horizontales.Select(o => o.MenuTargetType).ToList());
        }

        // On the app's main thread, so the app never runs while the container and Application are the test's.
        [Fact]
        public void MenuStrategy_ShowsTheOptionsTheUserMayUseAndTheServerOffers() => Android.App.ActivityHost.RunOnMainThread(() =>
        {
            // Keeps the container and Application in place before the test, so finally can put
            // them back whatever the asserts do.
            var contenedorPrevio = FenveRix.Bootstrapping.Bootstrapper.Container;
            var aplicacionPrevia = Xamarin.Forms.Application.Current;
            // Registers the same modules the app registers, so MenuStrategy and what it resolves
            // come from a full container.
            var builder = new Autofac.ContainerBuilder();
            builder.RegisterModule<TempoMobileModule>();
            builder.RegisterModule<TempoMobileCoreModule>();
            builder.RegisterModule<FenveRix.FenveRixModule>();
            builder.RegisterModule<FenveRix.Droid.FenveRixModuleDroid>();
            builder.RegisterModule<TempoMobile.Droid.TempoMobileDroidModule>();
            // Bootstrapper.Container is static, so it is set through reflection with a null
            // target.
            var contenedor = typeof(FenveRix.Bootstrapping.Bootstrapper).GetProperty(nameof(FenveRix.Bootstrapping.Bootstrapper.Container));
            contenedor.SetValue(null, builder.Build());
            // A fresh Application for the test; finally replaces it with the previous one.
            new Xamarin.Forms.Application();
            try
            {
                // the texts table the app creates at start (the menu titles are read from it)
                using (var db = new SQLite.SQLiteConnection(System.IO.Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, Core.TMConstants.DATABASE_TEXTS_NAME)))
                    db.CreateTable<Core.Models.Texto>();
                // Privacy policies stay off for both menus built below.
                Core.TMSettings.ConfiguracionSettings.HABILITAR_POLITICAS_PRIVACIDAD = false;
                // Index 0 is the clock-in permission 201, changed for the second menu. 203, 205
                // and 8101 are refused throughout.
                var permisos = new[] { P(201, true), P(6003, true), P(204, true), P(203, false), P(205, false), P(8000, true),
                                       P(8100, true), P(8101, false), P(6002, true), P(6001, true), P(519, true) };

                // a 9.x server offers every feature and no in-app configuration
                var (verticales, horizontales) = Menu("9.1.0", permisos);
                Assert.Equal(new[] { eMenuTM.MarcajesViewMenu, eMenuTM.AgendaTM, eMenuTM.ConsultaValidaciones, eMenuTM.EquipoTM, eMenuTM.BlocTM, eMenuTM.PersonasPresentesTM }, verticales);
                Assert.Equal(new[] { eMenuTM.PerfilPersonal, eMenuTM.Logout }, horizontales);

                // a 2.x server lacks the agenda and validation features (3.0) but has the muster roll (2.1); without
                // the clock-in permission the history (registro de jornada) takes its place
                permisos[0] = P(201, false);
                (verticales, horizontales) = Menu("2.5.0", permisos);
                Assert.Equal(new[] { eMenuTM.MarcajesViewHistorialMenu, eMenuTM.EquipoTM, eMenuTM.BlocTM, eMenuTM.PersonasPresentesTM }, verticales);
                // On the older server, Configuracion leads the horizontal menu.
                Assert.Equal(new[] { eMenuTM.Configuracion, eMenuTM.PerfilPersonal, eMenuTM.Logout }, horizontales);
            }
            finally
            {
                // Puts back the app's own container and Application, so later tests in the
                // collection don't run on the test's.
                contenedor.SetValue(null, contenedorPrevio);
                Xamarin.Forms.Application.Current = aplicacionPrevia;
            }
        });
    }
}
