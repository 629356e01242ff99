/*
 * Maps each client operation to a relative server route and, on most members, a FeatureVersion
 * entry, by putting Url and FeatureVersion attributes on enum members grouped by area. The enums
 * hold no logic. A caller reads a member's attributes to build the request path from the numbered
 * placeholders and to get the FeatureVersion arguments. Several members share one route, so the
 * member is the lookup key, not the route.
 */
using TempoMobile.WebClient.PCL.Attributes;
using TempoMobile.WebClient.PCL.Enumerations;

namespace TempoMobile.WebClient.PCL.Features
{
    /// <summary>
    /// The members after VALIDATE_MASSIVE_POST reuse earlier templates with the same FeatureVersion
    /// arguments. MyValidations matches ANOTACIONES_GET, MyPetitionsPage matches ANOTACION_POST and
    /// ANOTACION_PUT, Validations matches MY_VALIDATIONS_POST, MyVariables matches
    /// MY_VARIABLES_GET, and ValidationsPage matches VALIDATIONS_POST.
    /// </summary>
    public enum AnotacionesFeatures
    {
        /// <summary>
        /// The three slots are filled by position. With String.Format and the arguments a, b, c,
        /// this gives api/anotaciones/a?fechaInicio=b&amp;fechaFin=c, and fewer than three
        /// arguments throws FormatException.
        /// </summary>
        [Url("api/anotaciones/{0}?fechaInicio={1}&fechaFin={2}")]
        [FeatureVersion(2, "3.0.0.0", FeatureState.Available)]
        ANOTACIONES_GET,

        /// <summary>
        /// Needs five arguments: the ANOTACION_DELETE template plus a showIntegrated parameter.
        /// </summary>
        [Url("api/anotaciones/{0}?anotacionId={1}&tipoAnotacion={2}&aplicacion={3}&showIntegrated={4}")]
        [FeatureVersion(2, "3.0.0.0", FeatureState.Available)]
        ANOTACION_GET,

        [Url("api/anotaciones/{0}")]
        [FeatureVersion(2, "3.0.0.0", FeatureState.Available)]
        ANOTACION_POST,

        [Url("api/anotaciones/{0}")]
        [FeatureVersion(2, "3.0.0.0", FeatureState.Available)]
        ANOTACION_PUT,

        [Url("api/anotaciones/{0}?anotacionId={1}&tipoAnotacion={2}&aplicacion={3}")]
        [FeatureVersion(2, "3.0.0.0", FeatureState.Available)]
        ANOTACION_DELETE,

        [Url("api/anotaciones/{0}/festivos?years={1}")]
        [FeatureVersion(2, "3.0.0.0", FeatureState.Available)]
        HOLIDAYS_GET,
		
		/// <summary>
		/// Takes the same statesToShow query as VALIDATIONS_POST but uses the consultas path, not
		/// the validacion path, so the two members are not interchangeable.
		/// </summary>
		[Url("api/consultas/{0}/validaciones?statesToShow={1}")]
        [FeatureVersion(2, "3.0.0.0", FeatureState.Available)]
        MY_VALIDATIONS_POST,

        [Url("api/consultas/{0}/variables")]
        [FeatureVersion(2, "3.0.0.0", FeatureState.Available)]
        MY_VARIABLES_GET,

        [Url("api/validacion/{0}/validacionespendientes")]
        [FeatureVersion(2, "3.0.0.0", FeatureState.Available)]
        VALIDATIONS_COUNT_GET,

        [Url("api/validacion/{0}/validaciones?statesToShow={1}")]
        [FeatureVersion(2, "3.0.0.0", FeatureState.Available)]
        VALIDATIONS_POST,

        [Url("api/validacion/{0}/validar")]
        [FeatureVersion(2, "3.0.0.0", FeatureState.Available)]
        VALIDATE_POST,

        [Url("api/validacion/{0}/masivo")]
        [FeatureVersion(2, "3.0.0.0", FeatureState.Available)]
        VALIDATE_MASSIVE_POST,

        [Url("api/anotaciones/{0}?fechaInicio={1}&fechaFin={2}")]
        [FeatureVersion(2, "3.0.0.0", FeatureState.Available)]
        MyValidations,

        [Url("api/anotaciones/{0}")]
        [FeatureVersion(2, "3.0.0.0", FeatureState.Available)]
        MyPetitionsPage,

        [Url("api/consultas/{0}/validaciones?statesToShow={1}")]
        [FeatureVersion(2, "3.0.0.0", FeatureState.Available)]
        Validations,

        [Url("api/consultas/{0}/variables")]
        [FeatureVersion(2, "3.0.0.0", FeatureState.Available)]
        MyVariables,

        [Url("api/validacion/{0}/validaciones?statesToShow={1}")]
        [FeatureVersion(2, "3.0.0.0", FeatureState.Available)]
        ValidationsPage
    }

    public enum BlocFeatures
    {
        [Url("api/bloc/{0}?estado={1}")]
        [FeatureVersion(2, "2.0.0.0", FeatureState.Available)]
        BLOC_GET
    }

    public enum EquipoFeatures
    {
        [Url("api/equipo/{0}?estado={1}")]
        [FeatureVersion(2, "2.0.0.0", FeatureState.Available)]
        EQUIPO_GET,

        [Url("api/equipo/{0}/persona/{1}")]
        [FeatureVersion(2, "2.0.0.0", FeatureState.Available)]
        PERSONA_GET,

        [Url("api/equipo/{0}/imagen/{1}")]
        [FeatureVersion(2, "2.0.0.0", FeatureState.Available)]
        PERSONA_GET_IMAGE
    }

    public enum GeneralFeatures
    {
        [Url("api/Documentos/{0}/thumbnail?documentoId={1}")]
        [FeatureVersion(2, "2.0.0.0", FeatureState.Available)]
        DOCUMENTOS_THUMBNAIL,

        [Url("api/Documentos/{0}?documentoId={1}")]
        [FeatureVersion(2, "2.0.0.0", FeatureState.Available)]
        DOCUMENTOS,

        /// <summary>
        /// VERSION and versionCheck share the api/version template and are the only members of this
        /// enum marked FeatureState.Break.
        /// </summary>
        [Url("api/version")]
        [FeatureVersion(2, "2.0.0.0", FeatureState.Break)]
        VERSION,

        /// <summary>
        /// Has no FeatureVersion attribute, so an attribute lookup on it finds none, as with the
        /// login members and several profile members.
        /// </summary>
        [Url("api/recursos/{0}?fecha={1}")]
        RECURSOS,

        [Url("api/version")]
        [FeatureVersion(2, "2.0.0.0", FeatureState.Break)]
        versionCheck

    }

    public enum LoginFeatures
    {
        /// <summary>
        /// LOGIN and checkLP share this template, which has no {0} slot, unlike the api routes.
        /// </summary>
        [Url("account/login")]
        LOGIN,

        [Url("account/logout")]
        LOGOUT,

        [Url("account/login")]
        checkLP,

        [Url("api/perfiles/{0}/customlink")]
        [FeatureVersion(2, "2.0.0.0", FeatureState.Available)]
        customLink
    }

    public enum MarcajesFeatures
    {

        [Url("api/marcajes")]
        [FeatureVersion(2, "2.0.0.0", FeatureState.Available)]
        MARCAJE_PUT,

        [Url("api/marcajes/{0}")]
        [FeatureVersion(2, "2.0.0.0", FeatureState.Available)]
        MARCAJE_OLD_GET,

        [Url("api/marcajes/{0}")]
        [FeatureVersion(3, "3.0.0.0", FeatureState.Available)]
        MARCAJE_GET,

        [Url("api/marcajes/{0}?fecha={1}")]
        [FeatureVersion(2, "2.0.0.0", FeatureState.Available)]
        MARCAJES_GET_LIST_PAGED,
        
        /// <summary>
        /// The only member with two FeatureVersion attributes, which compiles only because that
        /// attribute allows multiple use. A single-instance lookup such as GetCustomAttribute
        /// throws AmbiguousMatchException on it.
        /// </summary>
        [Url("api/marcajes/{0}?fechaInicio={1}&fechaFin={2}")]
        [FeatureVersion(2, "2.0.0.0", FeatureState.Available)]
        [FeatureVersion(3, "9.0.0.0", FeatureState.Available)]
        MARCAJES_PAGE,

        [Url("api/marcajes/{0}?fechaInicio={1}&fechaFin={2}")]
        [FeatureVersion(2, "2.0.0.0", FeatureState.Available)]
        MARCAJES_GET_UPDATE_DAY_HISTORICO,

        /// <summary>
        /// Uses the same api/marcajes template as MARCAJE_PUT but is marked FeatureState.Break, not
        /// Available.
        /// </summary>
        [Url("api/marcajes")]
        [FeatureVersion(2, "2.0.0.0", FeatureState.Break)]
        MARCAJE_POST,

        [Url("api/marcajes/{0}/hora")]
        MARCAJES_FECHA_HORA,

        [Url("api/marcajes/{0}/marcajeconfirmacion")]
        [FeatureVersion(2, "2.0.1.0", FeatureState.Available)]
        POST_MARCAJE_CONFIRMACION,

        [Url("api/marcajes/{0}?personaId={1}&tipoPersona={2}")]
        [FeatureVersion(2, "2.0.1.0", FeatureState.Available)]
        DELETE_ULTIMO_MARCAJE
    }

    public enum PersonasPresentesFeatures
    {
        [Url("api/personaspresentes/{0}")]
        [FeatureVersion(2, "2.1.0.0", FeatureState.Available)]
        LANZAR_LISTADO_PRESENTES_GET,

        [Url("api/personaspresentes/{0}/puntosreunion")]
        [FeatureVersion(2, "2.1.0.0", FeatureState.Available)]
        PUNTOS_REUNION_GET,

        [Url("api/personaspresentes/{0}/puntosreunion/{1}")]
        [FeatureVersion(2, "2.1.0.0", FeatureState.Available)]
        PERSONAS_POR_PUNTO_REUNION_POST,

        [Url("api/personaspresentes/{0}/persona/{1}/tipo/{2}")]
        [FeatureVersion(2, "2.1.0.0", FeatureState.Available)]
        PERSONA_PRESENTE_DETALLE_GET,

        /// <summary>
        /// LANZAR_LINK and PoliticasPrivacidad share this slotless template ending in a slash.
        /// Their version string is higher than the rest of this enum's.
        /// </summary>
        [Url("api/link/")]
        [FeatureVersion(2, "3.0.7.0", FeatureState.Available)]
        LANZAR_LINK,

        [Url("api/personaspresentes/{0}/desconfirmartodos")]
        [FeatureVersion(2, "2.1.0.0", FeatureState.Available)]
        PERSONAS_PRESENTES_DESCONFIRMAR_TODOS,

        [Url("api/personaspresentes/{0}/tieneAccesoFinEmeregencia")]
        [FeatureVersion(2, "2.1.0.0", FeatureState.Available)]
        TERMINALES_CONFIRMACION_PERMITEN_DESCONFIRMAR_TODOS,

        [Url("api/personaspresentes/{0}")]
        [FeatureVersion(2, "2.1.0.0", FeatureState.Available)]
        ListaPersonasPresentes,

        [Url("api/link/")]
        [FeatureVersion(2, "3.0.7.0", FeatureState.Available)]
        PoliticasPrivacidad
    }

    public enum ProfilesFeatures
    {
        [Url("api/perfiles/{0}")]
        PERFILES_GET,

        [Url("api/perfiles/{0}")]
        PERFILES_PUT,

        /// <summary>
        /// PERFILES_GET_IMAGE, PERFILES_POST_IMAGE and PERFILES_DELETE_IMAGE share one template,
        /// and only the delete member carries a FeatureVersion.
        /// </summary>
        [Url("api/perfiles/{0}/imagen")]
        PERFILES_GET_IMAGE,

        [Url("api/perfiles/{0}/customlink")]
        [FeatureVersion(2, "2.0.0.0", FeatureState.Available)]
        PERFILES_GET_CUSTOMLINK,

        [Url("api/perfiles/{0}/imagen")]
        PERFILES_POST_IMAGE,

        [Url("api/perfiles/{0}/imagen")]
        [FeatureVersion(2, "2.0.0.0", FeatureState.Available)]
        PERFILES_DELETE_IMAGE,
    }
}
