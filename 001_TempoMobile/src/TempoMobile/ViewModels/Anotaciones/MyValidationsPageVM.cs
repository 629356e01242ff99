/*
 * Supplies the list data for the current user's validations page. The base class asks for a state
 * filter, and this fetches the user's validations for that state using the inherited Criteria.
 */
using System.Threading.Tasks;
using TempoMobile.Core;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.ViewModels.Anotaciones
{
    public class MyValidationsPageVM : BaseValidationsPageVM<GetMyValidationsReponse>
    {
        protected override async Task<GetMyValidationsReponse> GetListData(eAnnotationStateFilter stateToShow, string searchText)
        {
                return await _annotationsService.GetMyValidations(TMSettings.UsuarioSettings.ID, stateToShow, Criteria);
        }
    }
}
