/*
 * Runs the atlas screen on a fresh device with no downloaded atlas. Each test reads the app's
 * stored viewing time straight from its preferences through AtlasTime, so it checks what the app
 * saved rather than what the screen shows. The first test compares PNG bytes of the atlas view
 * before and after gestures. The second walks every licence-gated item and expects a warning while
 * the stored time stays put. The third grants a 2024 year licence, restores it through the store,
 * and only then reaches the date picker.
 */
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Device;
using Xunit;

namespace Tides.Tests
{
    /// <summary>
    /// The tide atlas without downloads: the sample chart, pan and pinch, Now, and the licence gates of the hours, the
    /// calendar and the downloads; behind the year gate, the date picker.
    /// </summary>
    public class AtlasScreenTests : DeviceTest
    {
        /// <summary>The atlas's last viewed time, as the app keeps it ("Position" preferences).</summary>
        static long AtlasTime => Application.Context.GetSharedPreferences("Position", FileCreationMode.Private).GetLong("AtlasTime", 0);

        /// <summary>
        /// Has the device write the atlas view to a PNG in the test's data folder and returns its
        /// bytes. Two shots are then compared byte for byte, so equal arrays mean the picture did
        /// not change.
        /// </summary>
        byte[] Shot(string name)
        {
            string file = Path.Combine(Data, name + ".png");
            Run("shot atlasView " + file);
            return File.ReadAllBytes(file);
        }

        [Fact]
        public void SampleChart_PansZoomsAndNowSnapsToTheHour()
        {
            Accept();
            // Last viewed on 10 Mar 2024 at 10:25 UTC.
            Application.Context.GetSharedPreferences("Position", FileCreationMode.Private).Edit().PutLong("AtlasTime", 1710066300).Apply();
            // Tools row 0 opens the atlas; with nothing downloaded it shows the sample chart
            // titled "Sample".
            Run("nav menu_tools", "row toolsList 0");
            Assert.Contains("topBarText TextView \"Sample\"", Device.Screen());

            var fitted = Shot("fitted");
            // A one-finger drag from (100,100) to (300,350) is a pan, so the next shot must differ
            // from the fitted one.
            Run("touch atlasView down 100 100", "touch atlasView move 300 350", "touch atlasView up 300 350");
            var panned = Shot("panned");
            // The two fingers move from 200 to 500 pixels apart on each axis, a pinch that zooms
            // in by 2.5, so the picture changes again.
            Run("touch atlasView down 300 300 500 500", "touch atlasView move 200 200 700 700", "touch atlasView up 200 200 700 700");
            Assert.NotEqual(fitted, panned);
            Assert.NotEqual(panned, Shot("zoomed"));

            Run("nav now");
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // Now must land on a whole hour: the stored seconds divide by 3600 and lie at most an
            // hour before the clock read just after, so the old 10:25 time is gone.
            Assert.Equal(0, AtlasTime % 3600);
            Assert.InRange(now - AtlasTime, 0, 3600);
        }

        [Fact]
        public void HoursCalendarMenuAndDownloads_WarnWithoutLicences()
        {
            Accept();
            Run("nav menu_tools", "row toolsList 0");
            // Kept so the loop can show that none of the refused items moved the stored time.
            long time = AtlasTime;
            foreach (var item in new[] { "previousHour", "nextHour", "calendar" })
            {
                // Each gated item must answer with the warning dialog, and "dialog neutral" closes
                // it before the next item is tried.
                Assert.Contains("dialog \"Warning\"", Run("nav " + item));
                Assert.Contains("This needs an annual licence.", Device.Screen());
                Run("dialog neutral");
            }
            Assert.Equal(time, AtlasTime);
            Run("nav menu");
            Assert.Contains("message \"No atlas downloaded.", Device.Screen());
            Run("dialog neutral", "tap downloadButton");
            var screen = Device.Screen();
            // The download button first asks for a region; each choice made without its atlas
            // licence leads to a purchase message instead of the download list.
            Assert.Contains("[0] \"UK and Channel\"", screen);
            Assert.Contains("[1] \"France, Biscay and Gascogne\"", screen);
            Run("dialog 0");
            Assert.Contains("message \"Buy the UK tidal stream atlas", Device.Screen());
            Run("dialog neutral", "tap downloadButton", "dialog 1");
            Assert.Contains("message \"Buy the France currents atlas", Device.Screen());
            // What "dialog neutral" prints shows the atlas screen is still on top, so no download
            // screen was opened.
            Assert.Equal("top: AtlasActivity", Run("dialog neutral").Trim());
        }

        [Fact]
        public void YearLicence_DatePickerBoundToThatYearSetsTheDate()
        {
            Accept();
            BillingStore.GrantForTest("licence2024");
            // The granted product reaches the app only after the restore on the App extensions row
            // (tools row 4); the atlas is then opened from tools row 0.
            Run("nav menu_tools", "row toolsList 4", "tap restoreMenuButton", "dialog 0", "back", "row toolsList 0");
            // Any year licence lets the hours step, but only within a licensed year: this one (after 2024) has none.
            Assert.Contains("dialog \"Warning\"", Run("nav nextHour"));
            Run("dialog neutral", "nav calendar");
            // With one year licence the calendar offers Today at [0] and 2024 at [1].
            Assert.Contains("[1] \"2024\"", Device.Screen());
            Run("dialog 2024");
            Assert.Contains("(from 2024-01-01 to 2024-12-31)", Device.Screen());

            Run("date 2024-03-10");
            Assert.Equal("Date set: Sunday, 10 Mar 2024", Device.Toasts.Last());
            long time = AtlasTime;
            // Read as UTC, the stored time falls on the chosen day; the time of day is not pinned
            // here.
            Assert.Equal(new DateTime(2024, 3, 10), DateTimeOffset.FromUnixTimeSeconds(time).UtcDateTime.Date);
            Run("nav nextHour");
            // Inside the licensed year the next hour is allowed and adds exactly 3600 seconds.
            Assert.Equal(time + 3600, AtlasTime);
        }
    }
}
