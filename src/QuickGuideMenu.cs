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
            listView.ItemClick += OnListItemClick;
        }

        /// <summary>
        /// Each guide action maps to a fixed "guide" index from 0 to 7, which QuickGuide reads. The
        /// order must match what QuickGuide expects.
        /// </summary>
        void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            ListCell item = this.listItems[e.Position];

            if (item.action == "faqQuickGuide")
            {
                Intent intent = new Intent(this, typeof(QuickGuide));
                intent.PutExtra("guide", 0);
                StartActivity(intent);
            }
            else if (item.action == "glossaryQuickGuide")
            {
                Intent intent = new Intent(this, typeof(QuickGuide));
                intent.PutExtra("guide", 1);
                StartActivity(intent);
            }
            else if (item.action == "favouritesQuickGuide")
            {
                Intent intent = new Intent(this, typeof(QuickGuide));
                intent.PutExtra("guide", 2);
                StartActivity(intent);
            }
            else if (item.action == "tidesPanelQuickGuide")
            {
                Intent intent = new Intent(this, typeof(QuickGuide));
                intent.PutExtra("guide", 3);
                StartActivity(intent);
            }
            else if (item.action == "mapSearchQuickGuide")
            {
                Intent intent = new Intent(this, typeof(QuickGuide));
                intent.PutExtra("guide", 4);
                StartActivity(intent);
            }
            else if (item.action == "alphabetSearchQuickGuide")
            {
                Intent intent = new Intent(this, typeof(QuickGuide));
                intent.PutExtra("guide", 5);
                StartActivity(intent);
            }
            else if (item.action == "notepadQuickGuide")
            {
                Intent intent = new Intent(this, typeof(QuickGuide));
                intent.PutExtra("guide", 6);
                StartActivity(intent);
            }
            else if (item.action == "preferencesQuickGuide")
            {
                Intent intent = new Intent(this, typeof(QuickGuide));
                intent.PutExtra("guide", 7);
                StartActivity(intent);
            }
        }

        public void LockOrientation()
        {
            if (!(Resources.GetBoolean(Resource.Boolean.isTablet)))
            {
                RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            }
        }
    }
}
