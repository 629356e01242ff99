// App (001): the day's clock-ins in entry/exit rows, the calendar's event order, the menu's permission names.
using System;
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
    public class AppRulesTests
    {
        static MarcajeModel M(int dia, int hora, int minuto, SentidosDePaso sentido) =>
            new MarcajeModel { Fecha = new DateTime(2026, 12, dia, hora, minuto, 0), SentidoPaso = sentido };

        [Fact]
        public void MarcajesHelper_PairsEachDaysClockInsIntoEntryExitRows_NewestDayFirst()
        {
            var salidaSinEntrada = M(9, 7, 55, SentidosDePaso.Salida);
            var entrada1 = M(9, 8, 0, SentidosDePaso.Entrada);
            var entrada2 = M(9, 10, 0, SentidosDePaso.Entrada);
            var salida2 = M(9, 14, 0, SentidosDePaso.Salida);
            var entrada3 = M(9, 15, 0, SentidosDePaso.Entrada);
            var entradaHoy = M(10, 9, 0, SentidosDePaso.Entrada);
            var salidaHoy = M(10, 13, 0, SentidosDePaso.Salida);

            var grupos = MarcajesHelper.SetupListaMarcajes(
                new List<MarcajeModel> { salida2, entradaHoy, entrada3, salidaSinEntrada, salidaHoy, entrada2, entrada1 }, visibleMarcajeManual: true);

            Assert.Equal(new[] { new DateTime(2026, 12, 10), new DateTime(2026, 12, 9) }, grupos.Select(g => g.Fecha));

            var hoy = Assert.Single(grupos[0]);
            Assert.Same(entradaHoy, hoy.Entrada);
            Assert.Same(salidaHoy, hoy.Salida);

            var ayer = grupos[1];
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
                Assert.Equal(eTipoCeldaMarcaje.Hueco, hueco.TipoCeldaMarcaje);
                Assert.True(hueco.MostrarMarcajeManual);
                Assert.Equal(new DateTime(2026, 12, 9), hueco.Fecha);
            });
            Assert.False(entrada1.MostrarMarcajeManual);
            Assert.False(MarcajesHelper.SetupListaMarcajes(new List<MarcajeModel> { M(9, 8, 0, SentidosDePaso.Entrada) })[0][0].Salida.MostrarMarcajeManual);
        }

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
            var tarde = Evento(eEventType.HourRange, horaInicio: 10 * 60);
            var temprano = Evento(eEventType.HourRange, horaInicio: 8 * 60);
            var poco = Evento(eEventType.FullDay, concepto: 1, prioridad: 1);
            var mucho = Evento(eEventType.FullDay, concepto: 2, prioridad: 5);
            var eventos = new[] { poco, tarde, mucho, temprano };

            var esperado = new[] { temprano, tarde, mucho, poco };
            Assert.Equal(esperado, eventos.OrderBy(e => e, new MonthEventComparer()));
            Assert.Equal(esperado, eventos.OrderBy(e => e, new YearEventComparer()));
        }

        [Fact]
        public void MenuPermissionNames_LandOnTheSettingsOfTheIdsTheServerSends()
        {
            static string Clave(ePermisos permiso) => permiso.GetAttribute<KeySettingsAttribute>().Key;

            // the server sends ids of the existing permissions; the menu names them otherwise
            Assert.Equal("EQUIPO", Clave((ePermisos)8000));
            Assert.Equal(Clave((ePermisos)8000), Clave(ePermisos.ComponentesTM));
            Assert.Equal(Clave((ePermisos)8100), Clave(ePermisos.BlockTable));
            Assert.Equal(Clave((ePermisos)8101), Clave(ePermisos.BlockFull));
            Assert.Equal(Clave((ePermisos)201), Clave(ePermisos.MarcajeView));
            Assert.Equal(Clave((ePermisos)205), Clave(ePermisos.ValidacionTM));
            Assert.Equal(Clave((ePermisos)202), Clave(ePermisos.ConsultaSolicitudesTM));
            Assert.Equal(Clave((ePermisos)7000), Clave(ePermisos.RegistroSolicitudesTM));
            Assert.Equal(Clave(ePermisos.PermisoNoRequerido), Clave(ePermisos.None));

            // a stored start page (eMenuTM value) opens the option the menu names, with that option's permission
            Assert.Equal(eMenuTM.MarcajesViewMenu, (eMenuTM)0);
            Assert.Equal(eMenuTM.CloseSession, eMenuTM.Logout);
            Assert.Equal(new[] { ePermisos.Equipo }, eMenuTM.EquipoTM.GetAttribute<PermisoAttribute>().Permisos);
            Assert.Equal(new[] { ePermisos.VerPresenteAusente }, eMenuTM.BlocTMTabbedPage.GetAttribute<PermisoAttribute>().Permisos);
            Assert.NotEqual(eMenuTM.MarcajesViewMenu, eMenuTM.MarcajesViewHistorialMenu);
        }
    }
}
