// Does Android's part: starts MainActivity (the app's start, on the Android stand-in's main thread) in a data folder of
// its own, waits until the start settles and prints the page on screen.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Android.App;
using TempoMobile.Droid;
using TempoMobile.Views;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;

namespace TempoMobile.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // First argument, or tempo-data under the working directory. Made absolute so the
            // printed folder is unambiguous.
            var carpetaDatos = Path.GetFullPath(args.Length > 0 ? args[0] : "tempo-data");
            Console.WriteLine($"Carpeta de datos: {carpetaDatos}");

            ActivityHost.Launch<MainActivity>(carpetaDatos);

            Console.WriteLine($"Al arrancar: {Application.Current.MainPage.GetType().Name}");

            // InitializeAppPage comprueba el servidor y pasa a la página de login o a la principal (el menú abre su página de inicio).
            var reloj = Stopwatch.StartNew();
            // Waits while the start page is still up or the flyout has no Detail yet. Stops early
            // on the first unhandled exception, or after 30 seconds, and then prints whatever is
            // shown.
            while ((Application.Current.MainPage is InitializeAppPage || Application.Current.MainPage is FlyoutPage { Detail: null })
                && ActivityHost.UnhandledExceptions.Count == 0 && reloj.Elapsed < TimeSpan.FromSeconds(30))
            {
                Thread.Sleep(100);
            }

            // Printing runs on the app's main thread, where the Forms pages are read.
            ActivityHost.RunOnMainThread(() => Imprimir(Application.Current.MainPage));
            // Lo que la app lanzó en el hilo principal sin capturarlo la habría cerrado en un teléfono.
            foreach (var error in ActivityHost.UnhandledExceptions)
            {
                Console.Error.WriteLine(error);
            }
            // Exit code 1 if any exception went unhandled, 0 otherwise. A timeout alone still
            // returns 0.
            return ActivityHost.UnhandledExceptions.Count == 0 ? 0 : 1;
        }

        static void Imprimir(Page pagina)
        {
            Console.WriteLine($"Página: {pagina.GetType().Name}");
            if (pagina is NavigationPage navegacion)
            {
                pagina = navegacion.CurrentPage;
                Console.WriteLine($"Página actual: {pagina.GetType().Name}");
            }
            else if (pagina is FlyoutPage flyout)
            {
                // Detail may be a NavigationPage, a plain page or still null, hence the ?. below.
                pagina = flyout.Detail is NavigationPage detalle ? detalle.CurrentPage : flyout.Detail;
                Console.WriteLine($"Detalle: {pagina?.GetType().Name}");
            }
            Console.WriteLine($"Título: {pagina?.Title}");
            if (pagina is ContentPage contenido)
            {
                Recorrer(contenido.Content);
            }
        }

        static void Recorrer(View vista)
        {
            switch (vista)
            {
                // Empty labels are skipped. View types not listed print nothing and are not
                // descended into.
                case Label label when !string.IsNullOrEmpty(label.Text):
                    Console.WriteLine($"  [texto] {label.Text}");
                    break;
                case Entry entry:
                    Console.WriteLine($"  [campo] {entry.Placeholder}: {entry.Text}");
                    break;
                case Button button:
                    Console.WriteLine($"  [botón] {button.Text}");
                    break;
                case ContentView contentView:
                    Recorrer(contentView.Content);
                    break;
                case ScrollView scrollView:
                    Recorrer(scrollView.Content);
                    break;
                case Layout<View> layout:
                    foreach (var hijo in layout.Children)
                    {
                        Recorrer(hijo);
                    }
                    break;
            }
        }
    }
}
