/*
 * Ties a page to its view model: each Appearing awaits OnAppearingAsync, then InitAsync, then
 * calls Init, so initialization reruns on every appearance; Disappearing awaits
 * OnDisappearingAsync.
 */
using System;
using FenveRix.ViewModels;
using Xamarin.Forms;

namespace FenveRix.Extensions
{
    public static class PageExtensions
    {
        internal static void BindShowEvents(this Page page, IViewModel viewModel)
        {
            page.Appearing += async (sender, args1) =>
            {
                await viewModel.OnAppearingAsync();
                await viewModel.InitAsync();
                viewModel.Init();
            };

            page.Disappearing += async (sender, args1) => await viewModel.OnDisappearingAsync();
        }
    }
}
