/*
 * Builds a list cell that shows two items side by side, each drawn from the same data template.
 * The constructor binds the cell's ClickCommand to the row's ClickCommand member. It then creates
 * two template views whose binding contexts are the row's Salida and Entrada members, attaches a
 * tap recognizer to each, and places them in a one-row grid inside a padded stack. BuildTemplate
 * produces each half: a bordered frame with the hour and incident name, a "?" marker driven by
 * EstaPendiente, and a gray "+" overlay driven by EsHueco and MostrarMarcajeManual.
 */
using System.Windows.Input;
using Plugin.Media.Abstractions;
using TempoMobile.Controls;
using TempoMobile.Enumerations;
using TempoMobile.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Frame = Xamarin.Forms.Frame;
using Image = Xamarin.Forms.Image;
using Label = Xamarin.Forms.Label;
using FenveRix.Extensions;
using System.Runtime.CompilerServices;
using FenveRix.Converters;
using FenveRix.Controls;

namespace TempoMobile.Views.Cells
{
    public class GroupedEntriesViewCellMarcajes : ViewCell
    {
        /// <summary>
        /// Bindable so the cell can take its command from the row's binding context; the default is
        /// null, which both tap handlers check before executing.
        /// </summary>
        public static readonly BindableProperty ClickCommandProperty = BindableProperty.Create<GroupedEntriesViewCellMarcajes, ICommand>(bp => bp.ClickCommand, default(ICommand));
        
        public ICommand ClickCommand
        {
            get { return (ICommand)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }

        public GroupedEntriesViewCellMarcajes()
        {
            // The path resolves against the cell's BindingContext (the row object), so if the row
            // has no ClickCommand member the property keeps its null default.
            SetBinding(ClickCommandProperty, new Binding("ClickCommand"));
            // One template serves both halves; each CreateContent call builds a separate view tree
            // with its own bindings.
            var dT = BuildTemplate();

            var layout = new Grid() {VerticalOptions = LayoutOptions.FillAndExpand};

            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto }); //Header
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // The view kept in entrada takes the row's Salida member as its context and is placed
            // in column 1 below.
            var entrada = dT.CreateContent() as View;
            entrada.SetBinding(BindingContextProperty, "Salida");
            var tapEntrada = new TapGestureRecognizer();
            // These bindings resolve against this half's own context, not the row, so the
            // recognizer's Command comes from that item and its parameter is the item itself.
            tapEntrada.SetBinding(TapGestureRecognizer.CommandProperty, "ClickCommand");
            tapEntrada.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            // Apart from the bound Command, a tap also runs the cell-level ClickCommand, always
            // with a null parameter, and only when it is set and CanExecute(null) returns true.
            tapEntrada.Tapped += (s, e) =>
            {
                if (ClickCommand != null && ClickCommand.CanExecute(null))
                    ClickCommand.Execute(null);
            };
            entrada.GestureRecognizers.Add(tapEntrada);
            
            var salida = dT.CreateContent() as View;
            // Mirror of the other half: the context is the row's Entrada member and the view goes
            // to column 0.
            salida.SetBinding(BindingContextProperty, "Entrada");
            
            var tapSalida = new TapGestureRecognizer();
            tapSalida.SetBinding(TapGestureRecognizer.CommandProperty, "ClickCommand");
            tapSalida.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            tapSalida.Tapped += (s, e) =>
            {
                if (ClickCommand != null && ClickCommand.CanExecute(null))
                    ClickCommand.Execute(null);
            };
            salida.GestureRecognizers.Add(tapSalida);
            
            // Grid.Children.Add(view, left, top): salida lands in column 0 and entrada in column 1
            // of the single row.
            layout.Children.Add(salida, 0,0);
            layout.Children.Add(entrada, 1,0);
           
            // Padding of 2 on every side spaces this cell's content from neighbouring cells.
            View = new StackLayout
            {
                Padding = new Thickness(2,2,2,2),
                Children =
                {
                    layout
                }
            };
        } 
           
        /// <summary>
        /// Returns a fixed 75-high horizontal stack of a red and a blue column; it binds to no
        /// data.
        /// </summary>
        View Build()
        {
            var blueColumn = new StackLayout { BackgroundColor = Color.Red, HorizontalOptions = LayoutOptions.FillAndExpand};
            var firstColumn = blueColumn;
            var secondColumn = new StackLayout()
            {
                BackgroundColor = Color.Blue, HorizontalOptions = LayoutOptions.FillAndExpand
            };
            return new StackLayout()
            {
                HeightRequest = 75,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    firstColumn,
                    secondColumn
                }
            };
        }


        DataTemplate BuildTemplate()
        {
            // The factory runs once per CreateContent, so every control and binding below belongs
            // to one half of the cell.
            return new DataTemplate(() =>
            {
                var eTipo = new SMHoursLabel()                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand, 
                    FontSize = 18, 
                    FontAttributes = FontAttributes.Bold, 
                    TextColor = ColorExtensions.TextColor(), 
                    FontThickness = eFontThickness.Light
                   
                };
                // OneWay: the label only follows the source's Hour value and never writes back.
                eTipo.SetBinding(Label.TextProperty, "Hour", mode: BindingMode.OneWay);
                
                var incidencia = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand, 
                    VerticalTextAlignment = TextAlignment.Center, 
                    HorizontalTextAlignment = TextAlignment.Center, 
                    FontSize = 12, 
                    LineBreakMode = LineBreakMode.TailTruncation, 
                    TextColor = ColorExtensions.TextColor()
                };
                // Tail truncation keeps long names within the available width at font size 12.
                incidencia.SetBinding(Label.TextProperty, "IncidenciaTareaName", mode: BindingMode.OneWay);
                
                var entradaGrid = new StackLayout()
                {
                    Padding = new Thickness(10, 5),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Fill,
                    HeightRequest = 75,
                    Children = {eTipo,incidencia} 
                };
                
                var artPendiente = new Label()                {       
                    FontSize = 14,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = "?",
                    TextColor = Color.Blue,
                };
                var artPendienteLayout = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 71,
                    Padding = new Thickness(5, 2),
                    
                    Children =
                    {
                        artPendiente
                    }
                };
                
                // Each half carries the "?" marker, but it is shown only while EstaPendiente is
                // true.
                artPendienteLayout.SetBinding(VisualElement.IsVisibleProperty, "EstaPendiente");
                
                var grid = new Grid
                {
                    Padding = new Thickness(0),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    HeightRequest = 71,
                };
                // Two rows (Auto, then Star) and two columns (Star, then a fixed 30 units) that
                // hold the marker beside the text.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Absolute) });
                // Grid.Children.Add(view, left, right, top, bottom): the marker fills column 1 of
                // row 0, while the text stack spans columns 0 to 1 and rows 0 to 1, so it covers
                // the whole grid including the marker's cell.
                grid.Children.Add(artPendienteLayout, 1, 2, 0, 1);
                grid.Children.Add(entradaGrid, 0, 2, 0, 2);
                
                // Heights nest by padding: the outer grid of 75 with padding 1 leaves 73 for this
                // frame, whose padding of 1 leaves 71 for the inner grid.
                var frameIcono = new RoundedFrame()
                {
                    StrokeThickness = 2,
                    CornerRadius = 0,
                    HasShadow = false,
                    Padding = 1,
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 73,
                    Content = grid
                };
                // The border colour comes from SentidoPasoColor, passed through
                // LightenColorConverter with 0.2 as the parameter.
                frameIcono.SetBinding(RoundedFrame.StrokeProperty, new Binding("SentidoPasoColor", converter:new LightenColorConverter(), converterParameter:0.2));
                
                var incompleto = new SMHoursLabel()                {       
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 40,
                    TextColor = ColorExtensions.TextColor(),
                    Text = "+",
                    
                };
                // The "+" shows only when MostrarMarcajeManual is true, and it is seen only while
                // its parent stack is visible as well.
                incompleto.SetBinding(VisualElement.IsVisibleProperty, "MostrarMarcajeManual");
                
                // The theme is read when the content is created. Light or Unspecified gives
                // Color.Gray lightened by 0.45, and any other theme gives DarkBlack lightened by
                // 0.1. A later theme change does not update views that already exist.
                var incompletoStack = new StackLayout()
                {
                    Spacing = 0,
                    BackgroundColor = Application.Current.RequestedTheme == OSAppTheme.Light || Application.Current.RequestedTheme == OSAppTheme.Unspecified? Color.Gray.Lighten(0.45): ColorExtensions.DarkBlack.Lighten(0.1),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 73,
                    Children = {incompleto}
                };
                // When EsHueco is true, this stack is shown over the frame.
                incompletoStack.SetBinding(VisualElement.IsVisibleProperty, "EsHueco");
                
                // Neither child sets a row or column, so both sit in cell (0,0), and
                // incompletoStack, added last, is drawn above frameIcono.
                var frameBodyContent = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ColumnSpacing = 2,
                    HeightRequest = 75,
                    Padding = new Thickness(1),
                    RowDefinitions =
                    {
                        new RowDefinition {Height = GridLength.Auto},
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
                    },
                    Children =
                    {
                        frameIcono,
                        incompletoStack
                    }
                };
                return frameBodyContent;
            });
        }
    }
}
