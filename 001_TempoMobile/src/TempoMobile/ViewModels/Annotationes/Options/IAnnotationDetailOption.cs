/*
 * Contract for annotation detail options: an attachment permission check, a request-data row
 * group, and a status row group built from state, justification and history.
 */
using System.Collections.Generic;
using FenveRix.Behaviors;
using Xamarin.Forms;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.ViewModels.Annotationes
{
    internal interface IAnnotationDetailOption
    {
        bool TienePermisoSeleccionarImagenDisponible();
        ItemGroupViewModel OpcionesDatosSolicitud(IAnotacionDetalle anotacion);
        ItemGroupViewModel OpcionesEstadoSolicitud(int estado, int? justificado, IEnumerable<HistoricoAnotacion> historico, bool mostrarHistorico, Command historicoCommand, bool mostrarJustificado = true,bool isValidation=false);
    }
}
