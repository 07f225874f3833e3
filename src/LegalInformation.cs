/*
 * Shows the legal information screen. OnCreate fixes phones to portrait, inflates the shared
 * information page layout, titles it, enables back and hides the toolbar edit button. setUpList
 * then fills the list from legalInformationListItems through a ListCellAdapter.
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

using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;

using Plugin.CurrentActivity;

using Tides.Core.User;
using static Tides.Core.User.UIStructures;
using Tides.Core.Resources;

namespace Tides.Droid
{
    using AndroidX.AppCompat.App;
    using AndroidX.AppCompat.Widget;

    [Activity(Label = "Tides", Theme = "@style/Dalnebex", MainLauncher = false)]
    public class LegalInformation : AppCompatActivity
    {
        ListView listView;
        List<ListCell> listItems;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            LockOrientation();
            SetContentView(Resource.Layout.information_page_layout);

            FindViewById<TextView>(Resource.Id.toolbar_title).Text = AppResources.legal;
            ActivityUtils.ActivateBackButton(this);

            FindViewById(Resource.Id.toolbarEditButton).Visibility = ViewStates.Gone;

            setUpList();
        }

        void setUpList()
        {
            listItems = legalInformationListItems;
            listView = FindViewById<ListView>(Resource.Id.listView);
            // Without an ItemClick handler these rows cannot be tapped to open anything.
            listView.Adapter = new ListCellAdapter(this, listItems);
        }

        public void LockOrientation()
        {
            // The isTablet boolean resource decides this; phones stay in portrait and tablets may
            // rotate.
            if (!(Resources.GetBoolean(Resource.Boolean.isTablet)))
            {
                RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            }
        }
    }
}
