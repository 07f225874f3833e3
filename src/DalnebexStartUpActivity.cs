using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;

namespace Tides.Droid
{
    /// <summary>
    /// The launcher. The first start shows the terms on ColdAcceptance; once they are accepted every start opens
    /// the Tides tab.
    /// </summary>
    [Activity(Label = "Tides", MainLauncher = true, Theme = "@style/Dalnebex")]
    public class DalnebexStartUpActivity : AppCompatActivity
    {
        /// <summary>
        /// The app's own preferences; ColdAcceptance stores "UserAcceptance" here.
        /// </summary>
        public static ISharedPreferences prefs;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            prefs = Application.Context.GetSharedPreferences("Tides", FileCreationMode.Private);

            if (!prefs.GetBoolean("UserAcceptance", false))
            {
                StartActivity(typeof(ColdAcceptance));
            }
            else
            {
                StartActivity(typeof(TidesTabActivity));
            }
            Finish();
        }
    }
}
