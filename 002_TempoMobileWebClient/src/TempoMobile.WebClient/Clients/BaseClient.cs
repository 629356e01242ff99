/*
 * Wraps RestSharp calls to a versioned web API behind protected helpers that derived clients call
 * with a FeatureConfiguration holding the URL and default API version. Each helper hands off to a
 * private Execute method, or in LoginAsync's case does the same work itself. That code builds the
 * request through FillRequestData, sends it on the shared WebApiClient instance's client, and
 * either returns the deserialized body or turns the failure into a WebApiClientException via
 * ParseException. Most failure paths also send a crash report through ReportCrash before throwing.
 * Authentication state comes from the WebApiClient singleton and settings, so in OpenID mode
 * building a request may first wait for a token refresh.
 */
using IdentityModel.Client;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TempoMobile.Core.CrashReporting;
using static TempoMobile.Core.TMSettings;
using TempoMobile.WebClient.Headers;
using TempoMobile.WebClient.PCL.Exceptions;
using TempoMobile.WebClient.PCL.Features.Config;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.WebClient.Clients
{
    internal abstract class BaseClient
    {
        /// <summary>
        /// Relative URLs that are sent without the OpenID bearer headers; filled in the constructor
        /// and compared case-insensitively against the whole request URL in FillRequestData.
        /// </summary>
        private List<string> urlsWithOutOAuth;

        #region GET
        /// <summary>
        /// An explicit apiversion overrides the configured one; for example GetAsync&lt;T&gt;(cfg,
        /// 2) sends api-version 2 even when cfg.ApiVersion is 1.
        /// </summary>
        protected virtual async Task<T> GetAsync<T>(FeatureConfiguration urlConfig, int? apiversion = null)
        {
            int apiVersion = apiversion.HasValue ? apiversion.Value : urlConfig.ApiVersion;
            T response = await ExecuteGetTaskAsync<T>(urlConfig.Url, apiVersion);
            return response;
        }
        /// <summary>
        /// Same version override rule as GetAsync, but the caller sets the timeout and failures are
        /// not crash-reported (see ExecuteTestConnectionTaskAsync).
        /// </summary>
        protected virtual async Task<T> TestConnectionTaskAsync<T>(FeatureConfiguration urlConfig, int timeout, int? apiversion = null)
        {
            int apiVersion = apiversion.HasValue ? apiversion.Value : urlConfig.ApiVersion;
            T response = await ExecuteTestConnectionTaskAsync<T>(urlConfig.Url, apiVersion, timeout);
            return response;
        }
        /// <summary>
        /// withoutNotFound decides which failures return null and which rethrow; the exact cases
        /// are in ExecuteGetBytesTaskAsync.
        /// </summary>
        protected virtual async Task<byte[]> GetByteArrayAsync(FeatureConfiguration urlConfig, bool withoutNotFound)
        {
            byte[] response = await ExecuteGetBytesTaskAsync(urlConfig.Url, urlConfig.ApiVersion, withoutNotFound);
            return response;
        }
        #endregion GET

        #region POST
        protected virtual async Task<TResponse> PostAsync<TRequest, TResponse>(FeatureConfiguration urlConfig, TRequest model)
        {
            TResponse response = await ExecutePost<TRequest, TResponse>(urlConfig.Url, urlConfig.ApiVersion, model);
            return response;
        }

        /// <summary>
        /// Builds and sends the request itself rather than using ExecutePost so it can treat 401
        /// apart: an Unauthorized response is thrown without a crash report, while any other
        /// failure status is reported first and then thrown.
        /// </summary>
        protected virtual async Task<TResponse> LoginAsync<TRequest, TResponse>(FeatureConfiguration urlConfig, TRequest model)
        {
            string url = urlConfig.Url;
            int apiVersion = urlConfig.ApiVersion;
            TResponse response = default(TResponse);
            // Request building and body serialization run before the try block, so an exception
            // from FillRequestData, including its Unauthorized WebApiClientException in OpenID
            // mode, reaches the caller without being reported or wrapped.
            var request = await FillRequestData(url, Method.Post, apiVersion.ToString());
            request.RequestFormat = DataFormat.Json;
            request.AddBody(model);
            try
            {
                // GetClient receives 60000 as the timeout; every Execute method passes the same
                // value except the connection test, which uses the caller's timeout.
                var apiResponse = await WebApiClient.WebApiClientInstance.GetClient(60000, true).ExecutePostAsync<TResponse>(request);
                if (apiResponse.IsSuccessful)
                {
                    response = apiResponse.Data;
                }
                else
                {
                    // The error is parsed before the status check so both branches throw the same
                    // exception built from the response body and headers.
                    WebApiClientException webException = ParseException(apiResponse);
                    if (apiResponse.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {                        
                        throw webException;
                    }
                    else
                    {
                        ReportCrash(url, webException, "LoginAsync<TRequest, TResponse>-IsScuccessStatusCode=false && StatusCodeStatusCode!=Unauthorized", apiResponse.StatusCode, true);
                        throw webException;
                    }
                }
            }
            catch (WebApiClientException ex)
            {
                // WebApiClientExceptions pass through unchanged so the generic handler below does
                // not report and wrap them a second time.
                throw;
            }
            catch (Exception ex)
            {                
                ReportCrash(url, ex, "LoginAsync<TRequest, TResponse>-Exception", null, false);
                // Transport or deserialization errors are reported with isApi false and surface as
                // a WebApiClientException carrying status 500, so callers only catch one exception
                // type.
                throw new WebApiClientException(System.Net.HttpStatusCode.InternalServerError, ex.Message, ex);
            }

            return response;
        }

        /// <summary>
        /// Returns true on success; a failure throws instead of returning false.
        /// </summary>
        protected virtual async Task<bool> PostAsync<TRequest>(FeatureConfiguration urlConfig, TRequest model)
        {
            bool response = await ExecuteBoolPost(urlConfig.Url, urlConfig.ApiVersion, model);
            return response;
        }

        protected virtual async Task PutAsync<TRequest>(FeatureConfiguration urlConfig, TRequest model)
        {
            await ExecutePut(urlConfig.Url, urlConfig.ApiVersion, model);
        }

        protected virtual async Task<TResponse> PutAsync<TRequest, TResponse>(FeatureConfiguration urlConfig, TRequest model)
        {
            TResponse response = await ExecutePut<TRequest, TResponse>(urlConfig.Url, urlConfig.ApiVersion, model);
            return response;
        }

        protected virtual async Task DeleteAsync(FeatureConfiguration urlConfig)
        {
            await ExecuteDelete(urlConfig.Url, urlConfig.ApiVersion);
        }

        protected virtual async Task<TResponse> DeleteAsync<TResponse>(FeatureConfiguration urlConfig)
        {
            TResponse response = await ExecuteDelete<TResponse>(urlConfig.Url, urlConfig.ApiVersion);
            return response;
        }

        /// <summary>
        /// Sends the bytes as a file part named image with file name image.jpg; see
        /// ExecuteUploadBinary.
        /// </summary>
        protected virtual async Task PostUploadBinary(FeatureConfiguration urlConfig, byte[] data)
        {
            await ExecuteUploadBinary(urlConfig.Url, urlConfig.ApiVersion, data);
        }

        #endregion POST

        /// <summary>
        /// Every request gets the shared HeadersManager headers and an api-version header, plus
        /// either Basic credentials or OpenID bearer tokens depending on the configured login mode.
        /// </summary>
        private async Task<RestRequest> FillRequestData(string url, Method method, string apiVersion)
        {
            var request = new RestRequest(url, method);
            foreach (var header in HeadersManager.Headers)
            {
                request.AddHeader(header.Key, header.Value);
            }
            // Outside OpenID mode, Basic credentials are sent only while a user is connected and
            // the auth header is non-empty; otherwise the request goes out with no authorization
            // header.
            if (ConfiguracionSettings.TIPO_INICIO_SESION != (int)Core.Enumerations.ModoAutenticacion.OpenID)
            {
                var authHeader = WebApiClient.WebApiClientInstance.UsuarioConectado ? WebApiClient.WebApiClientInstance.AuthHeader : null;
                if (WebApiClient.WebApiClientInstance.UsuarioConectado && !string.IsNullOrEmpty(authHeader))
                {
                    request.AddHeader("authorization", "Basic " + authHeader);
                }
            }
            else
            {
                // URLs listed in urlsWithOutOAuth get no bearer headers; both sides are lowercased
                // and compared as whole strings, so API/Config matches but api/config?x=1 does
                // not.
                if (!urlsWithOutOAuth.Any(c => c.ToLower() == url.ToLower()))
                {
                    // Waits while a refresh is in progress or the access token is missing, polling
                    // every 100 ms for at most 100 rounds, about 10 seconds; the loop ends as soon
                    // as both conditions clear.
                    int intentos = 100;
                    while ((UsuarioSettings.RefreshingToken
                        || WebApiClient.WebApiClientInstance.AuthHeader == null
                        || WebApiClient.WebApiClientInstance.AuthHeader == string.Empty) && intentos > 0)
                    {
                        intentos--;
                        await Task.Delay(100);
                    }

                    // After the wait, both the access token and the id token must be present;
                    // otherwise a crash report is sent and the request fails as Unauthorized
                    // before anything goes out. The message records the rounds left, for example 0
                    // when the wait ran out.
                    if (WebApiClient.WebApiClientInstance.AuthHeader == null
                        || WebApiClient.WebApiClientInstance.AuthHeader == string.Empty
                        || WebApiClient.WebApiClientInstance.IdTokenHeader == null
                        || WebApiClient.WebApiClientInstance.IdTokenHeader == string.Empty)
                    {
                        string tokensInfo = WebApiClient.WebApiClientInstance.GetTokensInfo();
                        // The token value itself is not written into the message, only whether it
                        // is empty or present, together with the text from GetTokensInfo.
                        string messageError = $"RefreshingToken - Intentos: '{intentos}' UsuarioSettings.RefreshingToken: '{UsuarioSettings.RefreshingToken}'  WebApiClient.WebApiClientInstance.AuthHeader: {(string.IsNullOrEmpty(WebApiClient.WebApiClientInstance.AuthHeader) ? "(empty)" : "(present)")} tokensInfo: {tokensInfo}";

                        OpenId_REFRESH_OK_WITHOUT_TOKEN ex = new OpenId_REFRESH_OK_WITHOUT_TOKEN(messageError);
                        CrashReport.Instance.Send(ex);
                        throw new WebApiClientException(System.Net.HttpStatusCode.Unauthorized, messageError, ex);
                    }
                    var authHeader = WebApiClient.WebApiClientInstance.AuthHeader;
                    var idTokenHeader = WebApiClient.WebApiClientInstance.IdTokenHeader;
                    // The access token goes in the standard authorization header and the id token
                    // in X-Tempo-Authorization, both with the Bearer scheme.
                    request.AddHeader("authorization", "Bearer " + authHeader);                    
                    request.AddHeader("X-Tempo-Authorization", "Bearer " + idTokenHeader);

                }
            }
            // Added after any authentication headers; the caller's version number is sent as text,
            // so 2 becomes "2".
            request.AddHeader("api-version", apiVersion);
            return request;
        }

        #region execute

        #region GET
        /// <summary>
        /// Unlike the POST and PUT methods, request building sits inside the try, so a missing
        /// OpenID token surfaces as FillRequestData's Unauthorized exception through the first
        /// catch, while other build errors are reported and wrapped as 500.
        /// </summary>
        private async Task<T> ExecuteGetTaskAsync<T>(string url, int apiVersion)
        {
            try
            {
                var request = await FillRequestData(url, Method.Get, apiVersion.ToString());

                var response = await WebApiClient.WebApiClientInstance.GetClient(60000, true).ExecuteAsync<T>(request);
                if (response.IsSuccessful)
                {
                    return response.Data;
                }
                else
                {
                    WebApiClientException webException = ParseException(response as RestResponse);
                    // Reported without a status code, unlike most other Execute methods, which
                    // pass the response's StatusCode.
                    ReportCrash(url, webException, "ExecuteGetTaskAsync<T>-IsScuccessStatusCode=false");
                    throw webException;
                }

            }
            catch (WebApiClientException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                ReportCrash(url, ex, "ExecuteGetTaskAsync<T>-Exception", null, false);
                throw new WebApiClientException(System.Net.HttpStatusCode.InternalServerError, ex.Message, ex);
            }
        }

        /// <summary>
        /// Connectivity check: the caller's timeout goes to GetClient, the body is read as text and
        /// deserialized with Newtonsoft.Json, and no failure is crash-reported; errors other than
        /// WebApiClientException still become status 500.
        /// </summary>
        private async Task<T> ExecuteTestConnectionTaskAsync<T>(string url, int apiVersion, int timeOut)
        {
            T response = default(T);
            try
            {
                var request = await FillRequestData(url, Method.Get, apiVersion.ToString());
                var httpResponse = await WebApiClient.WebApiClientInstance.GetClient(timeOut).ExecuteGetAsync(request);

                if (httpResponse.IsSuccessful)
                {
                    response = JsonConvert.DeserializeObject<T>(httpResponse.Content);
                }
                else
                {
                    // ParseException builds the error from the body and the WWW-Authenticate
                    // header; the result is thrown here and passes through the first catch
                    // unchanged.
                    throw ParseException(httpResponse);
                }
            }
            catch (WebApiClientException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebApiClientException(System.Net.HttpStatusCode.InternalServerError, ex.Message, ex);
            }

            return response;
        }

        /// <summary>
        /// With withoutNotFound true, a 404 returns null and any other failure status is reported
        /// and rethrown. With it false, every WebApiClientException, including one from
        /// FillRequestData, ends in a null return with no report. Other exceptions are always
        /// reported and thrown as 500.
        /// </summary>
        private async Task<byte[]> ExecuteGetBytesTaskAsync(string url, int apiVersion, bool withoutNotFound)
        {
            try
            {
                var request = await FillRequestData(url, Method.Get, apiVersion.ToString());
                var httpResponse = await WebApiClient.WebApiClientInstance.GetClient(60000, true).ExecuteAsync(request);
                byte[] respuesta = null;
                if (httpResponse.IsSuccessful)
                    respuesta = httpResponse.RawBytes;
                else
                {
                    WebApiClientException exception = ParseException(httpResponse);
                    if (withoutNotFound && (int)exception.HttpStatusCode != 404)
                    {
                        ReportCrash(url, exception, "ExecuteGetBytesTaskAsync-IsScuccessStatusCode=false", httpResponse.StatusCode);
                    }
                    throw exception;
                }

                return respuesta;
            }
            catch (WebApiClientException ex)
            {
                // For example withoutNotFound true with status 500 rethrows, true with 404 returns
                // null, and false with 500 returns null.
                if (withoutNotFound && (int)ex.HttpStatusCode != 404)
                {
                    throw;
                }
                return null;
            }
            catch (Exception ex)
            {
                ReportCrash(url, ex, "ExecuteGetBytesTaskAsync-Exception", null, false);                
                throw new WebApiClientException(System.Net.HttpStatusCode.InternalServerError, ex.Message, ex);
            }
        }
        #endregion GET

        #region POST
        /// <summary>
        /// RestSharp serializes the model as JSON and deserializes the body into TResponse; request
        /// building and body serialization happen before the try, so their exceptions propagate
        /// unreported.
        /// </summary>
        private async Task<TResponse> ExecutePost<TRequest, TResponse>(string url, int apiVersion, TRequest model)
        {
            TResponse response = default(TResponse);
            var request = await FillRequestData(url, Method.Post, apiVersion.ToString());
            request.RequestFormat = DataFormat.Json;
            request.AddBody(model);
            try
            {
                var responseApi = await WebApiClient.WebApiClientInstance.GetClient(60000, true).ExecutePostAsync<TResponse>(request);

                if (responseApi.IsSuccessful)
                {
                    response = responseApi.Data;
                }
                else
                {
                    WebApiClientException webException = ParseException(responseApi);
                    ReportCrash(url, webException, "ExecutePost<TRequest, TResponse>-IsScuccessStatusCode=false", responseApi.StatusCode);
                    throw webException;
                }
            }
            catch (WebApiClientException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ReportCrash(url, ex, "ExecutePost<TRequest, TResponse>-Exception", null, false);
                throw new WebApiClientException(System.Net.HttpStatusCode.InternalServerError, ex.Message, ex);
            }

            return response;
        }

        /// <summary>
        /// Same flow as ExecutePost but ignores the response body; the result is true whenever the
        /// method returns, since every failure throws.
        /// </summary>
        private async Task<bool> ExecuteBoolPost<TRequest>(string url, int apiVersion, TRequest model)
        {
            bool response = true;

            var request = await FillRequestData(url, Method.Post, apiVersion.ToString());
            request.RequestFormat = DataFormat.Json;
            request.AddBody(model);
            foreach (var header in HeadersManager.Headers)
            {
                request.AddHeader(header.Key, header.Value);
            }

            try
            {
                var httpResponse = await WebApiClient.WebApiClientInstance.GetClient(60000, true).ExecutePostAsync(request);
                if (httpResponse.IsSuccessful)
                {

                }
                else
                {
                    WebApiClientException webException = ParseException(httpResponse);
                    ReportCrash(url, webException, "ExecuteBoolPost<TRequest>-IsScuccessStatusCode=false", httpResponse.StatusCode);
                    throw webException;
                }
            }
            catch (WebApiClientException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ReportCrash(url, ex, "ExecuteBoolPost<TRequest>-Exception", null, false);                
                throw new WebApiClientException(System.Net.HttpStatusCode.InternalServerError, ex.Message, ex);
            }

            return response;
        }

        /// <summary>
        /// Discards any response body; only the success status is checked.
        /// </summary>
        private async Task ExecutePut<TRequest>(string url, int apiVersion, TRequest model)
        {
            var request = await FillRequestData(url, Method.Put, apiVersion.ToString());
            request.RequestFormat = DataFormat.Json;
            request.AddBody(model);

            try
            {
                // The token source is not cancelled anywhere here, so only the client's own
                // settings limit how long the call runs.
                var cancellationTokenSource = new CancellationTokenSource();

                var httpResponse = await WebApiClient.WebApiClientInstance.GetClient(60000, true).ExecuteAsync(request, cancellationTokenSource.Token);
                if (httpResponse.IsSuccessful)
                {

                }
                else
                {
                    WebApiClientException webException = ParseException(httpResponse);
                    ReportCrash(url, webException, "ExecutePut<TRequest>-IsScuccessStatusCode=false", httpResponse.StatusCode);
                    throw webException;
                }
            }
            catch (WebApiClientException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ReportCrash(url, ex, "ExecutePut<TRequest>-Exception", null, false);                
                throw new WebApiClientException(System.Net.HttpStatusCode.InternalServerError, ex.Message, ex);
            }
        }

        /// <summary>
        /// Sends the JSON body with PUT and returns the body deserialized into TResponse on
        /// success, or default(TResponse) only if the response had no data.
        /// </summary>
        private async Task<TResponse> ExecutePut<TRequest, TResponse>(string url, int apiVersion, TRequest model)
        {
            TResponse response = default(TResponse);
            var request = await FillRequestData(url, Method.Put, apiVersion.ToString());
            request.RequestFormat = DataFormat.Json;
            request.AddBody(model);
            try
            {
                var responseApi = await WebApiClient.WebApiClientInstance.GetClient(60000, true).ExecuteAsync<TResponse>(request);

                if (responseApi.IsSuccessful)
                {
                    response = responseApi.Data;
                }
                else
                {
                    WebApiClientException webException = ParseException(responseApi);
                    ReportCrash(url, webException, "ExecutePut<TRequest, TResponse>-IsScuccessStatusCode=false", responseApi.StatusCode);
                    throw webException;
                }
            }
            catch (WebApiClientException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ReportCrash(url, ex, "ExecutePut<TRequest, TResponse>-Exception", null, false);
                throw new WebApiClientException(System.Net.HttpStatusCode.InternalServerError, ex.Message, ex);
            }

            return response;
        }
        #endregion POST

        #region DELETE
        /// <summary>
        /// DELETE with no body or result; as with the GET methods, request building is inside the
        /// try so build failures go through the same catches.
        /// </summary>
        private async Task ExecuteDelete(string url, int apiVersion)
        {
            try
            {
                var request = await FillRequestData(url, Method.Delete, apiVersion.ToString());
                var cancellationTokenSource = new CancellationTokenSource();
                var httpResponse = await WebApiClient.WebApiClientInstance.GetClient(60000, true).ExecuteAsync(request, cancellationTokenSource.Token);
                if (httpResponse.IsSuccessful)
                {

                }
                else
                {
                    WebApiClientException exp = ParseException(httpResponse);
                    ReportCrash(url, exp, "ExecuteDelete-IsScuccessStatusCode=false", httpResponse.StatusCode);
                    throw exp;
                }
            }
            catch (WebApiClientException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ReportCrash(url, ex, "ExecuteDelete-Exception", null, false);               
                throw new WebApiClientException(System.Net.HttpStatusCode.InternalServerError, ex.Message, ex);
            }
        }

        /// <summary>
        /// Same as ExecuteDelete but returns the response body deserialized into TResponse.
        /// </summary>
        private async Task<TResponse> ExecuteDelete<TResponse>(string url, int apiVersion)
        {
            TResponse response = default(TResponse);
            try
            {
                var request = await FillRequestData(url, Method.Delete, apiVersion.ToString());
                var cancellationTokenSource = new CancellationTokenSource();
                var httpResponse = await WebApiClient.WebApiClientInstance.GetClient(60000, true).ExecuteAsync<TResponse>(request, cancellationTokenSource.Token);
                if (httpResponse.IsSuccessful)
                {
                    response = httpResponse.Data;
                }
                else
                {
                    WebApiClientException ex = ParseException(httpResponse);
                    ReportCrash(url, ex, "ExecuteDelete<TResponse>-IsScuccessStatusCode=false", httpResponse.StatusCode);
                    throw ex;
                }
            }
            catch (WebApiClientException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ReportCrash(url, ex, "ExecuteDelete<TResponse>-Exception", null, false);
                throw new WebApiClientException(System.Net.HttpStatusCode.InternalServerError, ex.Message, ex);
            }

            return response;
        }

        /// <summary>
        /// Posts the bytes as a multipart file part with field name image and file name image.jpg;
        /// RequestFormat is set to JSON, but no JSON body is added.
        /// </summary>
        private async Task ExecuteUploadBinary(string url, int apiVersion, byte[] data)
        {
            var request = await FillRequestData(url, Method.Post, apiVersion.ToString());
            request.RequestFormat = DataFormat.Json;
            request.AddFile("image", data, "image.jpg");
            try
            {
                var cancellationTokenSource = new CancellationTokenSource();
                var httpResponse = await WebApiClient.WebApiClientInstance.GetClient(60000, true).ExecutePostAsync(request, cancellationTokenSource.Token);
                if (httpResponse.IsSuccessful)
                {
                }
                else
                {
                    var apiException = ParseException(httpResponse);
                    ReportCrash(url, apiException, "ExecuteUploadBinary-IsScuccessStatusCode=false", httpResponse.StatusCode);
                    throw apiException;
                }
            }
            catch (WebApiClientException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ReportCrash(url, ex, "ExecuteUploadBinary-Exception", null, false);               
                throw new WebApiClientException(System.Net.HttpStatusCode.InternalServerError, ex.Message, ex);
            }
        }
        #endregion DELETE

        /// <summary>
        /// Collects Url, Where, Is Api exception, Message and an optional StatusCode into the
        /// report data before sending it with the exception.
        /// </summary>
        private void ReportCrash(string url, Exception ex, string method, System.Net.HttpStatusCode? code = null, bool isApi = true)
        {
            var reportData = new Dictionary<string, string> {
                { "Url", url },
                { "Where", method },
                { "Is Api exception", isApi.ToString() }
            };
            
            // Message prefers the server's ApiError message, then the token-expiry text that
            // ParseException sets, then the exception's own message.
            if(ex is WebApiClientException exception)
            {
                string message = string.Empty;
                var messageFromAPI = exception.Error?.message;
                if (string.IsNullOrEmpty(messageFromAPI))
                {
                    message = !string.IsNullOrEmpty(exception.ExpiredMessage) ? exception.ExpiredMessage : ex.Message;
                }
                else
                {
                    message = messageFromAPI;
                }
                reportData.Add("Message", message);
            }
            else
            {
                reportData.Add("Message", ex.Message);
            }
            
            if (code.HasValue)
            {
                reportData.Add("StatusCode", code.Value.ToString());
            }

            if (ex is WebApiClientException webAPIException)
            {
                CrashReport.Instance.Send(webAPIException, reportData);
            }
            else
            {
                CrashReport.Instance.Send(ex, reportData);
            }
        }

        /// <summary>
        /// Builds the exception in three tiers: a JSON ApiError body is used as is; an HTML body
        /// gets the generic server text for the user and diagnostics with content type, body and
        /// error message; anything else gets the same diagnostics plus RestSharp's error exception
        /// as inner exception. Token errors from WWW-Authenticate are then attached to whichever
        /// exception was built.
        /// </summary>
        private WebApiClientException ParseException(RestResponse httpResponse)
        {
            WebApiClientException exception = null;

            ApiError apiError = null;
            try
            {
                // Any deserialization exception is swallowed so that the HTML and fallback tiers
                // handle bodies that are not an ApiError.
                apiError = JsonConvert.DeserializeObject<ApiError>(httpResponse.Content);
            }
            catch (System.Exception)
            { }

            if (apiError != null)
            {
                exception = new WebApiClientException(httpResponse.StatusCode, apiError);
            }
            else if (httpResponse.ContentType != null && httpResponse.ContentType.ToLower().Contains("text/html"))
            {
                // Textos.ERROR_SERVIDOR is the user-facing text when set; the hard-coded Spanish
                // text is used only when it equals the empty string.
                string messageHTML = Textos.ERROR_SERVIDOR != string.Empty
                    ? Textos.ERROR_SERVIDOR
                    : "Se ha producido un error en el servidor, consulte con el administrador.";
                string exceptionMessage = "RESPUESTA HTML - Revisar log de servidor - Response_ContentType: '" + httpResponse.ContentType + "'" + System.Environment.NewLine
                                        + "Response_Content: '" + httpResponse.Content + "'" + System.Environment.NewLine
                                        + "Response_ErrorMessage: '" + httpResponse.ErrorMessage + "'";
                exception = new WebApiClientException(httpResponse.StatusCode, exceptionMessage, new ApiError() { message = messageHTML });
            }
            else
            {
                string messageInternalServerError = Textos.ERROR_SERVIDOR != string.Empty
                    ? Textos.ERROR_SERVIDOR
                    : "Se ha producido un error en el servidor, consulte con el administrador.";

                // When RestSharp recorded an ErrorMessage, it replaces the generic text as the
                // user-facing message.
                if (httpResponse.ErrorMessage != null)
                {
                    messageInternalServerError = httpResponse.ErrorMessage;
                }
                string exceptionMessage = "RESPUESTA INCONTROLADA - Revisar log de servidor - Response_ContentType: '" + httpResponse.ContentType + "'" + System.Environment.NewLine
                                        + "Response_Content: '" + httpResponse.Content + "'" + System.Environment.NewLine
                                        + "Response_ErrorMessage: '" + httpResponse.ErrorMessage + "'";
                exception = new WebApiClientException(httpResponse.StatusCode, exceptionMessage, httpResponse.ErrorException, new ApiError() { message = messageInternalServerError });
            }

            // The header name is matched with exact case, so only a header named exactly
            // WWW-Authenticate is examined.
            var authenticateWWWParams = httpResponse.Headers.FirstOrDefault(x => x.Name == "WWW-Authenticate");
            if (authenticateWWWParams != null)
            {
                bool hasTokenInfo = (authenticateWWWParams.Value as string)?.Contains("token_error") ?? false;
                if (hasTokenInfo)
                {
                    var wwwHeaderValue = authenticateWWWParams.Value as string;
                    // Reads the one character after token_error and a single separator: for a
                    // value containing token_error=2, the index of token_error plus its 11
                    // characters plus 1 skips the equals sign, and Substring takes "2".
                    var tokenErrorValue = wwwHeaderValue.Substring(wwwHeaderValue.IndexOf("token_error", StringComparison.OrdinalIgnoreCase) + "token_error".Length + 1, 1);
                    // Enum.TryParse accepts a member name or a numeric string; only a successful
                    // parse sets TokenError and the shared expiry message, which ReportCrash then
                    // prefers over the exception message.
                    bool esValor = Enum.TryParse<eTokenError>(tokenErrorValue, out eTokenError tokenError);
                    if (esValor)
                    {
                        exception.TokenError = tokenError;
                        exception.ExpiredMessage = WebApiClient.TokenExpiredMessage;
                    }
                }
            }

            return exception;
        }
        #endregion execute

        /// <summary>
        /// Derived constructors run this first, so urlsWithOutOAuth is set before any request is
        /// built; FillRequestData reads it in OpenID mode.
        /// </summary>
        protected BaseClient()
        {
            this.urlsWithOutOAuth = new List<string>()
            {
                "api/version",
                "api/config"
            };
        }
    }
}
