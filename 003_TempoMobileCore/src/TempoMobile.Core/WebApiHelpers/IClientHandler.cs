/*
 * Supplies the HttpClient that web requests are sent with.
 */
using System.Net.Http;

namespace TempoMobile.Core.WebApiHelpers
{
    public interface IClientHandler
    {
        HttpClient GetHttpClient();
    }
}
