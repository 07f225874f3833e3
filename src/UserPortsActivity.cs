/*
 * Lists the user's own ports and lets them be added, opened for editing, or shown in an edit mode.
 * The toolbar edit button toggles deleteMode, which also enables dragging, and each toggle
 * rebuilds the adapter so the new flags are used. Tapping a row, or the add action in the bottom
 * bar, starts EditUserPortActivity with or without that port's SID. The adapter is always rebuilt
 * from the current Ports data.
 */
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Tides.Core.Resources;
using Tides.Core.Ports;
using Tides.Droid.Adapters;
using Tides.Droid.CustomViews;

namespace Tides.Droid
{
    using Google.Android.Material.Navigation;
    using AndroidX.AppCompat.App;

    [Activity(Label = "Tides", Theme = "@style/Dalnebex", MainLauncher = false, ConfigurationChanges = (Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.ScreenLayout), NoHistory = false)]
    public class UserPortsActivity : Activity
    {
        /// <summary>
        /// Custom list view whose _reorderingEnabled flag follows deleteMode.
        /// </summary>
        DraggingListView userPortList;

        /// <summary>
        /// This request code tags starting EditUserPortActivity; the result is never read,
        /// because OnResume rebuilds the list.
        /// </summary>
        const int EDIT_USER_PORT_ACTIVITY_RESULT_CODE = 0;
        bool deleteMode;
        /// <summary>
        /// Always set together with deleteMode by the edit button; false until the first toggle.
        /// </summary>
        bool draggable;

        DraggableListAdapter adapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            LockOrientation();

            deleteMode = false;
            SetContentView(Resource.Layout.user_ports_layout);

            userPortList = (DraggingListView)FindViewById(Resource.Id.UserPortsList);
            // Reordering starts off, matching deleteMode being false.
            userPortList._reorderingEnabled = false;
            userPortList.ItemClick += OnListItemClick;
            SetUpToolbars();

            // OnResume also runs after OnCreate, so on first launch the adapter is built twice.
            SetUpLists();
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
        }

        void SetUpToolbars()
        {
            FindViewById<TextView>(Resource.Id.toolbar_title).Text = AppResources.userPorts;

            ActivityUtils.ActivateBackButton(this);

            ImageButton editButton = (ImageButton)FindViewById(Resource.Id.toolbarEditButton);
            editButton.SetImageResource(Resource.Drawable.button_edit_white);
            editButton.Click += (sender, e) =>
            {
                deleteMode = !deleteMode;

                if (deleteMode)
                {
                    // Light grey with alpha 100 out of 255 marks the edit button as active.
                    Color bg = new Color(200, 200, 200, 100);
                    editButton.SetBackgroundColor(bg);
                    userPortList._reorderingEnabled = true;
                    draggable = true;
                }
                else
                {
                    editButton.SetBackgroundColor(Color.Transparent);
                    userPortList._reorderingEnabled = false;
                    draggable = false;
                }
                // deleteMode and draggable are only handed to the adapter inside SetUpLists, so a
                // fresh adapter is needed for the toggle to show.
                SetUpLists();
            };

            NoAnimationBottomNavigationView toolbarBottom = FindViewById<NoAnimationBottomNavigationView>(Resource.Id.toolbarBottom2);
            toolbarBottom.Init(Resource.Menu.user_port_list_bottom_toolbar_menu);
            toolbarBottom.Menu.FindItem(Resource.Id.action_add_user_port).SetTitle(AppResources.addUserPortText);
            toolbarBottom.ItemSelected += OnBottomNavigationItemSelected;
        }

        void OnBottomNavigationItemSelected(object sender, NavigationBarView.ItemSelectedEventArgs e)
        {
            if (e.Item.ItemId == Resource.Id.action_add_user_port)
            {
                Intent intent = new Intent(this, typeof(EditUserPortActivity));
                // No user_port_id extra is sent, so the editor starts a new port.
                StartActivityForResult(intent, EDIT_USER_PORT_ACTIVITY_RESULT_CODE);
            }
        }

        void SetUpLists()
        {
            // Rows come from userPortListCellList while clicks resolve against UserPorts, so the
            // two lists must share the same order.
            adapter = new DraggableListAdapter(this, Ports.GetInstance().userPortListCellList);
            adapter.deleteMode = deleteMode;
            adapter.listType = DraggableListAdapter.ListType.USERPORTS;
            adapter.draggable = draggable;
            userPortList.Adapter = adapter;
        }

        void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // e.Position is used as an index into UserPorts, so position 0 opens the first stored
            // user port; its SID is what the editor loads.
            UserPort item = Ports.GetInstance().UserPorts[e.Position];
            Intent intent = new Intent(this, typeof(EditUserPortActivity));
            intent.PutExtra("user_port_id", item.GetSID());
            StartActivityForResult(intent, EDIT_USER_PORT_ACTIVITY_RESULT_CODE);
        }

        protected override void OnResume()
        {
            base.OnResume();
            SetUpLists();
        }

        public void LockOrientation()
        {
            // Phones, where the isTablet boolean resource is false, are kept in portrait.
            if (!(Resources.GetBoolean(Resource.Boolean.isTablet)))
            {
                RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            }
        }
    }
}
