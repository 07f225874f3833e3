using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Tides.Core;
using Tides.Core.Maps;
using Tides.Core.Resources;
using Tides.Core.User;
using static Tides.Core.User.UIStructures;

namespace Tides.Droid
{
    using AndroidX.AppCompat.App;
    using AndroidX.AppCompat.Widget;

    [Activity(Label = "Tides", Theme = "@style/Dalnebex", MainLauncher = false, RoundIcon = "@drawable/adaptive_round", Icon = "@drawable/adaptive")]
    public class CopyrightInformation : AppCompatActivity
    {
        ListView listView;
        List<ListCell> listItems;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            LockOrientation();
            SetContentView(Resource.Layout.information_page_layout);

            FindViewById<TextView>(Resource.Id.toolbar_title).Text = AppResources.dataCopyright;
            ActivityUtils.ActivateBackButton(this);

            FindViewById(Resource.Id.toolbarEditButton).Visibility = ViewStates.Gone;

            setUpList();
        }

        void setUpList()
        {
            listItems = copyrightInformationListItems;
            listView = FindViewById<ListView>(Resource.Id.listView);
            // No ItemClick handler is attached here, so these rows are display-only.
            listView.Adapter = new ListCellAdapter(this, listItems);
        }

        public void LockOrientation()
        {
            // When the isTablet boolean resource is false the screen stays in portrait; tablets
            // keep free rotation.
            if (!(Resources.GetBoolean(Resource.Boolean.isTablet)))
            {
                RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            }
        }
    }
}
