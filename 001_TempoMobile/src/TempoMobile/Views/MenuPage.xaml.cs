/*
 * Sizes the menu page's header, circular image and list rows in platform units and re-sizes them
 * when the orientation changes. The constructor applies the portrait sizes and clears each row
 * selection. The orientation override switches between a compact landscape header and the portrait
 * header. In portrait, both paths use a taller header and a top image margin on iOS when the
 * display height equals 812.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using TempoMobile.Views.Cells;
using FenveRix.Views;
using FenveRix.Extensions;
using ImageCircle.Forms.Plugin.Abstractions;
using Application = Xamarin.Forms.Application;
using ListView = Xamarin.Forms.ListView;

namespace TempoMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : FenveRix.Views.BaseContentPage
    {
        public MenuPage()
        {
            InitializeComponent();
            relativeLayoutHeader.HeightRequest = 210.ToPlatformUnits();
            circleImage.HeightRequest = 125.ToPlatformUnits();
            circleImage.WidthRequest = 125.ToPlatformUnits();
            listMenu.RowHeight = 60.ToPlatformUnits();
            listMenu.ItemSelected += (sender, e) =>
            {
                // Clearing SelectedItem on the next line raises ItemSelected again with a null
                // item, so this guard ends that second call instead of looping.
                if (e.SelectedItem == null) return;
                ((ListView)sender).SelectedItem = null; // de-select the row
            };
            // This lets the page draw under the iOS safe area, which is why the 812-height case
            // below pushes the header and image down.
            this.On<iOS>().SetUseSafeArea(false);

            var height = DisplayService.Height;
            // The same check and values are repeated in the portrait branch of
            // OnOrientantionChanged, so change both together.
            if (Device.RuntimePlatform == Device.iOS && height == 812)
            {
                this.relativeLayoutHeader.HeightRequest = 240.ToPlatformUnits();
                this.circleImage.Margin = new Thickness(0, 20, 0, 0);
            }
        }

        protected override void OnOrientantionChanged()
        {
            base.OnOrientantionChanged();
            // A page exactly as tall as it is wide falls to the portrait branch.
            if (Application.Current.MainPage.Height < Application.Current.MainPage.Width)
            {
                this.relativeLayoutHeader.HeightRequest = 110.ToPlatformUnits();
                this.circleImage.HeightRequest = 60.ToPlatformUnits();
                this.circleImage.WidthRequest = 60.ToPlatformUnits();
                this.circleStack.Padding = new Thickness(10, 10, 10, 0);
            }
            else
            {
                this.relativeLayoutHeader.HeightRequest = 210.ToPlatformUnits();
                this.circleImage.HeightRequest = 120.ToPlatformUnits();
                this.circleImage.WidthRequest = 120.ToPlatformUnits();
                this.circleStack.Padding = new Thickness(10, 40, 10, 20);
                var height = DisplayService.Height;
                if (Device.RuntimePlatform == Device.iOS && height == 812)
                {
                    this.relativeLayoutHeader.HeightRequest = 240.ToPlatformUnits();
                    this.circleImage.Margin = new Thickness(0, 20, 0, 0);
                }
            }
        }
    }
}
