/*
 * Settings screen for units, time zone, time format, maximum depth and draught. OnCreate labels
 * each radio button, attaches one Click handler per button and checks the buttons matching the
 * current static Preferences values. Each handler writes one Preferences value, calls
 * UpdateStrings to refresh the summary texts and the draught stepper, then calls SavePreferences,
 * so every tap is stored at once. Unqualified names such as Depth, Draught and SavePreferences
 * resolve through the using static imports, not through members of this class.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Graphics;
using Tides.Core.User;
using Android.Content;
using Android.Views;
using static Tides.Core.User.Preferences;
using Google.Android.Material.Navigation;
using Tides.Droid.CustomViews;
using Microsoft.AppCenter.Crashes;
using Tides.Core;
using static Tides.Core.User.UIStructures;

namespace Tides.Droid
{
    [Activity(Label = "Tides", MainLauncher = false, Theme = "@style/Dalnebex")]
    public class PreferencesActivity : Activity
    {
        private Button heightPlus;
        private Button heightMinus;
        /// <summary>
        /// Not read anywhere in this class.
        /// </summary>
        private bool meters = false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            LockOrientation();

            SetContentView(Resource.Layout.layout_settings);

            TextView title = (TextView)FindViewById(Resource.Id.titleLayoutTxt);
            ActivityUtils.ActivateBackButton(this);
            title.Text = Core.Resources.AppResources.preferences;
            FindViewById(Resource.Id.titleLayoutImage).Visibility = ViewStates.Gone;

            FindViewById<TextView>(Resource.Id.title_depth).Text = Core.Resources.AppResources.depth;
            FindViewById<TextView>(Resource.Id.title_distance).Text = Core.Resources.AppResources.distance;
            FindViewById<TextView>(Resource.Id.title_speed).Text = Core.Resources.AppResources.speed;
            FindViewById<TextView>(Resource.Id.title_timezone).Text = Core.Resources.AppResources.timeZone;
            FindViewById<TextView>(Resource.Id.title_time).Text = Core.Resources.AppResources.time;
            FindViewById<TextView>(Resource.Id.title_draught).Text = Core.Resources.AppResources.Draught;
            FindViewById<TextView>(Resource.Id.title_max_depth).Text = Core.Resources.AppResources.maxDepth;

            RadioButton rb_m = FindViewById<RadioButton>(Resource.Id.rb_m);
            rb_m.Text = Core.Resources.AppResources.m;
            RadioButton rb_ft = FindViewById<RadioButton>(Resource.Id.rb_ft);
            rb_ft.Text = "ft";
            RadioButton rb_km = FindViewById<RadioButton>(Resource.Id.rb_km);
            rb_km.Text = "km";
            RadioButton rb_miles = FindViewById<RadioButton>(Resource.Id.rb_miles);
            rb_miles.Text = "miles";
            RadioButton rb_NM = FindViewById<RadioButton>(Resource.Id.rb_NM);
            rb_NM.Text = "NM";
            RadioButton rb_kmh = FindViewById<RadioButton>(Resource.Id.rb_kmh);
            rb_kmh.Text = "kmh";
            RadioButton rb_mph = FindViewById<RadioButton>(Resource.Id.rb_mph);
            rb_mph.Text = "mph";
            RadioButton rb_knot = FindViewById<RadioButton>(Resource.Id.rb_knot);
            rb_knot.Text = "knot";
            RadioButton rb_local = FindViewById<RadioButton>(Resource.Id.rb_local);
            rb_local.Text = Core.Resources.AppResources.Local;
            RadioButton rb_utgmt = FindViewById<RadioButton>(Resource.Id.rb_utgmt);
            rb_utgmt.Text = Core.Resources.AppResources.utgmt;
            RadioButton rb_24h = FindViewById<RadioButton>(Resource.Id.rb_24h);
            rb_24h.Text = "24" + Core.Resources.AppResources.h;
            RadioButton rb_12h = FindViewById<RadioButton>(Resource.Id.rb_12h);
            rb_12h.Text = "AMPM";
            RadioButton rb_off = FindViewById<RadioButton>(Resource.Id.rb_heightOff);
            rb_off.Text = Core.Resources.AppResources.OFF;
            RadioButton rb_on = FindViewById<RadioButton>(Resource.Id.rb_heightOn);
            rb_on.Text = Core.Resources.AppResources.ON;

            // Kept as fields because UpdateStrings has to switch heightMinus on or off after every
            // change.
            this.heightPlus = FindViewById<Button>(Resource.Id.heightPlusPrefsLayout);
            this.heightMinus = FindViewById<Button>(Resource.Id.heightMinusPrefsLayout);

            // Handlers are attached to Click, not to a checked-change event, so setting Checked
            // below does not run them and does not save anything while the screen loads.
            rb_m.Click += MetersDepthClick;
            rb_ft.Click += FtDepthClick;
            rb_km.Click += KmDistanceClick;
            rb_miles.Click += MilesDistanceClick;
            rb_NM.Click += NmDistanceClick;
            rb_kmh.Click += KmhSpeedClick;
            rb_mph.Click += MilesSpeedClick;
            rb_knot.Click += KnotSpeedClick;
            rb_local.Click += LocalTimeZoneClick;
            rb_utgmt.Click += UtgmtTimeZoneClick;
            rb_24h.Click += TwentyFourTimeClick;
            rb_12h.Click += AmpmTimeClick;
            rb_off.Click += OffMaxDepthClick;
            rb_on.Click += OnMaxDepthClick;
            heightPlus.Click += HeightPlusClick;
            heightMinus.Click += HeightMinusClick;

            // Any depth unit other than METERS shows as feet.
            if (Tides.Core.User.Preferences.Depth == DEPTH.METERS)
            {
                rb_m.Checked = true;
            }
            else
            {
                rb_ft.Checked = true;
            }

            // KM and MILES are tested explicitly; every other distance value checks the NM button.
            if (Tides.Core.User.Preferences.Distance == DISTANCE.KM)
            {
                rb_km.Checked = true;
            }
            else if (Tides.Core.User.Preferences.Distance == DISTANCE.MILES)
            {
                rb_miles.Checked = true;
            }
            else
            {
                rb_NM.Checked = true;
            }

            // KMH and MILES are tested explicitly; every other speed value checks the knot button.
            if (Tides.Core.User.Preferences.Speed == SPEED.KMH)
            {
                rb_kmh.Checked = true;
            }
            else if (Tides.Core.User.Preferences.Speed == SPEED.MILES)
            {
                rb_mph.Checked = true;
            }
            else
            {
                rb_knot.Checked = true;
            }

            // This activity declares no ConfigurationChanges, so a tablet rotation recreates it;
            // because the state lives in the static Preferences, these checks restore the same
            // selections.
            if (Tides.Core.User.Preferences.TimeZone == Tides.Core.User.Preferences.TIMEZONE.LOCAL)
            {
                rb_local.Checked = true;
            }
            else
            {
                rb_utgmt.Checked = true;
            }

            if (Tides.Core.User.Preferences.Time == TIME.TWENTYFOUR)
            {
                rb_24h.Checked = true;
            }
            else
            {
                rb_12h.Checked = true;
            }

            if (Tides.Core.User.Preferences.MaxDepth == false)
            {
                rb_off.Checked = true;
            }
            else
            {
                rb_on.Checked = true;
            }

            UpdateStrings();
        }

        /// <summary>
        /// Every handler calls this after changing a value, so the summary texts always follow the
        /// stored preferences.
        /// </summary>
        private void UpdateStrings()
        {
            FindViewById<TextView>(Resource.Id.string_depth).Text = Core.User.Preferences.GetDepthString();
            FindViewById<TextView>(Resource.Id.string_distance).Text = Core.User.Preferences.GetDistanceString();
            FindViewById<TextView>(Resource.Id.string_speed).Text = Core.User.Preferences.GetSpeedString();
            FindViewById<TextView>(Resource.Id.string_timezone).Text = Core.User.Preferences.GetTimeZoneString();
            FindViewById<TextView>(Resource.Id.string_time).Text = Core.User.Preferences.GetTimeString();
            FindViewById<TextView>(Resource.Id.string_max_depth).Text = Core.User.Preferences.GetMaxDepthString();
            FindViewById<TextView>(Resource.Id.string_draught).Text = Core.User.Preferences.GetDraughtString();
            // The draught string is shown in both the summary row and the stepper label.
            FindViewById<TextView>(Resource.Id.draughtPrefsLayout).Text = Core.User.Preferences.GetDraughtString();

            // The draught changes in steps of 0.1, and repeated floating-point sums do not land on
            // exactly zero, so the check uses a small threshold rather than "> 0". Once the value
            // is at or below it, minus is disabled.
            if (Core.User.Preferences.Draught > 0.001)
            {
                this.heightMinus.Enabled = true;
            }
            else
            {
                this.heightMinus.Enabled = false;
            }

        }

        private void MetersDepthClick(object sender, EventArgs e)
        {
            // Draught is converted before Depth is changed because the test reads the old unit;
            // for example, 6 ft becomes 6 × 0.3048 = 1.8288 m. Tapping meters while already in
            // meters leaves it unchanged.
            if (Depth != DEPTH.METERS) //was feet
            {
                Draught *= 0.3048;
            }
            Depth = DEPTH.METERS;
            UpdateStrings();
            SavePreferences();
        }

        private void FtDepthClick(object sender, EventArgs e)
        {
            // Meters to feet, for example 2 m × 3.28084 = 6.56168 ft. The two factors are
            // near-reciprocals whose product is about 1.00000003, so switching units back and
            // forth changes the draught very slightly.
            if (Depth == DEPTH.METERS) //was meters
            {
                Draught *= 3.28084;
            }
            Depth = DEPTH.FEET;
            UpdateStrings();
            SavePreferences();
        }

        private void KmDistanceClick(object sender, EventArgs e)
        {
            // Distance, speed and time-format handlers change only their own value; no stored
            // number needs converting.
            Tides.Core.User.Preferences.Distance = DISTANCE.KM;
            UpdateStrings();
            SavePreferences();
        }

        private void MilesDistanceClick(object sender, EventArgs e)
        {
            Tides.Core.User.Preferences.Distance = DISTANCE.MILES;
            UpdateStrings();
            SavePreferences();
        }

        private void NmDistanceClick(object sender, EventArgs e)
        {
            Tides.Core.User.Preferences.Distance = DISTANCE.NM;
            UpdateStrings();
            SavePreferences();
        }

        private void KmhSpeedClick(object sender, EventArgs e)
        {
            Tides.Core.User.Preferences.Speed = SPEED.KMH;
            UpdateStrings();
            SavePreferences();
        }

        private void MilesSpeedClick(object sender, EventArgs e)
        {
            Tides.Core.User.Preferences.Speed = SPEED.MILES;
            UpdateStrings();
            SavePreferences();
        }

        private void KnotSpeedClick(object sender, EventArgs e)
        {
            Tides.Core.User.Preferences.Speed = SPEED.KNOTS;
            UpdateStrings();
            SavePreferences();
        }

        private void LocalTimeZoneClick(object sender, EventArgs e)
        {
            Tides.Core.User.Preferences.TimeZone = Tides.Core.User.Preferences.TIMEZONE.LOCAL;
            // Set on every time-zone tap, even when the zone is unchanged, and never cleared on
            // this screen.
            Tides.Core.User.Preferences.timezoneChanged = true;
            UpdateStrings();
            SavePreferences();
        }

        private void UtgmtTimeZoneClick(object sender, EventArgs e)
        {
            Tides.Core.User.Preferences.TimeZone = Tides.Core.User.Preferences.TIMEZONE.UTGMT;
            Tides.Core.User.Preferences.timezoneChanged = true;
            UpdateStrings();
            SavePreferences();
        }

        private void TwentyFourTimeClick(object sender, EventArgs e)
        {
            Tides.Core.User.Preferences.Time = TIME.TWENTYFOUR;
            UpdateStrings();
            SavePreferences();
        }

        private void AmpmTimeClick(object sender, EventArgs e)
        {
            Tides.Core.User.Preferences.Time = TIME.AMPM;
            UpdateStrings();
            SavePreferences();
        }

        private void OffMaxDepthClick(object sender, EventArgs e)
        {
            Tides.Core.User.Preferences.MaxDepth = false;
            UpdateStrings();
            SavePreferences();
        }

        private void OnMaxDepthClick(object sender, EventArgs e)
        {
            // Only switching the maximum depth on resets the TideGraph instance's maximum depth
            // level to 0, and this happens after the preference is saved; switching it off leaves
            // the graph untouched.
            Tides.Core.User.Preferences.MaxDepth = true;
            UpdateStrings();
            SavePreferences();
            Tides.Core.TideGraph.TideGraph.GetInstance().setMaxDepthLevel(0);
        }

        private void HeightPlusClick(object sender, EventArgs e)
        {
            // No upper limit is applied, and the step is 0.1 in whichever depth unit is current.
            Tides.Core.User.Preferences.Draught += 0.1;
            UpdateStrings();
            SavePreferences();
        }

        private void HeightMinusClick(object sender, EventArgs e)
        {
            // Never below zero: a draught under 0.1 steps to 0.
            Tides.Core.User.Preferences.Draught = Math.Max(0, Tides.Core.User.Preferences.Draught - 0.1);
            UpdateStrings();
            SavePreferences();
        }

        public override void OnBackPressed()
        {
            // Every handler has already saved, so this writes the same values once more before the
            // activity closes.
            SavePreferences();
            base.OnBackPressed();
        }

        public void LockOrientation()
        {
            // Same rule as in NotepadActivity: only devices whose isTablet resource is false are
            // held in portrait.
            if (!this.Resources.GetBoolean(Resource.Boolean.isTablet))
            {
                RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            }
        }
    }
}
