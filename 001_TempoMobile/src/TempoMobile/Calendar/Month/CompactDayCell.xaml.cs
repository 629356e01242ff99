/*
 * Code-behind for a cell whose XAML layout is compiled ahead of time and loaded on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TempoMobile.Calendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompactDayCell : ViewCell
    {
        public CompactDayCell()
        {
            // Builds the views declared in the paired XAML; without this call the cell shows
            // nothing.
            InitializeComponent();
        }
    }
}
