/*
 * Builds the grouped rows for an annotation detail screen: one group with the request data and one
 * with the approval and justification status. Subclasses supply the label for the concept row and
 * decide whether attaching an image is allowed. The base class adds the rows that every annotation
 * type shares. Row text and permission flags are read from the static TMSettings.
 * OpcionesEstadoSolicitud returns null when no status row applies, so callers must check for null
 * before showing that group.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FenveRix.Behaviors;
using TempoMobile.Core;
using TempoMobile.Models;
using TempoMobile.Models.Anotaciones;
using TempoMobile.Views.Anotaciones;
using TempoMobile.Views.Cells;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Models;
using Xamarin.Forms;

namespace TempoMobile.ViewModels.Annotationes
{
    internal abstract class BaseAnnotationDetailOption : IAnnotationDetailOption
    {
        #region Private Members

        /// <summary>
        /// These identifiers go into the cell models. The first three are protected so that derived
        /// options can reuse them.
        /// </summary>
        protected const string FECHA_INICIO_IDENTIFICADOR = "FechaInicio";
        protected const string FECHA_FIN_IDENTIFICADOR = "FechaFin";
        protected const string CONCEPTO_IDENTIFICADOR = "Concepto";
        private const string PENDIENTE_VALIDAR_IDENTIFICADOR = "PendienteValidar";
        private const string PENDIENTE_JUSTIFICAR_IDENTIFICADOR = "PendienteJustificar";
        private const string VALIDACION_HISTORICO = "ValidacionHistorico";

        #endregion

        #region Protected Members

        /// <summary>
        /// Used both as the first argument of the concept row's ItemViewModel and as that row's
        /// main label.
        /// </summary>
        protected abstract string ConceptoLabel { get; }

        #endregion

        #region IAnnotationDetailOptions members

        /// <summary>
        /// The default denies attachments. Derived options override this and require two permission
        /// flags.
        /// </summary>
        public virtual bool TienePermisoSeleccionarImagenDisponible()
        {
            return false;
        }

        public virtual ItemGroupViewModel OpcionesDatosSolicitud(IAnotacionDetalle anotacion)
        {
            // The "d" format below produces the Spanish short date pattern for this culture.
            var culture = new CultureInfo("ES");
            // There are three rows, in this order: start date, end date, concept.
            // ContadorDetailOption inserts at index 3, which depends on this count.
            var items = new List<IItemViewModel>
            {
                new ItemViewModel<SMLinearTextCellModel>(TMSettings.Textos.FECHA, new SMLinearTextCellModel(FECHA_INICIO_IDENTIFICADOR)
                {
                    MainLabel = TMSettings.Textos.FECHA_INICIO,
                    SecondaryLabel = anotacion.FechaInicio.Date.ToString("d", culture)
                }, typeof(SMLinearTextCell)),
                new ItemViewModel<SMLinearTextCellModel>(TMSettings.Textos.FECHA, new SMLinearTextCellModel(FECHA_FIN_IDENTIFICADOR)
                {
                    MainLabel = TMSettings.Textos.FECHA_FIN,
                    SecondaryLabel = anotacion.FechaFin == null ? string.Empty : anotacion.FechaFin.Value.Date.ToString("d", culture)
                }, typeof(SMLinearTextCell)),
                new ItemViewModel<SMLinearTextCellModel>(ConceptoLabel, new SMLinearTextCellModel(CONCEPTO_IDENTIFICADOR)
                {
                    MainLabel = ConceptoLabel,
                    SecondaryLabel = anotacion.ConceptoNombre,
                    DisclosureVisibility = false
                }, typeof(SMLinearTextCell))
            };

            // The generic title is used for annotations from eTempo, or when FechaSolicitud is
            // DateTime.MinValue (no request date). Otherwise the title is SOLICITADO followed by
            // the Spanish short date and HH:mm.
            string titulo;
            if (anotacion.Origen == eAplicacion.eTempo || anotacion.FechaSolicitud == DateTime.MinValue)
                titulo = TMSettings.Textos.DATOS_DE_LA_ANOTACION;
            else
                titulo = $"{TMSettings.Textos.SOLICITADO} {anotacion.FechaSolicitud.ToString("d", culture)} {anotacion.FechaSolicitud.ToString("HH:mm")}";

            return new ItemGroupViewModel(titulo, items);
        }

        /// <summary>
        /// Returns null when neither the status row nor the justification row applies. For example,
        /// empty history together with a null justificado gives null.
        /// </summary>
        public virtual ItemGroupViewModel OpcionesEstadoSolicitud(int estado, int? justificado, IEnumerable<HistoricoAnotacion> historico, bool mostrarHistorico, Command historicoCommand, bool mostrarJustificado = true, bool isValidation = false)
        {
            var items = new List<IItemViewModel>();

            // With null or empty history there is no status row and no history rows. Only the
            // justification row can still be added.
            if (historico != null && historico.Any())
            {

                // Only approval entries feed the list of names. Other validation types are still
                // listed when the history is shown.
                var historicoValidaciones = historico
                .Where(his => his.TipoValidacion == (int)eTipoValidacion.Aprobacion).ToList();

                var mainText = string.Empty;
                var secondaryText = string.Empty;

                // PendienteEliminado shows PENDIENTE_ELIMINAR only when isValidation is true.
                // Otherwise it falls through to PENDIENTE_VALIDAR, as does any state not matched
                // here.
                if (estado == EstadoAnotacionETempo.Aprobado.Id)
                    mainText = TMSettings.Textos.APROBADA;
                else if (estado == EstadoAnotacionETempo.Denegado.Id)
                    mainText = TMSettings.Textos.DENEGADA;
                else if (estado == EstadoAnotacionETempo.Eliminado.Id)
                    mainText = TMSettings.Textos.ELIMINADA;
                else if (estado == EstadoAnotacionETempo.PendienteEliminado.Id && isValidation)
                    mainText = TMSettings.Textos.PENDIENTE_ELIMINAR;
                else
                    mainText = TMSettings.Textos.PENDIENTE_VALIDAR;


                // Deleted annotations keep an empty secondary text. Otherwise the approvers are
                // joined, giving for example "A B, C D". If there are no approvals, the first
                // history entry's name is used. The enclosing Any() check means that entry exists.
                if (estado != EstadoAnotacionETempo.Eliminado.Id)
                {
                    if (historicoValidaciones.Any())
                        secondaryText = string.Join(", ", historicoValidaciones.Select((his) => $"{his.Nombre} {his.Apellidos}"));
                    else
                    {
                        var last = historico.FirstOrDefault();
                        secondaryText = $"{last.Nombre} {last.Apellidos}";
                    }
                }

                // The same permission flag shows the disclosure indicator and enables the click
                // command, so the history cannot be opened without it.
                var pendVal = new ItemViewModel<SMLinearTextCellModel>(TMSettings.Textos.PENDIENTE_VALIDAR,
                new SMLinearTextCellModel(PENDIENTE_VALIDAR_IDENTIFICADOR)
                {
                    MainLabel = mainText,
                    SecondaryLabel = secondaryText,
                    DisclosureVisibility = TMSettings.PermisosSettings.CONSULTA_VALIDACIONES_VER_HISTORIAL,
                    ClickCommand = TMSettings.PermisosSettings.CONSULTA_VALIDACIONES_VER_HISTORIAL ? historicoCommand : null
                },
                typeof(SMLinearTextCell));
                items.Add(pendVal);

                // Adds one history cell per entry, in enumeration order, placed after the status
                // row.
                if (mostrarHistorico)
                {
                    foreach (var his in historico)
                    {
                        var mainText1 = TMSettings.Textos.PENDIENTE_VALIDAR;

                        var pendValHis = new ItemViewModel<AnnotationHistoryCellModel>(mainText1,
                        new AnnotationHistoryCellModel(VALIDACION_HISTORICO)
                        {
                            Name = $"{his.Nombre} {his.Apellidos}",
                            Date = his.Fecha.ToString("dd/MM/yyyy HH:mm") ?? "",
                            TipoValidacion = his.TipoValidacion,
                            Comment = his.Comentario,
                        },
                        typeof(AnnotationHistoryCell));
                        items.Add(pendValHis);
                    }
                }

            }

            // Skipped for denied, deleted and pending-deletion states, or when mostrarJustificado
            // is false or justificado is null. A Pendiente value shows PENDIENTE_JUSTIFICAR, and
            // any other value shows JUSTIFICADA.
            if (estado != EstadoAnotacionETempo.Denegado.Id && estado != EstadoAnotacionETempo.Eliminado.Id && estado != EstadoAnotacionETempo.PendienteEliminado.Id && mostrarJustificado && justificado != null)
            {
                var mainText = justificado.Value == (int)eEstadoJustificado.Pendiente ? TMSettings.Textos.PENDIENTE_JUSTIFICAR : TMSettings.Textos.JUSTIFICADA;

                var pendVal = new ItemViewModel<SMLinearTextCellModel>(TMSettings.Textos.PENDIENTE_JUSTIFICAR,
                new SMLinearTextCellModel(PENDIENTE_JUSTIFICAR_IDENTIFICADOR)
                {
                    MainLabel = mainText,
                    SecondaryLabel = string.Empty,
                    DisclosureVisibility = false
                },
                typeof(SMLinearTextCell));
                items.Add(pendVal);
            }

            // Stays null unless at least one row was added above.
            ItemGroupViewModel itemGroup = null;
            if (items.Any())
            {
                itemGroup = new ItemGroupViewModel(TMSettings.Textos.ESTADO_DE_LA_ANOTACION, items);
            }

            return itemGroup;
        }

        #endregion
    }
}
