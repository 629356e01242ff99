/*
 * Stores the signed-in user's session state (connection and authentication flags, identity,
 * tokens, timestamps, preferences) as named keys in a persistent Plugin.Settings store. Each
 * property reads its value with a fixed fallback when the key is missing and writes through at
 * once, so every caller sees the same shared state. The password is stored encrypted through
 * CryptoHelper and decrypted on each read. ObtenerAuthHeader builds an encoded credential string
 * from the stored username and password.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using TempoMobile.Core.Helpers;

namespace TempoMobile.Core; public static partial class TMSettings
{
    public static class UsuarioSettings
    {
        /// <summary>
        /// Stays null until the first AppSettings read or write, so the platform store is only
        /// resolved when it is first needed.
        /// </summary>
        private static Lazy<ISettings> _appSettings;
        public static ISettings AppSettings
        {
            get
            {
                // The null check runs without a lock. PublicationOnly lets several threads run the
                // factory, but only the first result is kept.
                if (_appSettings == null)
                {
                    _appSettings = new Lazy<ISettings>(() => CrossSettings.Current, System.Threading.LazyThreadSafetyMode.PublicationOnly);
                }

                return _appSettings.Value;
            }
            set
            {
                // An assignment replaces the store for every later property access, for example
                // with an in-memory ISettings. Values already in the previous store are not
                // carried over.
                _appSettings = new Lazy<ISettings>(() => value, System.Threading.LazyThreadSafetyMode.PublicationOnly);
            }
        }

        public static bool CONECTADO
        {
            get { return AppSettings.GetValueOrDefault("CONECTADO", false); }
            set { AppSettings.AddOrUpdateValue("CONECTADO", value); }
        }

        public static bool AUTENTICADO
        {
            get { return AppSettings.GetValueOrDefault("AUTENTICADO", false); }
            set { AppSettings.AddOrUpdateValue("AUTENTICADO", value); }
        }

        public static int ID
        {
            get { return AppSettings.GetValueOrDefault("ID", 0); }
            set { AppSettings.AddOrUpdateValue("ID", value); }
        }

        public static string USERNAME
        {
            get { return AppSettings.GetValueOrDefault("USERNAME", string.Empty); }
            set { AppSettings.AddOrUpdateValue("USERNAME", value); }
        }

        public static string PASSWORD
        {
            // A missing key passes an empty string to Decrypt. If Decrypt returns null, callers
            // get an empty string rather than null.
            get { return CryptoHelper.Decrypt(AppSettings.GetValueOrDefault("PASSWORD", string.Empty)) ?? string.Empty; }
            // The value is encrypted before it is written, so the stored entry never holds the
            // plain text passed in.
            set { AppSettings.AddOrUpdateValue("PASSWORD", CryptoHelper.Encrypt(value)); }
        }

        public static string EMAIL
        {
            get { return AppSettings.GetValueOrDefault("EMAIL", string.Empty); }
            set { AppSettings.AddOrUpdateValue("EMAIL", value); }
        }

        public static string IDIOMA
        {
            get { return AppSettings.GetValueOrDefault("IDIOMA", string.Empty); }
            set { AppSettings.AddOrUpdateValue("IDIOMA", value); }
        }

        public static string NOMBRE_COMPLETO
        {
            get { return AppSettings.GetValueOrDefault("NOMBRE_COMPLETO", string.Empty); }
            set { AppSettings.AddOrUpdateValue("NOMBRE_COMPLETO", value); }
        }

        public static long FECHA_ULTIMA_SINCRONIZACION
        {
            // Returns 0 when no value has been stored, so 0 reads as never set.
            get { return AppSettings.GetValueOrDefault("FECHA_ULTIMA_SINCRONIZACION", 0L); }
            set { AppSettings.AddOrUpdateValue("FECHA_ULTIMA_SINCRONIZACION", value); }
        }

        public static long FECHA_ULTIMO_LOGIN
        {
            get { return AppSettings.GetValueOrDefault("FECHA_ULTIMO_LOGIN", 0L); }
            set { AppSettings.AddOrUpdateValue("FECHA_ULTIMO_LOGIN", value); }
        }

        public static int PAGINA_INICIAL
        {
            // Returns -1 when the key is absent, not 0.
            get { return AppSettings.GetValueOrDefault("PAGINA_INICIAL", -1); }
            set { AppSettings.AddOrUpdateValue("PAGINA_INICIAL", value); }
        }

        public static string COMENTARIO_ESTADO
        {
            get { return AppSettings.GetValueOrDefault("COMENTARIO_ESTADO", string.Empty); }
            set { AppSettings.AddOrUpdateValue("COMENTARIO_ESTADO", value); }
        }

        public static string NOMBRE
        {
            get { return AppSettings.GetValueOrDefault("NOMBRE", string.Empty); }
            set { AppSettings.AddOrUpdateValue("NOMBRE", value); }
        }

        public static int VALIDACIONES_PENDIENTES
        {
            get { return AppSettings.GetValueOrDefault("VALIDACIONES_PENDIENTES", 0); }
            set { AppSettings.AddOrUpdateValue("VALIDACIONES_PENDIENTES", value); }
        }
        public static string IDTOKEN
        {
            get { return AppSettings.GetValueOrDefault("IDTOKEN", string.Empty); }
            set { AppSettings.AddOrUpdateValue("IDTOKEN", value); }
        }
        public static string ACCESSTOKEN
        {
            get { return AppSettings.GetValueOrDefault("ACCESSTOKEN", string.Empty); }
            set { AppSettings.AddOrUpdateValue("ACCESSTOKEN", value); }
        }
        public static string REFRESHTOKEN
        {
            get { return AppSettings.GetValueOrDefault("REFRESHTOKEN", string.Empty); }
            set { AppSettings.AddOrUpdateValue("REFRESHTOKEN", value); }
        }
        public static DateTime AUTHENTICATIONTIME
        {
            // DateTime.MinValue is returned when the key is absent, so comparing it against the
            // current time treats a missing entry as already past.
            get { return AppSettings.GetValueOrDefault("AUTHENTICATIONTIME", DateTime.MinValue); }
            set { AppSettings.AddOrUpdateValue("AUTHENTICATIONTIME", value); }
        }
        public static DateTime ACCESSTOKENEXPIRATION
        {
            get { return AppSettings.GetValueOrDefault("ACCESSTOKENEXPIRATION", DateTime.MinValue); }
            set { AppSettings.AddOrUpdateValue("ACCESSTOKENEXPIRATION", value); }
        }
        public static DateTime REFRESHTOKENEXPIRATIONLIMITED
        {
            get { return AppSettings.GetValueOrDefault("REFRESHTOKENEXPIRATIONLIMITED", DateTime.MinValue); }
            set { AppSettings.AddOrUpdateValue("REFRESHTOKENEXPIRATIONLIMITED", value); }
        }
        public static bool CANCHANGEPASSWORD
        {
            get { return AppSettings.GetValueOrDefault("CANCHANGEPASSWORD", false); }
            set { AppSettings.AddOrUpdateValue("CANCHANGEPASSWORD", value); }
        }
        /// <summary>
        /// A plain static property and not a stored key, so it lives only in memory and resets to
        /// false when the process restarts.
        /// </summary>
        public static bool RefreshingToken { get; set; }
        /// <summary>
        /// Returns an empty string unless both the username and the decrypted password are
        /// non-empty. The result holds only the encoded credentials, with no scheme prefix.
        /// </summary>
        public static string ObtenerAuthHeader()
        {
            string authHeader = string.Empty;

            // Each property access reads the store again, and PASSWORD decrypts each time it is
            // read.
            if (!string.IsNullOrEmpty(USERNAME) && !string.IsNullOrEmpty(PASSWORD))
            {
                string headerData = string.Format("{0}:{1}", USERNAME, PASSWORD);
                // Username "ana" and password "x1" give "ana:x1". Its six UTF-8 bytes encode to
                // "YW5hOngx".
                authHeader = Convert.ToBase64String(Encoding.UTF8.GetBytes(headerData));
            }

            return authHeader;
        }
    }
}
