/*
 * Picks the annotation detail option groups for a record by its annotation type. A static
 * constructor resolves six handlers from the Autofac container and stores them in a shared
 * dictionary keyed by eTipoAnotacion. Each public method finds the type, looks up that handler and
 * passes the work to it. A type with no entry in the dictionary makes the indexer throw
 * KeyNotFoundException.
 */
using System.Collections.Generic;
using Autofac;
using FenveRix.Bootstrapping;
using FenveRix.Behaviors;
using Xamarin.Forms;
using TempoMobile.WebClient.PCL.Models;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.Models.Marcajes;

namespace TempoMobile.ViewModels.Annotationes
{
    class AnnotationDetailOptionsStrategy : IAnnotationDetailOptionsStrategy
    {
        /// <summary>
        /// Static and filled once, so every instance shares the same handlers.
        /// </summary>
        private static Dictionary<eTipoAnotacion, IAnnotationDetailOption> _dictionary;

        public bool TienePermisoSeleccionarImagenDisponible(eTipoAnotacion tipoAnotacion)
        {
            return _dictionary[tipoAnotacion].TienePermisoSeleccionarImagenDisponible();
        }

        public ItemGroupViewModel OpcionesDatosSolicitud(IAnotacionDetalle anotacion)
        {
            // The integer type is cast without a range check, so an unmapped value fails at the
            // dictionary lookup below.
            var tipoAnotacion = (eTipoAnotacion)anotacion.TipoAnotacion;
            return _dictionary[tipoAnotacion].OpcionesDatosSolicitud(anotacion);
        }

        public ItemGroupViewModel OpcionesEstadoSolicitud(IAnotacionDetalle anotacion, bool mostrarHistorico, Command historicoCommand, bool mostrarJustificado = true, bool isValidation = false)
        {
            var tipoAnotacion = (eTipoAnotacion)anotacion.TipoAnotacion;
            // Annotations whose Aplicacion is not eTempo are shown with the Aprobado state id and
            // not with their own Estado.
            var estado = anotacion.Aplicacion == eAplicacion.eTempo ? anotacion.Estado : EstadoAnotacionETempo.Aprobado.Id;
            return _dictionary[tipoAnotacion].OpcionesEstadoSolicitud(estado, anotacion.Justificado, anotacion.Historico, mostrarHistorico, historicoCommand, mostrarJustificado, isValidation);
        }

        public ItemGroupViewModel OpcionesEstadoSolicitud(MarcajeModel marcaje, bool mostrarHistorico, Command historicoCommand, bool mostrarJustificado = true)
        {
            // A null marking gives a null group, not an exception.
            if (marcaje == null) return null;

            // With an IdEtempo or an eTempo origin, the marking's own Justificado is used.
            // Otherwise a NoJustificable marking is shown as Pendiente and any other marking gets
            // null.
            int? justificado = marcaje.IdEtempo != null || marcaje.Origen == eAplicacion.eTempo
                                ? marcaje.Justificado
                                : (marcaje.Justificable == (int)eEstadoJustificado.NoJustificable ? (int?)eEstadoJustificado.Pendiente : null);

            // Markings always go to the Movimiento handler, whatever their type.
            return _dictionary[eTipoAnotacion.Movimiento].OpcionesEstadoSolicitud(marcaje.Estado, justificado, marcaje.Historico, mostrarHistorico, historicoCommand, mostrarJustificado);
        }

        /// <summary>
        /// Runs before the class is first used, so Bootstrapper.Container must already be set up by
        /// then.
        /// </summary>
        static AnnotationDetailOptionsStrategy()
        {
            _dictionary = new Dictionary<eTipoAnotacion, IAnnotationDetailOption>();

            var anotacionIncidenciaDiariaDetail = Bootstrapper.Container.Resolve<IAnnotationIncidenciaDiariaDetailOption>();
            var anotacionIncidenciaPorHorasDetail = Bootstrapper.Container.Resolve<IAnnotationIncidenciaPorHorasDetailOption>();
            var anotacionContadorDetail = Bootstrapper.Container.Resolve<IAnnotationContadorDetailOption>();
            var anotacionHorarioDetail = Bootstrapper.Container.Resolve<IAnnotationHorarioDetailOption>();
            var anotacionGrupoHorarioDetail = Bootstrapper.Container.Resolve<IAnnotationGrupoHorarioDetailOption>();
            var anotationMarcajesDetail = Bootstrapper.Container.Resolve<IAnnotationMarcajesDetailOption>();

            _dictionary.Add(eTipoAnotacion.Incidencia, anotacionIncidenciaDiariaDetail);
            _dictionary.Add(eTipoAnotacion.IncidenciaPorHoras, anotacionIncidenciaPorHorasDetail);
            _dictionary.Add(eTipoAnotacion.Contador, anotacionContadorDetail);
            _dictionary.Add(eTipoAnotacion.Horario, anotacionHorarioDetail);
            _dictionary.Add(eTipoAnotacion.GrupoHorarios, anotacionGrupoHorarioDetail);
            _dictionary.Add(eTipoAnotacion.Movimiento, anotationMarcajesDetail);
        }
    }
}
