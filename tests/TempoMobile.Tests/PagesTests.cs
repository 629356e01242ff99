using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Android.App;
using FenveRix.Factory;
using FenveRix.ViewModels;
using TempoMobile.Core.NotificationCenter;
using TempoMobile.Droid;
using TempoMobile.Models;
using TempoMobile.ViewModels;
using TempoMobile.ViewModels.Anotaciones;
using Xamarin.Forms;
using Xunit;

namespace TempoMobile.Tests
{
    // Every page AppInitializer registers is built through FenveRix's view factory with its view model, after the app's start
    // (AppFixture's start, shared by StartTests' collection).
    [Collection(nameof(StartTests))]
    public class PagesTests
    {
        [Fact]
        public void EveryPageRegisteredByAppInitializer_IsBuiltWithItsViewModel()
        {
            // The recorder only collects the view model and page pairs, so no page is built while
            // the list is gathered.
            var registro = new RegistroDeVistas();
            // RegisterViews is private and found by its name as a string. If it is renamed,
            // GetMethod returns null and the Invoke call throws.
            typeof(AppInitializer).GetMethod("RegisterViews", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(AppInitializer.Instance, new object[] { registro });

            // With no pairs the loop would pass without checking anything.
            Assert.NotEmpty(registro.Pares);
            foreach (var (viewModel, pagina) in registro.Pares)
            {
                // The year agenda is only opened from the month agenda, which gives it its date first.
                var page = AppFixture.Leer(() => viewModel == typeof(AgendaYearPageVM)
                    ? ViewFactory.Instance.Resolve<AgendaYearPageVM>(vm => vm.Init(DateTime.Today))
                    : ViewFactory.Instance.Resolve(viewModel));

                Assert.IsType(pagina, page);
                // BindingContext is read through Leer, like every other page member this test
                // reads.
                Assert.IsType(viewModel, AppFixture.Leer(() => page.BindingContext));
                if (page is ContentPage contenido)
                {
                    Assert.NotNull(AppFixture.Leer(() => contenido.Content));
                }
                if (AppFixture.Leer(() => page.BindingContext) is RootPageVM raiz)
                {
                    // The handlers are removed on the main thread.
                    ActivityHost.RunOnMainThread(() => Desuscribir(raiz));
                }
            }
        }

        // A RootPageVM takes the menu's choices and the 401 and inactivity notices until its logout; on a phone only the app's
        // one is there. The one built here lets them go, or the app's next logout would run twice (two end-session pages).
        private static void Desuscribir(RootPageVM raiz)
        {
            MessagingCenter.Unsubscribe<SideMenuItem>(raiz, "MenuItemSelected");
            MessagingCenter.Unsubscribe<SideMenuItem>(raiz, "CloseMenu");
            // A delegate built for the same target and method equals the one subscribed, so -=
            // removes it. If the handler is renamed, CreateDelegate throws.
            Timeout.Instance.OnTimeout -= (Timeout.TimeoutHandler)Delegate.CreateDelegate(typeof(Timeout.TimeoutHandler), raiz, "HandleOnTimeout");
            Unauthorized.OnUnauthorized -= (Unauthorized.UnauthorizedHandler)Delegate.CreateDelegate(typeof(Unauthorized.UnauthorizedHandler), raiz, "HandleOnUnauthorized");
        }

        // Records the pairs AppInitializer registers.
        class RegistroDeVistas : IViewFactory
        {
            /// <summary>
            /// Pairs keep the order of registration, and a pair registered twice is kept twice.
            /// </summary>
            public List<(Type, Type)> Pares { get; } = new List<(Type, Type)>();

            public void Register<TViewModel, TView>(bool asSingleInstance = false)
                where TViewModel : class, IViewModel
                where TView : Page
                => Pares.Add((typeof(TViewModel), typeof(TView)));

            /// <summary>
            /// Only registration is recorded; any Resolve on this recorder throws.
            /// </summary>
            public Page Resolve<TViewModel>(Action<TViewModel> setStateAction = null) where TViewModel : class, IViewModel
                => throw new NotSupportedException();

            public Page Resolve<TViewModel>(out TViewModel viewModel, Action<TViewModel> setStateAction = null) where TViewModel : class, IViewModel
                => throw new NotSupportedException();

            public Page Resolve(Type vmType) => throw new NotSupportedException();
        }
    }
}
