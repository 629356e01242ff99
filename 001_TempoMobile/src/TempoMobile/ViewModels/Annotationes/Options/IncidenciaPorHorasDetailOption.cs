/*
 * Detail option for hourly incidence annotations. It keeps the base rows unchanged and labels the
 * concept row INCIDENCIA. Attaching an image requires both the hourly-incidence attachment
 * permission and the validation attachment permission to be granted.
 */
using TempoMobile.Core;

namespace TempoMobile.ViewModels.Annotationes
{
    internal class IncidenciaPorHorasDetailOption : BaseAnnotationDetailOption, IAnnotationIncidenciaPorHorasDetailOption
    {
        #region Private Members

        private const string HORA_INICIO_IDENTIFICADOR = "HoraInicio";
        private const string HORA_FIN_IDENTIFICADOR = "HoraFin";

        protected override string ConceptoLabel => TMSettings.Textos.INCIDENCIA;

        #endregion

        #region IAnnotationDetailOptions members

        public override bool TienePermisoSeleccionarImagenDisponible()
        {
            return TMSettings.PermisosSettings.SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS_ADJUNTAR_DOCUMENTO && TMSettings.PermisosSettings.CONSULTA_VALIDACIONES_ADJUNTAR_DOCUMENTO;
        }

        #endregion
    }
}
