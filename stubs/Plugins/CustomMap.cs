// Stand-in for TK.CustomMap: map positions, spans and distances with the real maths, and a map view that only holds its pins and lines.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using TK.CustomMap.Overlays;
using Xamarin.Forms;

namespace TK.CustomMap
{
    public struct Position
    {
        /// <summary>
        /// Latitude is clamped to [-90, 90], longitude to [-180, 180].
        /// </summary>
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90.0), 90.0);
            Longitude = Math.Min(Math.Max(longitude, -180.0), 180.0);
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public override bool Equals(object obj) => obj is Position other && Latitude == other.Latitude && Longitude == other.Longitude;

        public override int GetHashCode() => HashCode.Combine(Latitude, Longitude);

        public static bool operator ==(Position left, Position right) => left.Equals(right);

        public static bool operator !=(Position left, Position right) => !left.Equals(right);
    }

    public struct Distance
    {
        public Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }
        public double Kilometers => Meters / 1000;
    }

    public sealed class MapSpan
    {
        private const double EarthRadiusKm = 6371;
        private const double MinimumRangeDegrees = 0.001 / 111;

        /// <summary>
        /// The spans are clamped to [about 1 m, 90] degrees of latitude and [about 1 m, 180] of longitude.
        /// </summary>
        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = Math.Min(Math.Max(latitudeDegrees, MinimumRangeDegrees), 90.0);
            LongitudeDegrees = Math.Min(Math.Max(longitudeDegrees, MinimumRangeDegrees), 180.0);
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }

        /// <summary>
        /// Half the shorter side of the span.
        /// </summary>
        public Distance Radius
        {
            get
            {
                double latKm = 2 * Math.PI * EarthRadiusKm * LatitudeDegrees / 360;
                double lonKm = 2 * Math.PI * EarthRadiusKm * Math.Cos(Center.Latitude * Math.PI / 180) * LongitudeDegrees / 360;
                return new Distance(1000 * Math.Min(latKm, lonKm) / 2);
            }
        }

        public override bool Equals(object obj) => obj is MapSpan other && Center == other.Center
            && LatitudeDegrees == other.LatitudeDegrees && LongitudeDegrees == other.LongitudeDegrees;

        public override int GetHashCode() => HashCode.Combine(Center, LatitudeDegrees, LongitudeDegrees);
    }

    public static class Extensions
    {
        /// <summary>
        /// Great-circle (haversine) distance in kilometres, or in miles.
        /// </summary>
        public static double DistanceTo(this Position from, Position to, bool inMiles = false)
        {
            double radius = inMiles ? 3959 : 6371;
            double dLat = (to.Latitude - from.Latitude) * Math.PI / 180;
            double dLon = (to.Longitude - from.Longitude) * Math.PI / 180;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(from.Latitude * Math.PI / 180)
                * Math.Cos(to.Latitude * Math.PI / 180) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return radius * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        public static double ToDegrees(this double radians)
        {
            return radians * 180 / Math.PI;
        }
    }

    public enum MapType
    {
        Street,
        Satellite,
        Hybrid
    }

    public class TKCustomMapPin
    {
        public Position Position { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public bool ShowCallout { get; set; }
        public bool IsDraggable { get; set; }
        public ImageSource Image { get; set; }
        public Point Anchor { get; set; }
        public double Rotation { get; set; }
    }

    /// <summary>
    /// The map view; it draws nothing, the stand-in phone lists its pins and lines.
    /// </summary>
    public class TKCustomMap : View
    {
        public static readonly BindableProperty PinsProperty = BindableProperty.Create(nameof(Pins),
            typeof(IEnumerable<TKCustomMapPin>), typeof(TKCustomMap), null);

        public IEnumerable<TKCustomMapPin> Pins
        {
            get => (IEnumerable<TKCustomMapPin>)GetValue(PinsProperty);
            set => SetValue(PinsProperty, value);
        }

        public static readonly BindableProperty PolylinesProperty = BindableProperty.Create(nameof(Polylines),
            typeof(IEnumerable<TKPolyline>), typeof(TKCustomMap), null);

        public IEnumerable<TKPolyline> Polylines
        {
            get => (IEnumerable<TKPolyline>)GetValue(PolylinesProperty);
            set => SetValue(PolylinesProperty, value);
        }

        /// <summary>
        /// Like a real map after its camera moves, the region shown is reported back: the asked
        /// latitude span, fitted to the view's width.
        /// </summary>
        public static readonly BindableProperty MapRegionProperty = BindableProperty.Create(nameof(MapRegion),
            typeof(MapSpan), typeof(TKCustomMap), null, BindingMode.TwoWay, propertyChanged: (map, old, region) =>
            {
                var view = (TKCustomMap)map;
                if (region is MapSpan asked && view.Width > 0 && view.Height > 0)
                {
                    Device.BeginInvokeOnMainThread(() => view.MapRegion = new MapSpan(asked.Center,
                        asked.LatitudeDegrees, asked.LatitudeDegrees * view.Width / view.Height));
                }
            });

        public MapSpan MapRegion
        {
            get => (MapSpan)GetValue(MapRegionProperty);
            set => SetValue(MapRegionProperty, value);
        }

        public static readonly BindableProperty MapTypeProperty = BindableProperty.Create(nameof(MapType),
            typeof(MapType), typeof(TKCustomMap), MapType.Street);

        public MapType MapType
        {
            get => (MapType)GetValue(MapTypeProperty);
            set => SetValue(MapTypeProperty, value);
        }

        public static readonly BindableProperty PinSelectedCommandProperty = BindableProperty.Create(nameof(PinSelectedCommand),
            typeof(ICommand), typeof(TKCustomMap), null);

        /// <summary>
        /// Nothing here ever runs this command, because the stub map cannot be tapped; the real map
        /// runs it when a pin is selected.
        /// </summary>
        public ICommand PinSelectedCommand
        {
            get => (ICommand)GetValue(PinSelectedCommandProperty);
            set => SetValue(PinSelectedCommandProperty, value);
        }

        public static readonly BindableProperty IsClusteringEnabledProperty = BindableProperty.Create(nameof(IsClusteringEnabled),
            typeof(bool), typeof(TKCustomMap), false);

        public bool IsClusteringEnabled
        {
            // Nothing reads this flag here, so pins are never clustered, whatever its value.
            get => (bool)GetValue(IsClusteringEnabledProperty);
            set => SetValue(IsClusteringEnabledProperty, value);
        }
    }
}

namespace TK.CustomMap.Overlays
{
    public class TKPolyline
    {
        public List<Position> LineCoordinates { get; set; }
        public Color Color { get; set; }
        public float LineWidth { get; set; }
    }
}
