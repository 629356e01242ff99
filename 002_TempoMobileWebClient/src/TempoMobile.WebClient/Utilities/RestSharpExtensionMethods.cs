/*
 * Treats a RestSharp response as successful when its status code falls between 200 and 399
 * inclusive.
 */
using System.Net;
using RestSharp;

namespace TempoMobile.WebClient.Extensions
{
    public static class RestSharpExtensionMethods
    {
        public static bool IsSuccessful(this RestResponse response)
        {
            return response.StatusCode.IsScuccessStatusCode();
        }

        public static bool IsScuccessStatusCode(this HttpStatusCode responseCode)
        {
            int iStatusCode = (int)responseCode;
            // Redirects count too: 304 gives true, while 404 gives false.
            return iStatusCode >= 200 && iStatusCode <= 399;
        }
    }
}
