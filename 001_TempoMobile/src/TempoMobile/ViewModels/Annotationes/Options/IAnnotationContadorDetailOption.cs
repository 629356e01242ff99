/*
 * Adds no members to IAnnotationDetailOption. ContadorDetailOption implements it.
 */
namespace TempoMobile.ViewModels.Annotationes
{
    internal interface IAnnotationContadorDetailOption : IAnnotationDetailOption
    {
    }
}
