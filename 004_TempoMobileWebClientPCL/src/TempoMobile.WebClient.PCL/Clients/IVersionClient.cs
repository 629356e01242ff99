/*
 * Contract to read the web API version, either from the configured API or from an external URL
 * configuration with a timeout.
 */
using System.Threading.Tasks;
using TempoMobile.WebClient.PCL.Features.Config;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.WebClient.PCL.Clients
{
	public interface IVersionClient
	{
		Task<WebApiVersion> GetVersionAsync();
		Task<WebApiVersion> GetVersionConfiguracionExternaAsync(FeatureConfiguration urlConfig, int timeout);
	}
}
