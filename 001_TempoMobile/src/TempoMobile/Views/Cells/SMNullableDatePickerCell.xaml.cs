/*
 * Shows a row with a caption and a formatted date, backed by a zero-width nullable date picker
 * that opens when any part of the row is tapped. The cell's MainLabel, Value, Date and
 * ValueChangedCommand are bound to same-named members of the binding context. A date picked in the
 * control goes through OnPropertyChanged into SetValueText, which writes the formatted text to
 * Value, and into Date. The Date callback pushes the date back to the picker and runs
 * ValueChangedCommand; a Date set from the binding context takes the same path. The tap and picker
 * handlers are attached only while the cell is on screen.
 */
using FenveRix.Controls;
using FenveRix.Extensions;
using System;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace TempoMobile.Views.Cells
{
    public class SMNullableDatePickerCell : ViewCell
    {
        private Label _textLabel;
        private Label _valueLabel;
        /// <summary>
        /// Hidden editor that holds the selected date; its NullableDate is mirrored into Date and
        /// Value.
        /// </summary>
        private NullableDatePicker _datePicker;
        /// <summary>
        /// One recognizer shared by the row layout and every control in it, so a tap anywhere
        /// reaches OnTapped.
        /// </summary>
        private TapGestureRecognizer _tapGestureRecognizer;

        public static readonly BindableProperty MainLabelProperty =
            BindableProperty.Create(nameof(MainLabel), typeof(string), typeof(SMNullableDatePickerCell),
                                     string.Empty, BindingMode.OneWay, propertyChanged: OnTextLabelChanged);

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(string), typeof(SMNullableDatePickerCell),
                                     string.Empty, BindingMode.OneWay, propertyChanged: OnValueLabelChanged);

        /// <summary>
        /// Two-way, so a date chosen in the picker is written back to the binding context's Date.
        /// </summary>
        public static readonly BindableProperty DateProperty =
            BindableProperty.Create(nameof(Date), typeof(DateTime?), typeof(SMNullableDatePickerCell),
                                     null, BindingMode.TwoWay, propertyChanged: OnDateChanged);

        /// <summary>
        /// Run with the new DateTime?, null when cleared, each time Date changes and CanExecute
        /// allows it.
        /// </summary>
        public static readonly BindableProperty ValueChangedCommandProperty =
            BindableProperty.Create(nameof(ValueChangedCommand), typeof(ICommand), typeof(SMNullableDatePickerCell),
                                     null, BindingMode.OneWay);

        public string MainLabel
        {
            get => (string)GetValue(MainLabelProperty);
            set => SetValue(MainLabelProperty, value);
        }

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
        public DateTime? Date
        {
            get => (DateTime?)GetValue(DateProperty);
            set => SetValue(DateProperty, value);
        }

        public ICommand ValueChangedCommand
        {
            get => (ICommand)GetValue(ValueChangedCommandProperty);
            set => SetValue(ValueChangedCommandProperty, value);
        }

        public SMNullableDatePickerCell()
        {
            // Each binding path equals the property's own name, so values come from same-named
            // members of the binding context.
            SetBinding(MainLabelProperty, nameof(MainLabel));
            SetBinding(ValueProperty, nameof(Value));
            SetBinding(DateProperty, nameof(Date), BindingMode.TwoWay);
            SetBinding(ValueChangedCommandProperty, nameof(ValueChangedCommand));

            // SetValueText reads _datePicker and the property callbacks write to the labels, so
            // the controls must be created first.
            ConfigureView();
            SetValueText();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Paired with the removals in OnDisappearing, so taps and picker changes are ignored
            // while the cell is off screen.
            _tapGestureRecognizer.Tapped += OnTapped;
            _datePicker.PropertyChanged += OnPropertyChanged;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            _tapGestureRecognizer.Tapped -= OnTapped;
            _datePicker.PropertyChanged -= OnPropertyChanged;
        }

        private void ConfigureView()
        {
            _textLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColorExtensions.TextColorGrayDarker(),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };

            _valueLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColorExtensions.TextColorGrayDarker(),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            };

            // A zero width request keeps the picker in the layout without taking room; _valueLabel
            // shows the date instead.
            _datePicker = new NullableDatePicker
            {
                WidthRequest = 0
            };

            var stackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 20.ToPlatformUnits(),
                Padding = Device.RuntimePlatform == "Android" ? new Thickness(18, 0, 0, 0) : new Thickness(15, 0, 0, 0),
                Children = { _textLabel, _valueLabel, _datePicker }
            };

            _tapGestureRecognizer = new TapGestureRecognizer();
            // Attaches the recognizer to the layout and, recursively, to each child.
            AddGesture(stackLayout, _tapGestureRecognizer);

            View = stackLayout;
        }

        private void SetValueText()
        {
            var culture = new System.Globalization.CultureInfo("ES");

            // Formats with the Spanish culture's short date pattern ("d"). With no date, Value is
            // cleared only when it holds text, so a null or empty Value is left as is.
            if (_datePicker.NullableDate.HasValue)
                Value = _datePicker.NullableDate.Value.ToString("d", culture);
            else if (!string.IsNullOrEmpty(Value))
                Value = string.Empty;
        }

        private static void OnTextLabelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var self = (SMNullableDatePickerCell)bindable;
            self._textLabel.Text = (string)newValue;
        }

        private static void OnValueLabelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var self = (SMNullableDatePickerCell)bindable;
            self._valueLabel.Text = (string)newValue;
        }

        private static void OnDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var self = (SMNullableDatePickerCell)bindable;

            // Pushing the date into the picker and refreshing the text means a date set from the
            // binding context is shown just like one picked in the control.
            self._datePicker.NullableDate = (DateTime?)newValue;
            self.SetValueText();

            var cmd = self.ValueChangedCommand;
            if (cmd != null && cmd.CanExecute(newValue)) cmd.Execute(newValue);
        }

        private void AddGesture(View view, TapGestureRecognizer gesture)
        {
            view.GestureRecognizers.Add(gesture);

            // Only Layout<View> children are walked; every nested control gets the same recognizer
            // instance.
            if (view is Layout<View> layout)
            {
                foreach (View child in layout.Children)
                {
                    AddGesture(child, gesture);
                }
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only NullableDate changes matter; other picker property changes are ignored.
            if (e.PropertyName.Equals(NullableDatePicker.NullableDateProperty.PropertyName))
            {
                SetValueText();
                // Writing Date runs OnDateChanged, which reassigns the same date to the picker,
                // refreshes the text again and runs ValueChangedCommand.
                Date = _datePicker.NullableDate;
            }
        }

        private void OnTapped(object sender, EventArgs e)
        {
            // Focus opens the picker. With no date yet, today is set at once, and
            // OnPropertyChanged then fills Value and Date immediately.
            _datePicker.Focus();
            if (!_datePicker.NullableDate.HasValue)
                _datePicker.NullableDate = DateTime.Today.Date;
        }
    }
}
