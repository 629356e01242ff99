/*
 * Builds ready-to-show pages for view models on top of Bootstrapper.ViewContainer, to which
 * registration is passed straight through. Each Resolve overload takes a page from the container,
 * calls BindShowEvents with the view model and sets the page's BindingContext. The generic
 * overloads create the view model with its parameterless constructor and may apply a set-state
 * action first. The instance overload reuses a given view model, and the Type overload returns
 * null when the created object is not an IViewModel.
 */
using System;
using FenveRix.Bootstrapping;
using FenveRix.Diagnostics;
using FenveRix.Extensions;
using FenveRix.ViewModels;
using Xamarin.Forms;

namespace FenveRix.Factory
{
    public class ViewFactory : IViewFactory
    {
        #region Constructor

        public static IViewFactory Instance { get; private set; }

        public ViewFactory()
        {
            // Instance points at the most recently constructed factory.
            Instance = this;
        }

        #endregion

        #region Public methods

        /// <param name="asSingleInstance">True if it's the only instance for all the application time. 
        /// I.E.: Menu, MainMenu, Controller, etc...</param>
        public void Register<TViewModel, TView>(bool asSingleInstance = false)
            where TViewModel : class, IViewModel
            where TView : Page
        {
            Bootstrapper.ViewContainer.Register(typeof(TViewModel), typeof(TView), asSingleInstance);
        }//Method

        public Page Resolve<TViewModel>(Action<TViewModel> setStateAction = null)
            where TViewModel : class, IViewModel
        {
            return Resolve(out TViewModel vm, setStateAction);
        }//Method

        public Page Resolve<TViewModel>(out TViewModel viewModel, Action<TViewModel> setStateAction = null)
             where TViewModel : class, IViewModel
        {
            using (var chronometer = new Chronometer(enabled: false))
            {
                viewModel = System.Activator.CreateInstance(typeof(TViewModel)) as TViewModel;

                chronometer.Lap("CreateInstance");

                var page = Bootstrapper.ViewContainer.Resolve<TViewModel>();
                chronometer.Lap("view");

                page.BindShowEvents(viewModel);
                chronometer.Lap("view");

                // SetState runs before BindingContext is assigned, so the page is bound to a view
                // model that already holds the caller's state.
                if (setStateAction != null)
                {
                    viewModel.SetState(setStateAction);
                }
                chronometer.Lap("SetState");

                page.BindingContext = viewModel;
                chronometer.Lap("BindingContext");

                return page;
            }
        }

        public Page Resolve<TViewModel>(TViewModel viewModel)
             where TViewModel : class, IViewModel
        {
            // Looks up by the runtime type, not TViewModel, so a derived view model resolves to
            // the page registered for its own type.
            var page = Bootstrapper.ViewContainer.Resolve(viewModel.GetType());

            page.BindShowEvents(viewModel);

            page.BindingContext = viewModel;

            return page;
        }//Method

        public Page Resolve(Type vmType)
        {
            Page page = null;

            // vmType needs a parameterless constructor. A type that is not an IViewModel gives a
            // null page rather than an exception.
            object vm = Activator.CreateInstance(vmType);

            if (vm is IViewModel)
            {
                var vm2 = vm as IViewModel;

                //always 'sets' the page, although, if registered as not 'singleInstance', a new instance of the page is created
                page = Bootstrapper.ViewContainer.Resolve(vm.GetType());

                page.BindShowEvents(vm2);

                page.BindingContext = vm;
            }

            return page;
        }//Method

        #endregion
    }//Class

}//Namespace
