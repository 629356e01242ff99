/*
 * Tests the FenveRix navigation, view factory and SQLite base repository using small nested view
 * models, pages and an entity. The navigator tests register view-model-to-page pairs on a
 * ViewFactory and resolve the first page. They wrap it in a NavigationPage set as MainPage of a
 * new Application, then push and pop through a Navigator built on MainPageNavigation and that
 * factory. The repository test works on its own temporary database file, which it deletes at the
 * end.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FenveRix.Entities;
using FenveRix.Factory;
using FenveRix.Navigation;
using FenveRix.Repositories;
using FenveRix.ViewModels;
using FenveRix.Views;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace TempoMobile.Tests
{
    // Application.Current is process-wide: these tests run alone.
    [CollectionDefinition(nameof(FenveRixTests), DisableParallelization = true)]
    public class FenveRixCollection { }

    [Collection(nameof(FenveRixTests))]
    public class FenveRixTests
    {
        public class ListaVM : ViewModelBase { }

        /// <summary>
        /// Counts Init calls and records the parameter ReceiveParam receives, so the tests can see
        /// which hooks navigation called and with what.
        /// </summary>
        public class DetalleVM : ViewModelBase
        {
            public int Valor;
            public int Inits;
            public object Parametro;

            public override void Init() => Inits++;

            public override Task ReceiveParam(object param)
            {
                Parametro = param;
                return Task.CompletedTask;
            }
        }

        public class MenuVM : ViewModelBase { }

        public class SinPaginaVM : ViewModelBase { }

        public class ListaPage : ContentPage { }

        public class DetallePage : ContentPage { }

        public class MenuPage : ContentPage { }

        /// <summary>
        /// The key is autoincrement, so sqlite-net writes the new Id back onto the object on
        /// insert, which Find uses later.
        /// </summary>
        public class Registro : Entity
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }

            public string Nombre { get; set; }
        }

        public class RegistrosRepository : BaseRepository<Registro>
        {
            public RegistrosRepository(string path) : base(path) { }

            /// <summary>
            /// Filters through the base class's predicate query.
            /// </summary>
            public Task<System.Collections.Generic.List<Registro>> BuscarAsync(string nombre) => SelectAsync(r => r.Nombre == nombre);
        }

        [Fact]
        public async Task Navigator_PushInitsThePageViewModel_PopHandsTheParameterAndReturnsThePrevious_ShowModalPushesAModal()
        {
            var factory = new ViewFactory();
            factory.Register<ListaVM, ListaPage>();
            factory.Register<DetalleVM, DetallePage>();
            // Resolve returns the page, with the view model as its BindingContext, so lista below
            // is a page.
            var lista = factory.Resolve<ListaVM>();
            var navigation = new NavigationPage(lista);
            // The new Application becomes Application.Current, which these tests replace on each
            // run.
            new Application().MainPage = navigation;
            var navigator = new Navigator(new MainPageNavigation(), factory);

            // The lambda sets up the view model before the push. The test then expects the value
            // kept and Init called exactly once.
            var detalle = (DetalleVM)await navigator.PushAsync<DetalleVM>(vm => vm.Valor = 7);

            Assert.IsType<DetallePage>(navigation.CurrentPage);
            Assert.Same(detalle, navigation.CurrentPage.BindingContext);
            Assert.Equal(7, detalle.Valor);
            Assert.Equal(1, detalle.Inits);

            // Pops one page and passes "hecho". The result pairs the view model left (From) with
            // the one returned to (To), and the parameter reaches the popped DetalleVM.
            var result = await navigator.PopAsync(1, "hecho");

            Assert.Same(lista, navigation.CurrentPage);
            Assert.Same(detalle, result.From);
            Assert.Same(lista.BindingContext, result.To);
            Assert.Equal("hecho", detalle.Parametro);

            // Called through INavigator to reach the showModal overload. The modal goes on
            // ModalStack and leaves the navigation stack's current page alone.
            var modal = await ((INavigator)navigator).PushAsync<DetalleVM>(showModal: true);

            Assert.Same(modal, navigation.Navigation.ModalStack.Single().BindingContext);
            Assert.Same(lista, navigation.CurrentPage);
        }

        [Fact]
        public async Task Navigator_APopThatFailsLeavesItFreeToNavigate_ClosingTheOnlyModalReturnsToThePageBelow()
        {
            var factory = new ViewFactory();
            factory.Register<ListaVM, ListaPage>();
            factory.Register<DetalleVM, DetallePage>();
            var lista = factory.Resolve<ListaVM>();
            new Application().MainPage = new NavigationPage(lista);
            var navigator = new Navigator(new MainPageNavigation(), factory);
            await navigator.PushAsync<DetalleVM>();

            // Asking to pop three pages with only two on the stack throws, and the plain pop that
            // follows must still succeed, so the failure leaves the navigator usable.
            await Assert.ThrowsAsync<ArgumentNullException>(() => navigator.PopAsync(3));
            Assert.NotNull(await navigator.PopAsync());

            var modal = await ((INavigator)navigator).PushAsync<DetalleVM>(showModal: true);
            // Closing the only modal reports the list's view model as the destination.
            var cerrado = await navigator.PopModalAsync();

            Assert.Same(modal, cerrado.From);
            Assert.Same(lista.BindingContext, cerrado.To);
        }

        [Fact]
        public void ViewFactory_SingleInstancePageIsReusedWithANewViewModel_UnregisteredThrows()
        {
            var factory = new ViewFactory();
            // With asSingleInstance the page object is reused, yet each Resolve gives it a fresh
            // view model.
            factory.Register<MenuVM, MenuPage>(asSingleInstance: true);

            var first = factory.Resolve(typeof(MenuVM));
            var firstVM = first.BindingContext;
            var second = factory.Resolve(typeof(MenuVM));

            Assert.IsType<MenuPage>(first);
            Assert.Same(first, second);
            Assert.IsType<MenuVM>(second.BindingContext);
            Assert.NotSame(firstVM, second.BindingContext);
            // Assert.Throws requires exactly System.Exception, not a subclass, for a view model
            // with no registered page.
            Assert.Throws<Exception>(() => factory.Resolve<SinPaginaVM>(out SinPaginaVM vm));
        }

        [Fact]
        public async Task BaseRepository_WritesAndReadsItsTable()
        {
            // A unique file name per run, so repeated runs never share a database.
            var path = Path.Combine(Path.GetTempPath(), "fenverix-" + Guid.NewGuid() + ".db3");
            try
            {
                // The table is created through a plain connection before the repository opens the
                // file.
                using (var db = new SQLiteConnection(path))
                    db.CreateTable<Registro>();
                var repository = new RegistrosRepository(path);

                var uno = new Registro { Nombre = "uno" };
                await repository.InsertAsync(uno);
                uno.Nombre = "primero";
                await repository.UpdateAsync(uno);
                await repository.BulkInsertAsync(new[] { new Registro { Nombre = "dos" }, new Registro { Nombre = "tres" } });

                Assert.Equal("primero", repository.Find(uno.Id).Nombre);
                Assert.Equal("primero", (await repository.FindAsync(uno.Id)).Nombre);
                // The test expects rows back in insertion order, with the update applied to the
                // first.
                Assert.Equal(new[] { "primero", "dos", "tres" }, (await repository.GetAllAsync()).Select(r => r.Nombre));
                Assert.Single(await repository.BuscarAsync("dos"));

                await repository.DeleteAllAsync();
                // A second repository on the same path must also see the table empty.
                Assert.Empty(await new RegistrosRepository(path).GetAllAsync());
            }
            finally
            {
                // Closes the pooled async connections before the file is deleted, so no open
                // connection still holds it.
                SQLiteAsyncConnection.ResetPool();
                File.Delete(path);
            }
        }
    }
}
