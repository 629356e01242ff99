/*
 * Typed REST client for the annotation and validation endpoints. Each method looks up an
 * AnotacionesFeatures endpoint configuration and fills its URL placeholders with WithUrlParameters
 * in argument order. It then hands the request to BaseClient's GetAsync, PostAsync, PutAsync or
 * DeleteAsync, which return the deserialized response type. No state is kept and nothing is caught
 * here, so whatever BaseClient does on failure reaches the caller unchanged.
 */
using System;
using System.Threading.Tasks;
using RestSharp;
using TempoMobile.WebClient.PCL.Clients;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.WebClient.PCL.Models;
using TempoMobile.WebClient.PCL.Features;
using TempoMobile.WebClient.PCL.Features.Config;
using System.Collections.Generic;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.Core.Extensions;
using TempoMobile.WebClient.PCL.Features.Extensions;

namespace TempoMobile.WebClient.Clients
{
	internal class AnotacionesClient : BaseClient, IAnotacionesClient
	{
		public async Task<GetAnnotationsResponse> GetAnotaciones(int usuarioId, DateTime fechaInicio, DateTime fechaFin)
		{
			// Both bounds are converted to UTC and written in round-trip "o" format, an ISO 8601
			// string ending in Z. ToUniversalTime treats a DateTime of Unspecified kind as local
			// time.
			string FECHA_INICIO = fechaInicio.ToUniversalTime().ToString("o");
			string FECHA_FIN = fechaFin.ToUniversalTime().ToString("o");

			// The argument order must match the placeholder order in the ANOTACIONES_GET
			// configuration, or the user and dates land in the wrong URL segments.
			FeatureConfiguration urlConfig = AnotacionesFeatures.ANOTACIONES_GET.GetConfiguration().WithUrlParameters(usuarioId, FECHA_INICIO, FECHA_FIN);
			var result = await GetAsync<GetAnnotationsResponse>(urlConfig);
			return result;
		}

		public async Task<GetDetailAnnotationResponse> GetAnotacion(int usuarioId, int anotacionId, int tipoAnotacion, int aplicacion, bool showIntegrated)
		{

			// All five values, including the showIntegrated flag, travel in the URL. Nothing goes
			// in a body.
			FeatureConfiguration urlConfig = AnotacionesFeatures.ANOTACION_GET.GetConfiguration().WithUrlParameters(usuarioId, anotacionId, tipoAnotacion, aplicacion, showIntegrated);
			var result = await GetAsync<GetDetailAnnotationResponse>(urlConfig);
			return result;
		}

		public async Task<AnnotationRequestResponse> PostAnotacion(int usuarioId,AnotacionRequestContent anotacion)
		{

			FeatureConfiguration urlConfig = AnotacionesFeatures.ANOTACION_POST.GetConfiguration().WithUrlParameters(usuarioId);
			// The user id goes in the URL and the annotation is sent as the request body.
			var result = await base.PostAsync<AnotacionRequestContent, AnnotationRequestResponse>(urlConfig, anotacion);
			return result;
		}

		public async Task<UpdateAnnotationRequest> PutAnotacion(int usuarioId,AnotacionUpdateRequestContent anotacion)
		{

			FeatureConfiguration urlConfig = AnotacionesFeatures.ANOTACION_PUT.GetConfiguration().WithUrlParameters(usuarioId);
			// An update uses PUT with the same shape as the POST above, keyed by user in the URL
			// with the changed annotation in the body.
			var result = await base.PutAsync<AnotacionUpdateRequestContent, UpdateAnnotationRequest>(urlConfig, anotacion);
			return result;
		}

		public async Task<DeleteAnnotationResponse> DeleteAnotacion(int usuarioId, int anotacionId, int tipoAnotacion, int aplicacion)
		{

			FeatureConfiguration urlConfig = AnotacionesFeatures.ANOTACION_DELETE.GetConfiguration().WithUrlParameters(usuarioId, anotacionId, tipoAnotacion, aplicacion);
			// A delete identifies the annotation only through URL parameters and sends no body.
			var result = await base.DeleteAsync<DeleteAnnotationResponse>(urlConfig);
			return result;
		}

		public async Task<GetMyValidationsReponse> GetMyValidations(int usuarioId, eAnnotationStateFilter stateToShow, MyValidationsRequestContent content)
		{

			// The state filter is cast to int, so the URL carries the enum's numeric value, such
			// as 2 for a member whose value is 2, not its name. The filter content travels as the
			// POST body.
			FeatureConfiguration urlConfig = AnotacionesFeatures.MY_VALIDATIONS_POST.GetConfiguration().WithUrlParameters(usuarioId, (int)stateToShow);
			var result = await base.PostAsync<MyValidationsRequestContent, GetMyValidationsReponse>(urlConfig,content);
			return result;
		}

		public async Task<IEnumerable<DateTime>> GetHolidays(int usuarioId, int year)
		{

			FeatureConfiguration urlConfig = AnotacionesFeatures.HOLIDAYS_GET.GetConfiguration().WithUrlParameters(usuarioId,year);
			// Holidays are fetched per user and year and deserialized straight into a sequence of
			// dates.
			var result = await GetAsync<IEnumerable<DateTime>>(urlConfig);
			return result;
		}
		public async Task<GetVariablesResponse> GetMyVariables(int usuarioId)
		{

			FeatureConfiguration urlConfig = AnotacionesFeatures.MY_VARIABLES_GET.GetConfiguration().WithUrlParameters(usuarioId);
			var result = await GetAsync<GetVariablesResponse>(urlConfig);
			return result;
		}
		public async Task<GetValidationsCountResponse> GetPendingValidationsCount(int usuarioId)
		{

			// Only the user id is needed. The response carries the count of validations still
			// pending.
			FeatureConfiguration urlConfig = AnotacionesFeatures.VALIDATIONS_COUNT_GET.GetConfiguration().WithUrlParameters(usuarioId);
			var result = await GetAsync<GetValidationsCountResponse>(urlConfig);
			return result;
		}
		public async Task<GetValidationsResponse> GetValidations(int usuarioId, eAnnotationStateFilter stateToShow, ValidationsRequestContent content)
		{

			// This has the same shape as GetMyValidations but targets the VALIDATIONS_POST feature
			// with its own request content type.
			FeatureConfiguration urlConfig = AnotacionesFeatures.VALIDATIONS_POST.GetConfiguration().WithUrlParameters(usuarioId, (int)stateToShow);
			var result = await PostAsync<ValidationsRequestContent, GetValidationsResponse>(urlConfig,content);
			return result;
		}
		
		public async Task<ValidationResponse> Validate(int usuarioId, AnnotationValidation validation)
		{

			FeatureConfiguration urlConfig = AnotacionesFeatures.VALIDATE_POST.GetConfiguration().WithUrlParameters(usuarioId);
			var result = await PostAsync<AnnotationValidation, ValidationResponse>(urlConfig,validation);
			return result;
		}

		public async Task<ValidationResponse> ValidateList(int usuarioId, MassiveValidationsRequestContent validations)
		{

			// The whole batch of validations goes in one request body, and a single
			// ValidationResponse comes back for the batch.
			FeatureConfiguration urlConfig = AnotacionesFeatures.VALIDATE_MASSIVE_POST.GetConfiguration().WithUrlParameters(usuarioId);
			var result = await PostAsync<MassiveValidationsRequestContent, ValidationResponse>(urlConfig,validations);
			return result;
		}
	}
}
