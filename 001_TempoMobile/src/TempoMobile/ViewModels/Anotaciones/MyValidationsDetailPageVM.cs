/*
 * Detail view model for validation annotations that reuses the base detail logic and only turns
 * off the integrated flag.
 */
using System.Threading.Tasks;
using TempoMobile.WebClient.PCL.Enumerations;

namespace TempoMobile.ViewModels.Anotaciones
{
    public class MyValidationsDetailPageVM : BaseAnnotationDetail
    {
        protected override bool ShowIntegrated => false;

        /// <summary>
        /// Forwards every argument to the base initialisation unchanged.
        /// </summary>
        public override async Task InitAsync(int id, eTipoAnotacion tipoAnotacion, eAplicacion aplicacion, int displayedYear)
        {
            await base.InitAsync(id, tipoAnotacion, aplicacion, displayedYear);
        }
    }
}
