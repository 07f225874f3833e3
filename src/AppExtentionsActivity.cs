/*
 * Lists the app's purchasable extensions and handles pricing, buying and restoring them through
 * the in-app billing plugin. OnCreate initialises the platform helpers, locks orientation and
 * wires the restore button, then SetUpList binds the list to User.AppLicences.ExtensionsList and
 * starts an async price lookup. That lookup writes localised prices back into the list and
 * refreshes the adapter. A tap opens the details screen, shows an error dialog, or starts a
 * purchase. Each dialog path first stores its content in the static builder field, then shows a
 * TidesAlertDialogFragment under the tag "dialog", replacing any fragment already there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Views;
using System.Threading.Tasks;
using Plugin.CurrentActivity;
using Tides.Droid.Adapters;
using Tides.Core;
using Tides.Core.Resources;
using IBS = Plugin.InAppBilling;
using User = Tides.Core.User;

namespace Tides.Droid
{
    /// <summary>
    /// MainLauncher is false, so this screen has no launcher entry of its own and is opened by
    /// being started from elsewhere.
    /// </summary>
    [Activity(Label = "Tides", Theme = "@style/Dalnebex", MainLauncher = false)]
    public class AppExtentionsActivity : BaseActivity, IBuilderActivity
    {
        Android.Views.IMenu menu;
        /// <summary>
        /// Static, so every instance shares it. Each dialog path overwrites it just before showing
        /// its fragment, and ReturnStaticBuilder hands out whichever builder was stored last.
        /// </summary>
        static AndroidX.AppCompat.App.AlertDialog.Builder builder;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            LockOrientation();
            // Initialised before SetUpList, whose price lookup opens the billing connection while
            // this activity is current.
            CrossCurrentActivity.Current.Init(this, savedInstanceState);

            SetContentView(Resource.Layout.appExtensions);

            ActivityUtils.ActivateBackButton(this);

            FindViewById<Button>(Resource.Id.restoreMenuButton).Click += delegate {
                RestoreExtensions_Click();
            };
            SetUpList();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        void SetUpList(){
            extentionsList = FindViewById<ListView>(Resource.Id.sliderListView);
            // The adapter must be set before getExtensionPrices runs, because the price loop casts
            // extentionsList.Adapter to ExtensionListAdapter and refreshes it after each product.
            extentionsList.Adapter = new ExtensionListAdapter(this, User.AppLicences.ExtensionsList);
            // getExtensionPrices is async void, so it returns at its first pending await and the
            // click handler below is attached while prices are still loading.
            getExtensionPrices();
            this.extentionsList.ItemClick += OnListItemClick;
        }

        void OnListItemClick(object sender, ListView.ItemClickEventArgs e){
            // e.Position indexes the same ExtensionsList the adapter was built from, so the tapped
            // row and the licence entry line up.
            var listItem = User.AppLicences.ExtensionsList[e.Position];
            // "licenceDetails" opens the details screen. Any other non-null action is checked and
            // then bought, and an item whose action is null ignores the tap.
            if(listItem.action == "licenceDetails"){
                StartActivity(typeof(AppExtentionsDetailsActivity));
            }else if(listItem.action != null) {
                // When CheckLicenceStatus returns true for the action, the error dialog is shown
                // instead of starting a purchase.
                if (User.AppLicences.CheckLicenceStatus(listItem.action))
                {
                    builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this, Resource.Style.DarkDialogTheme);
                    builder.SetTitle(AppResources.appExtensionErrorTitle);
                    builder.SetMessage(AppResources.appExtensionErrorText);
                    builder.SetIcon(Resource.Drawable.icontt_2);
                    // The OK handler is empty, so the button only closes the dialog.
                    builder.SetNeutralButton(AppResources.ok, (sender1, e1) => {

                    });
                    Android.App.FragmentTransaction ft = FragmentManager.BeginTransaction();
                    // Any fragment already shown under the "dialog" tag is removed in the same
                    // transaction, so dialogs from this screen do not stack.
                    Android.App.Fragment prev = FragmentManager.FindFragmentByTag("dialog");
                    if (prev != null)
                    {
                        ft.Remove(prev);
                    }
                    ft.AddToBackStack(null);
                    TidesAlertDialogFragment newFragment = TidesAlertDialogFragment.NewInstance(null);
                    //Show the fragment.
                    if (!IsFinishing)
                    {
                        // Showing is skipped while the activity is finishing, so no dialog is
                        // attached to a screen being torn down.
                        newFragment.Show(ft, "dialog");
                    }
                }
                else {
                    //Buying is async and so no return or feedback can be recieved until the user
                    //Has re-entered the app. Hence we cannot place other info here (use an ID for the buying listener instead)
                    BuyProduct(listItem.action);
                }
            }
        }

        //ASYNC
        async Task RestoreExtentions() {
            // FindPurchases is awaited so that callers can redraw the list only after it has
            // completed.
            await FindPurchases();
        }

        async void RestoreExtensions_Click()
        {
            // The menu has one entry, so any item tap runs the restore.
            string[] menu = new string[]{ AppResources.restoreExtensionsMenuItem};
            builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this, Resource.Style.DarkDialogTheme);
            builder.SetTitle(AppResources.restoreExtensionsMenuItem);
            builder.SetNeutralButton(AppResources.cancel, (sender1, e1) => {

            });
            builder.SetItems(menu, async (sender1, e1) => {
                // With a single item, e1.Which can only be 0, so this check always passes.
                if (menu[e1.Which] == menu[0])
                {
                    await RestoreExtentions();
                }
                // This runs after the awaited restore, so the rows are redrawn only once it has
                // finished.
                ExtensionListAdapter ela = (ExtensionListAdapter)extentionsList.Adapter;
                ela.refreshView();
            });
            Android.App.FragmentTransaction ft = FragmentManager.BeginTransaction();
            Android.App.Fragment prev = FragmentManager.FindFragmentByTag("dialog");
            if (prev != null)
            {
                ft.Remove(prev);
            }
            ft.AddToBackStack(null);
            TidesAlertDialogFragment newFragment = TidesAlertDialogFragment.NewInstance(null);
            // Show the fragment
            if (!IsFinishing)
            {
                newFragment.Show(ft, "dialog");
            }
        }

        /// <summary>
        /// Connects to billing, fetches product info for the fixed ids and writes each localised
        /// price and currency code into the extensions list, refreshing the adapter after every
        /// product. A failed connection, or any exception outside the per-product loop, shows the
        /// generic error dialog. A failure for one product is swallowed so the rest still update.
        /// The finally block disconnects in every case, including after an error dialog.
        /// </summary>
        async void getExtensionPrices() {
            var productIds = new[]
            {
                "licence2018", "licence2019","licence2020","licence2021","licence2022","licence2023","licence2024","licencetideatlas","licenseukho","licencefrance","licencefranceatlas","licencenetherlands","licencebelgium","licencespain","licenceportugal","licenceindonesia"
            };
            try{
                try{  
                    var connected = await IBS.CrossInAppBilling.Current.ConnectAsync(true);

                    if (!connected)
                    {
                        builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this, Resource.Style.DarkDialogTheme);
                        builder.SetTitle(AppResources.genericErrorTitle);
                        builder.SetMessage(AppResources.genericErrorText);
                        builder.SetIcon(Resource.Drawable.icontt_2);
                        builder.SetNeutralButton(AppResources.ok, (sender1, e1) => {

                        });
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
                    }else{
                        // A null product list skips the update without showing any error.
                        var productInfo = await IBS.CrossInAppBilling.Current.GetProductInfoAsync(IBS.ItemType.InAppPurchase, productIds);
                        if(productInfo != null) {
                            foreach(var product in productInfo) {
                                try{
                                    // parsePrice throws on a price with fewer than two digits. The
                                    // catch below drops only that product.
                                    User.AppLicences.UpdateExtensionsListPrice(product.ProductId, parsePrice(product.LocalizedPrice), product.CurrencyCode);
                                    ExtensionListAdapter ela = (ExtensionListAdapter)extentionsList.Adapter;
                                    ela.refreshView();
                                }catch{
                                    //Didn't work for some reason
                                }
                                      
                            }
                        }
                    }
                }catch (Exception ex)
                {
                    builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this, Resource.Style.DarkDialogTheme);
                    builder.SetTitle(AppResources.genericErrorTitle);
                    builder.SetMessage(AppResources.genericErrorText);
                    builder.SetIcon(Resource.Drawable.icontt_2);
                    builder.SetNeutralButton(AppResources.ok, (sender1, e1) => {

                    });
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

            } finally {
                await IBS.CrossInAppBilling.Current.DisconnectAsync();
            }

         }

        /// <summary>
        /// Keeps only the digits of the localised price and treats the last two as the fractional
        /// part. For example, "£4.99" gives "499" and returns "£4.99", while "1,234.50" gives
        /// "123450" and returns "£1234.50". The result always starts with "£". With fewer than two
        /// digits, Substring throws ArgumentOutOfRangeException.
        /// </summary>
        public static string parsePrice(string price) {
            var numeric = new string(price.Where(char.IsDigit).ToArray());
            var newPrice = "£" + numeric.Substring(0, numeric.Length-2) + "." + numeric.Substring(numeric.Length - 2);
            return newPrice;
        }

        public void LockOrientation()
        {
            // When the isPortrait resource is false for the current configuration, the screen is
            // forced to portrait. When it is true, the requested orientation is left unchanged.
            var isPortrait = Resources.GetBoolean(Resource.Boolean.isPortrait);
            if (!isPortrait)
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }
        }

        /// <summary>
        /// Returns the builder most recently stored by any instance of this activity. It is null
        /// until some dialog path has run.
        /// </summary>
        public static AndroidX.AppCompat.App.AlertDialog.Builder ReturnStaticBuilder(){
            return builder;
        }

        /// <summary>
        /// Gives callers that hold the IBuilderActivity interface a path to the same static
        /// builder.
        /// </summary>
        public AndroidX.AppCompat.App.AlertDialog.Builder ReturnBuilder()
        {
            return ReturnStaticBuilder();
        }
    }
}
