using System;
using System.Diagnostics;
using System.IO;
using Acr.UserDialogs;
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
            _app.EnPrincipal(() =>
            {
                // AppInitializer's Application is the process-wide current one.
                Assert.Same(AppInitializer.Instance.Application, Application.Current);
                var navegacion = Assert.IsType<NavigationPage>(_app.PaginaTrasPrimerArranque);
                var login = Assert.IsType<LoginPage>(navegacion.CurrentPage);
                Assert.IsType<LoginPageVM>(login.BindingContext);
            });
            Assert.True(File.Exists(Path.Combine(carpetaDatos, "TempoMobileDB")));
        }

        [Fact]
        public void Arranque_ConSesionGuardada_ElEjemploAbreElMenuEnSuPaginaDeInicio()
        {
            // ana entra con "Guardar credenciales" y cierra la app: su carpeta de datos guarda la sesión.
            Assert.True(_app.Entrar(_app.ArrancarEnLogin(), "ana", "ana1234", guardarCredenciales: true));
            // Marcajes has loaded when it shows either no entries or a list.
            Assert.True(AppFixture.Esperar(() => AppFixture.PaginaActual().BindingContext is ViewModels.Marcajes.MarcajesPageVM m && (m.SinMarcajes || m.ListParesMarcajes != null)));
            // Loadings are closed before the data folder is copied.
            Assert.True(AppFixture.Esperar(() => UserDialogsDriver.LoadingsShowing == 0));
            // The folder is a unique copy, so the example process never shares files with this
            // process's app.
            var carpetaDatos = Path.Combine(Path.GetTempPath(), "tempo-ejemplo-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(carpetaDatos);
            foreach (var fichero in Directory.GetFiles(_app.CarpetaDatos))
            {
                File.Copy(fichero, Path.Combine(carpetaDatos, Path.GetFileName(fichero)));
            }

            // El arranque de README (el ejemplo, que lanza MainActivity con ActivityHost) en otro proceso, con esa carpeta.
            var ejemplo = Path.GetDirectoryName(typeof(StartTests).Assembly.Location);
            // The assembly is in bin/<configuration>/net10.0, so its parent's name is the
            // configuration, for example "Debug".
            var configuracion = new DirectoryInfo(ejemplo).Parent.Name;
            // Walks up to the solution folder. Outside it, GetDirectoryName eventually returns
            // null and Path.Combine throws.
            while (!File.Exists(Path.Combine(ejemplo, "TempoMobile.sln")))
            {
                ejemplo = Path.GetDirectoryName(ejemplo);
            }
            var inicio = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            inicio.ArgumentList.Add(Path.Combine(ejemplo, "example", "TempoMobile.Example", "bin", configuracion, "net10.0", "TempoMobile.Example.dll"));
            inicio.ArgumentList.Add(carpetaDatos);
            using var proceso = Process.Start(inicio);
            // Standard error is read asynchronously while standard output is read to its end, so
            // neither pipe can fill and block the child.
            var error = proceso.StandardError.ReadToEndAsync();
            var salida = proceso.StandardOutput.ReadToEnd();
            Assert.True(proceso.WaitForExit(60000));

            // Both outputs go into the failure message.
            Assert.True(proceso.ExitCode == 0, salida + error.Result);
            Assert.Contains("Página: RootPage", salida);
            Assert.Contains("Detalle: MarcajesPage", salida);
        }
    }
}
