using System;
using FenveRix.Controls;

namespace TempoMobile.Models
{
    public class SMNullableTimePickerCellModel : BaseCellModel
    {
        private TimeSpan? _time;

        public string Text { get; set; }
        /// <summary>
        /// Null means no time set. Only Time calls OnPropertyChanged, so set the other properties
        /// before binding.
        /// </summary>
        public TimeSpan? Time
        {
            get { return _time; }
            set { _time = value; OnPropertyChanged(); }
        }
        public bool TimePickerEnable { get; set; }
        public TimePickerMode Mode { get; set; }

        public SMNullableTimePickerCellModel(string identificador) : base(identificador)
        {
        }
    }
}
