/*
 * SwitchCell subtype with an empty constructor and no members of its own.
 */
using Xamarin.Forms;

namespace TempoMobile.Views.Cells
{
    public class SMSwitchCell : SwitchCell
    {
        public SMSwitchCell()
        {
        }
    }
}
