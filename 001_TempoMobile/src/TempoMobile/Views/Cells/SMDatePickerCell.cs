/*
 * Shows a row with a caption on the left and a date picker on the right. The cell's MainLabel and
 * Date bindable properties are bound to the binding context's "MainLabel" and "Date". Their change
 * callbacks copy each new value into the label and the picker. A date the user picks is written
 * back only to the context's "DateFilter", because the cell's own properties are one-way.
 */
namespace TempoMobile.Views.Cells
{
    using System;
    using System.Linq.Expressions;

    using FenveRix.Extensions;
    using Xamarin.Forms;

    public class SMDatePickerCell : ViewCell
    {
        public static readonly BindableProperty MainLabelProperty = BindableProperty.Create<SMDatePickerCell, string>( bp => bp.MainLabel, string.Empty, BindingMode.OneWay, propertyChanged: OnMainLabelChanged);
        /// <summary>
        /// The default is read once, when the type is initialized, so a cell created on a later day
        /// still starts from that first day.
        /// </summary>
        public static readonly BindableProperty DateProperty = BindableProperty.Create<SMDatePickerCell, DateTime>( bp => bp.Date, DateTime.Today.Date, BindingMode.OneWay, propertyChanged: OnDateChanged);

        Label _mainLabel;
        DatePicker _datePicker;

        public string MainLabel
        {
            get { return (string)GetValue(MainLabelProperty); }
            set { SetValue(MainLabelProperty, value); }
        }

        public DateTime Date
        {
            get { return (DateTime)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }

        /// <summary>
        /// The bindings are set before ConfigureView builds the label and picker, which the change
        /// callbacks write into.
        /// </summary>
        public SMDatePickerCell()
        {
            this.SetBinding(MainLabelProperty, "MainLabel");
            this.SetBinding(DateProperty, "Date");
            ConfigureView();
        }

        void ConfigureView()
        {
            _mainLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.Gray.Darker(),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };

            _datePicker = new DatePicker
            {
                HorizontalOptions = LayoutOptions.End,
                Format = "d",
                TextColor = ColorExtensions.TextColor()
            };

            // The picker binds through the binding context it inherits from the cell, so user
            // edits go to "DateFilter" and not back to Date.
            _datePicker.SetBinding(DatePicker.DateProperty, "DateFilter", BindingMode.TwoWay);

            var stackDateConfig = new StackLayout
            {
                Padding = new Thickness(Device.OnPlatform(15, 18, 15), 0, 0, 0),
                Spacing = 20.ToPlatformUnits(),
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            stackDateConfig.Children.Add(_mainLabel);
            stackDateConfig.Children.Add(_datePicker);

            View = stackDateConfig;
        }

        static void OnMainLabelChanged(BindableObject bindable, string oldValue, string newValue)
        {
            var cell = (SMDatePickerCell)bindable;
            cell._mainLabel.Text = newValue;
        }

        /// <summary>
        /// A context "Date" of 2 March moves the picker to 2 March even if "DateFilter" holds
        /// another day.
        /// </summary>
        static void OnDateChanged(BindableObject bindable, DateTime oldValue, DateTime newValue)
        {
            var cell = (SMDatePickerCell)bindable;
            cell._datePicker.Date = newValue;
        }
    }
}
