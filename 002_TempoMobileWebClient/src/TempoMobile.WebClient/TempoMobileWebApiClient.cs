/*
 * Abstract base for a web API client that exposes one sub-client per area of the API and builds
 * configured RestSharp clients on demand. The constructor creates every sub-client and registers
 * the first constructed instance in a static field. Init must run before GetClient, because
 * GetClient parses ApiUrl and would throw while it is still null. Each GetClient call returns a
 * new RestClient, but all of them share this instance's cookie container, so cookies persist
 * across requests.
 */
using System;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using TempoMobile.Core.Helpers;
using TempoMobile.WebClient.Clients;
using TempoMobile.WebClient.Headers;
using TempoMobile.WebClient.PCL.Clients;

namespace TempoMobile.WebClient
{
    public abstract class WebApiClient
    {
        /// <summary>
        /// Holds the first instance constructed; later instances do not replace it.
        /// </summary>
        internal static WebApiClient WebApiClientInstance;

        public event EventHandler Initialized;

        /// <summary>
        /// Static, so SetTextResources on any instance changes these texts for every instance.
        /// </summary>
        public static string ErrorGeneralText;
        public static string TokenExpiredMessage;

        private CookieContainer cookieContainer;

        /// <summary>
        /// Created on first access and then reused, so every RestClient from GetClient sends and
        /// stores the same cookies.
        /// </summary>
        internal CookieContainer CookieContainer => this.cookieContainer ?? (this.cookieContainer = new CookieContainer());

        public string ApiUrl { get; private set; }

        public abstract bool UsuarioConectado { get; }

        public IBlocClient BlocClient { get; private set; }
        public IDocumentosClient DocumentosClient { get; private set; }
        public IEquipoClient EquipoClient { get; private set; }
        public ILoginClient LoginClient { get; private set; }
        public IMarcajesClient MarcajesClient { get; private set; }
        public IPerfilesClient PerfilesClient { get; private set; }
        public IPersonasPresentesClient PersonasPresentesClient { get; private set; }
        public IRecursosClient RecursosClient { get; private set; }
        public IVersionClient VersionClient { get; private set; }
        public IAnotacionesClient AnotacionesClient { get; private set; }
        public IConfigClient ConfigClient { get; private set; }
        public abstract string AuthHeader { get; }
        public abstract string IdTokenHeader { get; }

        internal WebApiClient()
        {
            BlocClient = new BlocClient();
            ConfigClient = new ConfigClient();
            DocumentosClient = new DocumentosClient();
            EquipoClient = new EquipoClient();
            LoginClient = new LoginClient();
            MarcajesClient = new MarcajesClient();
            PerfilesClient = new PerfilesClient();
            PersonasPresentesClient = new PersonasPresentesClient();
            RecursosClient = new RecursosClient();
            VersionClient = new VersionClient();
            AnotacionesClient = new AnotacionesClient();

            // Only the first instance registers itself.
            if (WebApiClientInstance == null)
                WebApiClientInstance = this;
        }

        /// <summary>
        /// Also overwrites the static text resources shared by all instances.
        /// </summary>
        public void Init(string apiUrl, string errorGeneralText, string tokenExpiredMessage)
        {
            ApiUrl = ValidatorsHelpers.UrlHaveForms(apiUrl);
            SetTextResources(errorGeneralText, tokenExpiredMessage);
        }

        public void AddHeader(string key, string value)
        {
            HeadersManager.AddHeader(key, value);
        }

        public void SetTextResources(string errorGeneralText, string tokenExpiredMessage)
        {
            ErrorGeneralText = errorGeneralText;
            TokenExpiredMessage = tokenExpiredMessage;
        }

        public abstract string GetTokensInfo();

        public RestClient GetClient(int timeout = 60000, bool failOnDeserializationError = true)
        {
            var uri = new Uri(this.ApiUrl);

            var url = $"{uri.Scheme}://{uri.Host}{uri.LocalPath}";

            if (!uri.IsDefaultPort)
            {
                url = $"{uri.Scheme}://{uri.Host}:{uri.Port}{uri.LocalPath}";
            }

            // The timeout is in milliseconds, so the default of 60000 is 60 seconds.
            var options = new RestClientOptions(url)
            {
                MaxTimeout = timeout,
                CookieContainer = CookieContainer,
                FailOnDeserializationError = failOnDeserializationError
            };

            // Bodies use camelCase property names, leave out null values and carry no type names.
            var optionsNewtonsoft = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                DefaultValueHandling = DefaultValueHandling.Include,
                TypeNameHandling = TypeNameHandling.None,
                NullValueHandling = NullValueHandling.Ignore,
                Formatting = Formatting.None,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
            };

            var client = new RestClient(options).UseNewtonsoftJson(optionsNewtonsoft);

            return client;
        }
    }
}
