/*
 * Switch whose colours are fixed at construction: true, thumb and false colours go through
 * ChangeColorSwitchEffect attached values, and OnColor comes from GreenSwitchColor.
 */
using TempoMobile.Effects;
using TempoMobile.Styles;
using FenveRix.Extensions;
using Xamarin.Forms;

namespace TempoMobile.Views.Cells
{
    public class SMSwitch : Switch
    {
        public SMSwitch()
        {
            ChangeColorSwitchEffect.SetTrueColor(this, Colors.MainColorLighter);
            ChangeColorSwitchEffect.SetThumbColor(this, Colors.GetMainColor());
            ChangeColorSwitchEffect.SetFalseColor(this, Colors.GetMainColor());

            OnColor = ColorExtensions.GreenSwitchColor;
        }
    }
}
