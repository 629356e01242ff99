/*
 * Adds no members to IAnnotationDetailOption. HorarioDetailOption implements it.
 */
namespace TempoMobile.ViewModels.Annotationes
{
    internal interface IAnnotationHorarioDetailOption : IAnnotationDetailOption
    {
    }
}
