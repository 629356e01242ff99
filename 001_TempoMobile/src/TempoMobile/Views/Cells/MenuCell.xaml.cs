/*
 * A list cell that loads its compiled XAML layout, then sizes its icon and root spacing from the
 * same 30 value.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FenveRix.Extensions;

namespace TempoMobile.Views.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuCell : ViewCell
    {
        public MenuCell()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates stackRoot and imageIcon.
            stackRoot.Spacing = 30.ToPlatformUnits();
            imageIcon.WidthRequest = 30.ToPlatformUnits();
            imageIcon.HeightRequest = 30.ToPlatformUnits();
        }
    }
}
