/*
 * Shows a map that follows the view model's current-position flag and gets its region and pins
 * through bindings. The constructor builds the map and an empty grid, but the map is only added to
 * the grid from a timer started in OnAppearing, and its Region and Pins bindings are set at that
 * same moment.
 */
using System;
using FenveRix.Controls;
using FenveRix.Extensions;
using FenveRix.Views;
using TempoMobile.Core;
using TempoMobile.Styles;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace TempoMobile.Views
{
    public class MapaPage : BaseContentPage
    {
        private ExtendedMap _map;
        private Grid _grid;

        public MapaPage()
        {
            _map = new ExtendedMap
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                MapType = MapType.Street,
                MarginInKm = 0.5,
            };
            _map.SetBinding(Map.IsShowingUserProperty, "ShowCurrentPosition");

            _grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
            };

            Content = _grid;
        }

        protected override void OnAppearing()
        {
            // The delay is 500 ms on Android and 0 elsewhere; returning false makes the timer
            // callback run only once.
            Device.StartTimer(TimeSpan.FromMilliseconds(Device.RuntimePlatform == "Android" ? 500 : 0), () =>
            {
                // Once the map has a parent it has already been added, so later appearances of the
                // page do not add it or set its bindings again.
                if (_map.Parent != null)
                    return false;
                _grid.Children.Add(_map);
                _map.SetBinding(ExtendedMap.RegionProperty, "Region", BindingMode.TwoWay);
                _map.SetBinding(ExtendedMap.PinsItemsSourceProperty, "Pins");
                return false;
            });
        }
    }
}
