using Xamarin.Forms;

namespace TempoMobile.Models
{
    public class SMSwitchCellModel : BaseCellModel
    {
        private bool _isToggled;
        /// <summary>
        /// Defaults to true, so the switch is interactive unless a caller turns it off. IsToggled
        /// and IsEnabled notify on set; Text and the command do not.
        /// </summary>
        private bool _isEnabled = true;

        public string Text { get; set; }
        public bool IsToggled
        {
            get { return _isToggled; }
            set { _isToggled = value; OnPropertyChanged(); }
        }
        public Command<bool> IsToggledChangedCommand { get; set; }
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; OnPropertyChanged(); }
        }

        public SMSwitchCellModel(string identificador) : base(identificador)
        {
        }
    }
}
