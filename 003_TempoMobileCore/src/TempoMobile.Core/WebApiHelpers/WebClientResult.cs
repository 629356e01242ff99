/*
 * Outcome of a guarded remote call: whether it succeeded, which connectivity check failed, and any
 * web API exception.
 */
using TempoMobile.WebClient.PCL.Exceptions;

namespace TempoMobile.Core.WebApiHelpers
{
    public class WebClientResult
    {
        public bool Success { get; set; }

        public bool NoConnectivity { get; set; }

        public bool NoServerConnectivity { get; set; }

        public WebApiClientException WebApiException { get; set; }
    }
}
