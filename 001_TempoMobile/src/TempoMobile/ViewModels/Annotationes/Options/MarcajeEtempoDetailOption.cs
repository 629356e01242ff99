/*
 * Detail option for clock-in annotations. The concept row is labelled INCIDENCIA, and attaching an
 * image needs the clock-in attachment permission plus the validation attachment permission.
 */
using TempoMobile.Core;

namespace TempoMobile.ViewModels.Annotationes
{
    internal class MarcajeEtempoDetailOption : BaseAnnotationDetailOption, IAnnotationMarcajesDetailOption
    {
        #region Private Members

        protected override string ConceptoLabel => TMSettings.Textos.INCIDENCIA;

        #endregion

        #region IAnnotationDetailOption members

        public override bool TienePermisoSeleccionarImagenDisponible()
        {
            return TMSettings.PermisosSettings.ADJUNTAR_DOCUMENTOS_AL_MARCAJE && TMSettings.PermisosSettings.CONSULTA_VALIDACIONES_ADJUNTAR_DOCUMENTO;
        }

        #endregion
    }
}
