/*
 * Builds the Currents tab once, in OnCreate. On phones it locks the screen to portrait, then it
 * loads the layout, sets the title and bottom navigation, and fills a list with a header and one
 * row per station in TidalStreams.TidalStreamStations. Each row's flow comes from
 * TidalStreams.FlowForStream at the UTC moment the list is built. Nothing refreshes the list
 * later, so the rows keep that moment until the activity is created again. Choosing another tab
 * starts that tab's activity and finishes this one.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Google.Android.Material.Navigation;
using Tides.Core;
using Tides.Core.Resources;
using Tides.Core.TidePrediction;
using Tides.Core.User;
using Tides.Droid.CustomViews;

namespace Tides.Droid
{
    /// <summary>
    /// The Currents tab: every tidal-stream station with its flow at the moment the tab opens.
    /// </summary>
    [Activity(Label = "Tides", MainLauncher = false, Theme = "@style/Dalnebex")]
    public class CurrentsTabActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            LockOrientation();
            SetContentView(Resource.Layout.CurrentsTab);

            // Both calls look up views with FindViewById, so they must come after SetContentView.
            SetUpToolbars();
            SetUpList();
        }

        void SetUpToolbars()
        {
            FindViewById<TextView>(Resource.Id.titletext).Text = AppResources.currents;

            var bottomNavigation = FindViewById<NoAnimationBottomNavigationView>(Resource.Id.bottomNavigation);
            bottomNavigation.Init(Resource.Menu.bottom_navigation_menu, Resource.Id.menu_currents, true);
            AboutTabActivity.PopulateTitles(bottomNavigation.getMenu());

            bottomNavigation.ItemSelected += OnBottomNavigationItemSelected;
        }

        void OnBottomNavigationItemSelected(object sender, NavigationBarView.ItemSelectedEventArgs e)
        {
            switch (e.Item.ItemId)
            {
                case Resource.Id.menu_tides:
                    StartActivity(typeof(TidesTabActivity));
                    // Finishing keeps tab activities from piling up on the back stack, and
                    // OverridePendingTransition(0, 0) after it removes the switch animation.
                    Finish();
                    OverridePendingTransition(0, 0);
                    break;
                case Resource.Id.menu_tools:
                    StartActivity(typeof(ToolsTabActivity));
                    Finish();
                    OverridePendingTransition(0, 0);
                    break;
                case Resource.Id.menu_about:
                    StartActivity(typeof(AboutTabActivity));
                    Finish();
                    OverridePendingTransition(0, 0);
                    break;
                // menu_currents, this tab, falls through to here and does nothing.
                default:
                    break;
            }
        }

        /// <summary>
        /// One row per station under a heading: its rate in knots and its direction in degrees.
        /// </summary>
        void SetUpList()
        {
            long now = TimeUtils.ConvertDateTimeToTimestamp(DateTime.UtcNow);
            List<UIStructures.ListCell> currentsListItems = new List<UIStructures.ListCell> { new UIStructures.ListCell(AppResources.currentsNow, "", null, true) };
            foreach (TidalStreamPoint station in TidalStreams.TidalStreamStations)
            {
                TideStream flow = TidalStreams.FlowForStream(station, now, false);
                // A rate of 1.24 and a direction of 45 give "1.2 kn 045°". The decimal separator
                // follows the current culture.
                currentsListItems.Add(new UIStructures.ListCell(station.name, string.Format("{0:0.0} kn {1:000}°", flow.rate, flow.direction)));
            }
            FindViewById<ListView>(Resource.Id.currentsList).Adapter = new ListCellAdapter(this, currentsListItems);
        }

        public void LockOrientation()
        {
            // Phones are held in portrait; tablets keep whatever orientation the system gives
            // them.
            if (!Resources.GetBoolean(Resource.Boolean.isTablet))
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }
        }
    }
}
