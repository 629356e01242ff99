using Newtonsoft.Json;
using System;
using System.Net;
using System.Threading.Tasks;
using TempoMobile.WebClient.PCL.Clients;
using TempoMobile.WebClient.PCL.Features;
using TempoMobile.WebClient.PCL.Features.Config;
using TempoMobile.WebClient.PCL.Features.Extensions;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.WebClient.Clients
{
	internal class VersionClient : BaseClient, IVersionClient
	{
		public async Task<WebApiVersion> GetVersionAsync()
		{
			var configuration = GeneralFeatures.VERSION.GetConfiguration();

			WebApiVersion response = null;
			try
			{
				response = await GetAsync<WebApiVersion>(configuration);
			}
			catch (JsonSerializationException)
			{
				// PAra comprobar si es problema de la app.
				var response2 = await GetAsync<int>(configuration, 1);

				try
				{
					response = new WebApiVersion()
					{
						WebApiInBreak = true,
					};
				}
				catch (Exception)
				{
					//Así no rebentamos la app.
				}
			}
			return response;
		}

		/// <summary>
		/// Include options parameter to judge problems in distint context
		/// </summary>
		/// <returns></returns>
		public async Task<WebApiVersion> GetVersionConfiguracionExternaAsync(FeatureConfiguration urlConfig, int timeout)
		{
			WebApiVersion response = null;
			try
			{
				response = await TestConnectionTaskAsync<WebApiVersion>(urlConfig, timeout);
			}
			catch (JsonSerializationException)
			{
				// PAra comprobar si es problema de la app.
				var response2 = await GetAsync<int>(urlConfig, 1);

				try
				{
					response = new WebApiVersion()
					{
						WebApiInBreak = true,
					};
				}
				catch (Exception)
				{
					//Así no rebentamos la app.
				}
			}
			return response;
		}
	}
}
