/*
 * Runs the app's flyout shell: it holds the menu page as Master and a NavigationPage as Detail,
 * swaps Detail when a side-menu message arrives, and ends the session on a menu logout, a timeout
 * or an unauthorized response. The constructor resolves services from the container, subscribes to
 * the timeout and unauthorized events and to the "MenuItemSelected" and "CloseMenu" messages, and
 * stores itself as the static instance. Logout removes all of these subscriptions, then signs out
 * through the account service, clears the OpenID token when that mode is active, and replaces the
 * application's main page with the page it is given.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Autofac;
using FenveRix.Bootstrapping;
using FenveRix.Factory;
using FenveRix.ViewModels;
using TempoMobile.Core;
using TempoMobile.Core.Enumerations;
using TempoMobile.Core.Helpers;
using TempoMobile.Core.NotificationCenter;
using TempoMobile.Core.Services.Interfaces;
using static TempoMobile.Core.TMSettings;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.Models;
using TempoMobile.Strategies;
using TempoMobile.Styles;
using TempoMobile.ViewModels.Base;
using TempoMobile.Views;
using Xamarin.Forms;

namespace TempoMobile.ViewModels
{
    public class RootPageVM : ViewModelBase
    {
        /// <summary>
        /// Names passed to SetProperty, so change notifications for the bindable properties below
        /// carry these strings.
        /// </summary>
        public const string MASTER_PROPERTY_NAME = "Master";
        public const string DETAIL_PROPERTY_NAME = "Detail";
        public const string IS_PRESENTED_PROPERTY_NAME = "IsPresented";
        public const string MENU_OPTION_SELECTED_PROPERTY_NAME = "MenuOptionSelected";

        Page _masterPage;
        NavigationPage _detailPage;
        bool _isPresented;
        private IMenuStrategy _menuStrategy;
        private IAccountService _accountService;
        private IViewFactory _viewFactory;

        private SideMenuItem _menuOptionSelected;

        public Page Master
        {
            get { return _masterPage; }
            set { SetProperty(ref _masterPage, value, MASTER_PROPERTY_NAME); }
        }

        public NavigationPage Detail
        {
            get { return _detailPage; }
            set { SetProperty(ref _detailPage, value, DETAIL_PROPERTY_NAME); }
        }

        public bool IsPresented
        {
            get { return _isPresented; }
            set { SetProperty(ref _isPresented, value, IS_PRESENTED_PROPERTY_NAME); }
        }

        public SideMenuItem MenuOptionSelected
        {
            get { return _menuOptionSelected; }
            set { SetProperty(ref _menuOptionSelected, value, MENU_OPTION_SELECTED_PROPERTY_NAME); }
        }

        public RootPageVM()
            : base()
        {
            Title = "";
            Icon = "ic_toolbar_menu.png";

            _menuStrategy = Bootstrapper.Container.Resolve<IMenuStrategy>();
            _accountService = Bootstrapper.Container.Resolve<IAccountService>();
            _viewFactory = Bootstrapper.Container.Resolve<IViewFactory>();

            // These handlers are removed again by Logout and by both handlers, so after a logout
            // this instance no longer reacts to either event.
            Timeout.Instance.OnTimeout += HandleOnTimeout;
            Unauthorized.OnUnauthorized += HandleOnUnauthorized;

            // Each new RootPageVM overwrites the static field, so RootPageVMInstance returns the
            // most recently constructed one.
            _rootPageVMInstance = this;

            // For any item other than CloseSession, Detail is rebuilt only when the identifier
            // differs from the current selection. For example, tapping the item already shown just
            // closes the flyout. The page is fetched from the strategy before the branch, so the
            // CloseSession branch also receives a page to hand to Logout.
            MessagingCenter.Subscribe<SideMenuItem>(this, "MenuItemSelected", async (selection) =>
            {
                eMenuTM menu = selection.MenuTargetType;
                Page page = _menuStrategy.GetPage(menu);

                if (menu != eMenuTM.CloseSession)
                {
                    // The backing field is assigned directly, so MenuOptionSelected raises no
                    // change notification here. On the first selection it is null, so any item is
                    // accepted.
                    if (_menuOptionSelected == null || !_menuOptionSelected.Identificador.Equals(selection.Identificador))
                    {
                        _menuOptionSelected = selection;
                        // Called before Detail is replaced, so ClearEvents reaches the view model
                        // of the page that is still visible.
                        CancelEvents();
                        Detail = new NavigationPage(page)
                        {
                            BarBackgroundColor = Colors.GetBarBackgroundColor(),
                            BarTextColor = Color.White
                        };
                    }

                    IsPresented = false;
                }
                else
                {
                    CancelEvents();
                    IsPresented = false;
                    // The flyout is closed and the events are cleared before the await, so the
                    // menu is hidden while Logout runs.
                    await Logout(page, true);
                }
            });

            MessagingCenter.Subscribe<SideMenuItem>(this, "CloseMenu", (selection) =>
            {
                IsPresented = false;
            });

            // Master is set last, after all subscriptions exist.
            Master = _viewFactory.Resolve<MenuPageVM>();
        }

        static RootPageVM _rootPageVMInstance;
        public static RootPageVM RootPageVMInstance
        {
            get
            {
                return _rootPageVMInstance;
            }
        }

        /// <summary>
        /// Rebuilds the menu on MenuPageVM's static instance, passing the vertical selection when
        /// it is not null and the horizontal one otherwise. MenuPageVMInstance must already be set.
        /// </summary>
        public void ReloadMaster()
        {
            var item1 = MenuPageVM.MenuPageVMInstance.MenuOptionSelected;
            var item2 = MenuPageVM.MenuPageVMInstance.MenuHorizontalOptionSelected;
            MenuPageVM.MenuPageVMInstance.BuildMenu(item1 ?? item2);
        }

        /// <summary>
        /// Unsubscribing first stops menu messages and further timeout or unauthorized events from
        /// starting another logout while this one awaits.
        /// </summary>
        public async Task Logout(Page page, bool logoutExternalIDP)
        {
            MessagingCenter.Unsubscribe<SideMenuItem>(this, "MenuItemSelected");
            MessagingCenter.Unsubscribe<SideMenuItem>(this, "CloseMenu");

            Unauthorized.OnUnauthorized -= HandleOnUnauthorized;
            Timeout.Instance.OnTimeout -= HandleOnTimeout;

            // With no Detail yet, the connected flag is cleared at once. It is set to false again
            // after sign-out in every case.
            if (Detail == null)
            {
                if (UsuarioSettings.CONECTADO)
                    UsuarioSettings.CONECTADO = false;
            }

            // Detail is swapped for an empty page before the network calls, so the previous screen
            // is not shown during sign-out.
            Detail = new NavigationPage(new EmptyPage());

            using (ShowLoading(Textos.CERRANDO_SESION))
            {
                await _accountService.LogoutAsync();

                // In OpenID mode the token is read before ResetToken so it can still be passed to
                // the provider's logout. The token is cleared even when logoutExternalIDP is
                // false.
                if (ConfiguracionSettings.TIPO_INICIO_SESION == (int)TempoMobile.Core.Enumerations.ModoAutenticacion.OpenID)
                {
                    var tokenStore = Bootstrapper.Container.Resolve<ITokenStore>();
                    var token = tokenStore.GetToken();
                    tokenStore.ResetToken();

                    var opendIDServie = Bootstrapper.Container.Resolve<IOpendIDService>();

                    if (logoutExternalIDP)
                        await opendIDServie.LogoutAsync(token);
                }

                // Adds a fixed one-second pause before the loading dialog is disposed at the end
                // of the using block.
                await Task.Delay(1000);
            }

            UsuarioSettings.CONECTADO = false;

            // Replaces the whole main page, dropping the flyout shell, with a NavigationPage
            // styled like the detail pages.
            Xamarin.Forms.Application.Current.MainPage = new NavigationPage(page)
            {
                BarBackgroundColor = Colors.GetBarBackgroundColor(),
                BarTextColor = Color.White
            };
        }

        /// <summary>
        /// An async void event handler, so whoever raises the timeout does not wait for the logout
        /// to finish.
        /// </summary>
        private async void HandleOnTimeout()
        {
            Unauthorized.OnUnauthorized -= HandleOnUnauthorized;
            Timeout.Instance.OnTimeout -= HandleOnTimeout;

            Page page = _menuStrategy.GetPage(eMenuTM.CloseSession);
            await Logout(page, true);
        }

        /// <summary>
        /// The alert is shown only while the user is both authenticated and connected, and logout
        /// starts only when the user presses OK. An empty or null message falls back to the generic
        /// not-authorized text.
        /// </summary>
        private async void HandleOnUnauthorized(object sender, string message)
        {
            var config = new AlertConfig()
            {
                Title = Textos.ERROR,
                Message = string.IsNullOrEmpty(message) ? Textos.NO_AUTORIZADO : message,
                OkText = Textos.ACEPTAR,
                OnAction = async () =>
            {
                Unauthorized.OnUnauthorized -= HandleOnUnauthorized;
                Timeout.Instance.OnTimeout -= HandleOnTimeout;
                Page page = _menuStrategy.GetPage(eMenuTM.CloseSession);

                // System.Version comparison: "9.1" or "10.0.0" is at least 9.0.0, so the external
                // provider is also signed out, while "8.5.2" skips it. A two-part "9.0" has an
                // undefined build (-1) and so compares lower than 9.0.0. Version throws if the
                // setting cannot be parsed.
                var api = new Version(VersionSettings.ApiAssemblyVersion);
                var serverApiVersion = new Version(9, 0, 0);

                if (api >= serverApiVersion)
                {
                    await Logout(page, true);
                }
                else
                {
                    await Logout(page, false);
                }
            }
            };

            if (UsuarioSettings.AUTENTICADO && UsuarioSettings.CONECTADO)
            {
                ShowAlert(config);
            }
        }

        #region "Private methods"

        /// <summary>
        /// Finds the visible page: the flyout's Detail when the main page is a FlyoutPage,
        /// otherwise the main page itself, and then the current page of a navigation container.
        /// ClearEvents is called only when that page's BindingContext is a TMBaseViewModel.
        /// </summary>
        private void CancelEvents()
        {
            FlyoutPage flyout = Application.Current.MainPage as FlyoutPage;
            Page page = flyout != null ? flyout.Detail : Application.Current.MainPage;
            Page currentPage = (page as IPageContainer<Page>)?.CurrentPage ?? page;
            if (currentPage?.BindingContext is TMBaseViewModel context)
            {
                context.ClearEvents();
            }
        }

        #endregion
    }
}
