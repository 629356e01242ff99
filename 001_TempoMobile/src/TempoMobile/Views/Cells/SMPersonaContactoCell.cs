/*
 * Shows a contact as a fixed-height row: the full name on top, and below it a caption taken from
 * TMSettings.Textos.MOVIL beside the phone number. Both labels bind directly to NombreCompleto and
 * Telefono on the binding context, and the cell's bindable properties of the same names also copy
 * into them when set. A tap reaches two command paths. The recognizer's Command is bound to the
 * context's ClickCommand, with the context as its parameter. OnTapped, attached only while the
 * cell is visible, runs the cell's own ClickCommand with a null parameter.
 */
using System;
using System.Windows.Input;
using TempoMobile.Core;
using FenveRix.Extensions;
using Xamarin.Forms;

namespace TempoMobile.Views.Cells
{
    public class SMPersonaContactoCell : ViewCell
    {
        /// <summary>
        /// Created in GetTableCell, which the constructor calls before any property-changed
        /// callback can write to them.
        /// </summary>
        private Label _labelNombreCompleto;
        private Label _labelTelefono;

        private TapGestureRecognizer _tapGestureRecognizer;

        public static readonly BindableProperty NombreCompletoProperty =
            BindableProperty.Create<SMPersonaContactoCell, string>(bp => bp.NombreCompleto, string.Empty, BindingMode.OneWay, propertyChanged: OnNombreCompletoLabelChanged);

        public static readonly BindableProperty TelefonoProperty =
            BindableProperty.Create<SMPersonaContactoCell, string>(bp => bp.Telefono, string.Empty, BindingMode.OneWay, propertyChanged: OnTelefonoLabelChanged);

        /// <summary>
        /// Read by OnTapped; the cell does not bind it itself, so it stays null until a user of the
        /// cell sets or binds it.
        /// </summary>
        public static readonly BindableProperty ClickCommandProperty =
            BindableProperty.Create<SMPersonaContactoCell, ICommand>(bp => bp.ClickCommand, null, BindingMode.OneWay);


        public string NombreCompleto
        {
            get => (string)GetValue(NombreCompletoProperty);
            set => SetValue(NombreCompletoProperty, value);
        }

        public string Telefono
        {
            get => (string)GetValue(TelefonoProperty);
            set => SetValue(TelefonoProperty, value);
        }

        public ICommand ClickCommand
        {
            get => (ICommand)GetValue(ClickCommandProperty);
            set => SetValue(ClickCommandProperty, value);
        }

        public SMPersonaContactoCell()
        {
            // Fixed row height shared by both grid rows.
            Height = 65.ToPlatformUnits();

            // The view and its recognizer are built here, before OnAppearing subscribes to that
            // recognizer.
            View = GetTableCell();            
        }

        protected override void OnAppearing()
        {
          base.OnAppearing();

          _tapGestureRecognizer.Tapped += OnTapped;
        }

        protected override void OnDisappearing()
        {
          base.OnDisappearing();

          _tapGestureRecognizer.Tapped -= OnTapped;
        }

        #region Helper Methods
        // Create the Global View Cell Layout
        private View GetTableCell()
        {
            _labelNombreCompleto = GetLabelMain();
            _labelNombreCompleto.SetBinding(Label.TextProperty, "NombreCompleto");

            _labelTelefono = GetSecondaryLabel();
            _labelTelefono.SetBinding(Label.TextProperty, "Telefono");

            // Organize the Views in the Grid Row
            Grid div1 = GetGridRow();
            // The top row has 5 units above and 1 below, and the bottom row the reverse, so the
            // two lines sit close together with the larger margin at the cell's outer edges.
            div1.Padding = new Thickness(15, 5, 35, 1);
            div1.Children.Add(_labelNombreCompleto);

            Grid div2 = GetGridRow();
            div2.Padding = new Thickness(15, 1, 35, 5);

            Label labelMovil = GetLabelMain();
            labelMovil.Text = TempoMobile.Core.TMSettings.Textos.MOVIL;

            // Column 0 (Auto) sizes to the caption; column 1 (Star) gives the phone number the
            // remaining width, truncated at the tail when too long.
            div2.Children.Add(labelMovil, 0, 0);
            div2.Children.Add(_labelTelefono, 1, 0);

            var vertical = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Children = { div1, div2 }
            };

            _tapGestureRecognizer = new TapGestureRecognizer();
            // The command resolves against the binding context inherited through the layout, and
            // the "." binding passes that whole context object as the command parameter.
            _tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "ClickCommand");
            _tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            vertical.GestureRecognizers.Add(_tapGestureRecognizer);
            

            return vertical;
        }

        private Grid GetGridRow()
        {
            
            // The Padding set here is replaced by both callers in GetTableCell.
            return new Grid
            {
                Padding = new Thickness(15, 0),
                ColumnSpacing = 20.ToPlatformUnits(),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions = 
                {
                    new ColumnDefinition { Width = GridLength.Auto},
                    new ColumnDefinition {  Width = GridLength.Star },  
                }
            };
        }

        /// <summary>
        /// NoWrap keeps the name and the caption on a single line each.
        /// </summary>
        private Label GetLabelMain()
        {
            return new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColorExtensions.TextColorGrayDarker(),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,

                LineBreakMode = LineBreakMode.NoWrap
            };
        }

        private Label GetSecondaryLabel()
        {
            return new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColorExtensions.TextColorGrayDarker(),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,

                LineBreakMode = LineBreakMode.TailTruncation
            };

        }
        #endregion

        #region Property Changed Methods
        static void OnNombreCompletoLabelChanged(BindableObject bindable, string oldValue, string newValue)
        {
            SMPersonaContactoCell c = (SMPersonaContactoCell)bindable;
            c._labelNombreCompleto.Text = newValue;
        }
        static void OnTelefonoLabelChanged(BindableObject bindable, string oldValue, string newValue)
        {
            SMPersonaContactoCell c = (SMPersonaContactoCell)bindable;
            c._labelTelefono.Text = newValue;
        }
       

        /// <summary>
        /// Runs only when ClickCommand is set and CanExecute(null) allows it; the parameter is
        /// null, unlike the recognizer's bound command, which receives the binding context.
        /// </summary>
        private void OnTapped(object sender, EventArgs e)
        {
            if (ClickCommand != null && ClickCommand.CanExecute(null))
            {
                ClickCommand.Execute(null);
            }
        }
        #endregion
    }
}
