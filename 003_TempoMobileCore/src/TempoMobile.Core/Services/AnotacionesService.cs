/*
 * Wraps the annotations web client so that callers pass typed enums and plain arguments instead of
 * raw request bodies. Each method forwards to one endpoint on _webApiClient.AnotacionesClient and
 * returns its response type unchanged. Only GetAnotaciones goes through _webClientCaller and
 * unwraps its Result. All other calls await the client directly, so whatever the client raises
 * reaches the caller as is. The validation methods build their request bodies here from the paging
 * and filter arguments.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.WebClient.PCL;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.Core.Services
{
  public class AnotacionesService : IAnotacionesService
  {
    private IWebApiClient _webApiClient;
    /// <summary>
    /// Used only by GetAnotaciones; every other method talks to _webApiClient directly.
    /// </summary>
    private IWebClientCaller _webClientCaller;
    public AnotacionesService(IWebApiClient webApiClient , IWebClientCaller webClientCaller)
    {
      _webApiClient = webApiClient;
      _webClientCaller = webClientCaller;
    }

    /// <summary>
    /// Returns only the Result of the wrapper, so the caller never sees the wrapper's Success flag.
    /// </summary>
    public async Task<GetAnnotationsResponse> GetAnotaciones(int usuarioId, DateTime fechaInicio, DateTime fechaFin)
    {
      // SpecifyKind relabels the value as UTC without shifting the clock time. For example, a
      // local 10:00 is sent as 10:00 UTC, not converted by the offset.
      var InicioUniversalUTC = System.DateTime.SpecifyKind(fechaInicio, DateTimeKind.Utc);
      var FinUniversalUTC = System.DateTime.SpecifyKind(fechaFin, DateTimeKind.Utc);
      return (await _webClientCaller.ExecuteAction(() => { return _webApiClient.AnotacionesClient.GetAnotaciones(usuarioId, InicioUniversalUTC, FinUniversalUTC); })).Result;
    }

    public async Task<GetDetailAnnotationResponse> GetAnotacion(int usuarioId, int anotacionId, eTipoAnotacion tipoAnotacion, eAplicacion aplicacion, bool showIntegrated)
    {
      // The enums are sent as their underlying int values, so the enum member values must match
      // the codes the server expects.
      return await _webApiClient.AnotacionesClient.GetAnotacion(usuarioId, anotacionId, (int)tipoAnotacion, (int)aplicacion, showIntegrated);
    }

    public async Task<AnnotationRequestResponse> PostAnotacion(int usuarioId, AnotacionRequestContent anotacion)
    {
      return await _webApiClient.AnotacionesClient.PostAnotacion(usuarioId, anotacion);
    }

    public async Task<UpdateAnnotationRequest> PutAnotacion(int usuarioId, AnotacionUpdateRequestContent anotacion)
    {
      return await _webApiClient.AnotacionesClient.PutAnotacion(usuarioId, anotacion);
    }

    /// <summary>
    /// Takes the same type and application codes as GetAnotacion, because the id alone is
    /// apparently not enough to identify the annotation on the server.
    /// </summary>
    public async Task<DeleteAnnotationResponse> DeleteAnotacion(int usuarioId, int anotacionId, eTipoAnotacion tipoAnotacion, eAplicacion aplicacion)
    {
      return await _webApiClient.AnotacionesClient.DeleteAnotacion(usuarioId, anotacionId, (int)tipoAnotacion, (int)aplicacion);
    }

    //VALIDATIONS
    public async Task<GetMyValidationsReponse> GetMyValidations(int usuarioId, eAnnotationStateFilter stateToShow, PagedCriteria pagedCriteria)
    {
      // The paging criteria travel in a request body, while the state filter is passed separately.
      var body = new MyValidationsRequestContent() { PagedCriteria = pagedCriteria };
      return await _webApiClient.AnotacionesClient.GetMyValidations(usuarioId, stateToShow, body);
    }

    public async Task<IEnumerable<DateTime>> GetHolidays(int usuarioId, int year)
    {
      return await _webApiClient.AnotacionesClient.GetHolidays(usuarioId, year);
    }

    public async Task<GetVariablesResponse> GetMyVariables(int usuarioId)
    {
      return await _webApiClient.AnotacionesClient.GetMyVariables(usuarioId);
    }

    public async Task<GetValidationsCountResponse> GetPendingValidationsCount(int usuarioId)
    {
      return await _webApiClient.AnotacionesClient.GetPendingValidationsCount(usuarioId);
    }

    public async Task<GetValidationsResponse> GetValidations(int usuarioId, eAnnotationStateFilter stateToShow, string searchText, PagedCriteria pagedCriteria)
    {
      // The free-text filter and the paging both go in the body. A null searchText is passed
      // through as is.
      var body = new ValidationsRequestContent() { TextFilter = searchText, PagedCriteria = pagedCriteria };
      return await _webApiClient.AnotacionesClient.GetValidations(usuarioId, stateToShow, body);
    }
    /// <summary>
    /// Posts a single validation. ValidateListAsync returns the same response type for a batch.
    /// </summary>
    public async Task<ValidationResponse> ValidateAsync(int usuarioId, AnnotationValidation validation)
    {
      return await  _webApiClient.AnotacionesClient.Validate(usuarioId, validation);
    }
    public async Task<ValidationResponse> ValidateListAsync(int usuarioId, MassiveValidationsRequestContent validations)
    {
      return await _webApiClient.AnotacionesClient.ValidateList(usuarioId, validations);
    }
  }
}
