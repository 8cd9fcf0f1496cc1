// Stand-in for Xamarin.Forms.GoogleMaps: no map tiles can be had on this machine, so the Map is a
// ContentView whose label names the region it was last moved to. The gesture and location flags
// are only kept.
using Xamarin.Forms;

namespace Xamarin.Forms.GoogleMaps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        Distance(double meters) => Meters = meters;
        public double Meters { get; }
        public static Distance FromMeters(double meters) => new Distance(meters);
    }

    public class MapSpan
    {
        MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }
        public Position Center { get; }
        public Distance Radius { get; }
        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }

    public class UiSettings
    {
        public bool MyLocationButtonEnabled { get; set; }
    }

    public class Map : ContentView
    {
        readonly Label _region = new Label { Text = "Map" };

        public Map() => Content = _region;

        public UiSettings UiSettings { get; } = new UiSettings();
        public bool HasScrollEnabled { get; set; }
        public bool HasZoomEnabled { get; set; }
        public bool HasRotationEnabled { get; set; }
        public bool MyLocationEnabled { get; set; }
        public bool IsShowingUser { get; set; }

        public void MoveToRegion(MapSpan mapSpan, bool animate) =>
            _region.Text = $"Map: {mapSpan.Center.Latitude:0.######}, {mapSpan.Center.Longitude:0.######} (radius {mapSpan.Radius.Meters:0} m)";
    }
}
