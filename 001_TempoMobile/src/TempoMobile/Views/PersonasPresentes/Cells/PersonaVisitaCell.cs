/*
 * Shows a fixed visitor picture instead of a bound photo and sets the border to the main color,
 * replacing the base UndefinedColor.
 */
using FenveRix.Controls;
using TempoMobile.Core;
using TempoMobile.Styles;
using Xamarin.Forms;

namespace TempoMobile.Views.PersonasPresentes.Cells
{
	public class PersonaVisitaCell : BasePersonaPresenteCell
	{
		protected override void SetPersonImageSource(View image)
		{
            // On Android the picture comes only through the TMCircleImage placeholder; elsewhere
            // the embedded resource persona_visita is loaded into the CircleImage.
            if (Device.RuntimePlatform != Device.Android)
            {
                (image as Image).Source = ImageSource.FromResource("persona_visita");
		        (image as ImageCircle.Forms.Plugin.Abstractions.CircleImage).BorderColor = Colors.GetMainColor();
            }
            else
            {
                (image as TMCircleImage).Placeholder = "persona_visita.png";
		        (image as TMCircleImage).BorderColor = Colors.GetMainColor();
            }
			
		}
	}
}
