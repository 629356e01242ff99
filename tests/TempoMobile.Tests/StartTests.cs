using System;
using System.IO;
using Android.App;
using TempoMobile.Droid;
using TempoMobile.ViewModels;
using TempoMobile.Views;
using Xamarin.Forms;
using Xunit;
using Application = Xamarin.Forms.Application;

namespace TempoMobile.Tests
{
    // The app's start (Bootstrapper, AppInitializer.Instance, Application.Current) is process-wide: it runs once, alone.
    [CollectionDefinition(nameof(StartTests), DisableParallelization = true)]
    public class StartCollection : ICollectionFixture<AppFixture> { }

    [Collection(nameof(StartTests))]
    public class StartTests
    {
        private readonly AppFixture _app;

        public StartTests(AppFixture app) => _app = app;

        [Fact]
        public void PrimerArranque_SinServidor_PasaDeInitializeAppPageALogin()
        {
            // El primer arranque (sin servidor configurado) lo hace AppFixture, una vez por proceso.
            var carpetaDatos = _app.CarpetaDatos;

            // Sin servidor, InitializeAppPage (la primera página de AppInitializer) pasa en el acto a la de login;
            // la base de datos queda en la carpeta de datos de la aplicación.
            Assert.Same(AppInitializer.Instance.Application, Application.Current);
            var navegacion = Assert.IsType<NavigationPage>(_app.PaginaTrasPrimerArranque);
            var login = Assert.IsType<LoginPage>(navegacion.CurrentPage);
            Assert.IsType<LoginPageVM>(login.BindingContext);
            Assert.True(File.Exists(Path.Combine(carpetaDatos, "TempoMobileDB")));
        }
    }
}
