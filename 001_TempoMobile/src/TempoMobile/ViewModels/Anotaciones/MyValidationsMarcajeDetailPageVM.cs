/*
 * Detail view model for marcaje validations that inherits all its behaviour unchanged.
 */
namespace TempoMobile.ViewModels.Anotaciones
{
    public class MyValidationsMarcajeDetailPageVM : MyValidationsDetailPageVM
    {
    }
}
