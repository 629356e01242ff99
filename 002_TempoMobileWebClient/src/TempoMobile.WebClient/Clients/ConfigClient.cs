/*
 * Fetches the application's configuration entries from the CONFIG_GET endpoint through
 * BaseClient's GetAsync, deserialized as a sequence of Configuracion. The endpoint takes no URL
 * parameters, so its configuration is used unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RestSharp;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.Core.WebApiHelpers.Enumerations;
using TempoMobile.Core.WebApiHelpers.Enumerations.Features;
using TempoMobile.WebClient.PCL.Clients;
using TempoMobile.WebClient.PCL.Features.Extensions;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.WebClient.Clients
{
	internal class ConfigClient : BaseClient, IConfigClient
	{
		public async Task<IEnumerable<Configuracion>> GetConfiguracionAsync()
		{
			var urlConfig = ConfigFeatures.CONFIG_GET.GetConfiguration();
			var result = await base.GetAsync<IEnumerable<Configuracion>>(urlConfig);
			return result;
		}
	}
}
