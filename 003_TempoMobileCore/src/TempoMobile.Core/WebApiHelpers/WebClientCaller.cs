/*
 * Wraps remote calls so callers get a result object instead of exceptions. Both ExecuteAction
 * overloads first check device and server reachability through IsConnected and then run the
 * action. They record success, connectivity flags or the caught WebApiClientException; a 401 also
 * raises the global unauthorized event.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using TempoMobile.Core.NotificationCenter;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.WebClient.PCL.Exceptions;

namespace TempoMobile.Core.WebApiHelpers
{
    public class WebClientCaller : IWebClientCaller
    {
        IConfiguracionService _configuracionService;
        public WebClientCaller(IConfiguracionService configuracionService)
        {
            _configuracionService = configuracionService;

        }
        
        public async Task<bool> IsConnected()
        {
            var hasInternetConnection = Reachability.Instance.Service.GetIsConnected();
            // A configured port of -1 counts as unreachable without probing; otherwise the host
            // and port are probed with 5000 as the timeout value.
            var hasConnectionService = _configuracionService.Port == -1 ? false : await Reachability.Instance.Service.GetIsRemoteReachable(_configuracionService.Host, _configuracionService.Port,5000);

            return hasInternetConnection && hasConnectionService;
        }

        public async Task<WebClientResult> ExecuteAction(Func<Task> actionToExecute)
        {
            WebClientResult result = new WebClientResult();
            try
            {
                if (!await IsConnected())
                {
                    result.Success = false;
                    result.NoConnectivity = true;
                    // Set from device connectivity: true means the device is online but the server
                    // is unreachable, and false means the device itself is offline.
                    result.NoServerConnectivity = Reachability.Instance.Service.GetIsConnected();
                    return result;
                }

                await actionToExecute();

                result.Success = true;
            }
            catch (WebApiClientException ex)
            {
                result.Success = false;
                result.WebApiException = ex;

                // Unauthorized responses also notify listeners with the exception's
                // UnauthorizedError, besides being returned in the result.
                if (result.WebApiException.HttpStatusCode == HttpStatusCode.Unauthorized)
                {
                    Unauthorized.RaiseUnauthorizedEvent(result.WebApiException.UnauthorizedError);
                }
            }
            catch (Exception)
            {
                // Other exceptions only set Success to false; no details are kept.
                result.Success = false;
            }

            return result;
        }

        public async Task<WebClientResult<T>> ExecuteAction<T>(Func<Task<T>> actionToExecute)
        {
            WebClientResult<T> result = new WebClientResult<T>();

            try
            {
                if (!await IsConnected())
                {
                    result.Success = false;
                    result.NoConnectivity = true;
                    result.NoServerConnectivity = Reachability.Instance.Service.GetIsConnected();
                    return result;
                }

                var response = await actionToExecute();

                result.Success = true;
                // Result is set only on success; failed calls leave it at default(T).
                result.Result = response;
            }
            catch (WebApiClientException ex)
            {
                result.Success = false;
                result.WebApiException = ex;

                if (result.WebApiException.HttpStatusCode == HttpStatusCode.Unauthorized)
                {
                    Unauthorized.RaiseUnauthorizedEvent(result.WebApiException.UnauthorizedError);
                }
            }
            catch (Exception)
            {
                result.Success = false;
            }

            return result;
        }
    }
}
