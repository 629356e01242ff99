using System;
using FenveRix.ViewModels;
using Xamarin.Forms;

namespace FenveRix.Factory
{
    public interface IViewFactory
    {
        /// <summary>
        /// asSingleInstance true makes every Resolve of that view model share one page instance, as
        /// in ViewFactory.
        /// </summary>
        void Register<TViewModel, TView>(bool asSingleInstance = false)
            where TViewModel : class, IViewModel
            where TView : Page;

        Page Resolve<TViewModel>(Action<TViewModel> setStateAction = null) where TViewModel : class, IViewModel;

        Page Resolve<TViewModel>(out TViewModel viewModel, Action<TViewModel> setStateAction = null) where TViewModel : class, IViewModel;

        Page Resolve(Type vmType);
    }
}
