/*
 * Declares the asynchronous contract for a user's annotations, with every call taking the user id
 * first: listing them by date range, reading one, creating, updating and deleting one, plus
 * validation listings, a pending count, holiday dates and variables. Every member returns a Task,
 * so callers must await the result. Reading and deleting a single annotation need its id together
 * with an annotation type and an application value.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.Core.Services.Interfaces
{
    public interface IAnotacionesService {
        Task<GetAnnotationsResponse> GetAnotaciones(int usuarioId, System.DateTime fechaInicio, System.DateTime fechaFin);
        Task<GetDetailAnnotationResponse> GetAnotacion(int usuarioId, int anotacionId, TempoMobile.WebClient.PCL.Enumerations.eTipoAnotacion tipoAnotacion, eAplicacion aplicacion, bool showIntegrated);
        Task<AnnotationRequestResponse> PostAnotacion (int usuarioId, AnotacionRequestContent anotacion);
        Task<UpdateAnnotationRequest> PutAnotacion(int usuarioId, AnotacionUpdateRequestContent anotacion);
        Task<DeleteAnnotationResponse> DeleteAnotacion(int usuarioId, int anotacionId, TempoMobile.WebClient.PCL.Enumerations.eTipoAnotacion tipoAnotacion, eAplicacion aplicacion);
        /// <summary>
        /// Both validation listings take a state filter and PagedCriteria, and GetValidations also
        /// takes free search text.
        /// </summary>
        Task<GetMyValidationsReponse> GetMyValidations(int usuarioId, eAnnotationStateFilter stateToShow, PagedCriteria pagedCriteria);
        Task<IEnumerable<System.DateTime>> GetHolidays(int usuarioId, int year);
        Task<GetVariablesResponse> GetMyVariables(int usuarioId);
        Task<GetValidationsCountResponse> GetPendingValidationsCount(int usuarioId);
        Task<GetValidationsResponse> GetValidations(int usuarioId, eAnnotationStateFilter stateToShow, string searchText, PagedCriteria pagedCriteria);
        Task<ValidationResponse> ValidateAsync(int usuarioId, AnnotationValidation validation);
        /// <summary>
        /// The batch call sends many validations in one request content and returns a single
        /// ValidationResponse, as ValidateAsync does for one.
        /// </summary>
        Task<ValidationResponse> ValidateListAsync(int usuarioId, TempoMobile.WebClient.PCL.Models.MassiveValidationsRequestContent validations);
    }
}
