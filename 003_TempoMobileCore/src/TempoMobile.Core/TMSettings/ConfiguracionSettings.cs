/*
 * Exposes typed application settings kept in a shared ISettings key-value store. Each property
 * reads its value with a fixed default and writes it straight back under its key. Some keys are
 * string literals; others come from the KeySettingsAttribute on eParametroConfiguracion members
 * and are resolved once in static field initializers. Every read and write goes through
 * AppSettings, which binds lazily to CrossSettings.Current unless another store is assigned first.
 * Assigning a store redirects all later access. Apart from the login, OpenID and privacy
 * properties, AddOrUpdateSettings writes a boolean under any non-empty key.
 */
using System;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using TempoMobile.Core.Enumerations;
using TempoMobile.WebClient.PCL.Extensions;
using System.Collections.Generic;
using System.Threading;
using TempoMobile.Core.Attributes;

namespace TempoMobile.Core; public static partial class TMSettings
{
    public static class ConfiguracionSettings
    {
		#region Setting Constants
		/// <summary>
		/// Holds the store behind AppSettings; it stays null until the first get or set.
		/// </summary>
		private static Lazy<ISettings> _appSettings;
        /// <summary>
        /// Each key is looked up once, when the class is first initialized, and the matching
        /// property then reuses it.
        /// </summary>
        private static readonly string TIPO_INICIO_SESION_KEY = eParametroConfiguracion.TipoInicioSession.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string SENTIDO_PASO_OBLIGADO_KEY = eParametroConfiguracion.SentidoPasoObligado.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string ACCESO_TAREAS_KEY = eParametroConfiguracion.AccesoTareas.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string USERNAME_MIN_SIZE_KEY   = eParametroConfiguracion.UsernameMinSize.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string PASSWORD_MIN_SIZE_KEY = eParametroConfiguracion.PasswordMinSize.GetAttribute<KeySettingsAttribute>().Key;
        private static readonly string ELIMINACION_PETICION_KEY = eParametroConfiguracion.EliminacionPeticion.GetAttribute<KeySettingsAttribute>().Key;

		#endregion


        /// <summary>
        /// The getter creates the Lazy on first use in PublicationOnly mode. If threads race on
        /// Value, the factory may run more than once, but all callers get the first published
        /// store. The setter wraps the given store in a new Lazy, which every later read and write
        /// then uses.
        /// </summary>
        public static ISettings AppSettings
		{
			get
			{
                if (_appSettings == null)
                {
                    _appSettings = new Lazy<ISettings>(() => CrossSettings.Current, LazyThreadSafetyMode.PublicationOnly);
                }

				return _appSettings.Value;
			}
			set { _appSettings = new Lazy<ISettings>(() => value, LazyThreadSafetyMode.PublicationOnly); }
		}

		#region Setting Properties
        public static int TIPO_INICIO_SESION
        {
            // Uses the literal key name; an unset value reads as 0.
            get { return AppSettings.GetValueOrDefault("TIPO_INICIO_SESION", 0); }
            set { AppSettings.AddOrUpdateValue("TIPO_INICIO_SESION", value); }
        }

        public static bool SENTIDO_PASO_OBLIGADO
        {
            // This and the other boolean settings without a stated default read as false when
            // unset.
            get { return AppSettings.GetValueOrDefault(SENTIDO_PASO_OBLIGADO_KEY, default(bool)); }
            set { AppSettings.AddOrUpdateValue(SENTIDO_PASO_OBLIGADO_KEY, value); }
        }
        
        public static bool ACCESO_TAREAS
        {
            get { return AppSettings.GetValueOrDefault(ACCESO_TAREAS_KEY, default(bool)); }
            set { AppSettings.AddOrUpdateValue(ACCESO_TAREAS_KEY, value); }
        }

        public static int USERNAME_MIN_SIZE 
        {
            // Unset minimum sizes read as 1, not 0.
            get { return AppSettings.GetValueOrDefault(USERNAME_MIN_SIZE_KEY, 1);  }
            set { AppSettings.AddOrUpdateValue(USERNAME_MIN_SIZE_KEY, value); }
        }
        public static int PASSWORD_MIN_SIZE
        {
            get { return AppSettings.GetValueOrDefault(PASSWORD_MIN_SIZE_KEY, 1); }
            set { AppSettings.AddOrUpdateValue(PASSWORD_MIN_SIZE_KEY, value); }
        }
        

        public static bool ELIMINACION_PETICION
        {
            get { return AppSettings.GetValueOrDefault(ELIMINACION_PETICION_KEY, default(bool)); }
            set { AppSettings.AddOrUpdateValue(ELIMINACION_PETICION_KEY, value); }
        }

        #region OPEN ID
        public static string OPENID_ISSUER_ENDPOINT_URL
        {
            // The OpenID strings read as an empty string when unset, except the redirect URL,
            // which has a built-in default. OPENID_LOAD_PROFILE is unset-true.
            get { return AppSettings.GetValueOrDefault("OPENID_ISSUER_ENDPOINT_URL", string.Empty); }
            set { AppSettings.AddOrUpdateValue("OPENID_ISSUER_ENDPOINT_URL", value); }
        }

        public static string OPENID_CLIENT_ID
        {
            get { return AppSettings.GetValueOrDefault("OPENID_CLIENT_ID", string.Empty); }
            set { AppSettings.AddOrUpdateValue("OPENID_CLIENT_ID", value); }
        }

        public static string OPENID_CLIENT_SECRET
        {
            get { return AppSettings.GetValueOrDefault("OPENID_CLIENT_SECRET", string.Empty); }
            set { AppSettings.AddOrUpdateValue("OPENID_CLIENT_SECRET", value); }
        }

        public static string OPENID_CLAIM_USERNAME
        {
            get { return AppSettings.GetValueOrDefault("OPENID_CLAIM_USERNAME", string.Empty); }
            set { AppSettings.AddOrUpdateValue("OPENID_CLAIM_USERNAME", value); }
        }

        public static string OPENID_CLAIM_USERNAME_EXTERNO
        {
            get { return AppSettings.GetValueOrDefault("OPENID_CLAIM_USERNAME_EXTERNO", string.Empty); }
            set { AppSettings.AddOrUpdateValue("OPENID_CLAIM_USERNAME_EXTERNO", value); }
        }

        public static string OPENID_SCOPE
        {
            get { return AppSettings.GetValueOrDefault("OPENID_SCOPE", string.Empty); }
            set { AppSettings.AddOrUpdateValue("OPENID_SCOPE", value); }
        }

        public static string OPENID_REDIRECT_URL
        {
            get { return AppSettings.GetValueOrDefault("OPENID_REDIRECT_URL", "https://login.example/"); }
            set { AppSettings.AddOrUpdateValue("OPENID_REDIRECT_URL", value); }
        }

        public static bool OPENID_LOAD_PROFILE
        {
            get { return AppSettings.GetValueOrDefault("OPENID_LOAD_PROFILE", true); }
            set { AppSettings.AddOrUpdateValue("OPENID_LOAD_PROFILE", value); }
        }
        #endregion
        #endregion

        public static bool HABILITAR_POLITICAS_PRIVACIDAD
        {
            get
            {
                // The key is declared separately in the getter and the setter, so both must stay
                // identical for a write to be read back.
                const string _key = "HABILITAR_POLITICAS_PRIVACIDAD";

                return AppSettings.GetValueOrDefault(_key, default(bool));
            }
            set
            {
                const string _key = "HABILITAR_POLITICAS_PRIVACIDAD";

                AppSettings.AddOrUpdateValue(_key, value);
            }
        }

        /// <summary>
        /// Método que añade o actualiza un parámetro de tipo booleano de Settings
        /// </summary>
        /// <param name="key">clave del parámetro</param>
        /// <param name="value">valor booleano del parámetro</param>
        public static void AddOrUpdateSettings(string key, bool value)
        {
            // Null and empty keys are both reported as ArgumentNullException; the value itself is
            // written without checks.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            AppSettings.AddOrUpdateValue(key, value);
        }
    }
}
