/*
 * Contract for anything that exposes a Xamarin.Forms navigation stack.
 */
using Xamarin.Forms;

namespace FenveRix.Views
{
    public interface IPage
    {
        INavigation Navigation { get; }
    }
}
