/*
 * Builds the side menu from settings and maps each eMenuTM target to the view model type whose
 * page the view factory resolves. BuildMenu creates every candidate SideMenuItem, keeps the first
 * visible item of each alternative pair, and splits the items into a vertical list and a
 * horizontal list, both filtered by Visible. It also records in a field whether the user is left
 * with no real options, and CheckSinOpcionesMenu runs BuildMenu just to read that flag. When that
 * flag is set, the horizontal options are replaced by a fixed pair from DefaultMenuOptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TempoMobile.Core.Enumerations;
using TempoMobile.Core.Helpers;
using TempoMobile.Core.Services.Interfaces;
using static TempoMobile.Core.TMSettings;
using TempoMobile.Enumerations;
using TempoMobile.Models;
using TempoMobile.ViewModels;
using TempoMobile.ViewModels.Anotaciones;
using TempoMobile.ViewModels.EquipoBloc;
using TempoMobile.ViewModels.Marcajes;
using TempoMobile.ViewModels.PersonasPresentes;
using TempoMobile.WebClient.PCL.Features;
using Xamarin.Essentials;
using Xamarin.Forms;
using Autofac;
using FenveRix.Bootstrapping;
using FenveRix.Factory;
using TempoMobile.WebClient.PCL.Extensions;
using System.Collections.Generic;

namespace TempoMobile.Strategies {
    public class MenuStrategy : IMenuStrategy {

        /// <summary>
        /// Identifiers given to the menu items. Alternative entries, such as the two Marcajes
        /// items, the two Agenda items and the two Bloc items, share one identifier, so
        /// Identificador alone does not tell them apart.
        /// </summary>
        private const string LOGOUT_MENU_OPTION = "LOGOUT";
        private const string MARCAJES_MENU_OPTION = "Marcajes";
        private const string EQUIPO_MENU_OPTION = "Equipo";
        private const string BLOC_MENU_OPTION = "Bloc";
        private const string PERFIL_PERSONAL_MENU_OPTION = "PerfilPersonal";
        private const string CONFIGURACION_INTERNA_MENU_OPTION = "Configuracion";
        private const string EMPTY_PAGE_MENU_OPTION = "EmptyPage";
        private const string PERSONAS_PRESENTES_MENU_OPTION = "PersonasPresentes";
        private const string AGENDA_MENU_OPTION = "Agenda";
        private const string CONSULTA_VALIDACIONES_OPTION = "ConsultaValidaciones";
        private const string CONSULTA_VARIABLES_OPTION = "ConsultaVariables";
        private const string VALIDACION_OPTION = "Validacion";
        private const string LINK_MENU_OPTION = "Link";

        /// <summary>
        /// Static map from menu target to view model type, used by GetPage; a target missing here
        /// makes the dictionary lookup throw KeyNotFoundException.
        /// </summary>
        private static Dictionary<eMenuTM, Type> _pages = new Dictionary<eMenuTM, Type> {
            {eMenuTM.MarcajesViewMenu, typeof(MarcajesPageVM)},
            {eMenuTM.MarcajesViewHistorialMenu, typeof(MarcajesHistorialViewModel)},
            {eMenuTM.AgendaTM, typeof(AgendaMonthPageVM)},
            {eMenuTM.ConsultaValidaciones, typeof(MyValidationsPageVM)},
            {eMenuTM.ConsultaVariablesPersona, typeof(MisVariablesPageVM)},
            {eMenuTM.Anotaciones, typeof(RequestAnnotationPageVM)},
            {eMenuTM.Validacion, typeof(ValidationsPageVM)},
            {eMenuTM.EquipoTM, typeof(EquipoPageVM)},
            {eMenuTM.BlocTMTabbedPage, typeof(BlocTabbedPageVM)},
            {eMenuTM.BlocTM, typeof(BlocPageVM)},
            {eMenuTM.PersonasPresentesTM, typeof(PuntosReunionPageVM)},
            {eMenuTM.PerfilPersonal, typeof(PerfilPersonalPageVM)},
            {eMenuTM.Configuracion, typeof(ConfiguracionPageVM)},
            {eMenuTM.Logout, typeof(LoginPageVM)},
            {eMenuTM.EmptyPage, typeof(EmptyPageVM)},
            {eMenuTM.Link, typeof(LinkPageVM)}
        };

        private readonly IViewFactory _viewFactory;
        /// <summary>
        /// Set by every BuildMenu call and read back by CheckSinOpcionesMenu, so its value reflects
        /// the most recent build.
        /// </summary>
        private bool _sinOpcionesMenu;

        public MenuStrategy() {
            _viewFactory = Bootstrapper.Container.Resolve<IViewFactory>();
        }

        /// <summary>
        /// The dictionary lookup sits outside the try, so an unmapped target throws. Any exception
        /// from resolving the page is swallowed and returned as null, which callers must handle.
        /// </summary>
        public Page GetPage(eMenuTM type) {
            Type pageType = _pages[type];
            try {
                return _viewFactory.Resolve(pageType);
            } catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// Builds the full menu only for its effect on _sinOpcionesMenu and discards the resulting
        /// lists.
        /// </summary>
        public bool CheckSinOpcionesMenu() {
            IEnumerable<SideMenuItem> verticalOptionsAux, horizontalOptionsAux;
            BuildMenu(out verticalOptionsAux, out horizontalOptionsAux);

            return _sinOpcionesMenu;
        }

        /// <summary>
        /// Both outputs start empty so they are assigned on every path. The items are recreated on
        /// each call, so titles and icons follow the current texts and theme.
        /// </summary>
        public void BuildMenu(out IEnumerable<SideMenuItem> verticalOptions, out IEnumerable<SideMenuItem> horizontalOptions) {
            verticalOptions = Enumerable.Empty<SideMenuItem>();
            horizontalOptions = Enumerable.Empty<SideMenuItem>();

            Version currentVersion = new Version(VersionSettings.ApiAssemblyVersion);
            Version requiredVersion = new Version(3, 0, 0);

            // Versions below 3.0.0 use the MarcajesView permission and later ones use MarcajeView.
            // Example: "2.9.1" gives MarcajesView, and so does "3.0", because System.Version
            // counts its missing build part as -1 and ranks it below 3.0.0.
            ePermisos MarcajesPermiso = currentVersion < requiredVersion ? ePermisos.MarcajesView : ePermisos.MarcajeView;

            // Targets MarcajesViewMenu and takes precedence over the history entry below. Each
            // themed icon gets no suffix when the requested theme is Light or Unspecified and
            // "_dark" otherwise; a Dark theme, for example, loads "ic_menu_marcajes_dark".
            SideMenuItem menuMarcajes = new SideMenuItem(
                MARCAJES_MENU_OPTION,
                "ap_MENU_MARCAJE",
                MarcajesPermiso,
                eOrientation.Vertical) {
                MenuIconSource = ImageSource.FromResource($"ic_menu_marcajes{((Application.Current.RequestedTheme == OSAppTheme.Light || Application.Current.RequestedTheme == OSAppTheme.Unspecified) ? "" : "_dark")}"),
                MenuTargetType = eMenuTM.MarcajesViewMenu
            };

            // Fallback entry targeting the history view. Its permission is MarcajeSoloHistorial
            // when IsRequiredFromVersion9 is true and MarcajesViewHistorialMenu otherwise, and it
            // is used only when menuMarcajes is not visible.
            SideMenuItem menuMarcajesHistorial = new SideMenuItem(
                MARCAJES_MENU_OPTION,
                "ap_MENU_MARCAJE",
                ValidatorsHelpers.IsRequiredFromVersion9() ? ePermisos.MarcajeSoloHistorial : ePermisos.MarcajesViewHistorialMenu,
                eOrientation.Vertical) {
                MenuIconSource = ImageSource.FromResource($"ic_menu_marcajes{((Application.Current.RequestedTheme == OSAppTheme.Light || Application.Current.RequestedTheme == OSAppTheme.Unspecified) ? "" : "_dark")}"),
                MenuTargetType = eMenuTM.MarcajesViewHistorialMenu
            };


            // Requires the AgendaTM permission and requires the AnotacionesFeatures.MyValidations
            // feature to be Enabled.
            var menuAgenda = new SideMenuItem(AGENDA_MENU_OPTION, "ap_MENU_AGENDA",
                                              ePermisos.AgendaTM, eOrientation.Vertical, AnotacionesFeatures.MyValidations) {
                MenuIconSource = ImageSource.FromResource($"ic_menu_agenda{((Application.Current.RequestedTheme == OSAppTheme.Light || Application.Current.RequestedTheme == OSAppTheme.Unspecified) ? "" : "_dark")}"),
                MenuTargetType = eMenuTM.AgendaTM
            };

            // Fallback for the Agenda slot with an Or configuration. It is visible if either
            // ConsultaSolicitudesTM or RegistroSolicitudesTM is granted and the MyPetitionsPage
            // feature is Enabled. It reuses the Agenda identifier and text but targets
            // Anotaciones.
            var menuMisPeticiones = new SideMenuItem(AGENDA_MENU_OPTION, "ap_MENU_AGENDA",
                                                     new MenuItemConfiguracionPermisos {
                                                         LogicalOperation = eLogicalOperation.Or,
                                                         Permisos = new List<ePermisos> {
                                                            ePermisos.ConsultaSolicitudesTM,
                                                            ePermisos.RegistroSolicitudesTM
                                                        }
                                                     }, eOrientation.Vertical, AnotacionesFeatures.MyPetitionsPage) {
                MenuIconSource = ImageSource.FromResource($"ic_menu_agenda{((Application.Current.RequestedTheme == OSAppTheme.Light || Application.Current.RequestedTheme == OSAppTheme.Unspecified) ? "" : "_dark")}"),
                MenuTargetType = eMenuTM.Anotaciones
            };

            // The next three entries each pair one permission with one AnotacionesFeatures value
            // and are added independently of one another.
            var menuMyValidations = new SideMenuItem(CONSULTA_VALIDACIONES_OPTION, "ap_MIS_VALIDACIONES",
                                              ePermisos.ConsultaValidacionesTM, eOrientation.Vertical, AnotacionesFeatures.Validations) {
                MenuIconSource = ImageSource.FromResource($"ic_menu_mis_validaciones{((Application.Current.RequestedTheme == OSAppTheme.Light || Application.Current.RequestedTheme == OSAppTheme.Unspecified) ? "" : "_dark")}"),
                MenuTargetType = eMenuTM.ConsultaValidaciones
            };

            var menuMyVariables = new SideMenuItem(CONSULTA_VARIABLES_OPTION, "ap_MIS_VARIABLES",
                                              ePermisos.ConsultaVariablesTM, eOrientation.Vertical, AnotacionesFeatures.MyVariables) {
                MenuIconSource = ImageSource.FromResource($"ic_menu_mis_variables{((Application.Current.RequestedTheme == OSAppTheme.Light || Application.Current.RequestedTheme == OSAppTheme.Unspecified) ? "" : "_dark")}"),
                MenuTargetType = eMenuTM.ConsultaVariablesPersona
            };

            var menuValidation = new SideMenuItem(VALIDACION_OPTION, "ap_VALIDACION",
                                              ePermisos.ValidacionTM, eOrientation.Vertical, AnotacionesFeatures.ValidationsPage) {
                MenuIconSource = ImageSource.FromResource($"ic_menu_validacion{((Application.Current.RequestedTheme == OSAppTheme.Light || Application.Current.RequestedTheme == OSAppTheme.Unspecified) ? "" : "_dark")}"),
                MenuTargetType = eMenuTM.Validacion
            };

            SideMenuItem menuEquipo = new SideMenuItem(
                EQUIPO_MENU_OPTION,
                "ap_MENU_EQUIPO",
                ePermisos.ComponentesTM,
                eOrientation.Vertical) {
                MenuIconSource = ImageSource.FromResource($"ic_menu_equipo{((Application.Current.RequestedTheme == OSAppTheme.Light || Application.Current.RequestedTheme == OSAppTheme.Unspecified) ? "" : "_dark")}"),
                MenuTargetType = eMenuTM.EquipoTM
            };

            // Bloc entries come as a pair: BlockFull gives the tabbed page and BlockTable the
            // single page, and the tabbed one wins when both are granted.
            SideMenuItem menuBlocTabbedPage = new SideMenuItem(
                BLOC_MENU_OPTION,
                "ap_MENU_BLOC",
                ePermisos.BlockFull,
                eOrientation.Vertical) {
                MenuIconSource = ImageSource.FromResource($"ic_menu_bloc{((Application.Current.RequestedTheme == OSAppTheme.Light || Application.Current.RequestedTheme == OSAppTheme.Unspecified) ? "" : "_dark")}"),
                MenuTargetType = eMenuTM.BlocTMTabbedPage
            };

            SideMenuItem menuBloc = new SideMenuItem(
                BLOC_MENU_OPTION,
                "ap_MENU_BLOC",
                ePermisos.BlockTable,
                eOrientation.Vertical) {
                MenuIconSource = ImageSource.FromResource($"ic_menu_bloc{((Application.Current.RequestedTheme == OSAppTheme.Light || Application.Current.RequestedTheme == OSAppTheme.Unspecified) ? "" : "_dark")}"),
                MenuTargetType = eMenuTM.BlocTM
            };

            // Needs the PersonasPresentesTM permission and the ListaPersonasPresentes feature.
            SideMenuItem menuPersonasPresentes = new SideMenuItem(
                PERSONAS_PRESENTES_MENU_OPTION,
                "ap_MENU_PERSONAS_PRESENTES",
                ePermisos.PersonasPresentesTM,
                eOrientation.Vertical, PersonasPresentesFeatures.ListaPersonasPresentes) {
                MenuIconSource = ImageSource.FromResource($"ic_menu_personas_presentes{((Application.Current.RequestedTheme == OSAppTheme.Light || Application.Current.RequestedTheme == OSAppTheme.Unspecified) ? "" : "_dark")}"),
                MenuTargetType = eMenuTM.PersonasPresentesTM
            };
            
            // Uses ePermisos.None with the PoliticasPrivacidad feature. It is added only when
            // HABILITAR_POLITICAS_PRIVACIDAD is set, and it still has to pass the final Visible
            // filter.
            var menuLink = new SideMenuItem(
                LINK_MENU_OPTION,
                "ap_MENU_LINK",
                ePermisos.None,
                eOrientation.Vertical, PersonasPresentesFeatures.PoliticasPrivacidad) {
                MenuIconSource = ImageSource.FromResource($"ic_menu_link{((Application.Current.RequestedTheme == OSAppTheme.Light || Application.Current.RequestedTheme == OSAppTheme.Unspecified) ? "" : "_dark")}"),
                MenuTargetType = eMenuTM.Link
            };

            // The entries from here on use eOrientation.Horizontal and form the second output; the
            // profile entry uses only ePermisos.None.
            SideMenuItem menuPerfilPersonal = new SideMenuItem(
                PERFIL_PERSONAL_MENU_OPTION,
                "ap_MENU_PERFILPERSONAL",
                ePermisos.None,
                eOrientation.Horizontal) {
                MenuIconSource = ImageSource.FromResource($"ic_menu_profile{((Application.Current.RequestedTheme == OSAppTheme.Light || Application.Current.RequestedTheme == OSAppTheme.Unspecified) ? "" : "_dark")}"),
                MenuTargetType = eMenuTM.PerfilPersonal
            };

            // Its icon name has no theme suffix, so the same image is loaded in light and dark
            // themes.
            SideMenuItem menuConfigApp = new SideMenuItem(
                CONFIGURACION_INTERNA_MENU_OPTION,
                "ap_MENU_CONFIGURACION",
                ePermisos.ConfiguracionMovilTM,
                eOrientation.Horizontal) {
                MenuIconSource = ImageSource.FromResource("ic_menu_settings"),
                MenuTargetType = eMenuTM.Configuracion
            };

            SideMenuItem menuSalir = new SideMenuItem(
                LOGOUT_MENU_OPTION,
                "ap_MENU_SALIR",
                ePermisos.None,
                eOrientation.Horizontal) {
                MenuIconSource = ImageSource.FromResource($"ic_menu_logout{((Application.Current.RequestedTheme == OSAppTheme.Light || Application.Current.RequestedTheme == OSAppTheme.Unspecified) ? "" : "_dark")}"),
                MenuTargetType = eMenuTM.Logout
            };

            // The order of the Add calls is the order of the returned vertical sequence: marcajes,
            // agenda, my validations, my variables, validation, equipo, bloc, personas presentes,
            // link.
            List<SideMenuItem> verticalSideMenuList = new List<SideMenuItem>();

            // With else-if, at most one of the two marcajes entries is added, and the full entry
            // is tried first.
            if (menuMarcajes.Visible) {
                verticalSideMenuList.Add(menuMarcajes);
            } else if (menuMarcajesHistorial.Visible) {
                verticalSideMenuList.Add(menuMarcajesHistorial);
            }

            // The same first-visible rule applies to the Agenda slot: menuAgenda wins over
            // menuMisPeticiones.
            if (menuAgenda.Visible) {
                verticalSideMenuList.Add(menuAgenda);
            } else if (menuMisPeticiones.Visible) {
                verticalSideMenuList.Add(menuMisPeticiones);
            }

            if (menuMyValidations.Visible) {
                verticalSideMenuList.Add(menuMyValidations);
            }

            if (menuMyVariables.Visible) {
                verticalSideMenuList.Add(menuMyVariables);
            }

            if (menuValidation.Visible) {
                // The pending-validation count stored in UsuarioSettings becomes the badge value;
                // a positive count also makes ValueCounterVisible true.
                menuValidation.ValueCounter = UsuarioSettings.VALIDACIONES_PENDIENTES;
                verticalSideMenuList.Add(menuValidation);
            }

            // Added without a Visible check, unlike its neighbours. Its ComponentesTM permission
            // still counts in the _sinOpcionesMenu test and in the final Visible filter.
            verticalSideMenuList.Add(menuEquipo);

            if (menuBlocTabbedPage.Visible) {
                verticalSideMenuList.Add(menuBlocTabbedPage);
            } else if (menuBloc.Visible) {
                verticalSideMenuList.Add(menuBloc);
            }

            if (menuPersonasPresentes.Visible) {
                verticalSideMenuList.Add(menuPersonasPresentes);
            }
            
            // Controlled by a configuration flag rather than by Visible at this point.
            if (ConfiguracionSettings.HABILITAR_POLITICAS_PRIVACIDAD) {
                verticalSideMenuList.Add(menuLink);
            }

            List<SideMenuItem> horizontalSideMenuList = new List<SideMenuItem>();


            // The configuration entry is in the horizontal list only when IsRequiredFromVersion9
            // is false.
            if(!ValidatorsHelpers.IsRequiredFromVersion9())
                horizontalSideMenuList.Add(menuConfigApp);

        
                // Profile and logout are always added here, and their Visible results decide
                // whether they survive the final filter.
                horizontalSideMenuList.Add(menuPerfilPersonal);
           
            horizontalSideMenuList.Add(menuSalir);

            // True when no vertical entry is visible and exactly one horizontal entry is. For
            // example, with every vertical permission off and only the logout entry visible, the
            // flag is set; two visible horizontal entries leave it false.
            _sinOpcionesMenu = !verticalSideMenuList.Any(opcion => opcion.Visible)
                               && horizontalSideMenuList.Where(opcion => opcion.Visible).ToList().Count() == 1;

            // With no real options, the vertical list is returned unfiltered and the horizontal
            // list is replaced by the empty-page and logout pair from DefaultMenuOptions.
            if (_sinOpcionesMenu) {
                verticalOptions = verticalSideMenuList;
                horizontalOptions = DefaultMenuOptions();
                return;
            }

            // Where is deferred, so Visible is evaluated again, against the settings current at
            // that moment, each time a caller enumerates these sequences.
            verticalOptions = verticalSideMenuList.Where(opcion => opcion.Visible);
            horizontalOptions = horizontalSideMenuList.Where(opcion => opcion.Visible);
        }

        /// <summary>
        /// Returns a fresh two-item list: an empty-page entry followed by logout, both with
        /// ePermisos.None, eOrientation.Vertical and fixed icons without a theme suffix.
        /// </summary>
        private IEnumerable<SideMenuItem> DefaultMenuOptions() {
            List<SideMenuItem> horizontalSideMenuList = new List<SideMenuItem>();

            SideMenuItem menuSalir = new SideMenuItem(
                LOGOUT_MENU_OPTION,
                "ap_MENU_SALIR",
                ePermisos.None,
                eOrientation.Vertical) {
                MenuIconSource = ImageSource.FromResource("ic_menu_logout"),
                MenuTargetType = eMenuTM.Logout
            };

            SideMenuItem menuEmptyPage = new SideMenuItem(
                EMPTY_PAGE_MENU_OPTION,
                "TEMPO MOBILE",
                ePermisos.None,
                eOrientation.Vertical) {
                MenuIconSource = ImageSource.FromResource("ic_menu_empty"),
                MenuTargetType = eMenuTM.EmptyPage
            };

            horizontalSideMenuList.Add(menuEmptyPage);
            horizontalSideMenuList.Add(menuSalir);
            return horizontalSideMenuList;
        }

    }
}
