/*
 * Runs the Tides tab, which shows favourite and recent ports in two DraggingListViews. A tap on
 * either list goes to AddToNotepad, which works out the port's next two high waters, writes them
 * to the notepad, moves the port into the recents and rebuilds both lists. The edit button flips
 * one deleteMode flag, which drives reordering in both lists and the flags on both adapters.
 * Search opens MapActivity for a result, and the lists are rebuilt when it returns. SetUpLists is
 * the only place that makes adapters, so any change to the ports or to the flag shows only after
 * it is called.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Google.Android.Material.Navigation;
using Tides.Core;
using Tides.Core.Ports;
using Tides.Core.Resources;
using Tides.Core.TidePrediction;
using Tides.Core.User;
using Tides.Droid.Adapters;
using Tides.Droid.CustomViews;

namespace Tides.Droid
{
    /// <summary>
    /// The Tides tab: the favourite and the recent ports. A tap on a port adds its next high waters to the
    /// notepad and puts the port first in the recents. The edit button turns deleting and dragging on or off in
    /// both lists together.
    /// </summary>
    [Activity(Label = "Tides", MainLauncher = false, Theme = "@style/Dalnebex")]
    public class TidesTabActivity : AppCompatActivity
    {
        /// <summary>
        /// Sent with the MapActivity request. OnActivityResult checks neither this code nor the
        /// result code, so a cancelled search also rebuilds the lists.
        /// </summary>
        const int MAP_ACTIVITY_RESULT_CODE = 0;
        DraggingListView favouritesList;
        DraggingListView recentsList;
        /// <summary>
        /// Starts false. One flag serves both lists, so they are always in edit mode together.
        /// </summary>
        bool deleteMode;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            LockOrientation();
            SetContentView(Resource.Layout.TidesTab);

            // The positions index FavouriteItems and RecentItems, which the adapters show in order.
            favouritesList = FindViewById<DraggingListView>(Resource.Id.favouritesList);
            favouritesList.ItemClick += (sender, e) => AddToNotepad(FavouritePorts.FavouriteItems[e.Position]);
            recentsList = FindViewById<DraggingListView>(Resource.Id.recentsList);
            recentsList.ItemClick += (sender, e) => AddToNotepad(RecentPorts.RecentItems[e.Position]);

            // Both calls use favouritesList and recentsList, so the lookups above must come first.
            SetUpToolbars();
            SetUpLists();
        }

        void SetUpToolbars()
        {
            FindViewById<TextView>(Resource.Id.titletext).Text = AppResources.tides;
            FindViewById<TextView>(Resource.Id.favouritesHeading).Text = AppResources.favourites;
            FindViewById<TextView>(Resource.Id.recentsHeading).Text = AppResources.recents;

            Button editButton = FindViewById<Button>(Resource.Id.editButton);
            editButton.Text = AppResources.edit;
            editButton.Click += delegate
            {
                // The same flag goes to reordering in both lists and, through SetUpLists, to the
                // deleteMode and draggable flags of both adapters, so long press and the delete
                // controls turn on and off together.
                deleteMode = !deleteMode;
                editButton.Text = deleteMode ? AppResources.done : AppResources.edit;
                favouritesList._reorderingEnabled = deleteMode;
                recentsList._reorderingEnabled = deleteMode;
                SetUpLists();
            };

            Button searchButton = FindViewById<Button>(Resource.Id.searchButton);
            searchButton.Text = AppResources.search;
            searchButton.Click += delegate
            {
                StartActivityForResult(new Intent(this, typeof(MapActivity)), MAP_ACTIVITY_RESULT_CODE);
            };

            var bottomNavigation = FindViewById<NoAnimationBottomNavigationView>(Resource.Id.bottomNavigation);
            bottomNavigation.Init(Resource.Menu.bottom_navigation_menu, Resource.Id.menu_tides, true);
            AboutTabActivity.PopulateTitles(bottomNavigation.getMenu());

            bottomNavigation.ItemSelected += OnBottomNavigationItemSelected;
        }

        void OnBottomNavigationItemSelected(object sender, NavigationBarView.ItemSelectedEventArgs e)
        {
            switch (e.Item.ItemId)
            {
                case Resource.Id.menu_currents:
                    StartActivity(typeof(CurrentsTabActivity));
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
                // menu_tides, this tab, falls through to here and does nothing.
                default:
                    break;
            }
        }

        /// <summary>
        /// New adapters every time, so the lists show the current ports and the current delete and drag flags.
        /// </summary>
        void SetUpLists()
        {
            // The favourites list shows FavouriteCellList, but clicks read FavouriteItems, so the
            // two must keep the same length and order.
            DraggableListAdapter favouritesAdapter = new DraggableListAdapter(this, FavouritePorts.FavouriteCellList);
            favouritesAdapter.deleteMode = deleteMode;
            // Only this adapter gets a listType; the recents use RecentsListAdapter, which is a
            // separate class.
            favouritesAdapter.listType = DraggableListAdapter.ListType.FAVOURITES;
            favouritesAdapter.draggable = deleteMode;
            favouritesList.Adapter = favouritesAdapter;

            RecentsListAdapter recentsAdapter = new RecentsListAdapter(this, RecentPorts.RecentItems);
            recentsAdapter.deleteMode = deleteMode;
            recentsAdapter.draggable = deleteMode;
            recentsList.Adapter = recentsAdapter;
        }

        /// <summary>
        /// The port chosen on the map has joined the recents.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            SetUpLists();
        }

        /// <summary>
        /// The entry is the port's name over its next two high waters, in the time zone and clock the preferences ask
        /// for.
        /// </summary>
        void AddToNotepad(Port port)
        {
            // Each high water is a timestamp. The loop takes whatever NextHighWaters returns for a
            // count of 2; if it returns none, the entry ends straight after the colon.
            long now = TimeUtils.ConvertDateTimeToTimestamp(DateTime.UtcNow);
            List<string> times = new List<string>();
            foreach (long highWater in TidalStreams.NextHighWaters(port, now, 2))
            {
                long time = highWater;
                if (Preferences.TimeZone == Preferences.TIMEZONE.LOCAL)
                {
                    // The offset used is the one at the high water's own instant, so summer time
                    // on that date counts: a 12:00 UTC high water at a +1 hour offset becomes
                    // 13:00. UT/GMT leaves the timestamp unchanged.
                    time += (long)TimeZoneInfo.Local.GetUtcOffset(TimeUtils.returnDateTime(highWater)).TotalSeconds;
                }
                // Each entry is the date in "ddd dd MMM" form, with day and month names in the
                // current culture, followed by the time on a 12 or 24 hour clock.
                times.Add(TimeUtils.returnDateTime(time).ToString("ddd dd MMM") + " " + TimeUtils.TimeStringFromTimestamp(time, Preferences.Time == Preferences.TIME.AMPM));
            }
            Notepad.AddNotepadItem(port.Name, AppResources.nextHighWaters + ": " + string.Join(", ", times));
            Toast.MakeText(this, port.Name + " " + AppResources.addedToNotepad, ToastLength.Short).Show();
            // The port joins the recents after the note is added, and SetUpLists makes new
            // adapters so the recents list shows the change.
            RecentPorts.AddRecent(port);
            SetUpLists();
        }

        public void LockOrientation()
        {
            if (!Resources.GetBoolean(Resource.Boolean.isTablet))
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }
        }
    }
}
