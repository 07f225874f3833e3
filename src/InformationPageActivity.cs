/*
 * Shows one static help page chosen by the integer "page" extra of the launching intent. OnCreate
 * reads the extra, inflates the information layout and caches the heading, subheading and image
 * views. It then calls setUpPage, which fills those views and the title text from the UIStructures
 * entry and AppResources strings that match the page. The views must be cached before setUpPage
 * runs, because it writes through those fields.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using AndroidX.AppCompat.App;
using Android.Views;
using Tides.Core.User;
using Tides.Core.Resources;

namespace Tides.Droid
{
	[Activity(Label = "Tides", MainLauncher = false, Theme = "@style/Dalnebex")]
	public class InformationPageActivity : AppCompatActivity
	{
		/// <summary>
		/// Sent as ints in the "page" extra by QuickGuide and AboutInformation.
		/// </summary>
		public enum informationPage
		{
			GLOSSARY_SPRINGS,
			GLOSSARY_NEAPS,
			GLOSSARY_AROUND_THE_WORLD,
			GLOSSARY_ACCURACY,
			TIDES_PANEL2,
			TIDES_PANEL3,
			DOWNLOAD_ISSUES
		}

		private TextView heading;
		private TextView subheading;
		private ImageView imageView;
		private informationPage page;

        protected override void OnCreate(Bundle savedInstanceState)
		{
            base.OnCreate(savedInstanceState);
            LockOrientation();
            // Without the extra, -1 is cast to a value that matches no case, so setUpPage takes
            // its default branch and the layout keeps its inflated text.
            page = (informationPage)Intent.GetIntExtra("page", -1);
			SetContentView(Resource.Layout.informationPageLayout);
			// The layout's activity indicator is hidden at once, since everything shown here is
			// static.
			FindViewById(Resource.Id.activityIndicator).Visibility = ViewStates.Gone;
			heading = (TextView)FindViewById(Resource.Id.headingText);
			subheading = (TextView)FindViewById(Resource.Id.subheadingText);
			imageView = (ImageView)FindViewById(Resource.Id.illustratorImage);
            ActivityUtils.ActivateBackButton(this);
			setUpPage();
		}

		/// <summary>
		/// Returns true when the page matched a case and its views were filled, and false
		/// otherwise. Each case sets the heading, subheading, image and title text together.
		/// </summary>
		private bool setUpPage()
		{
			switch (page)
			{
				case informationPage.GLOSSARY_SPRINGS:

					heading.Text = UIStructures.glossaryTidesSprings.heading;
					subheading.Text = UIStructures.glossaryTidesSprings.subheading;
					imageView.SetImageResource(UIStructures.glossaryTidesSprings.image);
					FindViewById<TextView>(Resource.Id.titleText).Text = AppResources.glossaryTidesSpringsHeading;

					return true;
				case informationPage.GLOSSARY_NEAPS:

					heading.Text = UIStructures.glossaryTidesNeaps.heading;
					subheading.Text = UIStructures.glossaryTidesNeaps.subheading;
					imageView.SetImageResource(UIStructures.glossaryTidesNeaps.image);
					FindViewById<TextView>(Resource.Id.titleText).Text = AppResources.glossaryTidesNeapsHeading;

					return true;
				case informationPage.GLOSSARY_AROUND_THE_WORLD:

					heading.Text = UIStructures.glossaryTidesAroundTheWorld.heading;
					subheading.Text = UIStructures.glossaryTidesAroundTheWorld.subheading;
					imageView.SetImageResource(UIStructures.glossaryTidesAroundTheWorld.image);
					FindViewById<TextView>(Resource.Id.titleText).Text = AppResources.glossaryTidesAroundWorldHeading;

					return true;
				case informationPage.GLOSSARY_ACCURACY:

					heading.Text = UIStructures.glossaryAccuracy.heading;
					subheading.Text = UIStructures.glossaryAccuracy.subheading;
					imageView.SetImageResource(UIStructures.glossaryAccuracy.image);
					FindViewById<TextView>(Resource.Id.titleText).Text = AppResources.glossaryAboutPredictionsHeading;

					return true;
				case informationPage.TIDES_PANEL2:

					heading.Text = UIStructures.tidesPanel2.heading;
					subheading.Text = UIStructures.tidesPanel2.subheading;
					imageView.SetImageResource(UIStructures.tidesPanel2.image);
					FindViewById<TextView>(Resource.Id.titleText).Text = AppResources.tidesPanelQuickGuidePanel2Heading;

					return true;
				case informationPage.TIDES_PANEL3:

					heading.Text = UIStructures.tidesPanel3.heading;
					subheading.Text =UIStructures.tidesPanel3.subheading;
					imageView.SetImageResource(UIStructures.tidesPanel3.image);
					FindViewById<TextView>(Resource.Id.titleText).Text = AppResources.tidesPanelQuickGuidePanel3Heading;

					return true;
				case informationPage.DOWNLOAD_ISSUES:

					// The download page has no heading or illustration, so both are removed from
					// the layout and the subheading carries the message.
					heading.Visibility = ViewStates.Gone;
					imageView.Visibility = ViewStates.Gone;
					subheading.Text = AppResources.lastDownloadSuccessful;
					FindViewById<TextView>(Resource.Id.titleText).Text = AppResources.aboutPageIssuesDownloadHeading;
					
					return true;
				default:
					return false;
			}
		}

        /// <summary>
        /// Holds phones in portrait. When the isTablet resource is true, the requested orientation
        /// is left unchanged.
        /// </summary>
        public void LockOrientation()
        {
            if (!Resources.GetBoolean(Resource.Boolean.isTablet))
            {
                RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            }
        }
	}
}
