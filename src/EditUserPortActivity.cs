/*
 * Creates or edits a user-defined port: a name, a location from the coordinate picker, a height
 * offset changed in 0.1 steps, and a reference standard port chosen on the map. With a
 * "user_port_id" extra it loads that port's values; without one it proposes the first free "Port
 * N" name. Every edit clears the saved flag and saving sets it, and leaving while unsaved asks for
 * confirmation. EnableDisableButtons is rerun after each change to gate Save and the favourite
 * action. Alert dialogs are built into the static builder, which ReturnBuilder exposes through
 * IBuilderActivity.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Widget;

using SkiaSharp.Extended.Svg;

using Plugin.DeviceInfo;

using Tides.Core.Ports;
using Tides.Core.Maps;
using Tides.Core.User;
using static Tides.Core.User.UIStructures;

namespace Tides.Droid
{
    using AndroidX.AppCompat.App;
    using Google.Android.Material.Navigation;
    using Microsoft.AppCenter.Analytics;
    using Tides.Core;
    using Tides.Core.Resources;
    using Tides.Droid.CustomViews;

    [Activity(Label = "Tides", Theme = "@style/Dalnebex", MainLauncher = false, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.ScreenLayout, WindowSoftInputMode = Android.Views.SoftInput.AdjustPan)]
    public class EditUserPortActivity : AppCompatActivity, IBuilderActivity
    {
        /// <summary>
        /// Request code for opening MapActivity to pick the reference port; OnActivityResult does
        /// not compare against it.
        /// </summary>
        const int PORTSELECTOR_ACTIVITY_RESULT_CODE = 0;
        Port selectedReferencePort;
        /// <summary>
        /// Current offset, changed by the add and subtract buttons and shown through
        /// Preferences.DepthValueString.
        /// </summary>
        float heightOffset;
        /// <summary>
        /// Null while creating a new port until its first save, when it becomes the port returned
        /// by CreateNewUserPort.
        /// </summary>
        UserPort editPort;
        CoordinatePickerFragment coordinatePicker;
        Button saveButton;
        NoAnimationBottomNavigationView toolbarBottom;
        ImageButton gpsButton;
        /// <summary>
        /// Static, so it holds the most recent builder from either the favourites-full dialog or
        /// the back dialog, shared across instances.
        /// </summary>
        public static AndroidX.AppCompat.App.AlertDialog.Builder builder;
        /// <summary>
        /// False after any edit; true right after loading an existing port or saving. OnBackPressed
        /// reads it to decide whether to prompt.
        /// </summary>
        bool saved;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            LockOrientation();

            heightOffset = 0.0f;

            saved = false;
            SetContentView(Resource.Layout.edit_user_port_layout);
            // Must run before the name, height and reference port are set below, because those
            // call EnableDisableButtons, which reads saveButton and toolbarBottom.
            SetUpToolbars();
            FindViewById<TextView>(Resource.Id.EditUserPortName).Text = AppResources.name;
            FindViewById<TextView>(Resource.Id.SelectText).Text = AppResources.select;
            FindViewById<TextView>(Resource.Id.EditUserPortLocation).Text = AppResources.location;
            FindViewById<TextView>(Resource.Id.EditUserPortHeight).Text = AppResources.height;
            FindViewById<TextView>(Resource.Id.ReferenceStandardDefaultText2).Text = AppResources.referenceStandardPort;

            // Looked up before the edit branch, since SetReferencePort and SetLocation write its
            // Coordinate.
            coordinatePicker = (CoordinatePickerFragment)FragmentManager.FindFragmentById(Resource.Id.EditUserPortCoordinatorPicker);

            TextView selectPortText = FindViewById<TextView>(Resource.Id.SelectText);
            selectPortText.Click += (object sender, EventArgs e) =>
            {
                Intent intent = new Intent(this, typeof(MapActivity));
                StartActivityForResult(intent, PORTSELECTOR_ACTIVITY_RESULT_CODE);
                // Saved is cleared as soon as the map opens, even if the user comes back without
                // picking a port.
                saved = false;
            };

            FindViewById<Button>(Resource.Id.SubtractHeightButton).Click += (object sender, EventArgs e) =>
            {
                // Example: from 0.0, two taps on Add give 0.2 and one tap on Subtract gives -0.1;
                // no lower or upper bound is applied.
                heightOffset -= 0.1f;
                SetHeightOffset(heightOffset);
                saved = false;
            };

            FindViewById<Button>(Resource.Id.AddHeightButton).Click += (object sender, EventArgs e) =>
            {
                heightOffset += 0.1f;
                SetHeightOffset(heightOffset);
                saved = false;
            };

            // Setting this field's text from code also fires this handler, so loading a port
            // clears saved; the edit branch restores it afterwards.
            FindViewById<TextView>(Resource.Id.EditUserPortNameTextField).TextChanged += (object sender, Android.Text.TextChangedEventArgs e) =>
            {
                saved = false;
                EnableDisableButtons();
            };

            // Assigned before the first EnableDisableButtons call, which sets its Enabled and
            // Alpha.
            gpsButton = FindViewById<ImageButton>(Resource.Id.GpsButton);
            gpsButton.Click += GPSButtonCLick;

            if (Intent.HasExtra("user_port_id"))
            {
                // The ID must resolve to a UserPort, otherwise the cast throws.
                editPort = (UserPort)Ports.GetInstance().GetPortByID(Intent.GetStringExtra("user_port_id"));
                SetUserPortName(editPort.Name);
                SetHeightOffset(editPort.HeightOffset);
                // The reference port is applied before the stored location. SetReferencePort moves
                // the picker to the reference port's coordinate, and SetLocation then replaces
                // that with the port's own coordinate.
                SetReferencePort(editPort.ReferencePort.GetSID(), false);
                SetLocation(editPort.Coordinate, false);
                // Set last, after the text-change handler has cleared it, so an unchanged existing
                // port can be left without a prompt.
                saved = true;
            }
            else
            {
                SetHeightOffset(heightOffset);

                // Finds the lowest unused number: with "Port 0" and "Port 2" taken the loop stops
                // at 1 and proposes "Port 1"; with none taken it proposes "Port 0".
                int index = 0;
                while (Ports.GetInstance().UserPorts.Exists(port => port.Name == "Port " + index))
                {
                    index++;
                }
                SetUserPortName("Port " + index);
            }
            EnableDisableButtons();
        }

        /// <summary>
        /// The activity attributes list orientation, screen size and layout changes, so rotation
        /// does not recreate the activity and fields such as heightOffset and saved survive; this
        /// override only forwards to base.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
        }

        void SetUpToolbars()
        {
            var titleView = (TextView)FindViewById(Resource.Id.toolbar_title);
            ActivityUtils.ActivateBackButton(this);
            titleView.Text = AppResources.editPort;

            saveButton = FindViewById<Button>(Resource.Id.saveButton);
            saveButton.Text = AppResources.save;
            // After saving, EnableDisableButtons runs again so the favourite action can switch on
            // now that a new port exists in UserPorts.
            saveButton.Click += (object sender, EventArgs e) =>
            {
                SaveUserPort();
                Toast.MakeText(this, AppResources.portSaved, ToastLength.Short).Show();
                EnableDisableButtons();
            };

            toolbarBottom = FindViewById<NoAnimationBottomNavigationView>(Resource.Id.toolbarBottom2);
            toolbarBottom.Init(Resource.Menu.user_port_bottom_toolbar_menu);
            toolbarBottom.ItemSelected += OnBottomNavigationItemSelected;
        }

        void OnBottomNavigationItemSelected(object sender, NavigationBarView.ItemSelectedEventArgs e)
        {
            if (e.Item.ItemId == Resource.Id.action_favourite)
            {
                // A false result is treated as the favourites list being full; the message appends
                // Config.MAX_FAVOURITES.
                bool res = FavouritePorts.AddFavourite(editPort, true);
                if (!res)
                {
                    builder = new AlertDialog.Builder(this, Resource.Style.BaseDialogTheme);
                    builder.SetTitle(AppResources.favouritesIsFull);
                    builder.SetMessage(AppResources.favouritesIsFullMessage + Config.MAX_FAVOURITES);
                    builder.SetNeutralButton(AppResources.ok, (sender1, e1) =>
                    {
                    });
                    // Any fragment already tagged "dialog" is removed in the same transaction
                    // before the new one is shown under that tag, and showing is skipped while the
                    // activity is finishing.
                    var ft = this.FragmentManager.BeginTransaction();
                    var prev = this.FragmentManager.FindFragmentByTag("dialog");
                    if (prev != null)
                    {
                        ft.Remove(prev);
                    }
                    ft.AddToBackStack(null);
                    TidesAlertDialogFragment newFragment = TidesAlertDialogFragment.NewInstance(null);
                    if (!IsFinishing) { newFragment.Show(ft, "dialog"); }
                }
                else
                {
                    // Disabling the item on success stops the same port being added twice from
                    // this screen.
                    e.Item.SetEnabled(false);
                    Toast.MakeText(this, editPort.Name + " " + AppResources.addedToFavourites, ToastLength.Short).Show();
                }
            }
        }

        void EnableDisableButtons()
        {
            float disabledAlpha = 0.5f;
            int disabledIconAlpha = 100;

            // Save needs both a non-empty name and a chosen reference port; location and height
            // always have a value.
            if (FindViewById<EditText>(Resource.Id.EditUserPortNameTextField).Text.Length > 0 && selectedReferencePort != null)
            {
                saveButton.Enabled = true;
                saveButton.Alpha = 1.0f;
            }
            else
            {
                saveButton.Enabled = false;
                saveButton.Alpha = disabledAlpha;
            }

            // The favourite action is active only for a port already stored in UserPorts (matched
            // by SID) and not yet among FavouriteItems; icon alpha 255 is opaque, 100 is dimmed.
            if (editPort != null && Ports.GetInstance().UserPorts.Exists(port => port.GetSID() == editPort.GetSID()) && !FavouritePorts.FavouriteItems.Exists(port => port.GetSID() == editPort.GetSID()))
            {
                toolbarBottom.Menu.FindItem(Resource.Id.action_favourite).Icon.Alpha = 255;
                toolbarBottom.Menu.FindItem(Resource.Id.action_favourite).SetEnabled(true);
            }
            else
            {
                toolbarBottom.Menu.FindItem(Resource.Id.action_favourite).Icon.Alpha = disabledIconAlpha;
                toolbarBottom.Menu.FindItem(Resource.Id.action_favourite).SetEnabled(false);
            }

            // The GPS button is re-enabled on every call, whatever the checks above give.
            gpsButton.Enabled = true;
            gpsButton.Alpha = 255;
        }

        void SetHeightOffset(float height)
        {
            heightOffset = height;
            FindViewById<TextView>(Resource.Id.EditUserPortHeightText).Text = Preferences.DepthValueString(heightOffset);
        }

        void SetUserPortName(string name)
        {
            FindViewById<EditText>(Resource.Id.EditUserPortNameTextField).Text = name;
            EnableDisableButtons();
        }

        void SetReferencePort(string portID, bool showToast)
        {
            // portID must resolve to a port; its name and coordinate fill the select text, and the
            // picker jumps to that coordinate.
            selectedReferencePort = Ports.GetInstance().GetPortByID(portID);
            TextView portText = FindViewById<TextView>(Resource.Id.SelectText);
            portText.Text = selectedReferencePort.Name + " - " + selectedReferencePort.Coordinate;
            coordinatePicker.Coordinate = selectedReferencePort.Coordinate;
            if (showToast) Toast.MakeText(this, AppResources.selected + " " + selectedReferencePort.Name, ToastLength.Short).Show();
            EnableDisableButtons();
        }

        void SetLocation(Coordinate location, bool showToast)
        {
            coordinatePicker.Coordinate = location;
            if (showToast) Toast.MakeText(this, AppResources.set + " " + location, ToastLength.Short).Show();
            EnableDisableButtons();
        }

        void SaveUserPort()
        {
            string portName = FindViewById<EditText>(Resource.Id.EditUserPortNameTextField).Text;
            if (editPort == null)
            {
                // The created port is kept in editPort, so later saves update it instead of
                // creating another.
                editPort = Ports.GetInstance().CreateNewUserPort(portName, coordinatePicker.Coordinate, heightOffset, selectedReferencePort);
            }
            else
            {
                editPort.Name = portName;
                editPort.Coordinate = coordinatePicker.Coordinate;
                editPort.HeightOffset = heightOffset;
                editPort.ReferencePort = selectedReferencePort;
                // Existing ports are changed in place and then persisted through SaveUserPorts.
                Ports.GetInstance().SaveUserPorts();
            }

            saved = true;
        }

        public override void OnBackPressed()
        {
            // Unsaved changes, including a new port that was never saved, bring up a yes/cancel
            // dialog; Yes finishes the activity and Cancel stays on the screen.
            if (!saved)
            {
                builder = new AlertDialog.Builder(this, Resource.Style.BaseDialogTheme);
                builder.SetTitle(AppResources.userPorts);
                builder.SetMessage(AppResources.exitWithoutSaving);
                builder.SetPositiveButton(AppResources.yes, (sender1, e1) =>
                {
                    Finish();
                });
                builder.SetNegativeButton(AppResources.cancel, (sender1, e1) =>
                {
                });
                var ft = this.FragmentManager.BeginTransaction();
                var prev = this.FragmentManager.FindFragmentByTag("dialog");
                if (prev != null)
                {
                    ft.Remove(prev);
                }
                ft.AddToBackStack(null);
                TidesAlertDialogFragment newFragment = TidesAlertDialogFragment.NewInstance(null);
                if (!IsFinishing) { newFragment.Show(ft, "dialog"); }
            }
            else
            {
                Finish();
            }
        }

        public void GPSButtonCLick(object sender, EventArgs e)
        {
            if(MapUserInformation.currentGPSLocation != null)
            {
                // The Coordinate is built with longitude first and latitude second, both narrowed
                // to float; with no GPS location the tap does nothing.
                SetLocation(new Coordinate((float)MapUserInformation.currentGPSLocation.Longitude, (float)MapUserInformation.currentGPSLocation.Latitude), true);
            }
        }

        /// <summary>
        /// The port picked on the map (Result.Ok) is applied; leaving the map without a pick
        /// keeps the reference as it was.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // The pick is read from the static Ports.selectedPort rather than from the returned
            // intent, and the request code is not checked.
            if (resultCode == Result.Ok && Ports.selectedPort != null) SetReferencePort(Ports.selectedPort.GetSID(), true);
        }

        public void LockOrientation()
        {
            if (!(Resources.GetBoolean(Resource.Boolean.isTablet)))
            {
                RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            }
        }

        /// <summary>
        /// Returns null until one of the two dialogs has been built.
        /// </summary>
        public static AndroidX.AppCompat.App.AlertDialog.Builder ReturnStaticBuilder()
        {
            return builder;
        }

        public AndroidX.AppCompat.App.AlertDialog.Builder ReturnBuilder()
        {
            return ReturnStaticBuilder();
        }
    }
}
