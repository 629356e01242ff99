/*
 * Builds a two-line list row for an item: the first line has a main label on the left and a
 * secondary label on the right, and the second line holds an indented date-range label. Each label
 * binds its text directly to the binding context's "MainLabel", "SecondaryLabel" or "RangoFechas".
 * The cell's bindable properties of the same names are not bound here. When they are set, their
 * change callbacks write the value into the matching label.
 */
namespace TempoMobile.Views.Cells
{
    using System.Linq.Expressions;

    using FenveRix.Extensions;
    using Xamarin.Forms;

    public class SMIncidenciaCell : ViewCell
    {
        #region Costructor
        public SMIncidenciaCell()
        {
            // The fixed height leaves room for both lines, which are stacked with no spacing
            // between them.
            Height = 65.ToPlatformUnits();
            View = GetTableCell();
        }
        #endregion

        #region IA
        Label _labelMain;
        Label _labelSecondary;
        Label _rangoFechas;

        /// <summary>
        /// These properties bypass the labels' own bindings, so a value set here shows until the
        /// binding context pushes its next value.
        /// </summary>
        public static readonly BindableProperty MainLabelProperty = BindableProperty.Create<SMIncidenciaCell, string>(bp => bp.MainLabel, string.Empty, BindingMode.OneWay, propertyChanged: OnMainLabelChanged);
        public static readonly BindableProperty SecondaryLabelProperty = BindableProperty.Create<SMIncidenciaCell, string>(bp => bp.SecondaryLabel, string.Empty, BindingMode.OneWay, propertyChanged: OnSecondaryLabelChanged);
        public static readonly BindableProperty RangoFechasProperty = BindableProperty.Create<SMIncidenciaCell, string>(bp => bp.RangoFechas, string.Empty, BindingMode.OneWay, propertyChanged: OnRangoFechasChanged);

        public string MainLabel
        {
            get { return (string)GetValue(MainLabelProperty); }
            set { SetValue(MainLabelProperty, value); }
        }

        public string SecondaryLabel
        {
            get { return (string)GetValue(SecondaryLabelProperty); }
            set { SetValue(SecondaryLabelProperty, value); }
        }

        public string RangoFechas
        {
            get { return (string)GetValue(RangoFechasProperty); }
            set { SetValue(RangoFechasProperty, value); }
        }
        #endregion
        #region Override
        /// <summary>
        /// Both overrides only call the base implementation.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
        #endregion
        #region Helper
        /// <summary>
        /// Calls to GetTableCell build a new set of labels and replace the fields that the change
        /// callbacks write into.
        /// </summary>
        View GetTableCell()
        {
            _labelMain = GetLabelMain();
            _labelMain.SetBinding(Label.TextProperty, "MainLabel");
            _labelSecondary = GetSecondaryLabel();
            _labelSecondary.SetBinding(Label.TextProperty, "SecondaryLabel");

            _rangoFechas = GetSecondaryLabel();
            _rangoFechas.SetBinding(Label.TextProperty, "RangoFechas");

            var gridLabels = GetGridRow();
            // This replaces the 15-unit inset that GetGridRow sets, and the 35-unit right inset
            // keeps the secondary text away from the cell's edge.
            gridLabels.Padding = new Thickness(15, 5, 35, 1);
            Grid.SetColumn(_labelSecondary, 1);
            gridLabels.Children.Add(_labelMain);
            gridLabels.Children.Add(_labelSecondary);

            var gridRangoFechas = GetGridRow();
            // The range label goes in column 1 and column 0 stays empty, so the auto-width column
            // takes no space. The 30-unit left inset indents this line under the first.
            gridRangoFechas.Padding = new Thickness(30, 1, 35, 5);
            Grid.SetColumn(_rangoFechas, 1);
            gridRangoFechas.Children.Add(_rangoFechas);

            var stackContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };

            stackContent.Children.Add(gridLabels);
            stackContent.Children.Add(gridRangoFechas);

            return stackContent;
        }

        /// <summary>
        /// Column 0 sizes to its content and column 1 takes the rest of the width. For example, the
        /// main label keeps its full width and the secondary label is cut short when the two don't
        /// fit.
        /// </summary>
        Grid GetGridRow()
        {
            var grid = new Grid
            {
                Padding = new Thickness(15, 0),
                ColumnSpacing = 20.ToPlatformUnits(),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = GridLength.Auto,
            });

            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
            });

            return grid;
        }

        /// <summary>
        /// The main label never wraps, so a long caption stays on one line.
        /// </summary>
        Label GetLabelMain()
        {
            return new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.Gray.Darker(),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap
            };
        }

        /// <summary>
        /// The label is right-aligned and ends in an ellipsis when the text is too long. The same
        /// factory serves both the secondary label and the date-range label.
        /// </summary>
        Label GetSecondaryLabel()
        {
            return new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.Gray.Darker(),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };
        }

        static void OnMainLabelChanged(BindableObject bindable, string oldValue, string newValue)
        {
            var cell = (SMIncidenciaCell)bindable;
            cell._labelMain.Text = newValue;
        }

        static void OnSecondaryLabelChanged(BindableObject bindable, string oldValue, string newValue)
        {
            var cell = (SMIncidenciaCell)bindable;
            cell._labelSecondary.Text = newValue;
        }

        static void OnRangoFechasChanged(BindableObject bindable, string oldValue, string newValue)
        {
            var cell = (SMIncidenciaCell)bindable;
            cell._rangoFechas.Text = newValue;
        }
        #endregion
    }
}
