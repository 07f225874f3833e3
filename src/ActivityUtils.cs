/*
 * Makes the layout's backBtn visible, if the activity has one, and makes a tap on it act like the
 * system Back key. Activities without the button are left untouched.
 */
using Android.App;
using Android.Widget;

namespace Tides.Droid
{
    class ActivityUtils
    {
        public static void ActivateBackButton(Activity activity)
        {
            ImageButton backButton = activity.FindViewById(Resource.Id.backBtn) as ImageButton;
            if (backButton != null)
            {
                backButton.Visibility = Android.Views.ViewStates.Visible;
                backButton.Click += delegate {
                    activity.OnBackPressed();
                };
            }
        }
    }
}
