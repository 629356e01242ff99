using System;
using System.Threading.Tasks;
using FenveRix.ViewModels;

namespace FenveRix.Navigation
{
    public interface INavigator
    {
        Task<PoppedResult> PopAsync(int popCount = 1, object parameter = null);

        /// <summary>
        /// showModal pushes modally and noAnimation turns animation off. Navigator's public
        /// PushAsync takes animated instead.
        /// </summary>
        Task<IViewModel> PushAsync<TViewModel>(Action<TViewModel> initializeAction = null, Action<TViewModel> disappearingAction = null, bool showModal = false, bool noAnimation = false)
            where TViewModel : class, IViewModel;
    }
}
