/*
 * Builds the option groups of an annotation detail view: a check of the permission to select an
 * image, plus ItemGroupViewModel groups for the request's data and for its status, justification
 * and history.
 */
using FenveRix.Behaviors;
using TempoMobile.WebClient.PCL.Models;
using Xamarin.Forms;

namespace TempoMobile.ViewModels.Annotationes
{
    public interface IAnnotationDetailOption
    {
        bool TienePermisoSeleccionarImagenDisponible();

        ItemGroupViewModel OpcionesDatosSolicitud(IAnotacionDetalle anotacion);

        ItemGroupViewModel OpcionesEstadoSolicitud(int estado, int? justificado, System.Collections.Generic.IEnumerable<HistoricoAnotacion> historico, bool mostrarHistorico, Command historicoCommand, bool mostrarJustificado = true, bool isValidation = false);
    }
}
