/*
 * Lists configuration parameters, each with an explicit number from 1 to 13 and a string key given
 * through KeySettings.
 */
using TempoMobile.Core.Attributes;

namespace TempoMobile.Core.Enumerations
{
    public enum eParametroConfiguracion
    {
        /// <summary>
        /// Numbering starts at 1, so default(eParametroConfiguracion), which is 0, names no member
        /// and has no key.
        /// </summary>
        [KeySettings("TIPO_INICIO_SESION")]
        TipoInicioSession = 1,
        [KeySettings("SENTIDO_PASO_OBLIGADO")]
        SentidoPasoObligado = 2,
        [KeySettings("ACCESO_TAREAS")]
        AccesoTareas = 3,
        [KeySettings("USERNAME_MIN_SIZE")]
        UsernameMinSize = 4,
        [KeySettings("PASSWORD_MIN_SIZE")]
        PasswordMinSize = 5,
        [KeySettings("ELIMINACION_PETICION")]
        EliminacionPeticion = 6,
        [KeySettings("OPEN_ID_ISSUER_ENDPOINT_URL")]
        OpenIDIssuerEndpointUrl = 7,
        [KeySettings("OPEN_ID_CLIENT_ID")]
        OpenIDClientId = 8,
        [KeySettings("OPEN_ID_CLIENT_SECRET")]
        OpenIDClientSecret = 9,
        [KeySettings("OPEN_ID_CLAIMS_USERNAME")]
        OpenIDClaimsUsername = 10,
        [KeySettings("OPEN_ID_SCOPE")]
        OpenIDScope = 11,
        [KeySettings("OPEN_ID_LOAD_PROFILE")]
        OpenIDLoadProfile = 12,
        [KeySettings("ENABLE_PRIVACY_POICIES")]
        EnablePrivacyPolicies = 13
    }
}
