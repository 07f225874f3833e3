/*
 * Keeps a position in two text fields, latitude and longitude, and caches the last valid one.
 * Coordinate reads and writes both fields, so OnCreateView must run before it is used. Reading
 * parses both fields and replaces the cache only when both parse. Setting stores the value and
 * writes it back into the fields.
 */
using System.Globalization;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Tides.Core.Maps;
using Tides.Core.Resources;

namespace Tides.Droid
{
    /// <summary>
    /// A position in two fields, latitude and longitude, in decimal degrees. Reading Coordinate takes what is
    /// typed; while either field does not hold a number it gives the coordinate last set.
    /// </summary>
    public class CoordinatePickerFragment : Fragment
    {
        EditText latitudeField;
        EditText longitudeField;
        /// <summary>
        /// Returned as it stands while either field fails to parse; for example "51.5" with "abc"
        /// keeps the previous position.
        /// </summary>
        Coordinate coordinate;

        public Coordinate Coordinate
        {
            get
            {
                float latitude, longitude;
                // The invariant culture with Float style needs a point as the decimal mark, so
                // "51,5" fails to parse.
                if (float.TryParse(latitudeField.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out latitude) && float.TryParse(longitudeField.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out longitude))
                {
                    // Coordinate takes longitude first.
                    coordinate = new Coordinate(longitude, latitude);
                }
                return coordinate;
            }
            set
            {
                coordinate = value;
                // Written with four decimals, so 51.5 shows as "51.5000".
                latitudeField.Text = value.Latitude.ToString("0.0000", CultureInfo.InvariantCulture);
                longitudeField.Text = value.Longitude.ToString("0.0000", CultureInfo.InvariantCulture);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.coordinate_picker, container, false);
            view.FindViewById<TextView>(Resource.Id.latitudeLabel).Text = AppResources.latitude;
            view.FindViewById<TextView>(Resource.Id.longitudeLabel).Text = AppResources.longitude;
            latitudeField = view.FindViewById<EditText>(Resource.Id.latitudeField);
            longitudeField = view.FindViewById<EditText>(Resource.Id.longitudeField);
            return view;
        }
    }
}
