/*
 * Same role as IAnnotationDetailOption but depends on the annotation type: the image permission
 * check takes an eTipoAnotacion, and the status group is built from a whole IAnotacionDetalle or
 * MarcajeModel instead of separate state, justification and history arguments.
 */
using FenveRix.Behaviors;
using TempoMobile.Models.Marcajes;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Models;
using Xamarin.Forms;

namespace TempoMobile.ViewModels.Annotationes
{
    public interface IAnnotationDetailOptionsStrategy
    {
        bool TienePermisoSeleccionarImagenDisponible(eTipoAnotacion tipoAnotacion);

        ItemGroupViewModel OpcionesDatosSolicitud(IAnotacionDetalle anotacion);

        ItemGroupViewModel OpcionesEstadoSolicitud(IAnotacionDetalle anotacion, bool mostrarHistorico, Command historicoCommand, bool mostrarJustificado = true, bool isValidation = false);

        /// <summary>
        /// The MarcajeModel overload takes no isValidation flag.
        /// </summary>
        ItemGroupViewModel OpcionesEstadoSolicitud(MarcajeModel marcaje, bool mostrarHistorico, Command historicoCommand, bool mostrarJustificado = true);
    }
}
