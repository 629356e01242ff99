using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Threading;
using Acr.UserDialogs;
using Android.App;
using Autofac;
using FenveRix.Bootstrapping;
using Plugin.Geolocator;
using TempoMobile.Core.Enumerations;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.Droid;
using TempoMobile.ViewModels;
using TempoMobile.ViewModels.Marcajes;
using TempoMobile.Views;
using Xamarin.Forms;
using Xunit;
using Application = Xamarin.Forms.Application;

namespace TempoMobile.Tests
{
    /// <summary>
    /// The one app of the test process (Bootstrapper, AppInitializer.Instance and the container build once): starts the server
    /// stand-in and runs MainActivity through the Android stand-in in a temporary data folder, with no server configured yet
    /// (a first run); the page that first start settled on is kept for StartTests. Shared by the collection "StartTests".
    /// The app runs on Android's main thread (the Android stand-in's): the user's taps are run there (EnPrincipal).
    /// </summary>
    public class AppFixture : IDisposable
    {
        public TempoServerFixture Servidor { get; } = new TempoServerFixture();
        /// <summary>
        /// A new folder per fixture, so each run starts with no settings or database, as a first
        /// run does.
        /// </summary>
        public string CarpetaDatos { get; } = Path.Combine(Path.GetTempPath(), "tempo-app-" + Guid.NewGuid().ToString("N"));
        /// <summary>MainPage once the first start left InitializeAppPage.</summary>
        public Page PaginaTrasPrimerArranque { get; }

        public AppFixture()
        {
            // BaseClientTests (another collection, which may run first) leaves its own client as the one the REST clients use: the app makes its own.
            TempoMobile.WebClient.WebApiClient.WebApiClientInstance = null;
            ActivityHost.Launch<MainActivity>(CarpetaDatos);
            Esperar(() => !(Application.Current.MainPage is InitializeAppPage));
            PaginaTrasPrimerArranque = Application.Current.MainPage;
        }

        /// <summary>Runs what the user does (a tap, a typed value), or a test's look at the app, on the app's main thread and waits for it.</summary>
        public void EnPrincipal(Action accion) => ActivityHost.RunOnMainThread(accion);

        /// <summary>Reads the app's state on its main thread, where the app changes it (never halfway through a change).</summary>
        public static T Leer<T>(Func<T> lectura)
        {
            // The value is set on the main thread; RunOnMainThread returns after the lambda has
            // run, so it is there when returned.
            var valor = default(T);
            ActivityHost.RunOnMainThread(() => valor = lectura());
            return valor;
        }

        public static T Resolver<T>() => Bootstrapper.Container.Resolve<T>();

        /// <summary>Polls (up to 10 s, reading on the app's main thread) until the app's async work reaches the state; false if it never does.</summary>
        public static bool Esperar(Func<bool> condicion)
        {
            var reloj = Stopwatch.StartNew();
            // Looks every 50 ms, about 200 times in 10 s; a state already reached returns at once
            // without sleeping.
            while (!Cumple(condicion))
            {
                // The time is checked after a failed look, so the last look may fall just past 10
                // s.
                if (reloj.Elapsed > TimeSpan.FromSeconds(10))
                {
                    return false;
                }
                Thread.Sleep(50);
            }
            return true;
        }

        // A look that finds the state not there yet (Single on an empty list) counts as "not yet".
        private static bool Cumple(Func<bool> condicion)
        {
            try
            {
                // Only InvalidOperationException is taken as not yet; any other exception of the
                // look goes to the test.
                return Leer(condicion);
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        /// <summary>The user's current page: the top modal page, else the top of the navigation, or of the menu's detail.</summary>
        public static Page PaginaActual() => Leer(() =>
        {
            var pagina = Application.Current.MainPage;
            // With no MainPage the count is null, the comparison is false, and null is returned.
            if (pagina?.Navigation.ModalStack.Count > 0)
            {
                return pagina.Navigation.ModalStack.Last();
            }
            if (pagina is FlyoutPage flyout)
            {
                // In the menu, the page shown is the flyout's Detail, not the flyout itself.
                pagina = flyout.Detail;
            }
            return pagina is NavigationPage navegacion ? navegacion.CurrentPage : pagina;
        });

        /// <summary>
        /// The app's next start. A new process would build the container again and run AppInitializer.ConfigureApplication on
        /// the settings persisted in the data folder; the container can't be built twice in one process, so this runs that same
        /// ConfigureApplication (AUTENTICADO from the saved session, a new TempoMobileApp showing InitializeAppPage, which checks
        /// the server) and waits until InitializeAppPage has moved on. AutoMapper's static configuration is per process: reset first.
        /// The old process's work would end with it; here the old app's goes on, so the user closes the app once its start page
        /// has loaded (two pages storing the resources at once collide in SQLite), and the GPS listener of the old app's page
        /// ends, as the process's would (the new page starts its own).
        /// </summary>
        public void Rearrancar()
        {
            Esperar(() => !(PaginaActual().BindingContext is MarcajesPageVM m) || m.SinMarcajes || m.ListParesMarcajes != null);
            Esperar(() => UserDialogsDriver.LoadingsShowing == 0);
            UserDialogsDriver.Alerts.Clear();
            EnPrincipal(() =>
            {
                CrossGeolocator.Current.StopListeningAsync();
                AutoMapper.Mapper.Reset();
                // ConfigureApplication is private and found by name. A rename makes GetMethod
                // return null, and the Invoke then throws.
                typeof(AppInitializer).GetMethod("ConfigureApplication", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(AppInitializer.Instance, null);
            });
            Esperar(() => !(Application.Current.MainPage is InitializeAppPage));
        }

        /// <summary>
        /// Leaves the user on the login page of a fresh start against the server stand-in, with no saved session: a user still
        /// in the menu taps "Salir" first.
        /// </summary>
        public LoginPageVM ArrancarEnLogin()
        {
            if (Leer(() => Application.Current.MainPage is RootPage))
            {
                Salir();
            }
            // The server is saved before restarting, so ConfigureApplication reads it from the
            // settings.
            GuardarServidor(Servidor.BaseUrl);
            Rearrancar();
            return (LoginPageVM)Assert.IsType<LoginPage>(PaginaActual()).BindingContext;
        }

        /// <summary>Types user and password on the login page and taps the login button; true once RootPage shows, false on an alert.</summary>
        public bool Entrar(LoginPageVM login, string usuario, string password, bool guardarCredenciales = false)
        {
            UserDialogsDriver.Alerts.Clear();
            EnPrincipal(() =>
            {
                login.Username = usuario;
                login.Password = password;
                login.SaveCredentials = guardarCredenciales;
                login.LoginCommand.Execute(null);
            });
            // RootPage alone is not enough: the menu must also have selected its start option.
            Func<bool> enMenu = () => Application.Current.MainPage is RootPage && MenuPageVM.MenuPageVMInstance?.MenuOptionSelected != null;
            Esperar(() => enMenu() || UserDialogsDriver.Alerts.Any());
            // This is read again after the wait, so an alert, or 10 s with neither, gives false.
            return Leer(enMenu);
        }

        /// <summary>Taps the menu's "Salir"; true once the login page shows.</summary>
        public bool Salir()
        {
            // The loading mask covers the menu too: the user taps once the page's calls have ended (none is left to outlive the session).
            Esperar(() => UserDialogsDriver.LoadingsShowing == 0);
            var menu = MenuPageVM.MenuPageVMInstance;
            // Salir is the Logout option among the menu's horizontal options.
            EnPrincipal(() => menu.MenuHorizontalOptionSelected = menu.MenuHorizontalOptions.First(m => m.MenuTargetType == eMenuTM.Logout));
            return Esperar(() => PaginaActual() is LoginPage);
        }

        /// <summary>Points the saved setting SERVER at the address (as the configuration page stores it).</summary>
        public static void GuardarServidor(string servidor) => Resolver<IConfiguracionService>().Servidor = servidor;

        public void Dispose()
        {
            // Tests of other collections that run later read the settings of the default data folder, not this app's logins:
            // the user leaves the menu first, so no page of the session keeps reloading its data into the settings.
            if (Leer(() => Application.Current.MainPage is RootPage))
            {
                Salir();
            }
            // The data folder goes back to the default before the server stops.
            ActivityHost.DataFolder = null;
            Servidor.Dispose();
            // What the app threw on its main thread (an async void handler) would have crashed it on a phone.
            if (ActivityHost.UnhandledExceptions.Count > 0)
            {
                var errores = ActivityHost.UnhandledExceptions;
                throw new AggregateException("The app threw on its main thread:" + Environment.NewLine
                    + string.Join(Environment.NewLine, errores.Select(e => e.ToString())), errores);
            }
        }
    }
}
