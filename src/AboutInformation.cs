/*
 * Shows the About screen: a list of rows from aboutMenuListItems, where tapping a row with a known
 * action either opens an email draft to support prefilled with app and device details or opens the
 * download-issues information page. OnCreate sets the layout, toolbar title and back button and
 * hides the toolbar edit button. SetUpList then binds the rows and the click handler.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;

using Plugin.CurrentActivity;
using Plugin.DeviceInfo;

using Tides.Core.Resources;
using Tides.Core.User;
using static Tides.Core.User.UIStructures;

namespace Tides.Droid
{
    using AndroidX.AppCompat.App;
    using AndroidX.AppCompat.Widget;

    [Activity(Label = "Tides", Theme = "@style/Dalnebex", MainLauncher = false)]
    public class AboutInformation : AppCompatActivity
    {
        ListView listView;
        List<ListCell> listItems;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            LockOrientation();

            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.information_page_layout);

            FindViewById<TextView>(Resource.Id.toolbar_title).Text = AppResources.about;

            FindViewById(Resource.Id.toolbarEditButton).Visibility = ViewStates.Gone;

            ActivityUtils.ActivateBackButton(this);
            SetUpList();
        }

        void SetUpList()
        {
            listItems = aboutMenuListItems;
            listView = FindViewById<ListView>(Resource.Id.listView);
            listView.Adapter = new ListCellAdapter(this, listItems);
            listView.ItemClick += OnListItemClick;
        }

        void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // e.Position indexes listItems directly, so the adapter must show the rows in the same
            // order as this list.
            ListCell item = this.listItems[e.Position];

            if (item.action == "contactSupport")
            {
                // ActionSend combined with the message/rfc822 type set below asks the system for
                // mail apps. The draft carries the support recipient and a localised subject. Its
                // body has two lines, version name/code and then model, platform and OS version,
                // followed by a blank line left for the user's own text.
                Intent intent = new Intent(Android.Content.Intent.ActionSend);
                // Version name and code are both read from the package info of this app's own
                // package.
                string versionName = Android.App.Application.Context.ApplicationContext.PackageManager.GetPackageInfo(ApplicationContext.PackageName, 0).VersionName;
                string versionCode = Android.App.Application.Context.ApplicationContext.PackageManager.GetPackageInfo(ApplicationContext.PackageName, 0).VersionCode.ToString();
                string deviceModel = CrossDeviceInfo.Current.Model;
                string osVersion = CrossDeviceInfo.Current.Version;
                string os = CrossDeviceInfo.Current.Platform.ToString();
                string body = "Application version name/code: " + versionName + "/" + versionCode + "\n" +
                              "Platform information: " + deviceModel + " " + os + " " + osVersion + "\n\n";
                intent.PutExtra(Android.Content.Intent.ExtraEmail, new string[] { "support@vendor.example" });
                intent.PutExtra(Android.Content.Intent.ExtraSubject, AppResources.dalnebexTidesContactAndSupport);
                intent.PutExtra(Android.Content.Intent.ExtraText, body);
                intent.SetType("message/rfc822");
                StartActivity(intent);
            }
            else if (item.action == "downloadIssues")
            {
                // The page to open is passed as the int value of the informationPage enum under
                // the "page" extra; rows with any other action string do nothing when tapped.
                Intent intent = new Intent(this, typeof(InformationPageActivity));
                intent.PutExtra("page", (int)InformationPageActivity.informationPage.DOWNLOAD_ISSUES);
                StartActivity(intent);
            }
        }

        /// <summary>
        /// isTablet is a boolean resource; when it is false the activity is held in portrait,
        /// otherwise rotation is left to the system.
        /// </summary>
        public void LockOrientation()
        {
            if (!(Resources.GetBoolean(Resource.Boolean.isTablet)))
            {
                RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            }
        }
    }
}
