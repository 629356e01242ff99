/*
 * Exposes agenda state as settable properties: incidence filters, raw and filtered event
 * dictionaries keyed by int, holidays, a year and a start time. It also declares methods to reset
 * that state and to rebuild the filtered events for a given year.
 */
using System;
using System.Collections.Generic;
using TempoMobile.Core.Models.Anotaciones;
using TempoMobile.Core.Models.Calendar.Month;

namespace TempoMobile.Core.Services.Interfaces
{
    public interface IAgendaService
    {
        List<FiltroIncidenciasModel> FiltroIncidencias { get; set; }
        List<FiltroIncidenciasModel> FiltroIncidenciasCompleto { get; set; }

        /// <summary>
        /// Diccionario de eventos sin filtrar
        /// </summary>
        Dictionary<int, List<DayEventModel>> DictionaryEvents { get; set; }


        /// <summary>
        /// Diccionario de eventos filtrados
        /// </summary>
        Dictionary<int, List<DayEventModel>> DictionaryEventsFiltered { get; set; }
        /// <summary>
        /// Unlike the other dictionaries, this one is get-only, so callers cannot replace it.
        /// </summary>
        Dictionary<int, List<DayEventModel>> DictionaryEventsFilteredIgnoreHorarioGrupoHorario { get; }


        Dictionary<int, IEnumerable<DateTime>> Holidays { get; set; }

        int Year { get; set; }
        DateTime StartTime { get; set; }
        void CleanAppStaticVariables();
        void CleanAppStaticVariablesInLoginLogout();
        void SetFilteredEvents(int currentYear);
    }
}
