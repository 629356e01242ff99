/*
 * A ViewCell whose content is built from its XAML by InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TempoMobile.Calendar
{
	public partial class YearDayWithEventCell : ViewCell
	{
		public YearDayWithEventCell()
		{
			InitializeComponent();
		}
	}
}
