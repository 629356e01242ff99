/*
 * Makes a content view that measures and lays itself out as a square whose side equals the
 * available width.
 */
using Xamarin.Forms;

using TempoMobile.Controls;

namespace TempoMobile.Views.Anotaciones
{
	public partial class SquareVariableCell : ContentView
	{
        public SquareVariableCell()
        {
            InitializeComponent();
        }

        // Square width and height according to available width
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Passes widthConstraint for both sides: a 120-wide constraint asks for a 120 by 120
            // size.
            return base.OnMeasure(widthConstraint, widthConstraint);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Sets a square container
            base.OnSizeAllocated(width, width);
        }
    }
}
