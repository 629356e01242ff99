using System;
using System.Collections.Generic;
using System.Linq;
using TempoMobile.Core.Models.Anotaciones;
using TempoMobile.Core.Models.Calendar.Month;
using TempoMobile.WebClient.PCL.Enumerations;

namespace TempoMobile.Core.Services
{
    /// <summary>
    /// Holds calendar events, holidays and the incidence filter state. All dictionaries are keyed
    /// by year.
    /// </summary>
    public class AgendaService : Interfaces.IAgendaService
    {
        public AgendaService()
        {
            FiltroIncidencias = new List<FiltroIncidenciasModel>();
            FiltroIncidenciasCompleto = new List<FiltroIncidenciasModel>();
            DictionaryEvents = new Dictionary<int, List<DayEventModel>>();
            DictionaryEventsFiltered = new Dictionary<int, List<DayEventModel>>();
            Holidays = new Dictionary<int, IEnumerable<DateTime>>();
        }

        public List<FiltroIncidenciasModel> FiltroIncidencias { get; set; }
        public List<FiltroIncidenciasModel> FiltroIncidenciasCompleto { get; set; }
        public Dictionary<int, List<DayEventModel>> DictionaryEvents { get; set; }
        public Dictionary<int, List<DayEventModel>> DictionaryEventsFiltered { get; set; }
        /// <summary>
        /// Built anew on every read, without Horario, GrupoHorarios and Movimiento entries. Editing
        /// the result does not change DictionaryEventsFiltered.
        /// </summary>
        public Dictionary<int, List<DayEventModel>> DictionaryEventsFilteredIgnoreHorarioGrupoHorario
        {
            get
            {
                // Metodo que quita los tipos anotacion horario grupo horario y fichajes del diccionario
                return DictionaryEventsFiltered.ToDictionary(c => c.Key, x => x.Value.Where(anotacion => anotacion.TipoAnotacion != eTipoAnotacion.Horario && anotacion.TipoAnotacion != eTipoAnotacion.GrupoHorarios
                                                          && anotacion.TipoAnotacion != eTipoAnotacion.Movimiento).ToList());
            }
        }
        public Dictionary<int, IEnumerable<DateTime>> Holidays { get; set; }
        public int Year { get; set; }
        public DateTime StartTime { get; set; }

        // Se realiza puesta a null de todas las propiedades para poder refrescar la agenda al hacer logout
        public void CleanAppStaticVariables()
        {
            // The dictionaries are replaced, not cleared, so references held elsewhere keep their
            // old contents. The filter lists are kept.
            Year = 0;
            // dictionary Year - Events
            DictionaryEvents = new Dictionary<int, List<DayEventModel>>();

            // dictionary Year - Events filtrados
            DictionaryEventsFiltered = new Dictionary<int, List<DayEventModel>>();

            // dictionary Year - Holidays
            Holidays = new Dictionary<int, IEnumerable<DateTime>>();
        }

        /// <summary>
        /// Also empties both filter lists in place.
        /// </summary>
        public void CleanAppStaticVariablesInLoginLogout()
        {
            CleanAppStaticVariables();
            FiltroIncidencias.Clear();
            FiltroIncidenciasCompleto.Clear();
        }

        /// <summary>
        /// Rebuilds FiltroIncidencias from currentYear's events only, then filters the events of
        /// every loaded year.
        /// </summary>
        public void SetFilteredEvents(int currentYear)
        {
            Year = currentYear;

            // We obtain the events'year of anotations from the service (DictionaryEvent)
            var incidencias = DictionaryEvents.ContainsKey(currentYear) ? DictionaryEvents[currentYear] : Enumerable.Empty<DayEventModel>();

            // We obtain the events filtered by the incidencias available in this moment, because there could exist anotations about incidencias without incidencia in the database
            // already synced => concepto is null if an incidencia is unchecked, for example
            var incidenciasFlterCIAnotaciones = incidencias.Where(ev => ev.EventConceptCI > 0).ToList().DistinctBy(ev => ev.EventConceptCI).ToList();

            // We calculate a list with the distinct incidencias filter in this moment with the anotations from the year taken from the service since
            // the user could be filtering actual incidencias and before, whith unknown incidencias, too

            this.FiltroIncidencias.Clear();

            // FiltroIncidenciasCompleto keeps each CI's Checked state across calls: known CIs get
            // a refreshed name and colour, and new CIs start checked. Events with EventConceptCI
            // of 0 or less never get a filter and are left out.
            foreach (var incidencia in incidenciasFlterCIAnotaciones)
            {
                var filter = FiltroIncidenciasCompleto.FirstOrDefault(inc => inc.IncidenciaCI == incidencia.EventConceptCI);
                if (filter != null)
                {
                    filter.IncidenciaName = incidencia.Text;
                    filter.Color = incidencia.EventColor;
                    this.FiltroIncidencias.Add(filter);
                }
                else
                {
                    FiltroIncidenciasModel incidenciasFilter = new FiltroIncidenciasModel(incidencia.EventConceptCI);
                    incidenciasFilter.IncidenciaName = incidencia.Text;
                    incidenciasFilter.Color = incidencia.EventColor;
                    incidenciasFilter.Checked = true;
                    FiltroIncidenciasCompleto.Add(incidenciasFilter);
                    this.FiltroIncidencias.Add(incidenciasFilter);
                }
            }

            // We calculate the anotations for the year of the service filtered by the FiltroIncidencias

            this.DictionaryEventsFiltered.Clear();
            var years = DictionaryEvents.Keys;

            // Every year is filtered with the CIs of the current year, e.g. a CI 7 seen only in an
            // earlier year disappears from that year's filtered list.
            foreach (var year in years)
            {
                // only the incidencias cis selected by the user in the filter
                var incidenciasCIsSelected = FiltroIncidencias.Where(inc => inc.Checked).Select(inc => inc.IncidenciaCI).ToList();
                var eventsForYear = DictionaryEvents[year].Where(ev => incidenciasCIsSelected.Contains(ev.EventConceptCI)).ToList();

                this.DictionaryEventsFiltered.Add(year, eventsForYear);
            }
        }
    }
}
