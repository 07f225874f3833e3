/*
 * Shows the About tab, made of a list of cells taken from the shared aboutTabListItems and the
 * bottom navigation bar. OnCreate locks the orientation, sets the layout, then wires up the
 * toolbar and the list. Choosing another tab starts that tab's activity and finishes this one with
 * no transition, so the About tab does not stay behind on the back stack. Tapping a list cell
 * dispatches on the cell's action string to open the store, a share chooser or an information
 * screen.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using static Android.App.AlertDialog;
using Android.Content.PM;
using Tides.Droid.CustomViews;
using System;
using Plugin.CurrentActivity;
using Android.Net;
using Google.Android.Material.Navigation;
using Tides.Core.User;
using Tides.Core.Resources;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Tides.Core;

namespace Tides.Droid
{
    [Activity(Label = "Tides", MainLauncher = false, Theme = "@style/Dalnebex")]
	public class AboutTabActivity : AppCompatActivity
	{        
		ListView aboutTabList;
		List<UIStructures.ListCell> aboutTabListItems;

		IMenu menu;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			LockOrientation();
			SetContentView(Resource.Layout.AboutTab);

			SetUpToolbars();
			SetUpList();
		}

		/// <summary>
		/// Titles the four tabs of bottom_navigation_menu; every tab activity uses it.
		/// </summary>
		internal static void PopulateTitles(IMenu input)
		{
			// A null menu is skipped. Otherwise all four items must exist, since FindItem returns
			// null for a missing id and SetTitle would then throw.
			if (input != null)
			{
				input.FindItem(Resource.Id.menu_tides).SetTitle(AppResources.tides);
				input.FindItem(Resource.Id.menu_currents).SetTitle(AppResources.currents);
				input.FindItem(Resource.Id.menu_tools).SetTitle(AppResources.tools);
				input.FindItem(Resource.Id.menu_about).SetTitle(AppResources.about);
			}
		}

		void SetUpToolbars()
		{
			FindViewById<TextView>(Resource.Id.titletext).Text = AppResources.about;

			// The title text is set, then its container is hidden, so no title text shows on this
			// screen.
			FindViewById(Resource.Id.titleTextContainer).Visibility = ViewStates.Gone;


			var bottomNavigation = FindViewById<NoAnimationBottomNavigationView>(Resource.Id.bottomNavigation);
			bottomNavigation.Init(Resource.Menu.bottom_navigation_menu, Resource.Id.menu_about, true);

			menu = bottomNavigation.getMenu();

			PopulateTitles(menu);

			bottomNavigation.ItemSelected += OnBottomNavigationItemSelected;
		}

		void OnBottomNavigationItemSelected(object sender, NavigationBarView.ItemSelectedEventArgs e)
		{
			var itemID = e.Item.ItemId;
			switch (itemID)
			{
				case Resource.Id.menu_tides:
					StartActivity(typeof(TidesTabActivity));
					Finish();
					// Zero enter and exit animations, requested right after Finish, make the
					// switch between tabs look instant.
					OverridePendingTransition(0, 0);
					break;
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
				// Choosing menu_about lands here and does nothing, because this activity is
				// already showing that tab.
				default:
					break;
			}
		}

		void SetUpList()
		{
			aboutTabListItems = UIStructures.aboutTabListItems;
			aboutTabList = FindViewById<ListView>(Resource.Id.aboutList);

			aboutTabList.Adapter = new ListCellAdapter(this, aboutTabListItems);
			aboutTabList.ItemClick += OnListItemClick;
		}


		void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			// e.Position indexes the same list the adapter was given, so positions match cells one
			// to one, headers included.
			var itemCell = aboutTabListItems[e.Position];
			// A null or unknown action matches no case, so the tap does nothing.
			switch (itemCell.action)
			{
				case "ourApps":
					Intent ourAppsintent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://play.google.com/store/search?q=tides"));
					// NewTask lets the store or browser open in its own task.
					ourAppsintent.AddFlags(ActivityFlags.NewTask);
					StartActivity(ourAppsintent);
					break;
				case "share":
					var sendintent = new Intent();
					sendintent.SetAction(Intent.ActionSend);
					sendintent.SetType("text/plain");
					// The shared text is the localised prompt followed by two web addresses, each
					// set off by a blank line.
					sendintent.PutExtra(Intent.ExtraText, AppResources.seeOnGooglePlay + "\n\nhttps://play.google.com/apps/testing/com.example.tides.planner\n\nwww.publisher.example");
					StartActivity(Intent.CreateChooser(sendintent, "Share"));
					break;
				case "new":
					StartActivity(typeof(NewReleaseInfomation));
					break;
				case "quickGuide":
					StartActivity(typeof(QuickGuideMenu));
					break;
				case "about":
					StartActivity(typeof(AboutInformation));
					break;
				case "copyright":
					StartActivity(typeof(CopyrightInformation));
					break;
				case "legal":
					StartActivity(typeof(LegalInformation));
					break;
			}
		}

        public void LockOrientation()
        {
            // isTablet is a boolean resource, so its value comes from whichever resource
            // qualifiers match the device.
            bool isTablet = Resources.GetBoolean(Resource.Boolean.isTablet);
            if (!isTablet)
            {
                RequestedOrientation = ScreenOrientation.Portrait; // Lock orientation to portrait for non-tablets
            }
        }

    }
}
