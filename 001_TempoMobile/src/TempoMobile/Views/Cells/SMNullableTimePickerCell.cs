/*
 * Shows a caption and a formatted time in one table row, with a zero-width nullable time picker
 * beside them that gets focus when any part of the row is tapped. The cell's Time property and the
 * picker's NullableTime are kept in step both ways. Changes to Time are pushed into the picker.
 * Picker changes to NullableTime are written back to Time, and the two-way binding carries them on
 * to the binding context. Both paths also rewrite Value, the HH:mm text in the value label. Tap
 * and picker handlers are attached only between OnAppearing and OnDisappearing.
 */
using System;
using System.ComponentModel;
using FenveRix.Controls;
using FenveRix.Extensions;
using Xamarin.Forms;

namespace TempoMobile.Views.Cells
{
    public class SMNullableTimePickerCell : ViewCell
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create<SMNullableTimePickerCell, string>(bp => bp.Text, string.Empty, BindingMode.OneWay, propertyChanged: OnTextLabelChanged);

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create<SMNullableTimePickerCell, string>(bp => bp.Value, string.Empty, BindingMode.OneWay, propertyChanged: OnValueLabelChanged);


        /// <summary>
        /// Two-way, so a time chosen in the cell flows back to the bound source; null stands for no
        /// time yet, and OnTapped replaces it with zero.
        /// </summary>
        public static readonly BindableProperty TimeProperty =
            BindableProperty.Create<SMNullableTimePickerCell, TimeSpan?>(bp => bp.Time, null, BindingMode.TwoWay, propertyChanged: OnTimeChanged);

        public static readonly BindableProperty TimePickerEnableProperty =
            BindableProperty.Create<SMNullableTimePickerCell, bool>(bp => bp.TimePickerEnable, true, BindingMode.OneWay, propertyChanged: OnTimePickerEnabledChanged);


        /// <summary>
        /// Forwarded unchanged to the picker's Mode by OnTimePickerModeChanged.
        /// </summary>
        public static readonly BindableProperty ModeProperty =
            BindableProperty.Create<SMNullableTimePickerCell, TimePickerMode>(bp => bp.Mode, TimePickerMode.Date, BindingMode.OneWay, propertyChanged: OnTimePickerModeChanged);

        /// <summary>
        /// Read only in the constructor; when false, the value label is filled from the picker's
        /// time instead of starting empty.
        /// </summary>
        public static readonly BindableProperty HasEmptyValueByDefaultProperty =
            BindableProperty.Create<SMNullableTimePickerCell, bool>(bp => bp.HasEmptyValueByDefault, true, BindingMode.OneWay);

        private Label _textLabel;
        private Label _valueLabel;
        /// <summary>
        /// Requested at zero width, so the two labels take the row's visible space.
        /// </summary>
        private NullableTMTimePicker _timePicker;
        /// <summary>
        /// One recognizer shared by the layout and all of its descendants; see AddGesture.
        /// </summary>
        private TapGestureRecognizer _gesture;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public TimeSpan? Time
        {
            get { return (TimeSpan?) GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }

        public bool TimePickerEnable
        {
            get { return (bool) GetValue(TimePickerEnableProperty); }
            set { SetValue(TimePickerEnableProperty, value); }
        }


        public TimePickerMode Mode
        {
            get { return (TimePickerMode) GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        public bool HasEmptyValueByDefault
        {
            get { return (bool) GetValue(HasEmptyValueByDefaultProperty); }
            set { SetValue(HasEmptyValueByDefaultProperty, value); }
        }

        /// <summary>
        /// Each bindable property is bound to the path of the same name on the binding context;
        /// only Time is two-way, so picker edits reach the source.
        /// </summary>
        public SMNullableTimePickerCell()
        {
            SetBinding(TextProperty, "Text");
            SetBinding(ValueProperty, "Value");
            SetBinding(TimePickerEnableProperty, "TimePickerEnable");
            SetBinding(TimeProperty, "Time", BindingMode.TwoWay);
            SetBinding(ModeProperty, "Mode");
            
            // Builds the labels and picker that the property-changed callbacks below write to.
            ConfigureView(Mode);

            if (!HasEmptyValueByDefault)
                SetValueText();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subscribed here and removed in OnDisappearing, so each appearance adds one handler
            // of each kind and an off-screen cell stops reacting to taps and picker changes.
            _gesture.Tapped += OnTapped;
            _timePicker.PropertyChanged += OnPropertyChanged;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            _gesture.Tapped -= OnTapped;
            _timePicker.PropertyChanged -= OnPropertyChanged;
        }


        #region Helper Methods

        private void ConfigureView(TimePickerMode mode)
        {
            // Label Text
            _textLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColorExtensions.TextColorGrayDarker(),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };

            // Label Value
            _valueLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColorExtensions.TextColorGrayDarker(),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
            };

            // Time Picker
            _timePicker = new NullableTMTimePicker
            {
                WidthRequest = 0
            };

            Thickness padding = new Thickness(15, 0, 0, 0);
            // Android gets 18 units of left padding instead of 15; the other edges stay at zero.
            if (Device.RuntimePlatform == Device.Android)
            {
                padding = new Thickness(18, 0, 0, 0);
            }

            StackLayout content = new StackLayout
            {
                Padding = padding,
                Spacing = 20.ToPlatformUnits(),
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { _textLabel, _valueLabel, _timePicker }
            };

            // The same recognizer goes on the stack and, recursively, on its labels and picker, so
            // a tap landing on a child view is caught too.
            _gesture = new TapGestureRecognizer();
            AddGesture(content, _gesture);

            View = content;
        }

        /// <summary>
        /// Set text to value label
        /// </summary>
        private void SetValueText()
        {
            // Days are folded into hours, so spans of a day or more keep their full length: 1 day
            // 2 h 5 min gives hour 26 and minutes 5, shown as "26:05". This reads the picker's
            // Time, not NullableTime.
            int hour = _timePicker.Time.Days * 24 + _timePicker.Time.Hours;
            int minutes = _timePicker.Time.Minutes;

            Value = $"{IntTo2Characters(hour)}:{IntTo2Characters(minutes)}";
        }

        /// <summary>
        /// Left-pads one-digit values with a zero: 7 becomes "07", while 12 or 123 stay as they
        /// are.
        /// </summary>
        private string IntTo2Characters(int valor)
        {
            string strValue = valor.ToString();
            if (strValue.Length == 1) strValue = $"0{strValue}";
            return strValue;
        }
        #endregion

        #region Property Changed Methods
        private static void OnTextLabelChanged(BindableObject bindable, string oldValue, string newValue)
        {
            SMNullableTimePickerCell c = (SMNullableTimePickerCell)bindable;
            c._textLabel.Text = newValue;
        }

        private static void OnValueLabelChanged(BindableObject bindable, string oldValue, string newValue)
        {
            SMNullableTimePickerCell c = (SMNullableTimePickerCell)bindable;
            c._valueLabel.Text = newValue;
        }


        /// <summary>
        /// Pushes the new value into the picker, then reformats Value. When the picker reports the
        /// change, OnPropertyChanged writes the same value back to Time, and BindableObject raises
        /// no change for an equal value, so the round trip ends there.
        /// </summary>
        private static void OnTimeChanged(BindableObject bindable, TimeSpan? oldValue, TimeSpan? newValue)
        {
            SMNullableTimePickerCell c = (SMNullableTimePickerCell)bindable;
            c._timePicker.NullableTime = newValue;
            c.SetValueText();
        }

        /// <summary>
        /// Disabling takes focus away from the picker; enabling needs no action here because
        /// OnTapped checks TimePickerEnable on every tap.
        /// </summary>
        private static void OnTimePickerEnabledChanged(BindableObject bindable, bool oldValue, bool newValue)
        {
            if (!newValue)
                ((SMNullableTimePickerCell)bindable)._timePicker.Unfocus();
        }

        private static void OnTimePickerModeChanged(BindableObject bindable, TimePickerMode oldValue, TimePickerMode newValue)
        {
            SMNullableTimePickerCell c = (SMNullableTimePickerCell)bindable;
            c._timePicker.Mode = newValue;
        }


        /// <summary>
        /// Adds the recognizer to the view, then recurses into the children of any
        /// Layout&lt;View&gt;; a view that is not a layout ends the recursion.
        /// </summary>
        private void AddGesture(View view, TapGestureRecognizer gesture)
        {
            view.GestureRecognizers.Add(gesture);
            var layout = view as Layout<View>;

            if (layout == null)
            {
                return;
            }

            foreach (var child in layout.Children)
            {
                AddGesture(child, gesture);
            }
        }
        #endregion

        /// <summary>
        /// Only NullableTime changes matter: Value is redrawn and Time is updated, which the
        /// two-way binding sends on to the source.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("NullableTime"))
            {
                SetValueText();
                Time = _timePicker.NullableTime;
            }
        }

        private void OnTapped(object sender, EventArgs e)
        {
            if (TimePickerEnable)
            {
                // On Android, focus is requested through the picker's RequestFocus flag; other
                // platforms call Focus() directly.
                if (Device.RuntimePlatform == Device.Android)
                {
                    _timePicker.RequestFocus = true;
                }
                else
                {
                    _timePicker.Focus();
                }

                // A picker with no time is given zero; through OnPropertyChanged this sets Value
                // to "00:00" and Time to zero.
                if (_timePicker.NullableTime == null)
                {
                    _timePicker.NullableTime = TimeSpan.FromSeconds(0);
                }
            }
        }

    }
}
