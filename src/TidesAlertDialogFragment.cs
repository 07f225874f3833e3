using Android.App;
using Android.OS;

namespace Tides.Droid
{
    /// <summary>
    /// Shows the dialog its activity built last: the activity keeps the builder and hands it out through
    /// IBuilderActivity.
    /// </summary>
    public class TidesAlertDialogFragment : DialogFragment
    {
        public static TidesAlertDialogFragment NewInstance(Bundle args)
        {
            TidesAlertDialogFragment fragment = new TidesAlertDialogFragment();
            fragment.Arguments = args;
            return fragment;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return ((IBuilderActivity)Activity).ReturnBuilder().Create();
        }
    }
}
