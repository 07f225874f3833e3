/*
 * Shows the release notes as a list screen: OnCreate fixes the orientation, loads the layout, sets
 * the title, hides the back button and then binds the shared release-note items to the list view
 * through a ListCellAdapter.
 */
#region

using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using static Tides.Core.User.UIStructures;

#endregion

namespace Tides.Droid
{
    [Activity(Label = "Tides", MainLauncher = false, Theme = "@style/Dalnebex")]
    public class NewReleaseInfomation : AppCompatActivity
    {
        Android.Widget.ListView listView;
        //Lists
        List<ListCell> listItems;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            //Lock the orientation
            LockOrientation();
            //Set the view
            SetContentView(Resource.Layout.NewReleaseInformation);
            FindViewById<TextView>(Resource.Id.titleText).Text = Core.Resources.AppResources.newTitle;
            ActivityUtils.ActivateBackButton(this);
            FindViewById(Resource.Id.backButton).Visibility = Android.Views.ViewStates.Gone;
            // Runs after SetContentView, since the list view it looks up only exists once the
            // layout is loaded.
            setUpList();
        }
        private void setUpList()
        {
            //Set up the list of release notes
            listItems = Core.User.UIStructures.newReleaseInformationListItems;
            listView = FindViewById<ListView>(Resource.Id.routesInfoList);
            listView.Adapter = new ListCellAdapter(this, listItems);
        }

        public void LockOrientation()
        {
            // Only forces portrait when the landscape resource flag is false; otherwise the
            // requested orientation is left unchanged.
            if (!Resources.GetBoolean(Resource.Boolean.landscape))
            {
                this.RequestedOrientation = Android.Content.PM.ScreenOrientation.SensorPortrait;
            }
        }
    }
}
