using System;
using System.Globalization;

namespace Tides.Core.Maps
{
    /// <summary>
    /// A position in degrees. The constructor takes longitude first.
    /// </summary>
    public class Coordinate
    {
        public float Longitude { get; }
        public float Latitude { get; }

        public Coordinate(float longitude, float latitude)
        {
            Longitude = longitude;
            Latitude = latitude;
        }

        /// <summary>
        /// For example "50.8022N 1.1114W".
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0.0000}{1} {2:0.0000}{3}", Math.Abs(Latitude), Latitude < 0 ? "S" : "N", Math.Abs(Longitude), Longitude < 0 ? "W" : "E");
        }
    }

    public static class MapUserInformation
    {
        /// <summary>
        /// The device's last known position, null until the map has read one.
        /// </summary>
        public static Xamarin.Essentials.Location currentGPSLocation;
    }
}
