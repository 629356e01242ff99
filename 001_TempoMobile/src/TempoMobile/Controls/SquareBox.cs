using Xamarin.Forms;

namespace TempoMobile.Controls
{
    /// <summary>
    /// A BoxView whose height follows its width.
    /// </summary>
    public class SquareBox : BoxView
    {
        protected override void OnSizeAllocated(double width, double height)
        {
            //Create a square using the width
            HeightRequest = width;
            WidthRequest = width;
            // The height argument is discarded, so the base class lays out a square.
            base.OnSizeAllocated(width, width);
        }
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Force a square using the widthConstraint
            return base.OnMeasure(widthConstraint, widthConstraint);
        }
    }
}
