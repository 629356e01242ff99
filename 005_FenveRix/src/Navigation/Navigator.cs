/*
 * Wraps the INavigation of one page to push and pop pages built by IViewFactory, telling view
 * models when they are navigated to or from. One _isNavigating flag makes every navigation method
 * drop calls made while another is running. Pushes resolve page and view model, may hook
 * Disappearing, then push and call NavigatedTo. Pops remove pages, pass an optional parameter to
 * the leaving view model and call NavigatedFrom. PushModalAsync swaps pages inside the navigation
 * stack through NavigatePop, not the modal stack.
 */
using FenveRix.Diagnostics;
using FenveRix.Factory;
using FenveRix.ViewModels;
using FenveRix.Views;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;


namespace FenveRix.Navigation
{
    public class Navigator : INavigator
    {
        INavigation Navigation { get { return _page.Navigation; } }
        readonly IPage _page;
        readonly IViewFactory _viewFactory;

        /// <summary>
        /// While set, further navigation requests return at once and are not queued.
        /// </summary>
        bool _isNavigating;

        public Navigator(IPage page, IViewFactory viewFactory)
        {
            _page = page;
            _viewFactory = viewFactory;
        }

        /// <summary>
        /// Obtiene el número de pages que contiene de la NavigationStack
        /// </summary>
        public int NavigationStackCount => Navigation.NavigationStack.Count;

        /// <summary>
        /// Quita el page actual del stack y muestra el anterior que lo contiene.
        /// Con el parámetro popCount se quitan además las páginas anteriores y el parámetro se pasa a la vm del page que se quita
        /// </summary>
        public async Task<PoppedResult> PopAsync(int popCount = 1, object parameter = null) {
            if (_isNavigating)
                return null;

            _isNavigating = true;

            IViewModel fromVM;
            try {
                // Runs before the pop, so the pages below the top are removed while the top stays
                // visible; with popCount 1 nothing is removed.
                RemovePreviousPagesFromLastPage(popCount);

                var fromPage = await Navigation.PopAsync();
                fromVM = fromPage.BindingContext as IViewModel;
                if (parameter != null) {
                    await fromVM.ReceiveParam(parameter);
                }
                fromVM.NavigatedFrom();
            } finally {
                _isNavigating = false;
            }

            // To is the view model of whatever page is now on top of the navigation stack.
            return new PoppedResult() { From = fromVM, To = Navigation.NavigationStack.Last().BindingContext as IViewModel };

        }//Metodo

        /// <summary>
        /// Quita el modal actual y muestra el anterior
        /// </summary>
        public async Task<PoppedResult> PopModalAsync(int popCount = 1, object parameter = null) {
            if (_isNavigating)
                return null;

            _isNavigating = true;

            IViewModel fromVM;
            try {
                var fromPage = await Navigation.PopModalAsync();
                // The first popped modal is reported as From. The rest, up to popCount in total,
                // are popped without their view models being notified.
                for (var i = 1; i < popCount; i++)
                    await Navigation.PopModalAsync();
                fromVM = fromPage.BindingContext as IViewModel;
               
                if (parameter != null) {
                    await fromVM.ReceiveParam(parameter);
                }
                fromVM.NavigatedFrom();
            } finally {
                _isNavigating = false;
            }

            // With no modal left, To falls back to the top of the navigation stack; it is null
            // when both stacks are empty.
            return new PoppedResult() { From = fromVM, To = (Navigation.ModalStack.LastOrDefault() ?? Navigation.NavigationStack.LastOrDefault())?.BindingContext as IViewModel };
        }

        /// <summary>
        /// Vuelve a la página inicial.
        /// </summary>
        public async Task PopToRootAsync() {
            if (_isNavigating)
                return;
            _isNavigating = true;

            await Navigation.PopToRootAsync();

            _isNavigating = false;
        }

        /// <summary>
        /// Navega a la página TView con la vm establecida
        /// </summary>
        public async Task<IViewModel> PushAsync<TViewModel>(Action<TViewModel> initializeAction = null, Action<TViewModel> disappearingAction = null, bool animated = true)
                                         where TViewModel : class, IViewModel {
            if (_isNavigating)
                return null;
            _isNavigating = true;

            TViewModel viewModel;
            // The factory creates the view model, applies initializeAction and binds it to the
            // page before anything is pushed.
            var view = _viewFactory.Resolve(out viewModel, initializeAction);
            if (disappearingAction != null)
            {
                // Disappearing fires whenever the page stops being visible, including when another
                // page is pushed over it, not only when it is removed.
                view.Disappearing += (sender, e) =>
                {
                    disappearingAction(viewModel);
                };
            }

            return await Navigate(viewModel, view, animated);
        }

        /// <summary>
        /// Navega a la página TView con la vm establecida: como modal con showModal, sin animación con noAnimation
        /// </summary>
        async Task<IViewModel> INavigator.PushAsync<TViewModel>(Action<TViewModel> initializeAction, Action<TViewModel> disappearingAction, bool showModal, bool noAnimation)
        {
            // Non-modal requests go through the public PushAsync with noAnimation inverted into
            // its animated flag; that call does its own busy check.
            if (!showModal)
                return await PushAsync(initializeAction, disappearingAction, !noAnimation);
            if (_isNavigating)
                return null;
            _isNavigating = true;

            var view = _viewFactory.Resolve(out TViewModel viewModel, initializeAction);
            if (disappearingAction != null)
            {
                view.Disappearing += (sender, e) => disappearingAction(viewModel);
            }
            await Navigation.PushModalAsync(view, !noAnimation);
            viewModel.NavigatedTo();

            _isNavigating = false;
            return viewModel;
        }

        /// <summary>
        /// Navega a la página TView con la vm establecida
        /// </summary>
        public async Task<TViewModel> PushModalAsync<TViewModel>(Action<TViewModel> initializeAction = null, Action<TViewModel> disappearingAction = null, bool animated = true)
                                         where TViewModel : class, IViewModel {
            // The page is not pushed modally. NavigatePop puts it in the navigation stack in place
            // of the current top page, or of an earlier page of the same type.
            if (_isNavigating)
                return default(TViewModel);
            _isNavigating = true;

            TViewModel viewModel;
            var view = _viewFactory.Resolve(out viewModel, initializeAction);

            if (disappearingAction != null)
            {
                view.Disappearing += (sender, e) =>
                {
                    disappearingAction(viewModel);
                };
            }

            return await NavigatePop(viewModel, view);
        }

        /// <summary>
        /// Navega a la página TView con la vm establecida y reemplaza la pila de navegación por el nuevo
        /// </summary>
        public async Task NewRootAsync<TViewModel>(Action<TViewModel> setStateAction = null) where TViewModel : class, IViewModel {
            if (_isNavigating) return;

            _isNavigating = true;

            var view = _viewFactory.Resolve(out TViewModel vm, setStateAction);
            // The new page goes under the current root and popping to root drops the old pages:
            // [A, B] becomes [V, A, B], then [V]. No NavigatedTo or NavigatedFrom is called.
            Navigation.InsertPageBefore(view, Navigation.NavigationStack.First());

            await Navigation.PopToRootAsync(true);

            _isNavigating = false;
        }

        /// <summary>
        /// En función de count, elimina los ultimos pages, siempre que el navigation stack contenga más de uno
        /// </summary>
        void RemovePreviousPagesFromLastPage(int count) {
            // Removes the count - 1 pages just below the top and leaves the top for the caller to
            // pop. count must be at least 1 and smaller than the stack size, otherwise this
            // throws.
            if (count < 1) throw new ArgumentNullException("count", "Count must be greather than 0.");

            if (count > 1) {
                var stackCount = Navigation.NavigationStack.Count; //Por ejemplo 3

                if ((stackCount) - count > 0) {
                    var from = (stackCount) - count; // 3-2=1
                    var to = (stackCount) - 2 - from + 1;// 3-2-1+1=1
                    // Stack of 3 and count 2 gives from = 1 and to = 1, so the page at index 1 is
                    // removed. to always equals count - 1. Removing at the fixed index from works
                    // because the pages above slide down after each removal.
                    foreach (var i in Enumerable.Range(from, to)) {
                        Navigation.RemovePage(Navigation.NavigationStack.ElementAt(from));
                    }//for
                } else {
                    throw new ArgumentNullException("count", "The pages to popping are greater than the number of pages that contains the navigation stack.");
                }//if
            }//if
        }//Metodo

        async Task<TViewModel> Navigate<TViewModel>(TViewModel viewModel, Page view, bool animated = true) where TViewModel : class, IViewModel {
            using (var chronometer = new Chronometer(false)) {
                chronometer.AddTitleToResumeMessage("Navigate");
                await Navigation.PushAsync(view, animated);

                chronometer.Lap("PushAsync");

                viewModel.NavigatedTo();

                chronometer.Lap("NavigatedTo");

                _isNavigating = false;

                return viewModel;
            }
        }//Metodo

        async Task<TViewModel> NavigatePop<TViewModel>(TViewModel viewModel, Page view, bool animated = true) where TViewModel : class, IViewModel {
            //Obtenemos las paginas cacheadas del NavigationStack
            var navigationStack = Navigation.NavigationStack;
            var stackCount = navigationStack.Count();

            var pageStackCached = -1;
            // The loop does not stop at a match, so pageStackCached ends at the lowest index whose
            // page has view's type, or -1.
            for(var i = stackCount - 1; i >= 0; i--) {
                if (navigationStack.ElementAt(i).GetType() == view.GetType()) {
                    pageStackCached = i;
                }
            }

            Page pagePrev = null;
            // The page to insert under is the same-type page if one was found, otherwise the top:
            // [A, B, C] with no match becomes [A, B, V, C], then [A, B, V] after the pop.
            if (pageStackCached != -1) {
                pagePrev = Navigation.NavigationStack.ElementAt(pageStackCached);
            } else {
                pagePrev = Navigation.NavigationStack.ElementAt(stackCount-1);
            }//if
            
            //Establecer la page nueva encima de la cacheada
            Navigation.InsertPageBefore(view, pagePrev);

            //Recalculamos el stackCount
            var stackCount2 = Navigation.NavigationStack.Count();
            // With a match, every page between view and the top is removed, the old same-type page
            // included: [A, B, C, D] with B matching becomes [A, V, B, C, D], then [A, V, D], and
            // [A, V] after the pop.
            if(pageStackCached != -1) {
                for(int i=stackCount2-2; i>pageStackCached; i--) {
                    Page rp = Navigation.NavigationStack.ElementAt(i);
                    Navigation.RemovePage(rp);
                }
            }

            // The popped top page's view model gets NavigatedFrom, then the new page's view model
            // gets NavigatedTo.
            var poppedPage = await Navigation.PopAsync();
            (poppedPage.BindingContext as IViewModel)?.NavigatedFrom();

            viewModel = view.BindingContext as TViewModel;
            viewModel.NavigatedTo();

            _isNavigating = false;

            return viewModel;
        }//Metodo

    }//Class

    /// <summary>
    /// Result of a pop: the view model that was left and the one now showing.
    /// </summary>
    public class PoppedResult {
       public IViewModel From { get; set; }
           public IViewModel To { get; set; }
    }

}//NameSpace
