using System.Windows.Input;

namespace TempoMobile.Models
{
    public class SMLinearTextCellModel : BaseCellModel
    {
        private string _secondaryLabel;

        public string MainLabel { get; set; }
        /// <summary>
        /// Only SecondaryLabel calls OnPropertyChanged; set the other properties before the cell is
        /// bound.
        /// </summary>
        public string SecondaryLabel
        {
            get { return _secondaryLabel; }
            set { _secondaryLabel = value; OnPropertyChanged(); }
        }
        public bool DisclosureVisibility { get; set; }
        public ICommand ClickCommand { get; set; }

        public SMLinearTextCellModel(string identificador) : base(identificador)
        {
        }
    }
}
