/*
 * Overlays a code-built empty-state placeholder on the page's XAML layout and sets how many items
 * the grid shows per row for the current orientation. The constructor must call
 * InitializeComponent first, because root only exists after the XAML loads.
 */
using FenveRix.Enumerations;
using FenveRix.Extensions;
using FenveRix.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TempoMobile.Views.Anotaciones
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MisVariablesPage : BaseContentPage
    {
        public MisVariablesPage()
        {
            InitializeComponent();

            var noResultview = this.GetNoResultView();
            // IsVisible follows SinVariables on the page's binding context, so the placeholder
            // shows only while that value is true.
            noResultview.SetBinding(IsVisibleProperty, nameof(ViewModels.Anotaciones.MisVariablesPageVM.SinVariables));
            // Grid spans left 0, right 1, top 0, bottom 1 place the placeholder in the first cell,
            // drawn above the XAML children added there earlier.
            this.root.Children.Add(noResultview, 0, 1, 0, 1);
        }

        protected override void OnOrientantionChanged()
        {
            base.OnOrientantionChanged();

            // Portrait gives 2 items per row; any other orientation gives 3.
            this.grid.MaxNumberItemsPerRow = this.Orientation == Orientation.Portrait ? 2 : 3;
        }

        View GetNoResultView()
        {
            return new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children = {
                    new StackLayout
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Vertical,
                        Spacing = 30,
                        Padding = new Thickness(30,30),
                        Children =
                        {
                            new Image
                            {
                                // The fixed 120 by 120 size keeps the embedded resource image at
                                // one size in either orientation.
                                HeightRequest = 120, WidthRequest = 120,
                                Aspect = Aspect.AspectFit, Source = ImageSource.FromResource("mis_variables"),
                                VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand
                            }
                        }
                    }
                }
            };
        }
    }
}
