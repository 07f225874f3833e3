/*
 * Shows the UK or SHOM tide-atlas list in a ListView through an AtlasListAdapter, chosen by the
 * UKAtlas intent extra. The activity keeps edit mode and two select-all flags itself and builds a
 * new adapter from them whenever one changes, so those flags are the lasting state. The adapter's
 * downloading, selected and progress dictionaries are saved to the bundle as parallel key and
 * value arrays and written back after OnCreate rebuilds the list. Mode changes are refused while
 * any download is marked true, and leaving during a download asks for confirmation first.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Tides.Core.Maps;
using Tides.Core.Resources;
using Tides.Droid.CustomViews;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Navigation;
using static Android.Widget.ExpandableListView;
using static Android.Views.View;
using Google.Android.Material.Tabs;
using AndroidX.ViewPager.Widget;
using Java.Lang;
using Android.Provider;
using Xamarin.Essentials;

namespace Tides.Droid
{
    /// <summary>
    /// Orientation and screen-size changes are declared as handled, so Android calls
    /// OnConfigurationChanged instead of recreating the activity on rotation.
    /// </summary>
    [Activity(Label = "Tides", MainLauncher = false, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenLayout | global::Android.Content.PM.ConfigChanges.ScreenSize, Theme = "@style/Dalnebex")]
    public class AtlasDownloadActivity : AppCompatActivity, IBuilderActivity
    {
        private ListView AtlasListView;
        AtlasListAdapter adapter;

        /// <summary>
        /// Order matters here: UKAtlas must be read before SetUpList picks a list, and SetUpList
        /// must create the adapter before the saved dictionaries are written into it.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            LockOrientation();

            UKAtlas = Intent.GetBooleanExtra("UKAtlas", false);

            SetContentView(Resource.Layout.atlasDownloadActivity);
            AtlasListView = (ListView)FindViewById(Resource.Id.AtlasListView);
            SetUpList();
            SetUpToolbars();

            // Restored dictionaries replace the ones SetUpList set up. The selected and progress
            // pairs are restored only when the downloading pair is present, and each key array's
            // length drives its loop, so its value array must be at least as long.
            if (savedInstanceState != null)
            {
                if (savedInstanceState.ContainsKey("downloadingKeys") && savedInstanceState.ContainsKey("downloadingValues"))
                {
                    int[] downloadingKeys = savedInstanceState.GetIntArray("downloadingKeys");
                    bool[] downloadingValues = savedInstanceState.GetBooleanArray("downloadingValues");

                    adapter.downloadingItems = new Dictionary<int, bool>();
                    for (int i = 0; i < savedInstanceState.GetIntArray("downloadingKeys").Length; i++)
                    {
                        adapter.downloadingItems.Add(downloadingKeys[i], downloadingValues[i]);
                    }

                    if (savedInstanceState.ContainsKey("selectedKeys") && savedInstanceState.ContainsKey("selectedValues"))
                    {
                        int[] selectedKeys = savedInstanceState.GetIntArray("selectedKeys");
                        bool[] selectedValues = savedInstanceState.GetBooleanArray("selectedValues");

                        adapter.selectedItems = new Dictionary<int, bool>();
                        for (int i = 0; i < savedInstanceState.GetIntArray("selectedKeys").Length; i++)
                        {
                            adapter.selectedItems.Add(selectedKeys[i], selectedValues[i]);
                        }
                    }

                    if (savedInstanceState.ContainsKey("downloadingProgressKeys") && savedInstanceState.ContainsKey("downloadingProgressValues"))
                    {
                        int[] downloadingProgressKeys = savedInstanceState.GetIntArray("downloadingProgressKeys");
                        int[] downloadingProgressValues = savedInstanceState.GetIntArray("downloadingProgressValues");

                        adapter.downloadingItemsProgress = new Dictionary<int, int>();
                        for (int i = 0; i < savedInstanceState.GetIntArray("downloadingProgressKeys").Length; i++)
                        {
                            adapter.downloadingItemsProgress.Add(downloadingProgressKeys[i], downloadingProgressValues[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each dictionary is flattened into a key array and a value array. A Dictionary's Keys and
        /// Values enumerate in the same order, so {3: true, 7: false} becomes keys [3, 7] and
        /// values [true, false], and OnCreate can pair them back by index.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            int[] downloadingKeysArray = new int[adapter.downloadingItems.Count];
            bool[] downloadingValuesArray = new bool[adapter.downloadingItems.Count];

            int[] selectedKeysArray = new int[adapter.selectedItems.Count];
            bool[] selectedValuesArray = new bool[adapter.selectedItems.Count];

            int[] downloadingProgressKeysArray = new int[adapter.downloadingItemsProgress.Count];
            int[] downloadingProgressValuesArray = new int[adapter.downloadingItemsProgress.Count];

            adapter.downloadingItems.Keys.CopyTo(downloadingKeysArray, 0);
            adapter.downloadingItems.Values.CopyTo(downloadingValuesArray, 0);
            adapter.selectedItems.Keys.CopyTo(selectedKeysArray, 0);
            adapter.selectedItems.Values.CopyTo(selectedValuesArray, 0);
            adapter.downloadingItemsProgress.Keys.CopyTo(downloadingProgressKeysArray, 0);
            adapter.downloadingItemsProgress.Values.CopyTo(downloadingProgressValuesArray, 0);

            outState.PutIntArray("downloadingKeys", downloadingKeysArray);
            outState.PutBooleanArray("downloadingValues", downloadingValuesArray);
            outState.PutIntArray("selectedKeys", selectedKeysArray);
            outState.PutBooleanArray("selectedValues", selectedValuesArray);
            outState.PutIntArray("downloadingProgressKeys", downloadingProgressKeysArray);
            outState.PutIntArray("downloadingProgressValues", downloadingProgressValuesArray);

            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Wires up the title, back button, bottom menu and edit icon. The edit handler reads the
        /// adapter field at click time, so it still works after SetUpList replaces the adapter.
        /// </summary>
        void SetUpToolbars()
        {
            FindViewById<TextView>(Resource.Id.titleTextView).Text = AppResources.tideAtlas;
            ActivityUtils.ActivateBackButton(this);

            NoAnimationBottomNavigationView toolbarBottom = FindViewById<NoAnimationBottomNavigationView>(Resource.Id.toolbar_bottom);
            toolbarBottom.Init(Resource.Menu.download_toolbar_bottom_menu_no_text);
            toolbarBottom.ItemSelected += (sender, e) => { OnBottomNavigationItemSelected(sender, e); };

            ImageButton editIcon = (ImageButton)FindViewById(Resource.Id.editIcon);
            editIcon.SetImageResource(Resource.Drawable.edit_icon_green);
            editIcon.Click += delegate {
                // Edit mode toggles only while no download is marked true. Toggling clears both
                // select-all flags, shows the delete item only in edit mode and rebuilds the list.
                if(!adapter.downloadingItems.ContainsValue(true))
                {
                    editMode = !editMode;
                    selectAllDownloadedRows = false;
                    selectAllAvalibleRows = false;

                    if (editMode)
                    {
                        toolbarBottom.Menu.FindItem(Resource.Id.buttonDelete).SetVisible(true);
                    }
                    else
                    {
                        toolbarBottom.Menu.FindItem(Resource.Id.buttonDelete).SetVisible(false);
                    }

                    SetUpList();
                }
            };
        }

        /// <summary>
        /// Both actions are ignored while any download is marked true.
        /// </summary>
        void OnBottomNavigationItemSelected(object sender, NavigationBarView.ItemSelectedEventArgs e)
        {
            switch (e.Item.ItemId)
            {
                // In edit mode this toggles selection of downloaded rows, otherwise of available
                // rows. Setting one flag always clears the other, so at most one select-all is
                // active.
                case Resource.Id.buttonSelect:
                    if (!adapter.downloadingItems.ContainsValue(true))
                    {
                        if (editMode)
                        {
                            selectAllDownloadedRows = !selectAllDownloadedRows;
                            selectAllAvalibleRows = false;
                        }
                        else
                        {
                            selectAllAvalibleRows = !selectAllAvalibleRows;
                            selectAllDownloadedRows = false;
                        }
                        SetUpList();
                    }
                    break;
                // Delete acts only in edit mode; after DeleteAllSelected, the downloaded
                // select-all is cleared and the list is rebuilt.
                case Resource.Id.buttonDelete: 
                    if (!adapter.downloadingItems.ContainsValue(true))
                    {
                        if (editMode)
                        {
                            adapter.DeleteAllSelected();
                            selectAllDownloadedRows = false;
                            SetUpList();
                        }
                    }                    
                    break;
            }
        }

        /// <summary>
        /// Builds a new adapter on each call, and nothing is copied from the old one here. The
        /// object initializer sets the mode flags before SetUpSelected and SetUpDownloading run,
        /// and the ListView is switched to the new adapter last.
        /// </summary>
        private void SetUpList()
        {
            if (UKAtlas)
            {
                adapter = new AtlasListAdapter(this, AtlasFileHandler.AtlasListUK)
                {
                    editMode = editMode,
                    UKAtlas = true,
                    selectDownloadedAll = selectAllDownloadedRows,
                    selectAvalibleAll = selectAllAvalibleRows
                };
            }
            else
            {
                adapter = new AtlasListAdapter(this, AtlasFileHandler.AtlasListSHOM)
                {
                    editMode = editMode,
                    UKAtlas = false,
                    selectDownloadedAll = selectAllDownloadedRows,
                    selectAvalibleAll = selectAllAvalibleRows
                };
            }

            adapter.SetUpSelected();
            adapter.SetUpDownloading();

            AtlasListView.Adapter = adapter;
        }

        void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
        }
        /// <summary>
        /// Phones are locked to portrait; on devices where the isTablet resource is true, the
        /// requested orientation is left unchanged.
        /// </summary>
        public void LockOrientation()
        {
            var isTablet = Resources.GetBoolean(Resource.Boolean.isTablet);
            if (isTablet == false)
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }
        }
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
        }

        /// <summary>
        /// These flags live on the activity rather than the adapter, so they survive SetUpList
        /// recreating the adapter.
        /// </summary>
        private bool editMode = false;
        private bool selectAllDownloadedRows = false;
        private bool selectAllAvalibleRows = false;

        /// <summary>
        /// The field is static, so ReturnStaticBuilder and ReturnBuilder return the builder made by
        /// the most recent OnBackPressed of any instance, or null before one has been made.
        /// </summary>
        private static AndroidX.AppCompat.App.AlertDialog.Builder builder;

        /// <summary>
        /// Set from the UKAtlas intent extra; false, the default, selects the SHOM list.
        /// </summary>
        bool UKAtlas;
        /// <summary>
        /// While any download is marked true, a confirmation dialog is shown instead of leaving at
        /// once; otherwise back works as usual.
        /// </summary>
        public override void OnBackPressed()
        {

            if (adapter.downloadingItems.ContainsValue(true))
            {
                builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this, Resource.Style.NoBorderAlertDialog);
                builder.SetTitle(AppResources.cancelDownloadsTitle);
                builder.SetMessage(AppResources.cancelDownloadsDialog);
                builder.SetIcon(Resource.Drawable.alert_warning);
                // OK cancels the adapter's token when one exists and then leaves the screen,
                // swallowing any exception from Finish. Cancel just closes the dialog.
                builder.SetNeutralButton(AppResources.ok, delegate
                {
                    if (adapter.cts != null) adapter.cts.Cancel();
                    base.OnBackPressed();
                    try
                    {
                        Finish();
                    }
                    catch (System.Exception e) { }
                });

                builder.SetNegativeButton(AppResources.cancel, delegate {  });

                // Any existing fragment tagged dialog is removed first, so only one confirmation
                // is added. The fragment gets no arguments and is shown only while the activity is
                // not finishing.
                Android.App.FragmentTransaction ft = FragmentManager.BeginTransaction();
                Android.App.Fragment prev = FragmentManager.FindFragmentByTag("dialog");
                if (prev != null)
                {
                    ft.Remove(prev);
                }
                ft.AddToBackStack(null);

                TidesAlertDialogFragment newFragment = TidesAlertDialogFragment.NewInstance(null);
                if (!IsFinishing)
                {
                    newFragment.Show(ft, "dialog");
                }
            }
            else
                base.OnBackPressed();
        }

        public static AndroidX.AppCompat.App.AlertDialog.Builder ReturnStaticBuilder()
        {
            return builder;
        }

        /// <summary>
        /// IBuilderActivity implementation that hands out the shared static builder.
        /// </summary>
        public AndroidX.AppCompat.App.AlertDialog.Builder ReturnBuilder()
        {
            return ReturnStaticBuilder();
        }
    }
}
