using Xamarin.Forms;

namespace FenveRix.Controls
{
    public class TMTimePicker : TimePicker
    {
        public TimePickerMode Mode { get; set; }

        /// <summary>
        /// Al ponerlo a true abre el selector (le da el foco).
        /// </summary>
        public bool RequestFocus
        {
            set
            {
                if (value)
                    Focus();
            }
        }
    }
}
