/*
 * Asynchronous contract for annotation work on behalf of a user. It covers reading annotations in
 * a date range or one in detail, and creating, updating and deleting them. It also covers
 * validations: the user's own, the pending count, listings by state filter, and approval of one or
 * many. Holidays for a year and the user's variables are read here too.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using TempoMobile.WebClient.PCL.Models;
using TempoMobile.WebClient.PCL.Enumerations;

namespace TempoMobile.WebClient.PCL.Clients
{
	public interface IAnotacionesClient
	{
		Task<GetAnnotationsResponse> GetAnotaciones(int usuarioId, DateTime fechaInicio, DateTime fechaFin);
		/// <summary>
		/// A single annotation is addressed by its id together with its annotation type and
		/// application number, the same triple DeleteAnotacion takes.
		/// </summary>
		Task<GetDetailAnnotationResponse> GetAnotacion(int usuarioId, int anotacionId, int tipoAnotacion, int aplicacion, bool showIntegrated);
		Task<AnnotationRequestResponse> PostAnotacion(int usuarioId, AnotacionRequestContent anotacion);
		Task<UpdateAnnotationRequest> PutAnotacion(int usuarioId, AnotacionUpdateRequestContent anotacion);
		Task<DeleteAnnotationResponse> DeleteAnotacion(int usuarioId, int anotacionId, int tipoAnotacion, int aplicacion);
		/// <summary>
		/// The state filter and the request content together narrow which of the user's own
		/// validations come back.
		/// </summary>
		Task<GetMyValidationsReponse> GetMyValidations(int usuarioId, eAnnotationStateFilter stateToShow, MyValidationsRequestContent content);
		Task<IEnumerable<DateTime> > GetHolidays(int usuarioId, int year);
		Task<GetVariablesResponse> GetMyVariables(int usuarioId);
		Task<GetValidationsCountResponse> GetPendingValidationsCount(int usuarioId);
		Task<GetValidationsResponse> GetValidations(int usuarioId, eAnnotationStateFilter stateToShow, ValidationsRequestContent content);
		Task<ValidationResponse> Validate(int usuarioId, AnnotationValidation validation);
		/// <summary>
		/// Bulk counterpart of Validate, returning one ValidationResponse for the whole set.
		/// </summary>
		Task<ValidationResponse> ValidateList(int usuarioId, MassiveValidationsRequestContent validations);
	}
}
