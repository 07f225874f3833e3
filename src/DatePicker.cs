using System;
using Android.App;
using Android.OS;

namespace Tides.Droid
{
    /// <summary>
    /// A date picker dialog bounded by minDate and maxDate. The chosen date goes to the activity's
    /// IDateSelectableActivity delegate, at midnight.
    /// </summary>
    public class DatePicker : DialogFragment
    {
        public static readonly string TAG = "DatePicker";
        public static DateTime minDate;
        public static DateTime maxDate;

        public static DatePicker NewInstance()
        {
            return new DatePicker();
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // Opens on today, or on the nearer bound when today is outside them. Months count from 0.
            DateTime start = DateTime.Today < minDate ? minDate : DateTime.Today > maxDate ? maxDate : DateTime.Today;
            DatePickerDialog dialog = new DatePickerDialog(Activity, OnDateSet, start.Year, start.Month - 1, start.Day);
            // The bounds are local dates, as the picker reads them.
            dialog.DatePicker.MinDate = new DateTimeOffset(minDate).ToUnixTimeMilliseconds();
            dialog.DatePicker.MaxDate = new DateTimeOffset(maxDate).ToUnixTimeMilliseconds();
            return dialog;
        }

        void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            ((IDateSelectableActivity)Activity).ReturnDateTimeDelegate()(e.Date);
        }
    }
}
