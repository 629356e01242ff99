/*
 * Shows a caption, a formatted time value and a zero-width time picker in one horizontal row, and
 * opens the picker when the row is tapped. The constructor binds the cell's properties to
 * same-named paths on the binding context, builds the controls, then seeds Value from the picker.
 * Time flows both ways: a bound Time is pushed into the picker by OnTimeChanged, and a picker
 * change rewrites Value as hours:minutes and writes Time back out. The static callbacks write into
 * controls that ConfigureView creates, so those controls must exist before a bound value arrives.
 */
using FenveRix.Controls;
using FenveRix.Extensions;
using System;
using Xamarin.Forms;

namespace TempoMobile.Views.Cells
{
    public class SMTimePickerCell : ViewCell
    {
        #region Propiedades

        /// <summary>
        /// Created by ConfigureView; the change callbacks below dereference them directly.
        /// </summary>
        private Label _textLabel;
        private Label _valueLabel;
        private FenveRix.Controls.TMTimePicker _timePicker;

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create<SMTimePickerCell, string>(p => p.Text, string.Empty, BindingMode.TwoWay, null, OnTextLabelChanged);

        public string Text
        {
            get { return (String)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create<SMTimePickerCell, string>(p => p.Value, string.Empty, BindingMode.TwoWay, null, OnValueLabelChanged);

        public string Value
        {
            get { return (String)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// The one-minute default raises no change callback, so it is not copied into the picker;
        /// the picker changes only once Time is set or bound.
        /// </summary>
        public static readonly BindableProperty TimeProperty =
            BindableProperty.Create<SMTimePickerCell, TimeSpan>(p => p.Time, TimeSpan.FromMinutes(1), BindingMode.TwoWay, null, OnTimeChanged);

        public TimeSpan Time
        {
            get { return (TimeSpan)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }

        /// <summary>
        /// Setting it to false unfocuses the picker, and the tap handler reads it before opening
        /// the picker.
        /// </summary>
        public static readonly BindableProperty TimePickerEnableProperty =
          BindableProperty.Create<SMTimePickerCell, bool>(p => p.TimePickerEnable, true, BindingMode.TwoWay, null, OnTimePickerEnabledChanged);

        public bool TimePickerEnable
        {
            get { return (bool)GetValue(TimePickerEnableProperty); }
            set { SetValue(TimePickerEnableProperty, value); }
        }

        public static readonly BindableProperty ModeProperty =
          BindableProperty.Create<SMTimePickerCell, TimePickerMode>(p => p.Mode, TimePickerMode.Clock, BindingMode.TwoWay, null, OnTimePickerModeChanged);

        public TimePickerMode Mode
        {
            get { return (TimePickerMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        public static readonly BindableProperty HasEmptyValueByDefaultProperty =
          BindableProperty.Create<SMTimePickerCell, bool>(p => p.HasEmptyValueByDefault, true, BindingMode.TwoWay);

        public bool HasEmptyValueByDefault
        {
            get { return (bool)GetValue(HasEmptyValueByDefaultProperty); }
            set { SetValue(HasEmptyValueByDefaultProperty, value); }
        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public SMTimePickerCell()
        {
            // Each property follows the binding-context path of the same name in its declared
            // TwoWay mode, so Time and Value written by the picker handler flow back to the
            // context.
            SetBinding(TextProperty, "Text");
            SetBinding(ValueProperty, "Value");
            SetBinding(TimePickerEnableProperty, "TimePickerEnable");
            SetBinding(TimeProperty, "Time");
            SetBinding(ModeProperty, "Mode");

            ConfigureView(Mode);

            // Seeds Value from the picker's current time rather than from the Time property, and
            // through OnValueLabelChanged it also fills the value label.
            SetValueText();
        }

        /// <summary>
        /// Se llama para construir todo el control. Inicializa los controles de la vista.
        /// </summary>
        /// <param name="mode">Modo de presentación del selector</param>
        private void ConfigureView(TimePickerMode mode)
        {
            _textLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColorExtensions.TextColorGrayLigther(),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };

            _valueLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColorExtensions.TextColorGrayLigther(),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            };

            // The zero requested width keeps the picker itself out of sight in the row; the chosen
            // time is shown by _valueLabel, and the picker is opened through the tap gesture.
            _timePicker = new TMTimePicker { WidthRequest = 0 };
            // Value is refreshed from the picker first, then Time is set, which calls
            // OnTimeChanged and writes the same value back into the picker. SetValue on the cell
            // ignores a value equal to the current one, so a second pass through this handler ends
            // without calling OnTimeChanged again.
            _timePicker.PropertyChanged += delegate(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                if (e.PropertyName.Equals("Time"))
                {
                    SetValueText();
                    Time = _timePicker.Time;
                }
            };

            // NOTA: Se vió que al expandir el renglón con el label y el picker, se coloca el picker en diferente posición cuanto más se expande. Es por eso que se agregó este
            // Thickness para compensar el padding y el headerImplicito que trae la vista de el picker
            Thickness paddingControl = new Thickness(15, 0, 0, 0);
            if (Device.RuntimePlatform == Device.Android)
            {
                paddingControl = new Thickness(18, 0, 0, 0);
            }

            var stackLayaot = new StackLayout
            {
                Padding = paddingControl,
                Spacing = 20.ToPlatformUnits(),
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                    {
                        _textLabel,
                        _valueLabel,
                        _timePicker
                    }
            };

            // Taps are ignored while TimePickerEnable is false; on Android the picker is opened by
            // setting its RequestFocus property, on other platforms by calling Focus().
            var gesture = new TapGestureRecognizer();
            gesture.Tapped += (sender, e) =>
            {
                if (TimePickerEnable)
                {
                    if (Device.RuntimePlatform == Device.Android)
                        _timePicker.RequestFocus = true;
                    else
                        _timePicker.Focus();
                }
            };

            // Adds the one recognizer to the stack and to each of its children, so a tap on either
            // label or on the picker also opens the picker.
            AddGesture(stackLayaot, gesture);

            View = stackLayaot;
        }

        /// <summary>
        /// Setear el texto dentro del divtimepicker en el time picker
        /// </summary>
        private void SetValueText()
        {
            // Days are folded into hours so longer durations keep counting up: 1 day 2 h 5 min
            // gives und 26 and dec 5, which formats as 26:05. Seconds are dropped.
            int und = (_timePicker.Time.Days * 24) + _timePicker.Time.Hours;
            int dec = _timePicker.Time.Minutes;

            Value = String.Format("{0}:{1}", IntTo2Characters(und), IntTo2Characters(dec));
        }

        /// <summary>
        /// Recibe un valor y retorna un string de 2 caracteres.
        /// </summary>
        /// <param name="valor">Entero a convertir a string de 2 dígitos.</param>
        /// <returns>Texto de 2 caracteres.</returns>
        private string IntTo2Characters(int valor)
        {
            // Pads only a one-character result: 7 becomes 07, while 26 and 123 stay as they are,
            // and -5 already has two characters, so it stays -5.
            string valorString = valor.ToString();

            if (valorString.Length == 1)
            {
                valorString = string.Format("0{0}", valorString);
            }

            return valorString;
        }

        #region Métodos static que realizan la actualización de las propiedades

        private static void OnTextLabelChanged(BindableObject bindable, string oldValue, string newValue)
        {
            var unloadCell = (SMTimePickerCell)bindable;
            unloadCell._textLabel.Text = newValue;
        }

        private static void OnValueLabelChanged(BindableObject bindable, string oldValue, string newValue)
        {
            var unloadCell = (SMTimePickerCell)bindable;
            unloadCell._valueLabel.Text = newValue;
        }

        /// <summary>
        /// Pushes a set or bound Time into the picker; if the picker reports the change through
        /// PropertyChanged, the handler in ConfigureView refreshes Value.
        /// </summary>
        private static void OnTimeChanged(BindableObject bindable, TimeSpan oldValue, TimeSpan newValue)
        {
            var unloadCell = (SMTimePickerCell)bindable;
            var time = unloadCell._timePicker;
            time.Time = newValue;
        }

        /// <summary>
        /// Only a change to false acts, closing the picker; turning it back on needs nothing here
        /// because the tap handler reads the flag at tap time.
        /// </summary>
        private static void OnTimePickerEnabledChanged(BindableObject bindable, bool oldValue, bool newValue)
        {
            var unloadCell = (SMTimePickerCell)bindable;
            var time = unloadCell._timePicker;
            if (!newValue)
                time.Unfocus();
        }

        /// <summary>
        /// Forwards the display mode to the picker; as with Time, the Clock default raises no
        /// callback, so the picker keeps its own mode until Mode is set or bound.
        /// </summary>
        private static void OnTimePickerModeChanged(BindableObject bindable, TimePickerMode oldValue, TimePickerMode newValue)
        {
            var unloadCell = (SMTimePickerCell)bindable;
            var time = unloadCell._timePicker;
            time.Mode = newValue;
        }
        #endregion

        /// <summary>
        /// Método que realiza el bindeo a la vista.
        /// </summary>
        /// <param name="view">Vista a hacerle bindeo.</param>
        /// <param name="gesture">Gesto que se le hará bindeo.</param>
        private void AddGesture(View view, TapGestureRecognizer gesture)
        {
            // Recursion stops at any view that is not a Layout<View>, and every view it reaches
            // shares this single recognizer instance.
            view.GestureRecognizers.Add(gesture);
            var container = view as Layout<View>;
            if (container == null)
            {
                return;
            }
            foreach (View child in container.Children)
            {
                AddGesture(child, gesture);
            }
        }
    }
}
