/*
 * A table row shows a text label and a switch, kept in sync with a view model through bindable
 * properties. The constructor binds the properties to same-named members of the binding context
 * and then builds the controls. The property-changed callbacks push new values into the label and
 * switch. When the user flips the switch while the cell is visible, the new state is written back
 * through the two-way IsToggled binding and passed to an optional command.
 */
namespace TempoMobile.Views.Cells
{
    using System.Windows.Input;

    using FenveRix.Extensions;
    using Xamarin.Forms;

    public class SMLinearTextAndSwitchCell : ViewCell
    {
        public static readonly BindableProperty MainLabelProperty = BindableProperty.Create("MainLabel", typeof(string), typeof(SMLinearTextAndSwitchCell), string.Empty, BindingMode.OneWay, propertyChanged: OnMainLabelChanged);
        /// <summary>
        /// Two-way, so a user toggle assigned in _switch_Toggled flows back to the view model's
        /// IsToggled.
        /// </summary>
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create("IsToggled", typeof(bool), typeof(SMLinearTextAndSwitchCell), false, BindingMode.TwoWay, propertyChanged: IsToggledChanged);
        public static readonly BindableProperty IsToggledChangedCommandProperty = BindableProperty.Create("IsToggledChangedCommand", typeof(ICommand), typeof(SMNullableDatePickerCell), null, BindingMode.OneWay);
    
        Label _labelMain;
        Switch _switch;
        
        public string MainLabel
        {
            get { return (string)GetValue(MainLabelProperty); }
            set { SetValue(MainLabelProperty, value); }
        }

        public bool IsToggled
        {
            get { return (bool)GetValue(IsToggledProperty); }
            set { SetValue(IsToggledProperty, value); }
        }

        public ICommand IsToggledChangedCommand
        {
            get { return (ICommand)GetValue(IsToggledChangedCommandProperty); }
            set { SetValue(IsToggledChangedCommandProperty, value); }
        }

        /// <summary>
        /// Each binding path is resolved against the cell's BindingContext, so the view model must
        /// expose members with these exact names.
        /// </summary>
        public SMLinearTextAndSwitchCell()
        {
            this.SetBinding(MainLabelProperty, "MainLabel");
            this.SetBinding(IsToggledProperty, "IsToggled");
            this.SetBinding(IsEnabledProperty, "IsEnabled");
            this.SetBinding(IsToggledChangedCommandProperty, "IsToggledChangedCommand");
            // The change callbacks use _labelMain and _switch, which only exist once GetTableCell
            // has run here.
            View = GetTableCell();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The handler is attached only while the cell is on screen, so a toggle raises the
            // command only while the cell is shown.
            _switch.Toggled += _switch_Toggled;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _switch.Toggled -= _switch_Toggled;
        }

        View GetTableCell()
        {
            _labelMain = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColorExtensions.TextColorGrayDarker(),
                Opacity = ColorExtensions.OpacityMedium(),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap
            };
            _labelMain.SetBinding(Label.TextProperty, "Text");

            // IsToggled is read once here as the starting state; later changes arrive through
            // IsToggledChanged.
            _switch = new SMSwitch
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsToggled = IsToggled
            };

            _switch.SetBinding(VisualElement.IsEnabledProperty, "IsEnabled");

            var gridLabelSwitch = new Grid
            {
                Padding = new Thickness(15, 0),
                ColumnSpacing = 20.ToPlatformUnits(),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            // The first column takes the remaining star width for the label. The Auto column is
            // sized to the switch, so the switch keeps its natural width.
            gridLabelSwitch.ColumnDefinitions.Add(new ColumnDefinition());
            gridLabelSwitch.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = GridLength.Auto,
            });

            Grid.SetColumn(_switch, 1);
            gridLabelSwitch.Children.Add(_labelMain);
            gridLabelSwitch.Children.Add(_switch);

            // This fixes the row height at 50 units for the table.
            Height = 50;
            return gridLabelSwitch;
        }

        static void OnMainLabelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var cell = (SMLinearTextAndSwitchCell)bindable;
            cell._labelMain.Text = (string)newValue;
        }

        static void IsToggledChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var cell = (SMLinearTextAndSwitchCell)bindable;
            // BindableProperty invokes this callback only when the value actually changes. A
            // toggle echoed back from _switch_Toggled therefore sets the switch to the state it
            // already has.
            cell._switch.IsToggled = (bool)newValue;
        }

        void _switch_Toggled(object sender, ToggledEventArgs e)
        {
            IsToggled = e.Value;
            // The command receives the switch's new state as its parameter, e.g. true after
            // switching on. It runs only when it is set and CanExecute returns true for that
            // state.
            if (IsToggledChangedCommand != null && IsToggledChangedCommand.CanExecute(_switch.IsToggled))
                IsToggledChangedCommand.Execute(_switch.IsToggled);
        }
    }
}
