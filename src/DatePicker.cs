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
            dialog.DatePicker.MinDate = (long)(minDate - new DateTime(1970, 1, 1)).TotalMilliseconds;
            dialog.DatePicker.MaxDate = (long)(maxDate - new DateTime(1970, 1, 1)).TotalMilliseconds;
            return dialog;
        }

        void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            ((IDateSelectableActivity)Activity).ReturnDateTimeDelegate()(e.Date);
        }
    }
}
