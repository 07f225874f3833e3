/*
 * Shows the quick-guide menu. OnCreate locks phones to portrait, inflates the shared information
 * layout with the quick-guide title and no edit button, and setUpList binds
 * quickGuideMenuListItems and a click handler. A tap matches the row's action string and launches
 * QuickGuide with the chosen guide in the "guide" extra, so each row opens one topic.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Tides.Core.Resources;
using Tides.Core.User;
using static Tides.Core.User.UIStructures;

namespace Tides.Droid
{
    using AndroidX.AppCompat.App;
    using AndroidX.AppCompat.Widget;

    [Activity(Label = "Tides", Theme = "@style/Dalnebex", MainLauncher = false)]
    public class QuickGuideMenu : AppCompatActivity
    {
        ListView listView;
        List<ListCell> listItems;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            LockOrientation();
            SetContentView(Resource.Layout.information_page_layout);

            FindViewById<TextView>(Resource.Id.toolbar_title).Text = AppResources.quickGuide;
            FindViewById(Resource.Id.toolbarEditButton).Visibility = ViewStates.Gone;

            ActivityUtils.ActivateBackButton(this);

            setUpList();
            
        }

        void setUpList()
        {
            listItems = quickGuideMenuListItems;
            listView = FindViewById<ListView>(Resource.Id.listView);
            listView.Adapter = new ListCellAdapter(this, listItems);
            // Row positions index listItems directly, so the adapter must keep this list's order.
            listView.ItemClick += OnListItemClick;
        }

        /// <summary>
        /// Each guide action maps to its QuickGuide.quickGuides value, which QuickGuide reads from
        /// the "guide" extra.
        /// </summary>
        void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            ListCell item = this.listItems[e.Position];

            // Eight action strings are recognised; a row whose action matches none of them starts
            // nothing.
            if (item.action == "faqQuickGuide")
            {
                Intent intent = new Intent(this, typeof(QuickGuide));
                // The enum goes into the extra as its int value.
                intent.PutExtra("guide", (int)QuickGuide.quickGuides.FAQ);
                StartActivity(intent);
            }
            else if (item.action == "glossaryQuickGuide")
            {
                Intent intent = new Intent(this, typeof(QuickGuide));
                intent.PutExtra("guide", (int)QuickGuide.quickGuides.GLOSSARY);
                StartActivity(intent);
            }
            else if (item.action == "favouritesQuickGuide")
            {
                Intent intent = new Intent(this, typeof(QuickGuide));
                intent.PutExtra("guide", (int)QuickGuide.quickGuides.FAVOURITES);
                StartActivity(intent);
            }
            else if (item.action == "tidesPanelQuickGuide")
            {
                Intent intent = new Intent(this, typeof(QuickGuide));
                intent.PutExtra("guide", (int)QuickGuide.quickGuides.TIDES_PANEL);
                StartActivity(intent);
            }
            else if (item.action == "mapSearchQuickGuide")
            {
                // The map search row opens the GLOBE_SEARCH guide.
                Intent intent = new Intent(this, typeof(QuickGuide));
                intent.PutExtra("guide", (int)QuickGuide.quickGuides.GLOBE_SEARCH);
                StartActivity(intent);
            }
            else if (item.action == "alphabetSearchQuickGuide")
            {
                Intent intent = new Intent(this, typeof(QuickGuide));
                intent.PutExtra("guide", (int)QuickGuide.quickGuides.ALPHABETICAL_SEARCH);
                StartActivity(intent);
            }
            else if (item.action == "notepadQuickGuide")
            {
                Intent intent = new Intent(this, typeof(QuickGuide));
                intent.PutExtra("guide", (int)QuickGuide.quickGuides.NOTEPAD);
                StartActivity(intent);
            }
            else if (item.action == "preferencesQuickGuide")
            {
                Intent intent = new Intent(this, typeof(QuickGuide));
                intent.PutExtra("guide", (int)QuickGuide.quickGuides.PREFERENCES);
                StartActivity(intent);
            }
        }

        public void LockOrientation()
        {
            // Phones are held in portrait when the isTablet boolean resource is false.
            if (!(Resources.GetBoolean(Resource.Boolean.isTablet)))
            {
                RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            }
        }
    }
}
