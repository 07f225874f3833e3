using System.Globalization;
using Tides.Core.Helpers;

namespace Tides.Core.User
{
    /// <summary>
    /// The user's units and display choices. They load from the Personal folder on first use
    /// (and again when that folder changes); SavePreferences writes them.
    /// </summary>
    public static class Preferences
    {
        public enum DEPTH { METERS, FEET }
        public enum DISTANCE { KM, MILES, NM }
        public enum SPEED { KMH, MILES, KNOTS }
        public enum TIMEZONE { LOCAL, UTGMT }
        public enum TIME { TWENTYFOUR, AMPM }

        class Values
        {
            public DEPTH Depth = DEPTH.METERS;
            public DISTANCE Distance = DISTANCE.NM;
            public SPEED Speed = SPEED.KNOTS;
            public TIMEZONE TimeZone = TIMEZONE.LOCAL;
            public TIME Time = TIME.TWENTYFOUR;
            public bool MaxDepth;
            public double Draught;
        }

        const string PreferencesFile = "preferences.json";
        static string loadedFrom;
        static Values values;

        static Values Current
        {
            get
            {
                if (Storage.Stale(ref loadedFrom))
                    values = Storage.Load(PreferencesFile, new Values());
                return values;
            }
        }

        public static DEPTH Depth { get => Current.Depth; set => Current.Depth = value; }
        public static DISTANCE Distance { get => Current.Distance; set => Current.Distance = value; }
        public static SPEED Speed { get => Current.Speed; set => Current.Speed = value; }
        public static TIMEZONE TimeZone { get => Current.TimeZone; set => Current.TimeZone = value; }
        public static TIME Time { get => Current.Time; set => Current.Time = value; }
        public static bool MaxDepth { get => Current.MaxDepth; set => Current.MaxDepth = value; }

        /// <summary>
        /// In the depth unit (metres or feet).
        /// </summary>
        public static double Draught { get => Current.Draught; set => Current.Draught = value; }

        /// <summary>
        /// Raised when the user picks a time zone, for screens that show times.
        /// </summary>
        public static bool timezoneChanged;

        public static void SavePreferences()
        {
            Storage.Save(PreferencesFile, Current);
        }

        public static string GetDepthString() => Depth == DEPTH.METERS ? "Metres" : "Feet";

        public static string GetDistanceString() => Distance == DISTANCE.KM ? "Kilometres" : Distance == DISTANCE.MILES ? "Miles" : "Nautical miles";

        public static string GetSpeedString() => Speed == SPEED.KMH ? "km/h" : Speed == SPEED.MILES ? "mph" : "Knots";

        public static string GetTimeZoneString() => TimeZone == TIMEZONE.LOCAL ? "Local time" : Resources.AppResources.utgmt;

        public static string GetTimeString() => Time == TIME.TWENTYFOUR ? "24 hour" : "12 hour (AM/PM)";

        public static string GetMaxDepthString() => MaxDepth ? Resources.AppResources.ON : Resources.AppResources.OFF;

        public static string GetDraughtString() => DepthValueString((float)Draught);

        /// <summary>
        /// A depth in the depth unit, for example "1.5 m" or "4.9 ft".
        /// </summary>
        public static string DepthValueString(float value)
        {
            return value.ToString("0.0", CultureInfo.InvariantCulture) + (Depth == DEPTH.METERS ? " m" : " ft");
        }
    }
}
