/*
 * Facade over the web API that exposes one typed client per area of the service. Init takes the
 * base URL and two message texts, one general and one for token expiry, and an Initialized event
 * is exposed alongside it. AddHeader takes a header key and value. GetTokensInfo returns token
 * details as text.
 */
using System;
using TempoMobile.WebClient.PCL.Models;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Clients;

namespace TempoMobile.WebClient.PCL
{
	public interface IWebApiClient
	{
		event EventHandler Initialized;

		IBlocClient BlocClient { get; }
		IConfigClient ConfigClient { get; }
		IDocumentosClient DocumentosClient { get; }
		IEquipoClient EquipoClient { get; }
		ILoginClient LoginClient { get; }
		IMarcajesClient MarcajesClient { get; }
		IPerfilesClient PerfilesClient { get; }
		IPersonasPresentesClient PersonasPresentesClient { get; }
		IRecursosClient RecursosClient { get; }
		IVersionClient VersionClient { get; }
		IAnotacionesClient AnotacionesClient { get; }

		void Init(string apiUrl, string errorGeneralText, string tokenExpiredText);
		void AddHeader(string key, string value);

		string GetTokensInfo();
	}
}
