/*
 * Extends the map control with a bindable region and a bindable sequence of PinPosition
 * descriptors. A change to Region moves the visible area. A change to PinsItemsSource detaches and
 * removes all pins, then builds one Pin per descriptor. On the first non-empty source, it also
 * schedules a single move that centers the map on the pins. Pin clicks are matched back to their
 * descriptor by title, and that descriptor's command runs with its Id. A BindingContext change
 * restores the region given to the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using FenveRix.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace FenveRix.Controls
{
    public class ExtendedMap : Map
    {
        /// <summary>
        /// Must stay above DefaultRegion, since static field initializers run in textual order and
        /// DefaultRegion reads this value.
        /// </summary>
        public static Position DefaultPosition = new Position(DEFAULT_LATITUDE,DEFAULT_LONGITUDE);
        public static readonly MapSpan DefaultRegion = MapSpan.FromCenterAndRadius(DefaultPosition, Distance.FromKilometers(DEFAULT_RADIUS_KM));

        /// <summary>
        /// Only assigning a new sequence to PinsItemsSource rebuilds the pins. Items added to the
        /// same sequence are not observed.
        /// </summary>
        public static readonly BindableProperty RegionProperty = BindableProperty.Create<ExtendedMap, MapSpan>(p => p.Region, null, BindingMode.Default, null, RegionChanged);
        public static readonly BindableProperty PinsItemsSourceProperty = BindableProperty.Create<ExtendedMap, IEnumerable<PinPosition>>(p => p.PinsItemsSource, null, BindingMode.Default, null, PinsItemsSourceChanged);
        public MapSpan Region
        {
            get { return (MapSpan)GetValue(RegionProperty); }
            set { SetValue(RegionProperty, value); }
        }

        public IEnumerable<PinPosition> PinsItemsSource
        {
            get { return (IEnumerable<PinPosition>)GetValue(PinsItemsSourceProperty); }
            set { SetValue(PinsItemsSourceProperty, value); }
        }

        /// <summary>
        /// Added, in kilometres, to the pin spread computed in PositionMap. It is set to
        /// DEFAULT_MARGIN_KM only by the MapSpan constructor.
        /// </summary>
        public double MarginInKm { get; set; }

        /// <summary>
        /// These are captured from the constructor's region and restored by
        /// mapBehavior_PropertyChanged.
        /// </summary>
        private double _defaultLatitude;
        private double _defaultLongitude;
        private double _defaultRadius;

        public const double DEFAULT_LATITUDE = 40.383;
        public const double DEFAULT_LONGITUDE = -3.717;
        public const double DEFAULT_RADIUS_KM = 700.0;
        public const double DEFAULT_MARGIN_KM = 200.0;

        /// <summary>
        /// Passes DefaultRegion only to the base map. Region, MarginInKm, the stored defaults and
        /// the BindingContext handler keep their default values here, so MarginInKm stays 0.
        /// </summary>
        public ExtendedMap() : base(DefaultRegion)
        {
        }

        double _localizedLatitude;
        double _localizedLongitude;

        public ExtendedMap(MapSpan region) : base(region)
        {
            // Assigning Region also fires RegionChanged, which calls MoveToRegion with the same
            // span.
            Region = region;
            MarginInKm = DEFAULT_MARGIN_KM;

            _defaultLatitude = region.LatitudeDegrees;
            _defaultLongitude = region.LongitudeDegrees;

            _defaultRadius = region.Radius.Kilometers;

            PropertyChanged += mapBehavior_PropertyChanged;
        }

        static void RegionChanged(BindableObject bindable, MapSpan oldValue, MapSpan newValue)
        {
            var map = bindable as ExtendedMap;
            map?.SetPosition();
        }

        static void PinsItemsSourceChanged(BindableObject bindable, IEnumerable oldValue, IEnumerable newValue)
        {
            var map = bindable as ExtendedMap;
            map?.AddPins();
        }
        private void SetPosition()
        {
            MoveToRegion(Region);
        }

        private void AddPins()
        {
            var pins = Pins;
            // Removing from the end keeps the remaining indices valid. Each handler is detached
            // before its pin goes, so old pins no longer reach PinOnClicked.
            for (var i = pins.Count - 1; i >= 0; i--)
            {
                pins[i].Clicked -= PinOnClicked;
                pins.RemoveAt(i);
            }
            
            if (PinsItemsSource != null && PinsItemsSource.Any())
            {
                // Title becomes the pin's Label and Description its Address. ToArray creates each
                // Pin exactly once before handlers are attached.
                var pinMaps = PinsItemsSource.Select(x => new Pin { Type = PinType.SearchResult, Position = new Position(x.Position.Latitude, x.Position.Longitude),Label = x.Title, Address=x.Description})
                    .ToArray();

                foreach (var pin in pinMaps)
                {
                    pin.Clicked += PinOnClicked;
                    Pins.Add(pin);
                }

                // The map is auto-positioned only until the scheduled move runs. Later sources
                // just replace the pins.
                if (_firstLoad)
                    PositionMap();
            }
        }

        private void PinOnClicked(object sender, EventArgs eventArgs)
        {
            var pin = sender as Pin;
            if (pin == null)
            {
                return;
            }

            // Pins are matched to descriptors by title, so with duplicate titles the first
            // matching descriptor is used. Its Command receives the Id without a CanExecute check.
            var p = PinsItemsSource.FirstOrDefault(x => x.Title == pin.Label);
            if (p == null)
            {
                return; 
            }

            if (p.Command != null)
            {
                p.Command.Execute(p.Id);
            }
        }

        /// <summary>
        /// The center is the average of all pin coordinates, e.g. pins at (40, -4) and (42, -2)
        /// give (41, -3). The radius is CalculateDistance between the corners of the bounding box
        /// plus MarginInKm.
        /// </summary>
        private void PositionMap()
        {
            if (PinsItemsSource == null || !PinsItemsSource.Any())
                return;

            _localizedLatitude = PinsItemsSource.Average(x => x.Position.Latitude);
            _localizedLongitude = PinsItemsSource.Average(x => x.Position.Longitude);

            var position = new Position(_localizedLatitude, _localizedLongitude);
            

            double minLongitude = PinsItemsSource.Min(x => x.Position.Longitude);
            double minLatitude = PinsItemsSource.Min(x => x.Position.Latitude);
            double maxLongitude = PinsItemsSource.Max(x => x.Position.Longitude);
            double maxLatitude = PinsItemsSource.Max(x => x.Position.Latitude);

            var distance = MapExtensions.CalculateDistance(this,
                minLatitude, minLongitude,
                maxLatitude, maxLongitude, 'M') + MarginInKm;

            // Returning false makes the timer fire once, 500 ms later. _firstLoad is cleared only
            // when it fires.
            Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
            {
                MoveToRegion(
                    MapSpan.FromCenterAndRadius(
                        position, Distance.FromKilometers((distance)))
                    );
                _firstLoad = false;
                return false;
            });
        }

        private void mapBehavior_PropertyChanged(object sender, PropertyChangedEventArgs data)
        {
            // A new BindingContext moves the map back to the center and radius recorded by the
            // MapSpan constructor.
            if (data.PropertyName == "BindingContext")
            {
                MoveToRegion(
                    MapSpan.FromCenterAndRadius(new Position(_defaultLatitude, _defaultLongitude), Distance.FromKilometers(_defaultRadius)));
            }
        }
        
        bool _firstLoad = true;
    }

    /// <summary>
    /// Describes one pin: its position, label text, address text, and an optional command that
    /// receives Id when the pin is clicked.
    /// </summary>
    public class PinPosition
    {
        public object Id
        {
            get;
            set;
        }
        public Position Position { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public ICommand Command
        {
            get;
            set;
        }

        public PinPosition(double latitude, double longitude, string title, string description = null) : this(new  Position(latitude, longitude), title, description)
        {
        }
        public PinPosition(Position position, string title, string description=null)
        {
            this.Position = position;
            this.Title = title;
            this.Description = description;
        }

        /// <summary>
        /// Returns the same instance, so the command can be chained onto construction.
        /// </summary>
        public PinPosition WithCommand(ICommand command)
        {
            Command = command;
            return this;
        }
    }

}
