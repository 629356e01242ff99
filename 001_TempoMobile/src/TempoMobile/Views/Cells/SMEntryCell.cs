/*
 * Binds an entry cell's caption and text to the binding context's "Label" and "Text" and applies
 * the app's text color to the caption.
 */
using FenveRix.Extensions;
using Xamarin.Forms;

namespace TempoMobile.Views.Cells
{
	public class SMEntryCell : EntryCell
	{
		public SMEntryCell()
		{
            this.SetBinding(LabelProperty, "Label");
            this.SetBinding(TextProperty, "Text");
            LabelColor = ColorExtensions.TextColor();
		}
	}
}
