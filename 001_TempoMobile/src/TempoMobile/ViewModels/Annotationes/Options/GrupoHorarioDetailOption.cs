/*
 * Detail option for schedule-group annotations. The concept row is labelled GRUPO_HORARIO, and
 * attaching an image needs the schedule-planning attachment permission plus the validation
 * attachment permission.
 */
using TempoMobile.Core;

namespace TempoMobile.ViewModels.Annotationes
{
    internal class GrupoHorarioDetailOption : BaseAnnotationDetailOption, IAnnotationGrupoHorarioDetailOption
    {
        #region Private Members

        protected override string ConceptoLabel => TMSettings.Textos.GRUPO_HORARIO;

        #endregion

        #region IAnnotationDetailOptions members

        public override bool TienePermisoSeleccionarImagenDisponible()
        {
            return TMSettings.PermisosSettings.SOLICITAR_ANOTACION_PLANIFICACION_HORARIA_ADJUNTAR_DOCUMENTO && TMSettings.PermisosSettings.CONSULTA_VALIDACIONES_ADJUNTAR_DOCUMENTO;
        }

        #endregion
    }
}
