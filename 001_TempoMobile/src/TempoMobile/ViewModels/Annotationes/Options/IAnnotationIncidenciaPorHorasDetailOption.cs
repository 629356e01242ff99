/*
 * Adds no members to IAnnotationDetailOption. IncidenciaPorHorasDetailOption implements it.
 */
namespace TempoMobile.ViewModels.Annotationes
{
    internal interface IAnnotationIncidenciaPorHorasDetailOption : IAnnotationDetailOption
    {
    }
}
