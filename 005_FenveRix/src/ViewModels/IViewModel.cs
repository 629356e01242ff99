/*
 * Hooks a page view model offers: init, appearing, disappearing, navigation events, a received
 * parameter, an action with arguments and a typed state update.
 */
using System;
using System.Threading.Tasks;

namespace FenveRix.ViewModels
{
    public interface IViewModel
    {
        void Init();

        Task InitAsync();

        Task OnAppearingAsync();

        Task OnDisappearingAsync();

        void NavigatedTo();

        void NavigatedFrom();

        Task ReceiveParam(object param);

        Task ExecuteAction(params object[] args);

        void SetState<TViewModel>(Action<TViewModel> setStateAction);
    }
}
