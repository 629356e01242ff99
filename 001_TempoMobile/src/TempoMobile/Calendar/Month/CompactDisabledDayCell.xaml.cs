/*
 * Code-behind for a Xamarin.Forms ViewCell whose content comes from its XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TempoMobile.Calendar
{
    public partial class CompactDisabledDayCell : ViewCell
    {
        public CompactDisabledDayCell()
        {
            InitializeComponent();
        }
    }
}
