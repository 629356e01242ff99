/*
 * Defines the menu entries and, through attributes on each field, their image, required
 * permissions, text key and, for most of them, an order. Members from Marcajes to Validacion hold
 * distinct numbers from 0 to 15, and MarcajesViewHistorialMenu is 16. Every other member is an
 * alias set equal to one of these, so it is the same value under a second name. Because the
 * attributes target fields, each alias must repeat its original's attributes for lookups to agree.
 */
using TempoMobile.Core.Attributes;
using TempoMobile.WebClient.PCL.Attributes;

namespace TempoMobile.Core.Enumerations
{
    /// <summary>
    /// Implicit numbering runs 0 to 9 up to PersonasPresentes. Link is pinned at 15 and Agenda
    /// restarts at 10, so SolicitudAnotaciones to Validacion take 11 to 14 and no two original
    /// members collide.
    /// </summary>
    public enum eMenuTM
    {
        /// <summary>
        /// Marcajes and MarcajesManual share order 0, text key and image, and differ only in the
        /// required permission.
        /// </summary>
        [AllowInitialPageMenuOption(0)]
        [Description("ap_MENU_MARCAJE")]
        [Permiso(ePermisos.MarcajeSistema)]
        [MenuOptionImage("ic_menu_marcajes")]
        Marcajes,

        [AllowInitialPageMenuOption(0)]
        [Description("ap_MENU_MARCAJE")]
        [Permiso(ePermisos.MarcajeManual)]
        [MenuOptionImage("ic_menu_marcajes")]
        MarcajesManual,

        [AllowInitialPageMenuOption(5)]
        [Description("ap_MENU_EQUIPO")]
        [Permiso(ePermisos.Equipo)]
        [MenuOptionImage("ic_menu_equipo")]
        Equipo,

        /// <summary>
        /// Uses PermisoNoRequerido, the -1 permission, like Logout, Empty and Link.
        /// </summary>
        [AllowInitialPageMenuOption(9)]
        [Description("ap_MENU_PERFILPERSONAL")]
        [Permiso(ePermisos.PermisoNoRequerido)]
        [MenuOptionImage("profile")]
        PerfilPersonal,

        [AllowInitialPageMenuOption(8)]
        [Description("ap_MENU_CONFIGURACION")]
        [Permiso(ePermisos.Configuracion)]
        [MenuOptionImage("settings_black")]
        Configuracion,

        /// <summary>
        /// Logout, Empty and Link carry no AllowInitialPageMenuOption, so they have no order.
        /// </summary>
        [Description("ap_MENU_SALIR")]
        [Permiso(ePermisos.PermisoNoRequerido)]
        [MenuOptionImage("logout")]
        Logout,

        /// <summary>
        /// Empty is the only non-alias member without a Description.
        /// </summary>
        [Permiso(ePermisos.PermisoNoRequerido)]
        [MenuOptionImage("iconmarcajes")]
        Empty,

        [AllowInitialPageMenuOption(6)]
        [Description("ap_MENU_BLOC")]
        [Permiso(ePermisos.VerPresenteAusente)]
        [MenuOptionImage("ic_menu_bloc")]
        BlocTabbedPage,

        [AllowInitialPageMenuOption(6)]
        [Description("ap_MENU_BLOC")]
        [Permiso(ePermisos.Bloc)]
        [MenuOptionImage("ic_menu_equipo")]
        BlocPage,

        [AllowInitialPageMenuOption(7)]
        [Description("ap_MENU_PERSONAS_PRESENTES")]
        [Permiso(ePermisos.PersonasPresentes)]
        [MenuOptionImage("ic_menu_personas_presentes")]
        PersonasPresentes,

        /// <summary>
        /// Link is pinned to 15 so that Agenda can take 10 next. A member added after Validacion
        /// without a value would get 15 and become an alias of Link.
        /// </summary>
        [Description("ap_MENU_LINK")]
        [Permiso(ePermisos.PermisoNoRequerido)]
        [MenuOptionImage("ic_menu_link")]
        Link = 15,

        [AllowInitialPageMenuOption(1)]
        [Description("ap_MENU_AGENDA")]
        [Permiso(ePermisos.Agenda)]
        [MenuOptionImage("ic_menu_agenda")]
        Agenda = 10,

        /// <summary>
        /// Passes Or explicitly, so the two request permissions are stored with Or instead of the
        /// default And.
        /// </summary>
        [AllowInitialPageMenuOption(1)]
        [Description("ap_MENU_AGENDA")]
        [Permiso(eLogicalOperation.Or, ePermisos.SolicitarAnotacionIncidencia,
            ePermisos.SolicitarAnotacionIncidenciaPorHoras)]
        [MenuOptionImage("ic_menu_agenda")] 
        SolicitudAnotaciones,

        
        [AllowInitialPageMenuOption(2)]
        [Description("ap_MIS_VALIDACIONES")]
        [Permiso(ePermisos.ConsultaValidaciones)]
        [MenuOptionImage("ic_menu_mis_validaciones")]
        MisValidaciones,

        [AllowInitialPageMenuOption(3)]
        [Description("ap_MIS_VARIABLES")]
        [Permiso(ePermisos.ConsultaVariables)]
        [MenuOptionImage("ic_menu_mis_variables")]
        MisVariables,

        [AllowInitialPageMenuOption(4)]
        [Description("ap_VALIDACION")]
        [Permiso(ePermisos.Validar)]
        [MenuOptionImage("ic_menu_validacion")]
        Validacion,

        // Nombres del menú (MenuStrategy, RootPageVM): las mismas opciones, con sus atributos
        [AllowInitialPageMenuOption(0)]
        [Description("ap_MENU_MARCAJE")]
        [Permiso(ePermisos.MarcajeSistema)]
        [MenuOptionImage("ic_menu_marcajes")]
        MarcajesViewMenu = Marcajes,

        /// <summary>
        /// AgendaTM equals 10. An enum value cannot record which name produced it, so (eMenuTM)10
        /// means Agenda and AgendaTM alike, and converting it to text may yield either name.
        /// </summary>
        [AllowInitialPageMenuOption(1)]
        [Description("ap_MENU_AGENDA")]
        [Permiso(ePermisos.Agenda)]
        [MenuOptionImage("ic_menu_agenda")]
        AgendaTM = Agenda,

        [AllowInitialPageMenuOption(1)]
        [Description("ap_MENU_AGENDA")]
        [Permiso(eLogicalOperation.Or, ePermisos.SolicitarAnotacionIncidencia,
            ePermisos.SolicitarAnotacionIncidenciaPorHoras)]
        [MenuOptionImage("ic_menu_agenda")]
        Anotaciones = SolicitudAnotaciones,

        [AllowInitialPageMenuOption(2)]
        [Description("ap_MIS_VALIDACIONES")]
        [Permiso(ePermisos.ConsultaValidaciones)]
        [MenuOptionImage("ic_menu_mis_validaciones")]
        ConsultaValidaciones = MisValidaciones,

        [AllowInitialPageMenuOption(3)]
        [Description("ap_MIS_VARIABLES")]
        [Permiso(ePermisos.ConsultaVariables)]
        [MenuOptionImage("ic_menu_mis_variables")]
        ConsultaVariablesPersona = MisVariables,

        [AllowInitialPageMenuOption(4)]
        [Description("ap_VALIDACION")]
        [Permiso(ePermisos.Validar)]
        [MenuOptionImage("ic_menu_validacion")]
        Validaciones = Validacion,

        [AllowInitialPageMenuOption(5)]
        [Description("ap_MENU_EQUIPO")]
        [Permiso(ePermisos.Equipo)]
        [MenuOptionImage("ic_menu_equipo")]
        EquipoTM = Equipo,

        /// <summary>
        /// BlocTM points at BlocPage (8), not BlocTabbedPage, and its attributes match BlocPage's,
        /// including the ic_menu_equipo image.
        /// </summary>
        [AllowInitialPageMenuOption(6)]
        [Description("ap_MENU_BLOC")]
        [Permiso(ePermisos.Bloc)]
        [MenuOptionImage("ic_menu_equipo")]
        BlocTM = BlocPage,

        [AllowInitialPageMenuOption(6)]
        [Description("ap_MENU_BLOC")]
        [Permiso(ePermisos.VerPresenteAusente)]
        [MenuOptionImage("ic_menu_bloc")]
        BlocTMTabbedPage = BlocTabbedPage,

        [AllowInitialPageMenuOption(7)]
        [Description("ap_MENU_PERSONAS_PRESENTES")]
        [Permiso(ePermisos.PersonasPresentes)]
        [MenuOptionImage("ic_menu_personas_presentes")]
        PersonasPresentesTM = PersonasPresentes,

        [Permiso(ePermisos.PermisoNoRequerido)]
        [MenuOptionImage("iconmarcajes")]
        EmptyPage = Empty,

        [Description("ap_MENU_SALIR")]
        [Permiso(ePermisos.PermisoNoRequerido)]
        [MenuOptionImage("logout")]
        CloseSession = Logout,

        /// <summary>
        /// MarcajesViewHistorialMenu is the one new value in this group, 16, with the
        /// RegistroDeJornada permission and no order. A member added after it without a value would
        /// get 17.
        /// </summary>
        [Description("ap_MENU_MARCAJE")]
        [Permiso(ePermisos.RegistroDeJornada)]
        [MenuOptionImage("ic_menu_marcajes")]
        MarcajesViewHistorialMenu = 16
    }
}
