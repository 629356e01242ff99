/*
 * Adds no members to IAnnotationDetailOption. GrupoHorarioDetailOption implements it.
 */
namespace TempoMobile.ViewModels.Annotationes
{
    internal interface IAnnotationGrupoHorarioDetailOption : IAnnotationDetailOption
    {
    }
}
