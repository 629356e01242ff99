/*
 * Registers the AutoMapper maps that turn web-client records into the app's own models: punches,
 * team members, people present at meeting points, and annotations shown as calendar events or
 * validation cells. Most maps copy properties whose names match on both sides. The punch and
 * annotation maps also rename fields, set defaults, or build the destination through its
 * constructor first. The profile has to be added to a mapper configuration before any of these
 * maps can be used.
 */
using AutoMapper;
using System;
using System.Linq.Expressions;
using TempoMobile.Core.Models;
using TempoMobile.Core.Models.Calendar.Month;
using TempoMobile.Helpers;
using TempoMobile.Models.Anotaciones;
using TempoMobile.Models.Marcajes;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Models;
using Xamarin.Forms;
using Incidencia = TempoMobile.Core.Models.Incidencia;
using Tarea = TempoMobile.Core.Models.Tarea;

namespace TempoMobile
{
	public class Mappings : Profile
	{
		public Mappings()
		{
			#region Marcajes
			// SentidoId feeds SentidoPaso, and Fecha is unwrapped with .Value, so a punch whose
			// Fecha is null throws InvalidOperationException during mapping. Incidencia is ignored
			// and keeps the destination's default.
			CreateMap<Marcaje, MarcajeModel>()
			.ForMember<SentidosDePaso>(dest => dest.SentidoPaso, opts => opts.MapFrom(source => source.SentidoId))
            .ForMember<DateTime>(dest => dest.Fecha, opts => opts.MapFrom(source => source.Fecha.Value))
            .ForMember<Incidencia>(dest => dest.Incidencia, opts => opts.Ignore())
            .AfterMap((source, dest) => 
                {
                    // AfterMap runs after all member mapping, so this assignment replaces any
                    // Tarea set by name matching. With TareaId 5 and TareaNombre "X" the result is
                    // Tarea { Id = 5, Nombre = "X" }. Without a TareaId, Tarea is set to null.
                    Tarea task = null;
                    if (source.TareaId.HasValue)
                        task = new Tarea { Id = source.TareaId.Value, Nombre = source.TareaNombre };
                    
                    dest.Tarea = task;
                });
            #endregion     

            // These maps rely only on name matching, so renaming a property on either side stops
            // it from being copied.
            CreateMap<Persona, Models.Equipo.Persona>();
            CreateMap<PersonaDetalle, Models.Equipo.PersonaDetalle>();
            // Maps one app model into another, so a list item can be turned into its detail type
            // without another server record.
            CreateMap<Models.Equipo.Persona, Models.Equipo.PersonaDetalle>();
            CreateMap<UltimoMarcaje, Models.Equipo.UltimoMarcaje>();
            CreateMap<AnotacionIncidencia, Models.Equipo.AnotacionIncidencia>();
            CreateMap<AnotacionIncidenciaPorHorasEquipoBloc, Models.Equipo.AnotacionIncidenciaPorHoras>();         
            CreateMap<PuntoReunion, Models.PersonasPresentes.PuntoReunion>();
            CreateMap<PersonaPresente, Models.PersonasPresentes.PersonaPresente>();
            CreateMap<Models.PersonasPresentes.PersonaPresente, Models.PersonasPresentes.PersonaPresenteDetalle>();
            CreateMap<PersonaPresenteDetalle, Models.PersonasPresentes.PersonaPresenteDetalle>();
            CreateMap<PersonaPresenteContacto, Models.PersonasPresentes.PersonaPresenteContacto>();

            #region Anotaciones -> Calendario
            // The event type is chosen in the constructor: IncidenciaPorHoras gives HourRange,
            // Horario gives Horario, GrupoHorarios gives GrupoHorario, and any other type gives
            // FullDay. Hours and offsets come only from IAnotacionIncidencia sources and are 0
            // otherwise. Priority is built only for incidences of type Incidencia and is null for
            // everything else. A null or empty concept colour falls back to the grey "#7f8c8d".
            CreateMap<IAnotacion, DayEventModel>()
                .ConstructUsing(x=> new DayEventModel(x.Id,(int)x.Origen,(int)x.Aplicacion,x.Date,x.Estado,x.Justificado, x.PermitirEliminar
                                                        ,(eTipoAnotacion)x.TipoAnotacion, x.TipoAnotacion == (int)eTipoAnotacion.IncidenciaPorHoras 
                                                            ? eEventType.HourRange : x.TipoAnotacion == (int)eTipoAnotacion.Horario
                                                            ? eEventType.Horario : x.TipoAnotacion == (int)eTipoAnotacion.GrupoHorarios
                                                            ? eEventType.GrupoHorario : eEventType.FullDay))
                    .ForMember<int>(dest => dest.InitialHour, opts => opts.MapFrom(source =>
                        source is IAnotacionIncidencia ? ((IAnotacionIncidencia)source).HoraInicio : 0))
                    .ForMember<int>(dest => dest.FinalHour, opts => opts.MapFrom(source =>
                        source is IAnotacionIncidencia ? ((IAnotacionIncidencia)source).HoraFin : 0))
                    .ForMember<int>(dest => dest.OffsetInicio, opts => opts.MapFrom(source =>
                        source is IAnotacionIncidencia ? ((IAnotacionIncidencia)source).OffsetInicio : 0))
                    .ForMember<int>(dest => dest.OffsetFin, opts => opts.MapFrom(source =>
                        source is IAnotacionIncidencia ? ((IAnotacionIncidencia)source).OffsetFin : 0))
                    .ForMember<Priority>(dest => dest.Priority, opts => opts.MapFrom(source =>
                        source is IAnotacionIncidencia && source.TipoAnotacion == (int)eTipoAnotacion.Incidencia ? new Priority
                        {
                            FechaInicio = source.FechaInicio,
                            FechaFin = source.FechaFin,
                            PrioridadAnotacion = ((IAnotacionIncidencia)source).Prioridad,
                            PrioridadConcepto = ((IAnotacionIncidencia)source).PrioridadConcepto
                        }
                        : null))
                    .ForMember<Color>(dest => dest.EventColor, opts => opts.MapFrom(source => Color.FromHex(
                                    source.ConceptoColor != null && source.ConceptoColor !="" ? source.ConceptoColor : "#7f8c8d")))
                    .ForMember<string>(dest => dest.Text, opts => opts.MapFrom(source => source.ConceptoNombre))
                    .ForMember<string>(dest => dest.ShortText, opts => opts.MapFrom(source => source.ConceptoNemo))
                    .ForMember<int>(dest => dest.EventConceptCI, opts => opts.MapFrom(source => source.ConceptoId))
                        ;
                #endregion
                #region Anotaciones -> CelllModel
                // FechaSolicitud is formatted with a blank first argument, so the text starts with
                // a space, followed by the short date in the "ES" culture (day/month/year).
                // SentidoPaso is filled only from MarcajeEtempo and is 0 otherwise. ValorContador
                // is filled only from AnotacionEtempoContador, where its minute count is formatted
                // by ContadorHelper using the concept's time format, and is empty for every other
                // source. The colour uses the same grey fallback as the calendar map.
                CreateMap<IAnotacion, ValidationCellModel>()
                .ConstructUsing(x => new ValidationCellModel(x.Id, (int)x.Origen, (eTipoAnotacion)x.TipoAnotacion, x.Estado, x.Justificado, x.PermitirEliminar))
                    .ForMember<string>(dest => dest.FechaSolicitud, source => source.Ignore())
                    .ForMember<string>(dest => dest.Concepto, opts => opts.MapFrom(source => source.ConceptoNombre))
                    .ForMember<int>(dest => dest.UsuarioId, opts => opts.MapFrom(source => source.UsuarioId))
                    .ForMember<string>(dest => dest.FechaSolicitud, opts => opts.MapFrom(source => string.Format("{0} {1}", string.Empty, source.FechaSolicitud.Date.ToString("d", new System.Globalization.CultureInfo("ES")))))
                    .ForMember<DateTime>(dest => dest.InitialDate, opts => opts.MapFrom(source => source.FechaInicio))
                    .ForMember<DateTime?>(dest => dest.FinalDate, opts => opts.MapFrom(source => source.FechaFin))
                    .ForMember<int>(dest => dest.InitialHour, opts => opts.MapFrom(source =>
                        source is IAnotacionIncidencia ? ((IAnotacionIncidencia)source).HoraInicio : 0))
                    .ForMember<int>(dest => dest.FinalHour, opts => opts.MapFrom(source =>
                        source is IAnotacionIncidencia ? ((IAnotacionIncidencia)source).HoraFin : 0))
                    .ForMember<Color>(dest => dest.ConceptoColor, opts => opts.MapFrom(source => Color.FromHex(
                                    source.ConceptoColor != null && source.ConceptoColor != "" ? source.ConceptoColor : "#7f8c8d")))
                    .ForMember<SentidosDePaso>(dest => dest.SentidoPaso, opts => opts.MapFrom(source => source is MarcajeEtempo ? ((MarcajeEtempo)source).SentidoPaso : 0))
                    .ForMember<string>(dest => dest.ValorContador, opts => opts.MapFrom(source => source is AnotacionEtempoContador ? 
                        ContadorHelper.MinutosToStringFormateado(((AnotacionEtempoContador)source).Valor, (eFormatoHorario)((AnotacionEtempoContador)source).ConceptoFormato) : string.Empty));
            #endregion    
            #region AnnotationIdentifier -> MassiveValidation
            // Only the Type to TipoAnotacion rename is configured; every other member is copied by
            // matching name.
            CreateMap<AnnotationIdentifier, MassiveValidation>()
                .ForMember<eTipoAnotacion>(dest => dest.TipoAnotacion, opts => opts.MapFrom(source => source.Type));
            #endregion

        }
    }
}
