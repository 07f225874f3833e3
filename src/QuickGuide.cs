/*
 * Lists the entries of one quick guide, picked by the integer "guide" extra. For the glossary and
 * tides panel guides, tapping an entry opens a detail page. OnCreate inflates the list layout and
 * calls setUpList, which stores the chosen UIStructures list in listItems, binds it to an adapter
 * and sets the title. OnListItemClick then indexes that same listItems by the tapped position, so
 * the field must hold the list the adapter shows. A tapped entry's action string is mapped to an
 * InformationPageActivity page number and passed in the "page" extra.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Tides.Core.Ports;
using Tides.Core.Resources;
using Tides.Core.User;
using static Tides.Core.User.UIStructures;
using Tides.Droid.Adapters;
using Xamarin.Essentials;


namespace Tides.Droid
{
	[Activity(Label = "Tides", MainLauncher = false, Theme = "@style/Dalnebex")]
    
    public class QuickGuide : AppCompatActivity
	{
		private ListView listView;
		private List<ListCell> listItems;
		/// <summary>
		/// Set once in OnCreate from the intent. A missing extra gives -1, which matches no guide.
		/// </summary>
		private quickGuides guideType;

		/// <summary>
		/// Member order fixes the ints that callers put in the "guide" extra: FAQ is 0 and
		/// PREFERENCES is 7.
		/// </summary>
		public enum quickGuides
		{
			FAQ,
			GLOSSARY,
			FAVOURITES,
			TIDES_PANEL,
			GLOBE_SEARCH,
			ALPHABETICAL_SEARCH,
			NOTEPAD,
			PREFERENCES
		}
		
        protected override void OnCreate(Bundle savedInstanceState)
		{

            base.OnCreate(savedInstanceState);
            LockOrientation();
			guideType = (quickGuides)Intent.GetIntExtra("guide", -1);
			SetContentView(Resource.Layout.quickGuideListView);
			FindViewById(Resource.Id.activityIndicator).Visibility = ViewStates.Gone;
			setUpList();
			ActivityUtils.ActivateBackButton(this);
		}

		/// <summary>
		/// For an unknown guide it returns false with no adapter set, so the list shows nothing and
		/// the title stays as inflated. Only GLOSSARY and TIDES_PANEL subscribe OnListItemClick, so
		/// taps in the other guides do nothing. Only the glossary uses ListCellAdapter; the other
		/// guides use AboutListItemsAdapter.
		/// </summary>
		private bool setUpList()
		{
			listView = FindViewById<ListView>(Resource.Id.listView);

			switch (guideType)
			{
				case quickGuides.FAQ:

					listItems = UIStructures.faqListItems;
					listView.Adapter = new AboutListItemsAdapter(this, listItems);
					FindViewById<TextView>(Resource.Id.titleText).Text = AppResources.quickGuideFAQHeading;
					return true;
				case quickGuides.GLOSSARY:

					listItems = UIStructures.glossaryListItems;
					listView.Adapter = new ListCellAdapter(this, listItems);
					listView.ItemClick += OnListItemClick;
					FindViewById<TextView>(Resource.Id.titleText).Text = AppResources.quickGuideGlossaryHeading;

					return true;
				case quickGuides.FAVOURITES:

					listItems = UIStructures.favouriteQuickGuideListItems;
					listView.Adapter = new AboutListItemsAdapter(this, listItems);
					FindViewById<TextView>(Resource.Id.titleText).Text = AppResources.quickGuideFavouritesHeading;

					return true;
				case quickGuides.TIDES_PANEL:

					listItems = UIStructures.tidesPanelQuickGuideListItems;
					listView.Adapter = new AboutListItemsAdapter(this, listItems);
					listView.ItemClick += OnListItemClick;
					FindViewById<TextView>(Resource.Id.titleText).Text = AppResources.quickGuideTidesPanelHeading;
					return true;
				case quickGuides.GLOBE_SEARCH:

					listItems = UIStructures.mapSearchQuickGuideListItems;
					listView.Adapter = new AboutListItemsAdapter(this, listItems);
					FindViewById<TextView>(Resource.Id.titleText).Text = AppResources.quickGuideMapSearchHeading;

					return true;
				case quickGuides.ALPHABETICAL_SEARCH:

					listItems = UIStructures.alphabeticalSearchQuickGuideListItems;
					listView.Adapter = new AboutListItemsAdapter(this, listItems);
					FindViewById<TextView>(Resource.Id.titleText).Text = AppResources.quickGuideAlphabeticalSearchHeading;

					return true;
				case quickGuides.NOTEPAD:

					listItems = UIStructures.notepadQuickGuideListItems;
					listView.Adapter = new AboutListItemsAdapter(this, listItems);
					FindViewById<TextView>(Resource.Id.titleText).Text = AppResources.quickGuideNotepadHeading;

					return true;
				case quickGuides.PREFERENCES:

					listItems = UIStructures.preferencesQuickGuideListItems;
					listView.Adapter = new AboutListItemsAdapter(this, listItems);
					FindViewById<TextView>(Resource.Id.titleText).Text = AppResources.quickGuidePreferencesHeading;

					return true;
				default:
					return false;
			}
		}

        private void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			// The position can index listItems directly because the adapter was built from that
			// same list.
			var listItem = listItems[e.Position];

			// Actions are compared with ordinal, case-sensitive string equality. Each branch
			// starts InformationPageActivity with the matching enum value cast to int. An action
			// that matches none of the six strings starts nothing.
			if ((listItem.action == "glossarySprings"))
			{
				Intent intent = new Intent(this, typeof(InformationPageActivity));
				intent.PutExtra("page", (int)InformationPageActivity.informationPage.GLOSSARY_SPRINGS);
				StartActivity(intent);
			}
			else if (listItem.action == "glossaryNeaps")
			{
				Intent intent = new Intent(this, typeof(InformationPageActivity));
				intent.PutExtra("page", (int)InformationPageActivity.informationPage.GLOSSARY_NEAPS);
				StartActivity(intent);
			}
			else if (listItem.action == "glossaryAroundTheWorld")
			{
				Intent intent = new Intent(this, typeof(InformationPageActivity));
				intent.PutExtra("page", (int)InformationPageActivity.informationPage.GLOSSARY_AROUND_THE_WORLD);
				StartActivity(intent);
			}
			else if (listItem.action == "glossaryAccuracy")
			{
				Intent intent = new Intent(this, typeof(InformationPageActivity));
				intent.PutExtra("page", (int)InformationPageActivity.informationPage.GLOSSARY_ACCURACY);
				StartActivity(intent);
			}
			else if (listItem.action == "tidesPanel2")
			{
				Intent intent = new Intent(this, typeof(InformationPageActivity));
				intent.PutExtra("page", (int)InformationPageActivity.informationPage.TIDES_PANEL2);
				StartActivity(intent);
			}
			else if (listItem.action == "tidesPanel3")
			{
				Intent intent = new Intent(this, typeof(InformationPageActivity));
				intent.PutExtra("page", (int)InformationPageActivity.informationPage.TIDES_PANEL3);
				StartActivity(intent);
			}

		}

        /// <summary>
        /// Follows the same rule as InformationPageActivity: phones are held in portrait, and
        /// tablets keep whatever orientation the system applies.
        /// </summary>
        public void LockOrientation()
        {
            if (!Resources.GetBoolean(Resource.Boolean.isTablet))
            {
                RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            }
        }


	}
}
