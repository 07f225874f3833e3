using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Util;

using Android.Annotation;
using Android;

using System;
using Tides.Core.Resources;
using AndroidX.AppCompat.App;


namespace Tides.Droid
{
    [Activity(Label = "Tides", MainLauncher = false, Theme = "@style/Dalnebex", ScreenOrientation = ScreenOrientation.Portrait)] 
	public class ColdAcceptance : AppCompatActivity
	{

		readonly string[] PermissionsLocation =
		{
			Manifest.Permission.AccessCoarseLocation,
			Manifest.Permission.AccessFineLocation
		};

		readonly string[] PermissionsExternalStorage =
		{
			Manifest.Permission.ReadExternalStorage,
			Manifest.Permission.WriteExternalStorage
		};

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.ColdStart);
			PopulateColdStart ();

            Button btnAccept = FindViewById<Button>(Resource.Id.btnAccept);

            btnAccept.Text = AppResources.acceptButton;

            btnAccept.Click += BtnClick;
		}

		private void BtnClick (object sender, EventArgs e)
		{
			// prefs is a static field of DalnebexStartUpActivity, so that activity must have set
			// it before this button can be pressed.
			ISharedPreferencesEditor editor = DalnebexStartUpActivity.prefs.Edit ();

			try
			{
				editor.PutBoolean ("UserAcceptance", true);
				// Apply writes in the background, so the next screen starts without waiting for
				// the disk.
				editor.Apply ();
			}
			catch
			{
			}

			StartActivity (new Intent (Application.Context, typeof (TidesTabActivity)));

			Finish ();
		}

		private void PopulateColdStart()
		{
				TextView title = FindViewById<TextView>(Resource.Id.coldtitle);
				TextView menu = FindViewById<TextView>(Resource.Id.coldmenu);
				TextView menulist = FindViewById<TextView>(Resource.Id.coldmenulist);
				TextView warning = FindViewById<TextView>(Resource.Id.coldwarning);
				TextView disclaimer = FindViewById<TextView>(Resource.Id.colddisclaimer);
				TextView acknowledgement = FindViewById<TextView>(Resource.Id.coldacknowledgement);
				TextView copyright = FindViewById<TextView>(Resource.Id.coldcopyright);
				TextView webaddress = FindViewById<TextView>(Resource.Id.coldwebaddress);
				TextView androidText = FindViewById<TextView>(Resource.Id.coldandroid);

				Locale current = Locale.Default;
				// The whole locale string is compared, so fr_FR matches but fr_BE does not. On
				// non-tablet devices these three locales get text size 10 for the menu list, the
				// disclaimer and the acknowledgement.
				if ((current.ToString() == "fr_FR" || current.ToString() == "de_DE" || current.ToString() == "nl_NL") && (!this.Resources.GetBoolean(Resource.Boolean.isTablet)))
				{
					menulist.TextSize = 10;
					disclaimer.TextSize = 10;
					acknowledgement.TextSize = 10;
				}

				title.Text = AppResources.coldtitle;
				menu.Text = AppResources.coldmenu;
				// The ten menu lines are joined with newlines into a single TextView.
				menulist.Text = AppResources.coldmenu1 + "\n" + AppResources.coldmenu2 + "\n" + AppResources.coldmenu3 + "\n" + AppResources.coldmenu4 + "\n" + AppResources.coldmenu5 + "\n" + AppResources.coldmenu6 + "\n" + AppResources.coldmenu7 + "\n" + AppResources.coldmenu8 + "\n" + AppResources.coldmenu9 + "\n" + AppResources.coldmenu10;
				warning.Text = AppResources.coldwarning;
				disclaimer.Text = AppResources.colddisclaimer;
				acknowledgement.Text = AppResources.coldacknowledgement;
				copyright.Text = AppResources.coldcopyright;
				webaddress.Text = AppResources.coldwebaddress;
				androidText.Text = AppResources.coldandroid;
		}
	}
}
