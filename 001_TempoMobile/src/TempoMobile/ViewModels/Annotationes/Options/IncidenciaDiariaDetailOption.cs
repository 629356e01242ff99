/*
 * Detail option for daily incidence annotations. The concept row is labelled INCIDENCIA, and
 * attaching an image needs the incidence attachment permission plus the validation attachment
 * permission.
 */
using TempoMobile.Core;

namespace TempoMobile.ViewModels.Annotationes
{
    internal class IncidenciaDiariaDetailOption : BaseAnnotationDetailOption, IAnnotationIncidenciaDiariaDetailOption
    {
        #region Private Members

        protected override string ConceptoLabel => TMSettings.Textos.INCIDENCIA;

        #endregion

        #region IAnnotationDetailOptions members

        public override bool TienePermisoSeleccionarImagenDisponible()
        {
            return TMSettings.PermisosSettings.SOLICITAR_ANOTACION_INCIDENCIA_ADJUNTAR_DOCUMENTO && TMSettings.PermisosSettings.CONSULTA_VALIDACIONES_ADJUNTAR_DOCUMENTO;
        }

        #endregion
    }
}
