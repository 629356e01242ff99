/*
 * Xamarin.Forms list cell whose content is defined entirely in its build-time compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TempoMobile.Calendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class YearDayNoEventCell : ViewCell
    {
         
        public YearDayNoEventCell()
        {
            // Builds the XAML-defined view; named child elements are null until this runs.
            InitializeComponent();


        }


    }
}
