/*
 * Builds the Tools tab screen. OnCreate locks phones to portrait, inflates the ToolsTab layout,
 * then wires the bottom navigation and the tools list. Picking another tab in the bottom
 * navigation starts that tab's activity and finishes this one with no transition animation.
 * Tapping a list row opens a tool activity on top of this one. The list rows and the click handler
 * share toolsListItems, so the tapped position selects the cell whose action string decides which
 * activity starts.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Google.Android.Material.Navigation;
using Tides.Core.Resources;
using Tides.Core.User;
using Tides.Droid.CustomViews;

namespace Tides.Droid
{
    /// <summary>
    /// The Tools tab: the way into the tide atlas, the notepad, the user ports, the preferences and the app
    /// extensions.
    /// </summary>
    [Activity(Label = "Tides", MainLauncher = false, Theme = "@style/Dalnebex")]
    public class ToolsTabActivity : AppCompatActivity
    {
        /// <summary>
        /// Filled by SetUpList and read by OnListItemClick. The adapter shows this same list, so an
        /// adapter position indexes it directly.
        /// </summary>
        List<UIStructures.ListCell> toolsListItems;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            LockOrientation();
            SetContentView(Resource.Layout.ToolsTab);

            SetUpToolbars();
            SetUpList();
        }

        void SetUpToolbars()
        {
            FindViewById<TextView>(Resource.Id.titletext).Text = AppResources.tools;

            var bottomNavigation = FindViewById<NoAnimationBottomNavigationView>(Resource.Id.bottomNavigation);
            bottomNavigation.Init(Resource.Menu.bottom_navigation_menu, Resource.Id.menu_tools, true);
            AboutTabActivity.PopulateTitles(bottomNavigation.getMenu());

            bottomNavigation.ItemSelected += OnBottomNavigationItemSelected;
        }

        void OnBottomNavigationItemSelected(object sender, NavigationBarView.ItemSelectedEventArgs e)
        {
            switch (e.Item.ItemId)
            {
                case Resource.Id.menu_tides:
                    StartActivity(typeof(TidesTabActivity));
                    // The activity finishes after starting the target, so the old tab does not
                    // stay on the back stack. OverridePendingTransition(0, 0) comes after both
                    // calls and turns off the switch animation, so the tabs swap in place.
                    Finish();
                    OverridePendingTransition(0, 0);
                    break;
                case Resource.Id.menu_currents:
                    StartActivity(typeof(CurrentsTabActivity));
                    Finish();
                    OverridePendingTransition(0, 0);
                    break;
                case Resource.Id.menu_about:
                    StartActivity(typeof(AboutTabActivity));
                    Finish();
                    OverridePendingTransition(0, 0);
                    break;
                // Selecting menu_tools, the tab already shown, lands here and does nothing.
                default:
                    break;
            }
        }

        void SetUpList()
        {
            // OnListItemClick picks the activity by the third argument, the action string, not by
            // position. Reordering these cells therefore needs no change there, but each action
            // must match a case label exactly.
            toolsListItems = new List<UIStructures.ListCell>
            {
                new UIStructures.ListCell(AppResources.tideAtlas, "", "tideAtlas"),
                new UIStructures.ListCell(AppResources.notepad, "", "notepad"),
                new UIStructures.ListCell(AppResources.userPorts, "", "userPorts"),
                new UIStructures.ListCell(AppResources.preferences, "", "preferences"),
                new UIStructures.ListCell(AppResources.appExtensions, "", "appExtensions")
            };
            ListView toolsList = FindViewById<ListView>(Resource.Id.toolsList);
            toolsList.Adapter = new ListCellAdapter(this, toolsListItems);
            toolsList.ItemClick += OnListItemClick;
        }

        void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Tool activities start without Finish, so Back returns to this tab. An action with no
            // matching case does nothing.
            switch (toolsListItems[e.Position].action)
            {
                case "tideAtlas":
                    StartActivity(typeof(AtlasActivity));
                    break;
                case "notepad":
                    StartActivity(typeof(NotepadActivity));
                    break;
                case "userPorts":
                    StartActivity(typeof(UserPortsActivity));
                    break;
                case "preferences":
                    StartActivity(typeof(PreferencesActivity));
                    break;
                case "appExtensions":
                    StartActivity(typeof(AppExtentionsActivity));
                    break;
            }
        }

        public void LockOrientation()
        {
            // Only devices whose isTablet boolean resource is false are locked to portrait.
            // Tablets keep the default orientation behaviour.
            if (!Resources.GetBoolean(Resource.Boolean.isTablet))
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }
        }
    }
}
