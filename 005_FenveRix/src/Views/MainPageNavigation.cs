using Xamarin.Forms;

namespace FenveRix.Views
{
    /// <summary>
    /// Navegación de la página principal en curso (el Detail si es un FlyoutPage).
    /// </summary>
    public class MainPageNavigation : IPage
    {
        public INavigation Navigation
        {
            get
            {
                var page = Application.Current.MainPage;
                return page is FlyoutPage flyout ? flyout.Detail.Navigation : page.Navigation;
            }
        }
    }
}
