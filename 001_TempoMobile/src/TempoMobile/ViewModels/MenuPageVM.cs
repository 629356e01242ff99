/*
 * Drives the app's side menu. It builds vertical and horizontal option lists from the resolved
 * menu strategy and keeps one option marked as selected across both lists. It announces navigation
 * and menu closing through MessagingCenter. The constructor resolves services from the container,
 * stores itself in a static field for other code to reach, and picks a first option from the
 * stored start-page setting or from the lists' defaults. A selection assigned through either
 * setter reaches OnPropertyChanged, which unmarks the previous item, marks the new one, sends the
 * navigation message and resets agenda static state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Autofac;
using TempoMobile.Core.Attributes;
using TempoMobile.Core.Enumerations;
using TempoMobile.Core.Services.Interfaces;
using static TempoMobile.Core.TMSettings;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.Models;
using TempoMobile.Strategies;
using TempoMobile.WebClient.PCL.Extensions;
using FenveRix;
using FenveRix.Bootstrapping;
using FenveRix.Extensions;
using FenveRix.Helpers;
using FenveRix.ViewModels;
using Xamarin.Forms;

namespace TempoMobile.ViewModels
{
    public class MenuPageVM : ViewModelBase
    {
        #region Variables

        private ImageSource _imagen;
        private string _nombreUsuario;
        private string _job;
        private readonly IMenuStrategy _menuStrategy;
        private readonly IAccountService _accountService;
        private IEnumerable<SideMenuItem> _menuVerticalOptions;
        private SideMenuItem _menuOptionSelected;
        private IEnumerable<SideMenuItem> _menuHorizontalOptions;
        private SideMenuItem _menuHorizontalOptionSelected;
        private readonly IImageHelper _imageHelper;
        private readonly IWebClientCaller _webClientCaller;
        private readonly IAgendaService _agendaService;

        /// <summary>
        /// Aplica el patrón Singleton
        /// </summary>
        private static MenuPageVM _menuPageVMInstance;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public MenuPageVM()
        {
            Title = "TempoMobile";

            // Services come from the static Autofac container rather than constructor parameters,
            // so the container must be built before this view model is created.
            _accountService = Bootstrapper.Container.Resolve<IAccountService>();
            _imageHelper = Bootstrapper.Container.Resolve<IImageHelper>();
            _webClientCaller = Bootstrapper.Container.Resolve<IWebClientCaller>();
            _agendaService = Bootstrapper.Container.Resolve<IAgendaService>();

            UserJob = string.Empty;
            // The name is read once here; ReloadUserInfo must be called to pick up a later change
            // to the setting.
            NombreUsuario = TempoMobile.Core.TMSettings.UsuarioSettings.NOMBRE;            

            _menuStrategy = Bootstrapper.Container.Resolve<IMenuStrategy>();
            // Each new instance overwrites the static reference, so MenuPageVMInstance always
            // returns the most recently constructed view model.
            _menuPageVMInstance = this;

            //Construimos el menú de opciones. Si la página inicial tiene un valor determinado se carga en dicha página.
            if (TempoMobile.Core.TMSettings.UsuarioSettings.PAGINA_INICIAL != -1)
            {
                // A stored value of -1 means no start page was chosen; any other value is
                // converted to its eMenuTM member and used to pick the first selection.
                var paginaInicial = TempoMobile.Core.TMSettings.UsuarioSettings.PAGINA_INICIAL.ConvertToEnumFromValue<eMenuTM>();
                this.BuildMenu(paginaInicial);
            }
            else
            {
                this.BuildMenu();
            }
        }

        #region Getters & Setters

        public ImageSource UserImageMenu
        {
            get => _imagen;
            set => SetProperty(ref _imagen, value);
        }

        public string NombreUsuario
        {
            get => _nombreUsuario;
            set => SetProperty(ref _nombreUsuario, value);
        }

        public string UserJob
        {
            get => _job;
            set => SetProperty(ref _job, value);
        }

        public IEnumerable<SideMenuItem> MenuVerticalOptions
        {
            get => _menuVerticalOptions;
            set => SetProperty(ref _menuVerticalOptions, value);
        }

        public SideMenuItem MenuOptionSelected
        {
            get => _menuOptionSelected;
            set
            {
                // A null assignment leaves the current selection untouched, but the close-menu
                // message is still sent.
                if (value != null)
                {
                    SetProperty(ref _menuOptionSelected, value);
                }
                CloseMenu();
            }

        }

        public IEnumerable<SideMenuItem> MenuHorizontalOptions
        {
            get => _menuHorizontalOptions;
            set => SetProperty(ref _menuHorizontalOptions, value);
        }

        public SideMenuItem MenuHorizontalOptionSelected
        {
            get => _menuHorizontalOptionSelected;
            set
            {
                if (value != null)
                {
                    SetProperty(ref _menuHorizontalOptionSelected, value);
                }
                CloseMenu();
            }
        }

        /// <summary>
        /// Lets other view models reach the live menu, for example to call UpdateValidationsMenu or
        /// ReloadUserInfo.
        /// </summary>
        public static MenuPageVM MenuPageVMInstance => _menuPageVMInstance;

        #endregion

        public override async Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();
            // The profile image is requested again every time the page appears, not just once.
            await CargarImagenAsync();
        }

        #region Overrides

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == "MenuOptionSelected")
            {
                // Only one of the two lists is cleared per change. The other list's backing field
                // is nulled directly, bypassing the setter, so no second notification or close
                // message is raised. Example: if a horizontal item is marked and a vertical item
                // is chosen, the horizontal item is unmarked and _menuHorizontalOptionSelected
                // becomes null.
                if (MenuVerticalOptions.FirstOrDefault(item => item.IsSelected) != null)
                {
                    MenuVerticalOptions.FirstOrDefault(item => item.IsSelected).IsSelected = false;
                }
                else if (MenuHorizontalOptions.FirstOrDefault(item => item.IsSelected) != null)
                {
                    MenuHorizontalOptions.FirstOrDefault(item => item.IsSelected).IsSelected = false;
                    _menuHorizontalOptionSelected = null;
                }

                if (_menuOptionSelected != null)
                {
                    // The list item is found by Identificador, so the marked item can be a
                    // different instance from the value that was assigned, as when BuildMenu
                    // receives an item from outside the list.
                    MenuVerticalOptions.FirstOrDefault(item => item.Identificador.Equals(_menuOptionSelected.Identificador)).IsSelected = true;
                    NavigatedTo(_menuOptionSelected);
                    // Agenda static state is reset after every navigation, so returning to the
                    // agenda starts from fresh values.
                    _agendaService.CleanAppStaticVariables();
                }
            }
            // Mirror of the vertical branch, with the roles of the two lists swapped.
            if (propertyName == "MenuHorizontalOptionSelected")
            {
                if (MenuHorizontalOptions.FirstOrDefault(item => item.IsSelected) != null)
                {
                    MenuHorizontalOptions.FirstOrDefault(item => item.IsSelected).IsSelected = false;
                }
                else if (MenuVerticalOptions.FirstOrDefault(item => item.IsSelected) != null)
                {
                    MenuVerticalOptions.FirstOrDefault(item => item.IsSelected).IsSelected = false;
                    _menuOptionSelected = null;
                }

                if (_menuHorizontalOptionSelected != null)
                {
                    MenuHorizontalOptions.FirstOrDefault(item => item.Identificador.Equals(_menuHorizontalOptionSelected.Identificador)).IsSelected = true;
                    NavigatedTo(_menuHorizontalOptionSelected);
                    _agendaService.CleanAppStaticVariables();
                }
            }
        }

        #endregion

        public async Task ReloadUserInfo(bool reloadImage)
        {
            NombreUsuario = TempoMobile.Core.TMSettings.UsuarioSettings.NOMBRE;

            // The name is always refreshed; the network image request happens only when
            // reloadImage is true.
            if (reloadImage)
            {
                await CargarImagenAsync();
            }
        }

        public void SetFoto(byte[] source)
        {
            // Without image bytes, a bundled placeholder is used: "user" for a Light or
            // Unspecified theme, "user_dark" for any other theme.
            UserImageMenu = source == null
                ? ImageSource.FromResource(
                    $"user{(Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Light || Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Unspecified ? string.Empty : "_dark")}")
                : _imageHelper.ObtenerImageSource(source);
        }

        public void UpdateValidationsMenu()
        {
            // The counter is updated on the main thread because bound UI properties change.
            // Nothing happens if the strategy produced no Validaciones entry.
            ThreadHelper.RunOnMainThread(() =>
            {
                var validacionesPendientes =
                    MenuVerticalOptions.FirstOrDefault(item => item.MenuTargetType == eMenuTM.Validaciones);

                if (validacionesPendientes != null)
                {
                    validacionesPendientes.ValueCounter = UsuarioSettings.VALIDACIONES_PENDIENTES;
                }
            });
        }

        public void BuildMenu(SideMenuItem selected = null)
        {
            _menuStrategy.BuildMenu(out var verticalMenu, out var horizontalMenu);
            //NO ELIMINAR LOS .ToList() AUNQUE SEAN INNECESARIOS ( SON INIMINACIONES )
            //YA QUE DANDONOLE VALOR CONTINUAMENTE SE EJECUTA EL ON.PROPERTY CHANGED DEL MODELO
            //Y SALIMINA EL MODELO DE AGENDADIARIA CON LOS DATOS CORRECTOS CONSULTADOS EN M77.
            MenuVerticalOptions = verticalMenu.ToList();
            // Each rebuild assigns new list instances, which raises change notifications for both
            // menus.
            MenuHorizontalOptions = horizontalMenu.ToList();

            //Comprobamos si el option seleccionado existe entre la lista del menú horitontal o vertical y lo forzamos.
            if (selected != null)
            {
                // Membership is checked by Identificador, not by reference, so a selection from an
                // older menu build still matches after a rebuild.
                if (MenuVerticalOptions.Where(option => option.Identificador == selected.Identificador).Any())
                {
                    MenuOptionSelected = selected;
                }
                else if (MenuHorizontalOptions.Where(option => option.Identificador == selected.Identificador).Any())
                {
                    MenuHorizontalOptionSelected = selected;
                }
                else
                {
                    // The fallback prefers the first vertical item and uses the first horizontal
                    // item only when the vertical list is empty. Example: vertical empty and
                    // horizontal [A, B] gives a null vertical assignment, which the setter
                    // ignores, and A selected.
                    MenuOptionSelected = MenuVerticalOptions.FirstOrDefault() != null ? MenuVerticalOptions.FirstOrDefault() : null;
                    MenuHorizontalOptionSelected = MenuVerticalOptions.FirstOrDefault() != null ? null : MenuHorizontalOptions.FirstOrDefault();
                }
            }
            else
            {
                // Entries whose Identificador is "Link" are skipped when choosing the default
                // vertical option.
                MenuOptionSelected = MenuVerticalOptions.Where(m => m.Identificador != "Link").FirstOrDefault() != null ? MenuVerticalOptions.Where(m => m.Identificador != "Link").FirstOrDefault() : null;
                // The horizontal default is used only when the vertical list is entirely empty.
                MenuHorizontalOptionSelected = MenuVerticalOptions.FirstOrDefault() != null ? null : MenuHorizontalOptions.FirstOrDefault();
            }
        }

        //Este método se usa cuando se selecciona una página en el arranque de la WebApp. Ejemplo: Selección de página Planes de Formación.
        public void BuildMenu(eMenuTM paginaInicial)
        {
            // Same rebuild as the overload above, but the target is matched by page type instead
            // of by Identificador.
            _menuStrategy.BuildMenu(out var verticalMenu, out var horizontalMenu);
            MenuVerticalOptions = verticalMenu.ToList();
            MenuHorizontalOptions = horizontalMenu.ToList();

            //Comprobamos si eMenuTM existe entre la lista del menú horizontal o vertical y lo forzamos.
            var vertical = MenuVerticalOptions.FirstOrDefault(item =>
                item.MenuTargetType == paginaInicial && paginaInicial
                    .GetAttribute<PermisoAttribute>().Permisos.ContainsAny(item.ConfiguracionPermisos.Permisos));

            // An item qualifies only when its MenuTargetType equals the requested page and the
            // page's PermisoAttribute permissions pass the ContainsAny check against the item's
            // configured permissions.
            var horizontal = MenuHorizontalOptions.FirstOrDefault(item =>
                item.MenuTargetType == paginaInicial && paginaInicial
                    .GetAttribute<PermisoAttribute>().Permisos.ContainsAny(item.ConfiguracionPermisos.Permisos));

            // The vertical menu takes priority when both menus contain a qualifying item.
            if (vertical != null)
            {
                MenuOptionSelected = vertical;
                // Assigning null here only sends the close-menu message, because the setter
                // ignores null values.
                MenuHorizontalOptionSelected = null;
            }
            else if (horizontal != null)
            {
                MenuOptionSelected = null;
                MenuHorizontalOptionSelected = horizontal;
            }
            else
            {
                // If no item qualifies, the first vertical item is chosen; the first horizontal
                // item is used only when the vertical list is empty.
                MenuOptionSelected = MenuVerticalOptions.FirstOrDefault();
                MenuHorizontalOptionSelected = MenuVerticalOptions.FirstOrDefault() != null ? null : MenuHorizontalOptions.FirstOrDefault();
            }
        }

        #region Private Methods

        private void NavigatedTo(SideMenuItem menu)
        {
            // The selected item is sent as the message sender, so subscribers must listen for
            // SideMenuItem with "MenuItemSelected".
            MessagingCenter.Send(menu, "MenuItemSelected");
        }

        private void CloseMenu()
        {
            // A new empty SideMenuItem is sent only so the message has a sender of the type that
            // subscribers register for.
            MessagingCenter.Send(new SideMenuItem(), "CloseMenu");
        }

        #endregion

        #region Protected Methods
        protected async Task CargarImagenAsync()
        {
            // The call goes through the web client wrapper, which returns a response object with
            // Success, Result and WebApiException instead of throwing.
            var response = await _webClientCaller.ExecuteAction(() => _accountService.SolicitarImagenPerfilAsync());

            if (!response.Success && response.WebApiException != null)
            {
                var errImg = response.WebApiException.HttpStatusCode;
                // A 404 (no profile image) and an unauthorized response show no alert; any other
                // error is shown to the user.
                if (!(errImg == HttpStatusCode.NotFound || response.WebApiException.IsUnauthorized))
                {
                    // The server-supplied error message is preferred, and the exception's own
                    // message is used when that one is null or empty.
                    var error = string.IsNullOrEmpty(response.WebApiException.Error?.message) ? response.WebApiException.Message : response.WebApiException.Error?.message;

                    var alertIndex = new AlertConfig
                    {
                        Message = error ?? string.Empty,
                        Title = TempoMobile.Core.TMSettings.Textos.ERROR,
                        OkText = TempoMobile.Core.TMSettings.Textos.ACEPTAR
                    };
                    ShowAlert(alertIndex);
                }
            }

            // This runs even after a failed request, so a missing image always falls back to the
            // theme placeholder. It is dispatched to the main thread because the bound image is
            // changed.
            ThreadHelper.RunOnMainThread(() => { UserImageMenu = response.Result == null ? ImageSource.FromResource(
                $"user{(Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Light || Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Unspecified ? string.Empty : "_dark")}")
                    : _imageHelper.ObtenerImageSource(response.Result);});
        }

        #endregion
    }
}
