/*
 * Cell that adds no fields to the base layout and only fixes its height at 70, passed through
 * ToPlatformUnits.
 */
using FenveRix.Extensions;
using Xamarin.Forms;

namespace TempoMobile.Views.Cells
{
    public class SMUltimoMarcajeVisitaExternoCell : BaseSMUltimoMarcajeCell
    {
        protected override void AddAdditionalFields(StackLayout stack)
        {
            Height = 70.ToPlatformUnits();
        }
    }
}
