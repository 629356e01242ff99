// Stand-in for Xamarin.Forms.Maps: Map (pins, region, no tiles), MapSpan/Distance/Position maths, Pin, and Xamarin.FormsMaps.Init.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Xamarin.Forms.Maps
{
	public struct Position
	{
		public Position(double latitude, double longitude)
		{
			Latitude = Math.Min(Math.Max(latitude, -90), 90);
			Longitude = Math.Min(Math.Max(longitude, -180), 180);
		}

		public double Latitude { get; }
		public double Longitude { get; }
	}

	public struct Distance
	{
		Distance(double meters)
		{
			Meters = meters;
		}

		public double Meters { get; }
		public double Kilometers => Meters / 1000;

		public static Distance FromMeters(double meters) => new Distance(meters);
		public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000);
	}

	public sealed class MapSpan
	{
		const double KilometersPerDegree = 40075.0 / 360;

		public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
		{
			Center = center;
			LatitudeDegrees = Math.Min(Math.Max(latitudeDegrees, 8.983152841195214E-05), 90);
			LongitudeDegrees = Math.Min(Math.Max(longitudeDegrees, 8.983152841195214E-05), 180);
		}

		public Position Center { get; }
		public double LatitudeDegrees { get; }
		public double LongitudeDegrees { get; }

		static double Cos(Position center) => Math.Cos(center.Latitude * Math.PI / 180);

		public Distance Radius => Distance.FromKilometers(Math.Min(LatitudeDegrees * KilometersPerDegree, LongitudeDegrees * KilometersPerDegree * Cos(Center)) / 2);

		public static MapSpan FromCenterAndRadius(Position center, Distance radius)
		{
			var latitudeDegrees = 2 * radius.Kilometers / KilometersPerDegree;
			return new MapSpan(center, latitudeDegrees, latitudeDegrees / Cos(center));
		}
	}

	public enum MapType
	{
		Street,
		Satellite,
		Hybrid
	}

	public enum PinType
	{
		Generic,
		Place,
		SavedPin,
		SearchResult
	}

	public class Pin : Element
	{
		public PinType Type { get; set; }
		public Position Position { get; set; }
		public string Address { get; set; }
		public string Label { get; set; }

		public event EventHandler Clicked;

		// What a tap on the marker does.
		public void SendMarkerClick() => Clicked?.Invoke(this, EventArgs.Empty);
	}

	public class Map : View, IEnumerable<Pin>
	{
		public static readonly BindableProperty IsShowingUserProperty = BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);
		public static readonly BindableProperty MapTypeProperty = BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);

		readonly List<Pin> _pins = new List<Pin>();

		public Map()
		{
		}

		public Map(MapSpan region)
		{
			MoveToRegion(region);
		}

		public bool IsShowingUser
		{
			get { return (bool)GetValue(IsShowingUserProperty); }
			set { SetValue(IsShowingUserProperty, value); }
		}

		public MapType MapType
		{
			get { return (MapType)GetValue(MapTypeProperty); }
			set { SetValue(MapTypeProperty, value); }
		}

		public IList<Pin> Pins => _pins;

		public MapSpan VisibleRegion { get; private set; }

		public void MoveToRegion(MapSpan mapSpan)
		{
			// The visible region changes at once in this stub; in Xamarin.Forms.Maps the call only
			// asks the native map to move, and the renderer reports VisibleRegion later.
			VisibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
			OnPropertyChanged(nameof(VisibleRegion));
		}

		public IEnumerator<Pin> GetEnumerator() => _pins.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => _pins.GetEnumerator();
	}
}

namespace Xamarin
{
	public static class FormsMaps
	{
		/// <summary>
		/// Init does nothing here; in Xamarin.Forms.Maps it sets up the platform map support.
		/// </summary>
		public static void Init(object activity, object bundle)
		{
		}
	}
}
