/*
 * Shows a downloaded tidal-stream atlas page for one hour, with pan and zoom, and lets the user
 * step the hour, jump to now, pick a date or switch atlas. OnCreate restores the shown time from
 * shared preferences and reads the current atlas from AtlasFileHandler. SetTimeRef then decodes
 * the page image for the hour's offset from the reference station, and only after that is
 * TideAtlas built from the image size. Touch events go to TideAtlas and trigger a repaint, and
 * PaintSurface draws the bitmap through TideAtlas's matrix. Each time change stores "AtlasTime",
 * then calls SetTimeRef and repaints, so currentDate, timeRef, currentAtlasImage, atlasFilename
 * and refPort stay in step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Navigation;
using AndroidX.AppCompat.App;
using SkiaSharp;
using SkiaSharp.Views.Android;
using Tides.Core;
using Tides.Core.Maps;
using Tides.Core.Ports;
using Tides.Core.Resources;
using Tides.Core.TidePrediction;
using Tides.Core.User;
using Tides.Droid.Adapters;
using Tides.Droid.CustomViews;

namespace Tides.Droid
{
	/// <summary>
	/// ReturnBuilder and ReturnDateTimeDelegate are the public members that expose the last dialog
	/// builder and the date-picked callback.
	/// </summary>
	[Android.App.Activity(Label = "Tides", MainLauncher = false, Theme = "@style/Dalnebex")]
	public class AtlasActivity : AppCompatActivity, IBuilderActivity, IDateSelectableActivity
	{
		public static IFileIO FileIO;
		/// <summary>
		/// Bundled asset that is decoded whenever no downloaded atlas page applies, or when a page
		/// file cannot be opened.
		/// </summary>
		static string sampleFileName = "AtlasSample.png";

		private DraggableListAdapter adapter;
		private DraggingListView atlasList;
		/// <summary>
		/// deleteMode and draggable are copied into each new adapter by SetUpLists and are flipped
		/// together by the popup's edit button.
		/// </summary>
		private bool deleteMode;
		private bool draggable;
		/// <summary>
		/// Timestamp form of currentDate from TimeUtils; the licence checks step it by 3600 for one
		/// hour.
		/// </summary>
		private long timeRef;
        /// <summary>
        /// The hour being shown, kept in UTC by every path here except the picked-date callback,
        /// and saved under "AtlasTime".
        /// </summary>
        private DateTime currentDate;
		private SKCanvasViewTouchable atlasView;
		/// <summary>
		/// Holds the pan/zoom state for the current image size; SetTimeRef replaces it when the
		/// image dimensions change.
		/// </summary>
		private TideAtlas tideAtlas;
		/// <summary>
		/// Static, so every instance shares the "Position" preferences file; each instance makes
		/// its own editor from it.
		/// </summary>
		private static ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("Position", FileCreationMode.Private);
		private ISharedPreferencesEditor editor = prefs.Edit();
		private ImageButton downloadButton;
		private TextView toolBarTitle;
		private TextView toolBarSubTitle;
		/// <summary>
		/// Every dialog path stores its builder here before showing a TidesAlertDialogFragment made
		/// with NewInstance(null); ReturnStaticBuilder hands back the latest one.
		/// </summary>
		public static AlertDialog.Builder builder;
		private static Action<DateTime> dateTimeDelegate;
		private PopupWindow atlasPopup;
		private Button editButton;
		/// <summary>
		/// Set in OnCreate to the display height minus two 70 dp margins; it sizes TideAtlas and
		/// the popup.
		/// </summary>
		private int screenHeight;
		private int screenWidth;
        private NoAnimationBottomNavigationView toolbarBottom;
        private string atlasFilename;
		private Port refPort;
        /// <summary>
        /// Decoded page bitmap; it is disposed before each replacement.
        /// </summary>
        private SKBitmap currentAtlasImage;
		/// <summary>
		/// Flow at the reference station for timeRef; SetTitle reads it only when refPort is set.
		/// </summary>
		private TideStream refPortstreamFlow;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Runs before SetContentView so phones are fixed to portrait before the layout
			// inflates.
			LockOrientation();
			SetContentView(Resource.Layout.activity_atlas);

			toolbarBottom = FindViewById<NoAnimationBottomNavigationView>(Resource.Id.btNavigation);

		   	// refPort is still null at this point, so SetTitle shows the sample title; SetTimeRef
		   	// sets the real title later.
		   	SetUpToolbars();

			DisplayMetrics displayMetrics = Resources.DisplayMetrics;

			// Converts 70 dp to pixels, rounding to nearest: at density 2.0, 70*2+0.5 = 140.5
			// truncates to 140, so screenHeight loses 280 px.
			int displayMargins = (int)(70 * displayMetrics.Density + 0.5);
			screenHeight = displayMetrics.HeightPixels - 2 * displayMargins;
			screenWidth = displayMetrics.WidthPixels;

			//Get time from preferences if applicable, else set current time
			try
			{
				// A stored zero counts as no saved time.
				if (prefs.Contains("AtlasTime") && prefs.GetLong("AtlasTime", 0) != 0)
				{
					long time = prefs.GetLong("AtlasTime", 0);
					currentDate = TimeUtils.returnDateTime(time);
				}
				else
				{
					DateTime s = DateTime.UtcNow;
					// Truncates to the whole minute, then stores it so the next open resumes from
					// this time.
					currentDate = new DateTime(s.Year, s.Month, s.Day, s.Hour, s.Minute, 0, DateTimeKind.Utc);
					editor.PutLong("AtlasTime", TimeUtils.ConvertDateTimeToTimestamp(currentDate));
					editor.Apply();
				}
			}
			catch
			{
				// If reading or converting the saved time throws, falls back to the current minute
				// without writing it back.
				DateTime s = DateTime.UtcNow;
				currentDate = new DateTime(s.Year, s.Month, s.Day, s.Hour, s.Minute, 0, DateTimeKind.Utc);
			}

			// Nothing earlier in OnCreate sets these fields, so this lookup runs on each create.
			if (refPort == null || atlasFilename == null)
			{
				List<string> currentAtlas = AtlasFileHandler.GetCurrentAtlas();
				// Element 0 is the file name or "sample", and element 1 the reference port ID; on
				// "sample" both fields stay null and SetTimeRef loads the bundled asset.
				if (currentAtlas[0] != "sample")
				{
					refPort = Ports.GetInstance().GetPortByID(currentAtlas[1]);
					atlasFilename = currentAtlas[0];
				}
			}

			// Must run before TideAtlas is built on the next line, which reads the decoded image's
			// size.
			SetTimeRef(currentDate, true);

			tideAtlas = new TideAtlas(screenWidth, screenHeight, currentAtlasImage.Width, currentAtlasImage.Height);

            atlasView = FindViewById<SKCanvasViewTouchable>(Resource.Id.atlasView);

            // Each paint passes the full surface rectangle to OnDraw.
            atlasView.PaintSurface += (sender, e) =>
			{
				var rect = new SKRect(0, 0, e.Info.Width, e.Info.Height);
				var canvas = e.Surface.Canvas;
				OnDraw(canvas, rect);
			};

            // Needs tideAtlas to exist, because its methods are what the view's touch events are
            // bound to.
            SetAtlasViewEvents();

            // These keys are written by OnSaveInstanceState, so a popup that was open before a
            // recreate is rebuilt in the same mode.
            var popupVisible = (savedInstanceState != null && savedInstanceState.GetBoolean("popupVisible"));
            var popupEditing = (savedInstanceState != null && savedInstanceState.GetBoolean("popupEditing"));

            if (popupVisible)
            {
                RestorePopup(popupEditing);
            }
        }

		protected override void OnSaveInstanceState(Bundle outState)
		{
			try
			{
                outState.PutBoolean("popupVisible", atlasPopup != null && atlasPopup.IsShowing);
                // Edit mode is read from the button's text: any text other than the "edit" label
                // means the list was in edit mode.
                outState.PutBoolean("popupEditing", editButton != null && editButton.Text != null && editButton.Text != AppResources.edit);
            }
			catch { }

			base.OnSaveInstanceState(outState);

			try
			{
				// Only on a configuration change is the atlas view invalidated; any exception here
				// is ignored.
				if (IsChangingConfigurations)
                    FindViewById(Resource.Id.atlasView).Invalidate();
			}
			catch { }
        }

        private void SetAtlasViewEvents()
		{
			// The TideAtlas handlers are added before the repaint handlers, so the matrix is
			// updated before each invalidate within one event.
			atlasView.OnTouchBegin += tideAtlas.MapTouchBegan;
			atlasView.OnTouchMove += tideAtlas.MapTouchMove;
			atlasView.OnTouchPinchDown += tideAtlas.MapPinchDown;
			atlasView.OnTouchPinchMove += tideAtlas.MapPinchMove;

			atlasView.OnTouchBegin += delegate (TouchEvent[] c) { RepaintAllCanvases(); };
			atlasView.OnTouchMove += delegate (TouchEvent[] c) { RepaintAllCanvases(); };
			atlasView.OnTouchPinchDown += delegate (TouchEventPinch[] c) { RepaintAllCanvases(); };
			atlasView.OnTouchPinchMove += delegate (TouchEventPinch[] c) { RepaintAllCanvases(); };
			atlasView.OnTouchStop += delegate (TouchEvent[] c) { RepaintAllCanvases(); };
		}

		private void OnDraw(SKCanvas canvas, SKRect bounds)
        {
			// The pan/zoom matrix is set before clearing, and the bitmap is then drawn in image
			// coordinates at its own pixel size.
			canvas.SetMatrix(tideAtlas.getMatrix());
			canvas.Clear();

            using (var paint = new SKPaint())
			{
				paint.IsAntialias = true;
				paint.StrokeWidth = 5;
				paint.StrokeCap = SKStrokeCap.Round;
                paint.Color = SKColors.Red;
				paint.Style = SKPaintStyle.Fill;

				var bitmapBounds = new SKRect(0, 0, currentAtlasImage.Width, currentAtlasImage.Height);
				canvas.DrawBitmap(currentAtlasImage, bitmapBounds, paint);
			}
		}

		private void RepaintAllCanvases()
		{
			// Invalidation only schedules a redraw; PaintSurface runs later and calls OnDraw.
			atlasView.Invalidate();
		}

		//Toolbars

		private void SetUpToolbars()
		{
			// Finds the title views and fills them from refPort and refPortstreamFlow.
			SetTitle();

			downloadButton = (ImageButton)FindViewById(Resource.Id.downloadButton);
			downloadButton.SetImageResource(Resource.Drawable.download);
            // This toolbar button opens the region menu; it is not the popup's edit button, which
            // shares the same id inside another layout.
            downloadButton.Click += DownloadButton_Click;

            toolbarBottom.Init(Resource.Menu.tableAtlasBottomToolbar, -1, false);

            toolbarBottom.ItemSelected += OnBottomNavigationItemSelected;
		}

		/// <summary>
		/// Dispatches on five item ids; any other id does nothing.
		/// </summary>
		void OnBottomNavigationItemSelected(object sender, NavigationBarView.ItemSelectedEventArgs e)
		{
            if (e.Item.ItemId == Resource.Id.previousHour)
            {
                // Both checks must pass: the hour before is allowed, and the year of timeRef minus
                // 3600 is licensed. At 00:30 on 1 January the year checked is the previous year.
                if (AppLicences.CanViewPreviousHour(timeRef) && AppLicences.HasYearLicence(TimeUtils.returnDateTime(timeRef - 3600).Year))
                {
                    // The date is stepped and saved first, and the image is then reloaded through
                    // SetTimeRef for the new hour.
                    currentDate = currentDate.AddHours(-1);

                    try
                    {
                        editor.PutLong("AtlasTime", TimeUtils.ConvertDateTimeToTimestamp(currentDate));
                        editor.Apply();
                    }
                    catch { }

                    timeRef = TimeUtils.ConvertDateTimeToTimestamp(currentDate);

                    SetTimeRef(currentDate, false);
                    RepaintAllCanvases();
                }
                else
                {
                    // Any earlier fragment tagged "dialog" is removed first, so only one such
                    // dialog is shown; nothing is shown while the activity is finishing.
                    builder = new AlertDialog.Builder(this, Resource.Style.builderIconic);
                    builder.SetTitle(AppResources.warningtitle);
                    builder.SetMessage(AppResources.dateLicenceWarning + "\n\n" + AppResources.purchaseAnnualMessage + "\n\n" + AppResources.dateLicenceWarningMessage);
                    builder.SetIcon(Resource.Drawable.warning);
                    builder.SetNeutralButton(AppResources.ok, delegate { });

                    var ft = FragmentManager.BeginTransaction();
                    var prev = FragmentManager.FindFragmentByTag("dialog");
                    if (prev != null)
                    {
                        ft.Remove(prev);
                    }
                    ft.AddToBackStack(null);

                    TidesAlertDialogFragment alertDialog = TidesAlertDialogFragment.NewInstance(null);
                    if (!IsFinishing)
                        alertDialog.Show(ft, "dialog");
                }
            }
            else if (e.Item.ItemId == Resource.Id.now)
            {
                DateTime s = DateTime.UtcNow;
                // "Now" snaps to the top of the hour with zero minutes, unlike OnCreate and the
                // "today" item, which keep the minutes.
                currentDate = new DateTime(s.Year, s.Month, s.Day, s.Hour, 0, 0, DateTimeKind.Utc);

                try
                {
                    editor.PutLong("AtlasTime", TimeUtils.ConvertDateTimeToTimestamp(currentDate));
                    editor.Apply();
                }
                catch { }

                timeRef = TimeUtils.ConvertDateTimeToTimestamp(currentDate);

                SetTimeRef(currentDate, false);
                RepaintAllCanvases();
            }
            else if (e.Item.ItemId == Resource.Id.calendar)
            {
                DateSelector();
            }
            else if (e.Item.ItemId == Resource.Id.menu)
            {
                // With no downloaded atlas there is nothing to list, so a warning is shown instead
                // of the popup.
                if (AtlasFileHandler.DownloadedAtlas.Count == 0)
                {
                    builder = new AlertDialog.Builder(this, Resource.Style.builderIconic);
                    builder.SetTitle(AppResources.warningtitle);
                    builder.SetMessage(AppResources.tideAtlasNonDownloaded + "\n\n" + AppResources.tideAtlasNonDownloadedMessage);
                    builder.SetIcon(Resource.Drawable.warning);
                    builder.SetNeutralButton(AppResources.ok, delegate { });

                    var ft = FragmentManager.BeginTransaction();
                    var prev = FragmentManager.FindFragmentByTag("dialog");
                    if (prev != null)
                    {
                        ft.Remove(prev);
                    }
                    ft.AddToBackStack(null);

                    TidesAlertDialogFragment alertDialog = TidesAlertDialogFragment.NewInstance(null);
                    if (!IsFinishing)
                        alertDialog.Show(ft, "dialog");
                }
                else
                {
                    LayoutInflater popUp = (LayoutInflater)GetSystemService(LayoutInflaterService);
                    View popUpView = popUp.Inflate(Resource.Layout.popup_chartsandstreams, null, false);

                    // The popup takes 1/1.2 of each screen dimension, so a 1080 px width gives 900
                    // px; the true argument makes it focusable.
                    atlasPopup = new PopupWindow(popUpView,
                                               (int)(screenWidth / 1.2), (int)(screenHeight / 1.2), true);

                    atlasPopup.SetBackgroundDrawable(new BitmapDrawable());

                    atlasList = (DraggingListView)popUpView.FindViewById(Resource.Id.chartsList);
                    // Reordering stays off until the edit button switches the list into edit mode.
                    atlasList._reorderingEnabled = false;

                    SetUpLists();

                    atlasList.Adapter = adapter;

                    atlasList.ItemClick += delegate (object sender1, AdapterView.ItemClickEventArgs e1)
                    {
                        // The cell is fetched by its item id, and its heading is used to look up
                        // the atlas by title.
                        UIStructures.ListCell listcell = adapter[(int)adapter.GetItemId(e1.Position)];
                        AtlasFileHandler.AtlasObject atlasObject = AtlasFileHandler.GetAtlasByTitle(listcell.heading);
                        this.atlasFilename = atlasObject.filename;
                        // Saving it as the current atlas lets the next OnCreate reopen it through
                        // GetCurrentAtlas.
                        AtlasFileHandler.WriteCurrentAtlas(atlasObject);
                        this.refPort = Ports.GetInstance().GetPortByID(atlasObject.refPortSID);

                        // Reloads the image for the new atlas at the same currentDate before the
                        // popup closes.
                        SetTimeRef(currentDate, false);
                        atlasPopup.Dismiss();
                        RepaintAllCanvases();
                    };

                    popUpView.FindViewById<TextView>(Resource.Id.listTitle).Text = AppResources.tideAtlasPopUpTitle;
                    Button done = (Button)popUpView.FindViewById(Resource.Id.doneButton);
                    done.Text = AppResources.done;
                    done.Click += delegate
                    {
                        atlasPopup.Dismiss();
                        RepaintAllCanvases();
                    };

                    editButton = (Button)popUpView.FindViewById(Resource.Id.downloadButton);
                    editButton.Text = AppResources.edit;
                    editButton.Click += delegate
                    {
                        // The button's text holds the mode. Edit mode hides Done, tints the
                        // button, enables reordering and deletion, and rebuilds the adapter with
                        // those flags.
                        if (editButton.Text == AppResources.edit)
                        {
                            popUpView.FindViewById(Resource.Id.doneButton).Visibility = ViewStates.Invisible;
                            // Arguments are red, green, blue and alpha, giving a light grey at 100
                            // of 255 opacity.
                            Android.Graphics.Color color = new Color(200, 200, 200, 100);
                            editButton.SetBackgroundColor(color);
                            editButton.Text = AppResources.done;
                            atlasList._reorderingEnabled = true;
                            draggable = true;
                            deleteMode = true;
                            SetUpLists();
                        }
                        else
                        {
                            popUpView.FindViewById(Resource.Id.doneButton).Visibility = ViewStates.Visible;
                            editButton.Text = AppResources.edit;
                            editButton.SetBackgroundColor(Color.Transparent);
                            atlasList._reorderingEnabled = false;
                            draggable = false;
                            deleteMode = false;
                            SetUpLists();
                        }
                    };
                    atlasPopup.ShowAtLocation(FindViewById(Resource.Id.atlasView), GravityFlags.Center, 0, 0);
                }
                // Repaints after either branch, whether the warning or the popup was shown.
                RepaintAllCanvases();
            }
            else if ( e.Item.ItemId == Resource.Id.nextHour ) {
                // Same as the previous-hour case but one hour ahead: timeRef plus 3600 sets the
                // year checked.
                if (AppLicences.CanViewNextHour(timeRef) && AppLicences.HasYearLicence(TimeUtils.returnDateTime(timeRef + 3600).Year))
                {
                    currentDate = currentDate.AddHours(1);

                    try
                    {
                        editor.PutLong("AtlasTime", TimeUtils.ConvertDateTimeToTimestamp(currentDate));
                        editor.Apply();
                    }
                    catch { }

                    timeRef = TimeUtils.ConvertDateTimeToTimestamp(currentDate);

                    SetTimeRef(currentDate, false);
                    RepaintAllCanvases();
                }
                else
                {
                    builder = new AlertDialog.Builder(this, Resource.Style.builderIconic);
                    builder.SetTitle(AppResources.warningtitle);
                    builder.SetMessage(AppResources.dateLicenceWarning + "\n\n" + AppResources.purchaseAnnualMessage + "\n\n" + AppResources.dateLicenceWarningMessage);
                    builder.SetIcon(Resource.Drawable.warning);
                    builder.SetNeutralButton(AppResources.ok, delegate { });

                    var ft = FragmentManager.BeginTransaction();
                    var prev = FragmentManager.FindFragmentByTag("dialog");
                    if (prev != null)
                    {
                        ft.Remove(prev);
                    }
                    ft.AddToBackStack(null);

                    TidesAlertDialogFragment alertDialog = TidesAlertDialogFragment.NewInstance(null);
                    if (!IsFinishing)
                        alertDialog.Show(ft, "dialog");
                }
            }
		}

		/// <summary>
		/// When refPort is null the title shows the sample; otherwise it is built from
		/// refPortstreamFlow's string and timestamp.
		/// </summary>
		private void SetTitle()
		{
			toolBarTitle = (TextView)FindViewById(Resource.Id.topBarText);
            ActivityUtils.ActivateBackButton(this);
			toolBarSubTitle = (TextView)FindViewById(Resource.Id.secondLineText);

			if (refPort == null)
			{
				toolBarTitle.Text = AppResources.sample;
				toolBarSubTitle.Text = "";
			}
			else
			{
				DateTimeOffset dateTime = DateTimeOffset.FromUnixTimeSeconds(refPortstreamFlow.timeRef);

                string dayMonth = refPortstreamFlow.ToString();
				int endPos = dayMonth.Length;
                bool am12 = Preferences.Time == Preferences.TIME.AMPM;
				// Takes the time from the end of the string: 7 characters in 12-hour mode (such as
				// "02:05pm") and 6 otherwise (such as " 14:05").
				var time = dayMonth.Substring(am12 ? endPos - 7 : endPos - 6, am12 ? 7 : 6);

				//Convert to local time
				if (Preferences.TimeZone == Preferences.TIMEZONE.LOCAL)
				{
					// Each part is trimmed and cut to two digits, so "02:05pm" gives 2 and 5, and
					// " 14:05" gives 14 and 5.
					var hhmm = time.Split(':').Select(s => s.Trim().Substring(0, 2)).Select(int.Parse).ToArray();

					//convert 12 hour clock to 24 hour clock
					if (time.EndsWith("am") || time.EndsWith("pm"))
						hhmm[0] = hhmm[0] % 12 + (time.EndsWith("pm") ? 12 : 0);

					var timeZone = TimeZoneInfo.Local;
					var originalDateTime = DateTime.SpecifyKind(new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, hhmm[0], hhmm[1], 0), DateTimeKind.Unspecified);
					// The date comes from the stream's timestamp and the hour and minute from the
					// parsed text; adding the local UTC offset in seconds (3600 for +1 h) shifts
					// the result to local time.
					long ts = TimeUtils.ConvertDateTimeToTimestamp(originalDateTime) + (long)timeZone.GetUtcOffset(originalDateTime).TotalSeconds;

                    toolBarTitle.Text = $"{TimeUtils.returnDateTime(ts).ToString("ddd dd MMM yyyy")}" + " at " + $"{TimeUtils.TimeStringFromTimestamp(ts, false)}";

                    // Sets TidalStreams.SpringNeapsFraction for the shown time; the subtitle below
                    // reads it.
                    TidalStreams.CalculateNeapSpringFraction(ts);
                }
				else
				{
                    toolBarTitle.Text = $"{dateTime.ToString("ddd dd MMM yyyy")}" + " at " + $"{time}";

                    TidalStreams.CalculateNeapSpringFraction(dateTime.ToUnixTimeSeconds());
                }

                // The fraction is shown as a rounded percentage, so 0.374 gives 37.
                toolBarSubTitle.Text = refPortstreamFlow.PortString(false) + " NP->SP " + Math.Round(TidalStreams.SpringNeapsFraction*100) + "%";
            }
		}

		/// <summary>
		/// Three-letter English month abbreviation for 1–12, and an empty string for any other
		/// value.
		/// </summary>
		private String MonthString(int month)
		{
            switch (month)
            {
                case 1: return "Jan";
                case 2: return "Feb";
                case 3: return "Mar";
                case 4: return "Apr";
                case 5: return "May";
                case 6: return "Jun";
                case 7: return "Jul";
                case 8: return "Aug";
                case 9: return "Sep";
                case 10: return "Oct";
                case 11: return "Nov";
                case 12: return "Dec";
                default: return "";
            }
        }

		/// <summary>
		/// Sets both time fields, loads the page image for the atlas and hour, refreshes the title,
		/// and rebuilds the pan/zoom state if the image size changed.
		/// </summary>
		private void SetTimeRef(DateTime time, bool start)
		{
			currentDate = time;
            timeRef = TimeUtils.ConvertDateTimeToTimestamp(time);

			// These stay 0 when there is no image yet, so the first load always counts as a size
			// change.
			int oldWidth = 0;
			int oldHeight = 0;
			AssetManager assets = this.Assets;

			if (currentAtlasImage is object)
			{
				oldWidth = currentAtlasImage.Width;
				oldHeight = currentAtlasImage.Height;
			}

			// Falls back to the sample, titled as at a first open, when no atlas is chosen or the
			// chosen one is no longer in the downloaded list.
			if (atlasFilename is null || !AtlasFileHandler.DownloadedAtlasStringList.Contains(atlasFilename))
			{
                Stream atlasImage = assets.Open(sampleFileName);
				currentAtlasImage?.Dispose();
				currentAtlasImage = SKBitmap.Decode(atlasImage);
				atlasImage.Close();
				// Both fields are cleared so SetTitle shows the sample and later loads keep using
				// the sample until an atlas is chosen.
				atlasFilename = null;
				refPort = null;
			}
			else
			{
                // An empty default point is used if no station matches the reference port's SID.
                TidalStreamPoint referencePort = new TidalStreamPoint();

                foreach (TidalStreamPoint tsp in TidalStreams.TidalStreamStations)
                {
                    if (tsp.sID == this.refPort.GetSID())
                    {
                        referencePort = tsp;
                        break;
                    }
                }

                refPortstreamFlow = TidalStreams.FlowForStream(referencePort, timeRef, false);
				int offSetHours = refPortstreamFlow.refOffsetHours;
                // Wraps the offset into -6..6 by moving it 13 hours: -7 becomes 6, 7 becomes -6
                // and 8 becomes -5.
                offSetHours = offSetHours < -6 ? offSetHours + 13 : offSetHours > 6 ? offSetHours - 13 : offSetHours;
                System.Console.WriteLine(offSetHours);
				Stream atlasImage;

				try
				{
					// If the page file cannot be opened, the sample asset is shown instead, but
					// atlasFilename and refPort are kept, so the title still names the port.
					atlasImage = File.OpenRead(FilePathForAtlas(offSetHours));
				}
				catch(Exception)
				{
					atlasImage = assets.Open(sampleFileName);
				}

				currentAtlasImage?.Dispose();
				currentAtlasImage = SKBitmap.Decode(atlasImage);
				atlasImage.Close();
			}

			SetTitle();

			// Rebuilds the pan/zoom state when either image dimension changes. It is
			// skipped on the start call, because OnCreate builds tideAtlas itself after this
			// returns. A new TideAtlas needs its touch handlers attached again.
			if ((currentAtlasImage.Width != oldWidth || currentAtlasImage.Height != oldHeight) && !start)
			{
				tideAtlas = new TideAtlas(screenWidth, screenHeight, currentAtlasImage.Width, currentAtlasImage.Height);
				SetAtlasViewEvents();
			}
		}

		/// <summary>
		/// Builds &lt;Personal&gt;/atlas_highRes/A/A&lt;suffix&gt;.png for atlas A, where the
		/// suffix is "-HW" for 0, "+3" for 3 and "-2" for -2.
		/// </summary>
		private string FilePathForAtlas(int offSetHours) {
            return System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "atlas_highRes/") + $"{this.atlasFilename}/{atlasFilename}{(offSetHours == 0 ? "-HW" : (offSetHours > 0 ? "+" + offSetHours.ToString() : offSetHours.ToString()))}.png";
        }
		/// <summary>
		/// Lists the years from AppLicences when any year licence is bought, and otherwise shows
		/// the licence warning.
		/// </summary>
		void DateSelector()
		{
			List<string> yearList = AppLicences.GetYearList();

			if (AppLicences.AnyYearLicensePurchased)
			{
				builder = new AlertDialog.Builder(this, Resource.Style.builderIconic);
				builder.SetTitle(AppResources.select + " " + AppResources.date);
				builder.SetIcon(Resource.Drawable.dateselect);
				builder.SetItems(yearList.ToArray(), delegate (object sender1, DialogClickEventArgs e1) {
					// "Today" keeps the current UTC minute and applies it at once; the toast shows
					// the device's local date.
					if (yearList[e1.Which] == AppResources.today)
					{
						DateTime s = DateTime.UtcNow;
						currentDate = new DateTime(s.Year, s.Month, s.Day, s.Hour, s.Minute, 0, DateTimeKind.Utc);

						try
						{
							editor.PutLong("AtlasTime", TimeUtils.ConvertDateTimeToTimestamp(currentDate));
							editor.Apply();
						}
						catch { }

						timeRef = TimeUtils.ConvertDateTimeToTimestamp(currentDate);

                        TidalStreams.CalculateNeapSpringFraction(timeRef);
						SetTimeRef(currentDate, false);
                        RepaintAllCanvases();
						Toast.MakeText(this, AppResources.dateSet + DateTime.Now.ToString("dddd, dd MMM yyyy"), ToastLength.Short).Show();
					}
					else
					{
						// Any other entry is parsed as a year and opens DatePicker limited to 1
						// January through 31 December of that year.
						int year = int.Parse(yearList[e1.Which]);

						// These static limits are set before NewInstance so the new picker uses
						// them.
						DatePicker.minDate = new DateTime(year, 1, 1, 0, 0, 0);
						DatePicker.maxDate = new DateTime(year, 12, 31, 0, 0, 0);
						var frag = DatePicker.NewInstance();
						frag.SetStyle(Android.App.DialogFragmentStyle.Normal, 5);

						try
						{
							frag.Show(FragmentManager, DatePicker.TAG);
						}
						catch { }
					}
				});

				// The year list is shown through the same single "dialog" fragment used by the
				// warnings.
				var ft = FragmentManager.BeginTransaction();
				var prev = FragmentManager.FindFragmentByTag("dialog");
				if (prev != null)
				{
					ft.Remove(prev);
				}
				ft.AddToBackStack(null);

				TidesAlertDialogFragment alertDialog = TidesAlertDialogFragment.NewInstance(null);
				if (!IsFinishing)
					alertDialog.Show(ft, "dialog");
			}
			else
			{
				builder = new AlertDialog.Builder(this, Resource.Style.builderIconic);
				builder.SetTitle(AppResources.warningtitle);
				builder.SetMessage(AppResources.dateLicenceWarning + "\n\n" + AppResources.purchaseAnnualMessage + "\n\n" + AppResources.dateLicenceWarningMessage);
				builder.SetIcon(Resource.Drawable.warning);
				builder.SetNeutralButton(AppResources.ok, delegate { });

				var ft = FragmentManager.BeginTransaction();
				var prev = FragmentManager.FindFragmentByTag("dialog");
				if (prev != null)
				{
					ft.Remove(prev);
				}
				ft.AddToBackStack(null);

				TidesAlertDialogFragment alertDialog = TidesAlertDialogFragment.NewInstance(null);
				if (!IsFinishing)
					alertDialog.Show(ft, "dialog");
			}
		}

		/// <summary>
		/// Offers two atlas regions. Each needs its own licence, and otherwise shows a warning
		/// dialog directly rather than through the fragment.
		/// </summary>
		private void DownloadButton_Click(object sender, EventArgs e)
		{
			string[] menu = { AppResources.ukandchannel, AppResources.francebiscaygascogne };
			string cancel = AppResources.cancelbold;

            builder = new AlertDialog.Builder(this, Resource.Style.builderIconic);
		    builder.SetTitle(AppResources.tideAtlas);
            builder.SetNeutralButton(cancel, delegate { });
			builder.SetItems(menu, delegate (object sender1, DialogClickEventArgs e1)
			{
				// The chosen label is compared with the entries; if both labels were equal, the
				// first branch would always be taken.
				if (menu[e1.Which] == menu[0])
				{
					if (!AppLicences.TidalStreamAtlasLicence)
					{
                        AlertDialog.Builder warningDialog = new AlertDialog.Builder(this, Resource.Style.builderIconic);
                        warningDialog.SetTitle(AppResources.warningtitle);
                        warningDialog.SetMessage(AppResources.purchaseTidalStreamAtlasMessage + "\n\n" + AppResources.dateLicenceWarningMessage);
                        warningDialog.SetIcon(Resource.Drawable.warning);
                        warningDialog.SetNeutralButton(AppResources.ok, delegate { });

                        warningDialog.Show();
                    }
					else
					{
						Intent downloadChart = new Intent(this, typeof(AtlasDownloadActivity));
						// The UKAtlas extra is true for the first region and false for the second,
						// and tells AtlasDownloadActivity which region to offer.
						downloadChart.PutExtra("UKAtlas", true);
						this.StartActivity(downloadChart);
					}
				}
				else if (menu[e1.Which] == menu[1])
				{
                    if (!AppLicences.CurrentsAtlasFranceLicence)
                    {
                        AlertDialog.Builder warningDialog = new AlertDialog.Builder(this, Resource.Style.builderIconic);
                        warningDialog.SetTitle(AppResources.warningtitle);
                        warningDialog.SetMessage(AppResources.purchaseCurrentsAtlasFranceMessage + "\n\n" + AppResources.dateLicenceWarningMessage);
                        warningDialog.SetIcon(Resource.Drawable.warning);
                        warningDialog.SetNeutralButton(AppResources.ok, delegate { });

                        warningDialog.Show();
                    }
					else
					{
						Intent downloadChart = new Intent(this, typeof(AtlasDownloadActivity));
						downloadChart.PutExtra("UKAtlas", false);
						this.StartActivity(downloadChart);
					}
				}
			});

			var ft = FragmentManager.BeginTransaction();
			var prev = FragmentManager.FindFragmentByTag("dialog");
			if (prev != null)
			{
				ft.Remove(prev);
			}
			ft.AddToBackStack(null);

			TidesAlertDialogFragment alertDialog = TidesAlertDialogFragment.NewInstance(null);
			if (!IsFinishing)
				alertDialog.Show(ft, "dialog");
        }

		/// <summary>
		/// Builds a new adapter over the downloaded atlas cells with the current delete and drag
		/// flags, so atlasList must already be set.
		/// </summary>
		private void SetUpLists()
		{
			
			adapter = new DraggableListAdapter(this, AtlasFileHandler.DownloadedAtlasCellList);
            adapter.deleteMode = deleteMode;
            adapter.listType = DraggableListAdapter.ListType.ATLAS;
            adapter.draggable = draggable;
			atlasList.Adapter = adapter;
		}

		/// <summary>
		/// Tablets keep free rotation; other devices are fixed to portrait.
		/// </summary>
		public void LockOrientation()
		{
			if (!Resources.GetBoolean(Resource.Boolean.isTablet))
				RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
		}

		protected override void OnResume()
		{
			base.OnResume();
		}

		/// <summary>
		/// Static, so it returns the builder most recently stored by any instance.
		/// </summary>
		public static AlertDialog.Builder ReturnStaticBuilder()
		{
			return builder;
		}

		public AlertDialog.Builder ReturnBuilder()
		{
			return ReturnStaticBuilder();
		}

		/// <summary>
		/// The picked date gets the device's current local hour and minute added: 5 March at
		/// midnight picked at 14:37 becomes 5 March 14:37. It is then saved and loaded like the
		/// other time changes.
		/// </summary>
		public Action<DateTime> ReturnDateTimeDelegate()
		{
			return delegate (DateTime time)
			{

                time = time.AddHours(DateTime.Now.Hour);
                time = time.AddMinutes(DateTime.Now.Minute);

                currentDate = time;

                try
                {
                    editor.PutLong("AtlasTime", TimeUtils.ConvertDateTimeToTimestamp(currentDate));
                    editor.Apply();
                }
                catch { }

                timeRef = TimeUtils.ConvertDateTimeToTimestamp(time);

                TidalStreams.CalculateNeapSpringFraction(timeRef);
                SetTimeRef(currentDate, false);
                RepaintAllCanvases();
                Toast.MakeText(this, AppResources.dateSet + time.ToString("dddd, dd MMM yyyy"), ToastLength.Short).Show();
            };
		}

        /// <summary>
        /// Rebuilds the atlas popup after a recreate, in the same layout and with the same handlers
        /// as the menu item. When popupInEditMode is set it starts in edit mode.
        /// </summary>
        public void RestorePopup(bool popupInEditMode)
        {
            LayoutInflater popUp = (LayoutInflater)GetSystemService(LayoutInflaterService);
            View popUpView = popUp.Inflate(Resource.Layout.popup_chartsandstreams, null, false);

            atlasPopup = new PopupWindow(popUpView,
                                       (int)(screenWidth / 1.2), (int)(screenHeight / 1.2), true);

            atlasPopup.SetBackgroundDrawable(new BitmapDrawable());

            atlasList = (DraggingListView)popUpView.FindViewById(Resource.Id.chartsList);
            atlasList._reorderingEnabled = false;

            SetUpLists();

            atlasList.Adapter = adapter;

            atlasList.ItemClick += delegate (object sender1, AdapterView.ItemClickEventArgs e1)
            {
                UIStructures.ListCell listcell = adapter[(int)adapter.GetItemId(e1.Position)];
                AtlasFileHandler.AtlasObject atlasObject = AtlasFileHandler.GetAtlasByTitle(listcell.heading);
                this.atlasFilename = atlasObject.filename;
                AtlasFileHandler.WriteCurrentAtlas(atlasObject);
                this.refPort = Ports.GetInstance().GetPortByID(atlasObject.refPortSID);

                SetTimeRef(currentDate, false);
                atlasPopup.Dismiss();
                RepaintAllCanvases();
            };

            popUpView.FindViewById<TextView>(Resource.Id.listTitle).Text = AppResources.tideAtlasPopUpTitle;
            Button done = (Button)popUpView.FindViewById(Resource.Id.doneButton);
            done.Text = AppResources.done;
            done.Click += delegate
            {
                atlasPopup.Dismiss();
                RepaintAllCanvases();
            };

            editButton = (Button)popUpView.FindViewById(Resource.Id.downloadButton);
            // Edit mode is applied before the click handler is attached, so the handler reads the
            // restored text on the first tap.
            if (popupInEditMode)
            {
                editButton.Text = AppResources.done;
                popUpView.FindViewById(Resource.Id.doneButton).Visibility = ViewStates.Invisible;
                Android.Graphics.Color color = new Color(200, 200, 200, 100);
                editButton.SetBackgroundColor(color);
                editButton.Text = AppResources.done;
                atlasList._reorderingEnabled = true;
                draggable = true;
                deleteMode = true;
                SetUpLists();
            }
            else
            {
                editButton.Text = AppResources.edit;
            }
            editButton.Click += delegate
            {
                if (editButton.Text == AppResources.edit)
                {
                    popUpView.FindViewById(Resource.Id.doneButton).Visibility = ViewStates.Invisible;
                    Android.Graphics.Color color = new Color(200, 200, 200, 100);
                    editButton.SetBackgroundColor(color);
                    editButton.Text = AppResources.done;
                    atlasList._reorderingEnabled = true;
                    draggable = true;
                    deleteMode = true;
                    SetUpLists();
                }
                else
                {
                    popUpView.FindViewById(Resource.Id.doneButton).Visibility = ViewStates.Visible;
                    editButton.Text = AppResources.edit;
                    editButton.SetBackgroundColor(Color.Transparent);
                    atlasList._reorderingEnabled = false;
                    draggable = false;
                    deleteMode = false;
                    SetUpLists();
                }
            };
            // Showing is posted to the atlas view's queue so it waits until the view is attached,
            // which it may not be yet during OnCreate.
            this.FindViewById(Resource.Id.atlasView).Post(() => atlasPopup.ShowAtLocation(FindViewById(Resource.Id.atlasView), GravityFlags.Center, 0, 0));
            RepaintAllCanvases();
        }

        /// <summary>
        /// Invalidates the atlas view, ignoring any exception, and then finishes the activity after
        /// the default back handling.
        /// </summary>
        public override void OnBackPressed()
		{
			base.OnBackPressed();
			try
			{
                this.FindViewById(Resource.Id.atlasView).Invalidate();
			}
			catch { }

			this.Finish();
		}
	}
}
