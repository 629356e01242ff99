/*
 * Builds a reusable list cell with two rows of text and an optional location icon, and lets
 * derived cells append more content below them. The constructor builds the whole view once through
 * GetTableCell, binding each label and the icon to paths on the binding context. The static
 * property-changed callbacks give a second route, copying the cell's own bindable values straight
 * into the same controls. A tap on the stack layout can run a command in two ways: through the
 * recognizer's bound command, with the binding context as parameter, or through OnTapped, which
 * runs the cell's own ClickCommand with a null parameter while the cell is on screen.
 */
using Xamarin.Forms;
using System.Windows.Input;
using System.Linq.Expressions;

using FenveRix.Extensions;

namespace TempoMobile.Views.Cells
{
    /// <summary>
    /// Derived cells only supply AddAdditionalFields; the two rows, their bindings and the tap
    /// handling are fixed here.
    /// </summary>
    public abstract class BaseSMUltimoMarcajeCell : ViewCell
    {
        /// <summary>
        /// Created once in GetTableCell and reused by the change callbacks below, which dereference
        /// them directly.
        /// </summary>
        private Label _labelMain;
        private Image _imgGeo;
        private Label _terminalMainLabel;
        private Label _terminalSecondaryLabel;

        /// <summary>
        /// Kept as a field so OnAppearing and OnDisappearing attach and detach OnTapped on the same
        /// recognizer instance.
        /// </summary>
        private TapGestureRecognizer _tapGestureRecognizer;

        /// <summary>
        /// Its change callback copies the new text into _labelMain; the default empty string is
        /// never copied, because a default value raises no change callback.
        /// </summary>
        public static readonly BindableProperty MainLabelProperty =
            BindableProperty.Create<BaseSMUltimoMarcajeCell, string>(bp => bp.MainLabel, string.Empty, BindingMode.TwoWay, null, OnMainLabelChanged);

        public string MainLabel
        {
            get { return (string)GetValue(MainLabelProperty); }
            set { SetValue(MainLabelProperty, value); }
        }

        /// <summary>
        /// A change is copied into _imgGeo.IsVisible by its callback; the icon is also bound
        /// separately to the context path of the same name.
        /// </summary>
        public static readonly BindableProperty ImageGeoVisibilityProperty =
            BindableProperty.Create<BaseSMUltimoMarcajeCell, bool>(bp => bp.ImageGeoVisibility, false, BindingMode.TwoWay, null, OnImageGeoVisibilityChanged);

        public bool ImageGeoVisibility
        {
            get { return (bool)GetValue(ImageGeoVisibilityProperty); }
            set { SetValue(ImageGeoVisibilityProperty, value); }
        }

        public static readonly BindableProperty TerminalMainLabelProperty =
           BindableProperty.Create<BaseSMUltimoMarcajeCell, string>(bp => bp.TerminalMainLabel, string.Empty, BindingMode.TwoWay, null, OnTerminalMainLabelChanged);

        public string TerminalMainLabel
        {
            get { return (string)GetValue(TerminalMainLabelProperty); }
            set { SetValue(TerminalMainLabelProperty, value); }
        }


        public static readonly BindableProperty TerminalSecondaryLabelProperty =
           BindableProperty.Create<BaseSMUltimoMarcajeCell, string>(bp => bp.TerminalSecondaryLabel, string.Empty, BindingMode.TwoWay, null, OnTerminalSecondaryLabelChanged);

        public string TerminalSecondaryLabel
        {
            get { return (string)GetValue(TerminalSecondaryLabelProperty); }
            set { SetValue(TerminalSecondaryLabelProperty, value); }
        }

        /// <summary>
        /// Has no change callback and is read only when OnTapped fires; the recognizer binds its
        /// own Command to the context path of the same name instead.
        /// </summary>
        public static readonly BindableProperty ClickCommandProperty =
            BindableProperty.Create<BaseSMUltimoMarcajeCell, ICommand>(bp => bp.ClickCommand, null, BindingMode.TwoWay);

        public ICommand ClickCommand
        {
            get { return (ICommand)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }

        /// <summary>
        /// AddAdditionalFields runs inside this base constructor, so an override executes before
        /// the derived class's constructor body and cannot rely on state that body sets.
        /// </summary>
        public BaseSMUltimoMarcajeCell()
        {
            View = GetTableCell();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }

        protected abstract void AddAdditionalFields(StackLayout stack);

        /// <summary>
        /// Pairs with the removal in OnDisappearing so repeated appear and disappear cycles do not
        /// stack duplicate OnTapped handlers.
        /// </summary>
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

        /// <summary>
        /// Row one puts the main label in the auto-width column and the icon in the star column,
        /// and row two does the same for the terminal labels. Both rows go into a vertical stack
        /// that derived cells extend and that carries the tap recognizer.
        /// </summary>
        private View GetTableCell()
        {
            _labelMain = GetLabelMain();
            // Binds to the binding-context path, not to the cell's MainLabel property; that
            // property reaches this label only through OnMainLabelChanged.
            _labelMain.SetBinding(Label.TextProperty, "MainLabel");

            // Fixed 20 by 20 icon pushed to the right end of its column, loaded from the embedded
            // resource named geo.
            _imgGeo = new Image
            {
                HeightRequest = 20.ToPlatformUnits(),
                WidthRequest = 20.ToPlatformUnits(),
                Aspect = Aspect.AspectFill,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = ImageSource.FromResource("geo", null)
            };

            _imgGeo.SetBinding(VisualElement.IsVisibleProperty, "ImageGeoVisibility");

            _terminalMainLabel = GetLabelMain();
            _terminalMainLabel.SetBinding(Label.TextProperty, "TerminalMainLabel");

            _terminalSecondaryLabel = GetSecondaryLabel();
            _terminalSecondaryLabel.SetBinding(Label.TextProperty, "TerminalSecondaryLabel");

            Grid gridRow1 = GetGridRow();
            // Replaces the padding set in GetGridRow; row two below is indented further, 30 on the
            // left against 15 here.
            gridRow1.Padding = new Thickness(15, 10, 15, 1);
            // Column 1 is the star column, so the icon takes the remaining width while the label
            // in column 0 sizes to its text.
            Grid.SetColumn(_imgGeo, 1);

            gridRow1.Children.Add(_labelMain);
            gridRow1.Children.Add(_imgGeo);

            Grid gridRow2 = GetGridRow();
            gridRow2.Padding = new Thickness(30, 1, 35, 1);
            Grid.SetColumn(_terminalSecondaryLabel, 1);

            gridRow2.Children.Add(_terminalMainLabel);
            gridRow2.Children.Add(_terminalSecondaryLabel);

            StackLayout mainStackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                Children =
                {
                    gridRow1,
                    gridRow2
                }
            };

            // Called after both rows are added, so anything a derived cell adds appears below
            // them.
            AddAdditionalFields(mainStackLayout);

            _tapGestureRecognizer = new TapGestureRecognizer();
            // The command comes from the context's ClickCommand path, and its parameter is the
            // binding context itself through the "." path.
            _tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "ClickCommand");
            _tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            // Attached to the stack only, not to its children.
            mainStackLayout.GestureRecognizers.Add(_tapGestureRecognizer);

            return mainStackLayout;
        }

        /// <summary>
        /// Returns a one-row grid with two columns: column 0 sizes to its content and column 1, a
        /// default ColumnDefinition, takes the star share of the rest. Both callers here replace
        /// the 15,0 padding.
        /// </summary>
        protected Grid GetGridRow()
        {
            Grid grid = new Grid()
            {
                Padding = new Thickness(15, 0),
                ColumnSpacing = 20.ToPlatformUnits(),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            grid.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = GridLength.Auto
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition());

            grid.RowDefinitions.Add(new RowDefinition()
            {
                Height = GridLength.Auto
            });

            return grid;
        }

        /// <summary>
        /// Start-aligned, single-line label for the left column; it does not wrap, and derived
        /// cells can reuse it to match the style.
        /// </summary>
        protected Label GetLabelMain()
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

        /// <summary>
        /// End-aligned label for the right column; long text is cut at the tail instead of
        /// wrapping.
        /// </summary>
        protected Label GetSecondaryLabel()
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

        #region Métodos static que realizan la actualización de las propiedades

        /// <summary>
        /// Each callback casts the bindable to this type and copies the new value into the control
        /// built in GetTableCell. Each fires only on a real change.
        /// </summary>
        private static void OnMainLabelChanged(BindableObject bindable, string oldValue, string newValue)
        {
            var unloadCell = (BaseSMUltimoMarcajeCell)bindable;
            unloadCell._labelMain.Text = newValue;
        }

        private static void OnImageGeoVisibilityChanged(BindableObject bindable, bool oldValue, bool newValue)
        {
            var unloadCell = (BaseSMUltimoMarcajeCell)bindable;
            unloadCell._imgGeo.IsVisible = newValue;
        }

        private static void OnTerminalMainLabelChanged(BindableObject bindable, string oldValue, string newValue)
        {
            var unloadCell = (BaseSMUltimoMarcajeCell)bindable;
            unloadCell._terminalMainLabel.Text = newValue;
        }

        private static void OnTerminalSecondaryLabelChanged(BindableObject bindable, string oldValue, string newValue)
        {
            var unloadCell = (BaseSMUltimoMarcajeCell)bindable;
            unloadCell._terminalSecondaryLabel.Text = newValue;
        }

        /// <summary>
        /// Passes null to both CanExecute and Execute, while the recognizer's own command receives
        /// the binding context; a null or non-executable command is skipped.
        /// </summary>
        private void OnTapped(object sender, System.EventArgs e)
        {
            if (ClickCommand != null && ClickCommand.CanExecute(null))
            {
                ClickCommand.Execute(null);
            }
        }
        #endregion
    }
}
