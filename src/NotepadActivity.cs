/*
 * Shows the notepad entries held in Core.Ports.Notepad as a list, where the user can select
 * entries, reorder or delete them, wipe the whole notepad or email it. OnCreate locks phones to
 * portrait, clears any leftover selections, wires the title and bottom toolbars and then builds
 * the list. Every change of state ends in SetUpList, which builds a fresh adapter from the notepad
 * and the activity's deleteMode and draggable flags and then refreshes which toolbar actions are
 * enabled. Each dialog is configured on a static builder that the IBuilderActivity methods at the
 * end hand out, and a TidesAlertDialogFragment is then shown under the tag "dialog".
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using Google.Android.Material.Navigation;
using Tides.Droid.Adapters;
using static Tides.Core.User.UIStructures;
using Android.Views;
using Tides.Core;
using Tides.Core.User;
using Tides.Core.Ports;
using Tides.Droid.CustomViews;

namespace Tides.Droid
{
    /// <summary>
    /// Listing screen size, orientation and layout changes stops Android from recreating the
    /// activity on rotation, so the list, deleteMode and draggable survive it and
    /// OnConfigurationChanged is called instead.
    /// </summary>
    [Activity(Label = "Tides", MainLauncher = false, Theme = "@style/Dalnebex", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenLayout)]
    public class NotepadActivity : AndroidX.AppCompat.App.AppCompatActivity, IBuilderActivity
    {
        /// <summary>
        /// Its _reorderingEnabled flag is switched together with draggable, so dragging is only
        /// possible while edit mode is on.
        /// </summary>
        private DraggingListView notepadList;
        private bool deleteMode;
        private bool draggable;
        /// <summary>
        /// Replaced, not updated, every time SetUpList runs.
        /// </summary>
        private DraggableListAdapter adapter;
        private NoAnimationBottomNavigationView toolbarBottom;
        /// <summary>
        /// Static, so it holds the builder from the latest toolbar action in any instance and is
        /// null until one has run.
        /// </summary>
        public static AndroidX.AppCompat.App.AlertDialog.Builder builder;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            LockOrientation();

            this.deleteMode = false;

            this.SetContentView(Resource.Layout.layout_activity_notepad);

            this.notepadList = (DraggingListView)this.FindViewById(Resource.Id.list);
            // Starts off because edit mode starts off; the edit button turns it on.
            notepadList._reorderingEnabled = false; 
            notepadList.ItemClick += NotepadList_ItemClick;

            this.SetUpToolbars();

            // Must run before SetUpList so the first adapter is built after any entries marked
            // "SELECTED" have gone through ChangeSelection.
            DeselectAll();

            this.SetUpList();

        }

        private void NotepadList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The tap only changes the notepad data; the whole list is rebuilt afterwards so the
            // new adapter shows it.
            Core.Ports.Notepad.ChangeSelection(e.Position);
            SetUpList();
        }

        private void DeselectAll()
        {
            // Passes each entry marked "SELECTED" to ChangeSelection, the same call an item tap
            // makes. For example, with entries 1 and 3 marked, it calls ChangeSelection(1) and
            // ChangeSelection(3).
            for (int i = 0; i < Core.Ports.Notepad.notepad.Count; i++)
            {
                if (Core.Ports.Notepad.notepad[i].action == "SELECTED") //If any are selected
                {
                    Core.Ports.Notepad.ChangeSelection(i);
                }
            }
        }

        private void SetUpToolbars()
        {
            TextView title = (TextView)FindViewById(Resource.Id.titleLayoutTxt);
            title.Text = Core.Resources.AppResources.notepad;
            ActivityUtils.ActivateBackButton(this);


            ImageButton editButton = (ImageButton)FindViewById(Resource.Id.titleLayoutImage);
            editButton.SetImageResource(Resource.Drawable.nav_ic_edit_black_24dp);
            // Toggles edit mode, which drives both the button's background and whether list rows
            // can be dragged.
            editButton.Click += (sender, e) =>
            {
                this.deleteMode = !this.deleteMode;
                if (this.deleteMode)
                {
                    // Arguments are red, green, blue and alpha, giving a translucent light grey
                    // (alpha 100 of 255) that marks edit mode as on.
                    Android.Graphics.Color color = new Android.Graphics.Color(200,200,200,100);
                    editButton.SetBackgroundColor(color);
                    notepadList._reorderingEnabled = true;
                    draggable = true;

                }
                else
                {
                    editButton.SetBackgroundColor(Android.Graphics.Color.Transparent);
                    notepadList._reorderingEnabled = false;
                    draggable = false;
                }
                // The adapter copies the flags only when created, so the list must be rebuilt for
                // the new mode to take effect.
                this.SetUpList();
            };

            this.toolbarBottom = this.FindViewById<NoAnimationBottomNavigationView>(Resource.Id.navigation);
            this.toolbarBottom.Init(Resource.Menu.notepad_toolbar, -1, false);
            this.toolbarBottom.ItemSelected += OnBottomNavigationItemSelected;
        }

        private void OnBottomNavigationItemSelected(object sender, NavigationBarView.ItemSelectedEventArgs e)
        {
            if (e.Item.ItemId == Resource.Id.navigation_delete)
            {
                // Nothing happens on an empty notepad, which repeats the guard
                // EnableDisableButtons sets up by disabling the item.
                if (Core.Ports.Notepad.notepad.Any())
                {
                    builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this, Resource.Style.AlertDialogCustom);
                    builder.SetTitle(Core.Resources.AppResources.deleteNotepad);
                    builder.SetPositiveButton(Core.Resources.AppResources.delete, (sender1, e1) =>
                    {
                        // Rebuilding right after also greys out both toolbar actions, since the
                        // notepad is now empty.
                        Core.Ports.Notepad.DeleteEntireNotepad();        
                        SetUpList();
                    });
                    builder.SetNegativeButton(Core.Resources.AppResources.cancel, (sender1, e1) =>
                    {

                    });

                    // Any fragment already shown as "dialog" is removed in the same transaction so
                    // two dialogs never stack, and the back stack entry lets Back dismiss it.
                    FragmentTransaction ft = this.FragmentManager.BeginTransaction();
                    Android.App.Fragment prev = this.FragmentManager.FindFragmentByTag("dialog");

                    if (prev != null)
                    {
                        ft.Remove(prev);
                    }
                    ft.AddToBackStack(null);
                    var dialogFragment = TidesAlertDialogFragment.NewInstance(null);
                    // Showing is skipped while the activity is finishing.
                    if (!this.IsFinishing)
                    {
                        dialogFragment.Show(ft, "dialog");
                    }
                    
                }
            }
            else  if (e.Item.ItemId == Resource.Id.navigation_email)
            {
                if (Core.Ports.Notepad.notepad.Any())
                {
                    //Email the notepad:
                    string[] menu = {
                        Core.Resources.AppResources.emailSelected,
                        Core.Resources.AppResources.emailAll
                        };

                    builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this, Resource.Style.AlertDialogCustom);
                    builder.SetTitle(Core.Resources.AppResources.emailNotepad);

                    // Item 0 sends only the selected entries' text and item 1 sends the whole
                    // notepad; both use the same subject.
                    builder.SetItems(menu, (sender1, e1) =>
                    {
                        if (menu[e1.Which] == menu[0])
                        {
                            Intent email = new Intent(Intent.ActionSend);
                            email.PutExtra(Intent.ExtraSubject, Core.Resources.AppResources.dalnebexTidesNotepad);
                            email.PutExtra(Intent.ExtraText, Core.Ports.Notepad.GetEmailSelectedText());
                            // The "message/rfc822" MIME type asks Android for apps that handle
                            // email rather than any app that accepts text.
                            email.SetType("message/rfc822");
                            StartActivity(email);
                        }
                        else if (menu[e1.Which] == menu[1])
                        {
                            Intent email = new Intent(Intent.ActionSend);
                            email.PutExtra(Intent.ExtraSubject, Core.Resources.AppResources.dalnebexTidesNotepad);
                            email.PutExtra(Intent.ExtraText, Core.Ports.Notepad.GetEmailText());
                            email.SetType("message/rfc822");
                            StartActivity(email);
                        }
                    });

                    FragmentTransaction ft = this.FragmentManager.BeginTransaction();
                    Android.App.Fragment prev = this.FragmentManager.FindFragmentByTag("dialog");

                    if (prev != null)
                    {
                        ft.Remove(prev);
                    }
                    ft.AddToBackStack(null);
                    var dialogFragment = TidesAlertDialogFragment.NewInstance(null);
                    if (!this.IsFinishing)
                    {
                        dialogFragment.Show(ft, "dialog");
                    }
                    
                }
            }

        }

      

        /// <summary>
        /// Only the changes listed in the Activity attribute reach this method, and nothing here
        /// has to be rebuilt for them.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

        }

        private void SetUpList()
        {
            // A new adapter is made on every call, so each change of selection, edit mode or
            // contents is shown by rebuilding from the current notepad.
            adapter = new DraggableListAdapter(this, Core.Ports.Notepad.notepad);
            adapter.deleteMode = deleteMode;
            adapter.listType = DraggableListAdapter.ListType.NOTEPAD;
            adapter.draggable = draggable;
            notepadList.Adapter = adapter;

            EnableDisableButtons();
        }

        private void EnableDisableButtons()
        {
            // An alpha of 100 out of 255 (about 39% opacity) greys out the icons when the notepad
            // is empty.
            int disabledIconAlpha = 100;
            if (Core.Ports.Notepad.notepad.Any())
            {
                toolbarBottom.Menu.FindItem(Resource.Id.navigation_delete).SetEnabled(true);
                // 255 restores full opacity after an earlier greyed-out state.
                toolbarBottom.Menu.FindItem(Resource.Id.navigation_delete).Icon.Alpha = 255;
                toolbarBottom.Menu.FindItem(Resource.Id.navigation_email).SetEnabled(true);
                toolbarBottom.Menu.FindItem(Resource.Id.navigation_email).Icon.Alpha = 255;
            }
            else
            {
                toolbarBottom.Menu.FindItem(Resource.Id.navigation_delete).SetEnabled(false);
                toolbarBottom.Menu.FindItem(Resource.Id.navigation_delete).Icon.Alpha = disabledIconAlpha;
                toolbarBottom.Menu.FindItem(Resource.Id.navigation_email).SetEnabled(false);
                toolbarBottom.Menu.FindItem(Resource.Id.navigation_email).Icon.Alpha = disabledIconAlpha;
            }
        }

        public void LockOrientation()
        {
            // isTablet is a boolean resource; when it is true the orientation is left free, so
            // tablets can rotate.
            if (!this.Resources.GetBoolean(Resource.Boolean.isTablet))
            {
                this.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            }
        }

        public static AndroidX.AppCompat.App.AlertDialog.Builder ReturnStaticBuilder()
        {
            return builder;
        }

        public AndroidX.AppCompat.App.AlertDialog.Builder ReturnBuilder()
        {
           // Instance form required by IBuilderActivity; it returns the static field, so every
           // instance hands out the same builder.
           return ReturnStaticBuilder();
        }

    }
}
