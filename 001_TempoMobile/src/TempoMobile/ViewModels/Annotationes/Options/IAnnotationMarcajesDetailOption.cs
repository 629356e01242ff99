/*
 * Adds no members to IAnnotationDetailOption. MarcajeEtempoDetailOption implements it.
 */
namespace TempoMobile.ViewModels.Annotationes
{
    internal interface IAnnotationMarcajesDetailOption : IAnnotationDetailOption
    {

    }
}
