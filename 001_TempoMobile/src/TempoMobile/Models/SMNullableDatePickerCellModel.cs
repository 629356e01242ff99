using System;
using Xamarin.Forms;

namespace TempoMobile.Models
{
    public class SMNullableDatePickerCellModel : BaseCellModel
    {
        private DateTime? _date;

        public string MainLabel { get; set; }
        /// <summary>
        /// Null means no date chosen. Date is the only property here that calls OnPropertyChanged
        /// when set.
        /// </summary>
        public DateTime? Date
        {
            get { return _date; }
            set { _date = value; OnPropertyChanged(); }
        }
        public Command<DateTime?> ValueChangedCommand { get; set; }
        public bool HasButtonClear { get; set; }

        public SMNullableDatePickerCellModel(string identificador) : base(identificador)
        {
        }
    }
}
