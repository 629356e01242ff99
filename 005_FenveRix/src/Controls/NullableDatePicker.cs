/*
 * DatePicker with a two-way bindable NullableDate that is kept in step with Date. A non-null
 * NullableDate is copied into Date, and every change to Date is copied back into NullableDate.
 */
using System;
using Xamarin.Forms;

namespace FenveRix.Controls
{
    /// <summary>
    /// DatePicker cuya fecha puede ser nula (sin fecha elegida).
    /// </summary>
    public class NullableDatePicker : DatePicker
    {
        public static readonly BindableProperty NullableDateProperty =
            BindableProperty.Create(nameof(NullableDate), typeof(DateTime?), typeof(NullableDatePicker), null, BindingMode.TwoWay, propertyChanged: OnNullableDateChanged);

        public DateTime? NullableDate
        {
            get => (DateTime?)GetValue(NullableDateProperty);
            set => SetValue(NullableDateProperty, value);
        }

        static void OnNullableDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Null is not passed on to Date, so the picker keeps showing its previous date while
            // NullableDate is null.
            if (newValue != null)
                ((NullableDatePicker)bindable).Date = (DateTime)newValue;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Once the user picks a date, NullableDate becomes non-null; the picker itself never
            // sets it back to null.
            if (propertyName == DateProperty.PropertyName)
                NullableDate = Date;
        }
    }
}
