/*
 * Adds no members to IAnnotationDetailOption. IncidenciaDiariaDetailOption implements it.
 */
namespace TempoMobile.ViewModels.Annotationes
{
    internal interface IAnnotationIncidenciaDiariaDetailOption : IAnnotationDetailOption
    {
    }
}
