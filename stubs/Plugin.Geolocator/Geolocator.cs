// Stand-in for Plugin.Geolocator (+ .Abstractions): the GPS. Its position is the one the driver sets
// (GeolocatorDriver.SetPosition); while listening, each position set is reported (PositionChanged), and with none
// set the GPS reports that no location is available (PositionError, PositionUnavailable), as a phone without a fix.
using System;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public enum GeolocationError
    {
        PositionUnavailable,
        Unauthorized
    }

    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double Accuracy { get; set; }
    }

    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position)
        {
            Position = position;
        }

        public Position Position { get; }
    }

    public class PositionErrorEventArgs : EventArgs
    {
        public PositionErrorEventArgs(GeolocationError error)
        {
            Error = error;
        }

        public GeolocationError Error { get; }
    }

    public class ListenerSettings
    {
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsListening { get; }
        event EventHandler<PositionEventArgs> PositionChanged;
        event EventHandler<PositionErrorEventArgs> PositionError;
        Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null);
        Task<bool> StopListeningAsync();
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current => GeolocatorDriver.Gps;
    }

    /// <summary>The driver's side of the GPS.</summary>
    public static class GeolocatorDriver
    {
        internal static readonly GeolocatorImplementation Gps = new GeolocatorImplementation();

        /// <summary>The position the GPS reports from now on (null: no location available); reported at once while listening.</summary>
        public static void SetPosition(Position position)
        {
            Gps.SetPosition(position);
        }
    }

    internal class GeolocatorImplementation : IGeolocator
    {
        private Position _position;

        public double DesiredAccuracy { get; set; }

        public bool IsListening { get; private set; }

        public event EventHandler<PositionEventArgs> PositionChanged;

        public event EventHandler<PositionErrorEventArgs> PositionError;

        /// <summary>
        /// minimumTime and minimumDistance are ignored here, so every position set while listening
        /// is reported at once; the plugin hands them to Android's location updates as the least
        /// time and distance between reports.
        /// </summary>
        public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null)
        {
            if (IsListening)
            {
                throw new InvalidOperationException("This Geolocator is already listening");
            }
            IsListening = true;
            Report();
            return Task.FromResult(true);
        }

        public Task<bool> StopListeningAsync()
        {
            IsListening = false;
            return Task.FromResult(true);
        }

        internal void SetPosition(Position position)
        {
            _position = position;
            if (IsListening)
            {
                Report();
            }
        }

        private void Report()
        {
            if (_position != null)
            {
                PositionChanged?.Invoke(this, new PositionEventArgs(_position));
            }
            else
            {
                PositionError?.Invoke(this, new PositionErrorEventArgs(GeolocationError.PositionUnavailable));
            }
        }
    }
}
