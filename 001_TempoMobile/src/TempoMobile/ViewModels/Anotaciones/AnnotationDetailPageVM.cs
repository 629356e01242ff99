/*
 * Deletes the annotation shown on a detail page and keeps the agenda's cached events in step with
 * the result. After the user confirms, it calls the annotation web service under a loading dialog.
 * If the server reports the annotation as deleted, every matching cached event is removed from its
 * year's list. For any other returned state, the matches are removed, updated with the returned id
 * and state, and added back. The displayed year's filtered events are then rebuilt and the page is
 * popped; failures show an alert instead.
 */
using TempoMobile.Core;
using TempoMobile.Core.CrashReporting;
using static TempoMobile.Core.TMSettings;
using TempoMobile.Core.Models.Calendar.Month;
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Autofac;
using FenveRix.Bootstrapping;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Models;
using TempoMobile.Core.Services.Interfaces;

namespace TempoMobile.ViewModels.Anotaciones
{
    public class AnnotationDetailPageVM : BaseAnnotationDetail
    {
        /// <summary>
        /// Resolved once in the constructor from the application container, so the container must
        /// be built before this view model is created.
        /// </summary>
        private IAgendaService _agendaService;

        public AnnotationDetailPageVM()
        {
            _agendaService = Bootstrapper.Container.Resolve<IAgendaService>();
        }

        /// <summary>
        /// Does nothing when deletion is not allowed or the user declines the confirmation.
        /// </summary>
        protected override async Task DeleteAsync()
        {
            if (this.CanDeleteAnnotation)
            {
                if (await UserDialogs.Instance.ConfirmAsync(Textos.CONFIRMAR_ELIMINAR, Textos.ELIMINAR, Textos.SI, Textos.NO))
                {
                    // The loading dialog stays up until the using block ends, covering the web
                    // call, the cache update and the navigation pop.
                    using (UserDialogs.Instance.Loading(String.Empty))
                    {
                        var response = await WebClientCaller.ExecuteAction(() =>
                            _annotationsService.DeleteAnotacion(UsuarioSettings.ID, Detalle.Id, (eTipoAnotacion)Detalle.TipoAnotacion, Detalle.Aplicacion));

                        // A success flag with a null result does not count as success. Unless an
                        // exception or connectivity flag is set, it ends at the generic
                        // cancelled-operation alert.
                        if (response.Success && response.Result != null)
                        {
                            var estadoFinal = response.Result.Estado;
                            // Only the Eliminado state removes events outright. Any other state is
                            // treated as a pending deletion and goes to the update path below.
                            if (estadoFinal == EstadoAnotacionETempo.Eliminado.Id)
                            {
                                // Finds the first cached event with the annotation's id, searching
                                // every year. It is then used as the template that EqualEvent
                                // compares against to gather all related copies.
                                var @event = _agendaService
                                                .DictionaryEvents
                                                .SelectMany(evs => evs.Value)
                                                .FirstOrDefault(ev => ev.Id == Detalle.Id);

                                if (@event != null)
                                {
                                    var listaEventos = _agendaService
                                            .DictionaryEvents
                                            .SelectMany(x => x.Value)
                                            .Where(ev => ev.EqualEvent(@event))
                                            .ToList();

                                    foreach (var ev in listaEventos)
                                    {
                                        int year = ev.Date.Year;
                                        try
                                        {
                                            // Each event is removed from the list for its own
                                            // date's year, so copies spread across several years
                                            // are each handled.
                                            if (_agendaService.DictionaryEvents.ContainsKey(year))
                                            {
                                                _agendaService.DictionaryEvents[year].Remove(ev);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failed removal is reported, and the loop continues
                                            // with the remaining events.
                                            CrashReport.Instance.Send(ex, "Where", "DeleteAsync1");
                                        }
                                    };

                                    // Rebuilds the filtered view for the year on screen so that
                                    // the removed events disappear from it.
                                    _agendaService.SetFilteredEvents(this.DisplayedYear);
                                }
                            }
                            else
                            {
                                var eventPendienteEliminado = _agendaService
                                                    .DictionaryEvents
                                                    .SelectMany(evs => evs.Value)
                                                    .FirstOrDefault(ev => ev.Id == Detalle.Id);

                                // When no cached event has this id, the cache is left alone and
                                // the page still pops below.
                                if (eventPendienteEliminado != null)
                                {
                                    var listaEventos = _agendaService
                                            .DictionaryEvents
                                            .SelectMany(x => x.Value)
                                            .Where(ev => ev.EqualEvent(eventPendienteEliminado))
                                            .ToList();

                                    foreach (var ev in listaEventos)
                                    {
                                        int year = ev.Date.Year;
                                        try
                                        {
                                            if (_agendaService.DictionaryEvents.ContainsKey(year))
                                            {
                                                _agendaService.DictionaryEvents[year].Remove(ev);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Reported under a different tag from the removal in
                                            // the deleted branch, so crash reports show which
                                            // branch failed.
                                            CrashReport.Instance.Send(ex, "Where", "DeleteAsync2");
                                        }

                                    }

                                    // Each removed event gets the server's returned id, the final
                                    // state and the eTempo application before it is put back.
                                    listaEventos.ForEach(ev => ev.Update(response.Result.Id, estadoFinal, (int)eAplicacion.eTempo));

                                    foreach (var ev in listaEventos)
                                    {
                                        // Re-adds each updated event under the year of its date,
                                        // indexing the dictionary directly without a key check.
                                        _agendaService.DictionaryEvents[ev.Date.Year].Add(ev);
                                    }

                                    _agendaService.SetFilteredEvents(this.DisplayedYear);
                                }
                            }


                            // Reached on every successful response, whether or not any cached
                            // event matched.
                            await Navigator.PopAsync();
                        }
                        else if (response.WebApiException != null)
                        {
                            // Unauthorized errors produce no alert here.
                            if (!response.WebApiException.IsUnauthorized)
                            {
                                // Prefers the server's error message and falls back to the
                                // exception message when it is null or empty.
                                string mensaje = string.IsNullOrEmpty(response.WebApiException.Error?.message) ? response.WebApiException.Message : response.WebApiException.Error?.message;
                                var conf = new AlertConfig
                                {
                                    Message = mensaje ?? string.Empty,
                                    Title = Textos.ERROR,
                                    OkText = Textos.ACEPTAR
                                };
                                ShowAlert(conf);
                            }
                        }
                        else if (response.NoConnectivity)
                        {
                            var config = new AlertConfig
                            {
                                Message = response.NoServerConnectivity ? Textos.SIN_CONEXION_SERVIDOR : Textos.SIN_CONEXION_INTERNET,
                                Title = Textos.ERROR,
                                OkText = Textos.ACEPTAR
                            };
                            ShowAlert(config);
                        }
                        else
                        {
                            // Covers any other failed response that has no exception and no
                            // connectivity flag.
                            var config = new AlertConfig
                            {
                                Message = Textos.OPERACION_CANCELADA,
                                Title = Textos.ERROR,
                                OkText = Textos.ACEPTAR
                            };
                            ShowAlert(config);
                        }
                    }
                }
            }
        }
    }
}
