/*
 * TMTimePicker with a two-way bindable NullableTime that is kept in step with Time. A non-null
 * NullableTime is copied into Time, and every change to Time is copied back into NullableTime.
 */
using System;
using Xamarin.Forms;

namespace FenveRix.Controls
{
    /// <summary>
    /// TMTimePicker cuya hora puede ser nula (sin hora elegida).
    /// </summary>
    public class NullableTMTimePicker : TMTimePicker
    {
        public static readonly BindableProperty NullableTimeProperty =
            BindableProperty.Create(nameof(NullableTime), typeof(TimeSpan?), typeof(NullableTMTimePicker), null, BindingMode.TwoWay, propertyChanged: OnNullableTimeChanged);

        public TimeSpan? NullableTime
        {
            get => (TimeSpan?)GetValue(NullableTimeProperty);
            set => SetValue(NullableTimeProperty, value);
        }

        static void OnNullableTimeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Null is not passed on to Time, so the picker keeps its previous time while
            // NullableTime is null.
            if (newValue != null)
                ((NullableTMTimePicker)bindable).Time = (TimeSpan)newValue;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Once a time is set, NullableTime becomes non-null; the picker itself never sets it
            // back to null.
            if (propertyName == TimeProperty.PropertyName)
                NullableTime = Time;
        }
    }
}
