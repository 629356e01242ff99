/*
 * Extension that sets a request's Authorization header and returns the request, allowing call
 * chaining.
 */
using RestSharp;

namespace TempoMobile.WebClient.Extensions
{
    internal static class RestRequestExtensions
    {
        public static RestRequest AddTokenHeader(this RestRequest request, string token)
        {
            request?.AddHeader("Authorization", token);

            return request;
        }
    }
}
