/*
 * Binds the person's photo to the row item: Image supplies the source on non-Android platforms,
 * and Stream feeds the TMCircleImage on Android.
 */
using Xamarin.Forms;
using FenveRix.Controls;
using ImageCircle.Forms.Plugin.Abstractions;

namespace TempoMobile.Views.PersonasPresentes.Cells
{
	public class PersonaPresenteCell : BasePersonaPresenteCell
	{
		protected override void SetPersonImageSource(View image)
		{
            #pragma warning disable 618
            // Warning 618 (obsolete member) is silenced around these bindings; the direct casts
            // throw if the base creates a different control for the platform.
            if (Device.RuntimePlatform != Device.Android)
            {
                ((CircleImage)image).SetBinding(Image.SourceProperty, "Image");
            }
            else
            {
                ((TMCircleImage)image).SetBinding(TMCircleImage.StreamProperty, "Stream");
            }
            #pragma warning restore 618
		}
	}
}
