/*
 * Shows a details screen: a fixed list of cells from UIStructures.appExtensionsDetailsListItems
 * under a title set to the localised details text. The layout's bottom section is hidden and the
 * back button is active. OnCreate locks orientation before inflating the layout, then fills the
 * title bar and the list.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Webkit;
using Xamarin.Essentials;
using Plugin.CurrentActivity;
using Tides.Droid.Adapters;
using Task = System.Threading.Tasks.Task;
using Tides.Core.Resources;
using Tides.Core.User;
using Android.Graphics.Drawables;

namespace Tides.Droid
{
    [Activity(Label = "Tides", Theme = "@style/Dalnebex", MainLauncher = false)]
    public class AppExtentionsDetailsActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        ListView extentionsList;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            LockOrientation();

            SetContentView(Resource.Layout.infoSingle);
            SetUpToolbars();
            SetUpList();
        }
        void SetUpToolbars(){
            FindViewById<TextView>(Resource.Id.infoSingle_title).Text = AppResources.details;
            // Gone rather than Invisible, so the hidden section takes no layout space.
            FindViewById(Resource.Id.infoSingle_bottom).Visibility = ViewStates.Gone;

            ActivityUtils.ActivateBackButton(this);
        }
        void SetUpList()
        {
            extentionsList = FindViewById<ListView>(Resource.Id.sliderListView);
            // The list content is fixed and comes entirely from UIStructures.
            extentionsList.Adapter = new ListCellAdapter(this, UIStructures.appExtensionsDetailsListItems);
        }
        /// <summary>
        /// Forces portrait only when the isPortrait resource is false. Otherwise the orientation is
        /// left to the system.
        /// </summary>
        public void LockOrientation()
        {
            var isPortrait = Resources.GetBoolean(Resource.Boolean.isPortrait);
            if (!isPortrait)
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }
        }
    }
}
