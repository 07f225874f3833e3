/*
 * Drives the notepad, user port, Tides, Currents and port editor screens on a device. Rows slices
 * a named list out of the printed screen, so each row check compares the exact text the screen
 * prints. Kept reads the JSON files the app writes into the data folder, and MailText reads the
 * last intent sent. Most tests finish by checking both screen and file, so a change must reach
 * both. Anything a test creates through the core must happen before Accept launches the device.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Tides.Core;
using Tides.Core.Maps;
using Tides.Core.Ports;
using Tides.Core.TidePrediction;
using Tides.Core.User;
using Xunit;
using Id = Tides.Droid.Resource.Id;

namespace Tides.Tests
{
    /// <summary>
    /// The notepad, user ports and their editor, the Tides and Currents tabs and the
    /// map; with the subheading trimming and the first free "Port N" seen through them. What a test starts
    /// with (user ports, favourites, recents, entries) is made through the core before the device boots.
    /// </summary>
    public class PortsScreenTests : DeviceTest
    {
        /// <summary>
        /// Every user port made here sits at the same coordinate with no height offset; only its
        /// name and reference differ, and the SID must name a known port.
        /// </summary>
        static UserPort NewPort(string name, string referenceSid) =>
            Ports.GetInstance().CreateNewUserPort(name, new Coordinate(-1.2f, 50.7f), 0, Ports.GetInstance().GetPortByID(referenceSid));

        /// <summary>The rows of a list on screen, as the screen prints them.</summary>
        string[] Rows(string list) => Device.Screen().Split('\n').SkipWhile(l => !l.StartsWith("  " + list + " ")).Skip(1)
            .TakeWhile(l => l.StartsWith("    [")).Select(l => l.Substring(l.IndexOf("] ") + 2)).ToArray();

        /// <summary>
        /// Reads a file the app keeps in the device's data folder, such as notepad.json, to check
        /// what was saved rather than what is shown.
        /// </summary>
        string Kept(string file) => File.ReadAllText(Path.Combine(Data, file));

        /// <summary>
        /// The body text of the last intent the app sent, which is the mail it composed.
        /// </summary>
        string MailText => Device.SentIntents.Last().GetStringExtra(Intent.ExtraText);

        [Fact]
        public void Notepad_EntriesFromTheTidesTabSelectMailAndDelete()
        {
            Accept();
            // Two searches put two ports into recents; tapping each recent row adds it to the
            // notepad, and the toasts give the order Dover, then Portsmouth.
            Run("tap searchButton", "row portsList 1", "tap searchButton", "row portsList 0", "row recentsList 0", "row recentsList 1");
            Assert.Equal(new[] { "Dover added to notepad", "Portsmouth added to notepad" }, Device.Toasts);
            Run("nav menu_tools", "row toolsList 1");
            var rows = Rows("list");
            Assert.Equal(2, rows.Length);
            // Each row shows the name, the next two high waters and the unselected background
            // #f7f7f7.
            Assert.Matches(@"^""Dover"" \| ""Next high waters: \w{3} \d\d \w{3} \d\d:\d\d, \w{3} \d\d \w{3} \d\d:\d\d"" \| \(background #f7f7f7\)$", rows[0]);
            Assert.StartsWith("\"Portsmouth\" | \"Next high waters: ", rows[1]);

            Run("row list 1");
            // Tapping a row selects it, shown by the #dcdcdc background.
            Assert.EndsWith("(background #dcdcdc)", Rows("list")[1]);
            Run("nav navigation_email", "dialog E-mail selected");
            Assert.Equal("message/rfc822", Device.SentIntents.Last().Type);
            Assert.StartsWith("Portsmouth\nNext high waters: ", MailText);
            Assert.DoesNotContain("Dover", MailText);
            // Tapping the row again clears the selection, so E-mail selected sends an empty body.
            Run("row list 1", "nav navigation_email", "dialog E-mail selected");
            Assert.Equal("", MailText);
            Run("nav navigation_email", "dialog E-mail all");
            Assert.Matches("^Dover\nNext high waters: .*\n\nPortsmouth\nNext high waters: ", MailText);

            Run("nav navigation_delete");
            Assert.Contains("dialog \"Delete the whole notepad?\"", Device.Screen());
            Run("dialog Cancel");
            Assert.Equal(2, Rows("list").Length);
            Run("nav navigation_delete", "dialog Delete");
            Assert.Empty(Rows("list"));
            // An empty notepad disables both actions; the pattern accepts an optional " *" after
            // each title.
            Assert.Matches(@"navigation_email ""E-mail""( \*)? \(disabled\) \| navigation_delete ""Delete""( \*)? \(disabled\)", Device.Screen());
            // The cleared notepad is saved as an empty JSON array.
            Assert.Equal("[]", Kept("notepad.json"));
        }

        [Fact]
        public void Notepad_EditModeReordersAndDeletesOne_SubheadingsTrimmed()
        {
            // Three-line text lets the screen show its cut to two lines: "a\nb\nc" must appear as
            // "a\nb".
            Notepad.AddNotepadItem("A", "a\nb\nc");
            Notepad.AddNotepadItem("B", "a\nb");
            Accept();
            Run("nav menu_tools", "row toolsList 1");
            Assert.Equal(new[] { "\"A\" | \"a\\nb\" | (background #f7f7f7)", "\"B\" | \"a\\nb\" | (background #f7f7f7)" }, Rows("list"));
            // The title image switches to edit mode, where dragging row 0 onto row 1 puts B first.
            Run("tap titleLayoutImage", "drag list 0 1");
            Assert.StartsWith("\"B\"", Rows("list")[0]);
            Run("tap list 0 deleteButton");
            Assert.Contains("dialog \"Delete this item?\"", Device.Screen());
            Run("dialog YES");
            Assert.StartsWith("\"A\"", Assert.Single(Rows("list")));
            // The deletion must reach the saved file, not only the list.
            Assert.DoesNotContain("\"B\"", Kept("notepad.json"));
        }

        [Fact]
        public void UserPorts_ListAddOpenAndEditMode()
        {
            NewPort("Alpha", "dover");
            NewPort("Beta", "brest");
            Accept();
            Run("nav menu_tools", "row toolsList 2");
            // Each user port row shows its name, its reference port's name and an arrow.
            Assert.Equal(new[] { "\"Alpha\" | \"Dover\" | <rightArrow>", "\"Beta\" | \"Brest\" | <rightArrow>" }, Rows("UserPortsList"));
            Run("nav action_add_user_port");
            Assert.Equal("EditUserPortActivity", Device.Top.GetType().Name);
            // Leaving the empty editor asks first; positive leaves, then row 1 opens Beta in the
            // editor.
            Run("back", "dialog positive", "row UserPortsList 1");
            Assert.Contains("EditUserPortNameTextField EditText \"Beta\"", Device.Screen());
            Run("back", "tap toolbarEditButton", "drag UserPortsList 0 1");
            Assert.StartsWith("\"Beta\"", Rows("UserPortsList")[0]);
            Run("tap UserPortsList 0 deleteButton", "dialog YES");
            Assert.StartsWith("\"Alpha\"", Assert.Single(Rows("UserPortsList")));
            // The deleted port is gone from the saved file too.
            Assert.DoesNotContain("Beta", Kept("user_ports.json"));
        }

        [Fact]
        public void EditUserPort_SelectHeightLocationThenSaveCreatesAndUpdates()
        {
            // Port 0 exists before boot, so the new port should be named Port 1, the first free
            // number.
            NewPort("Port 0", "dover");
            Preferences.Depth = Preferences.DEPTH.FEET;
            Preferences.SavePreferences();
            MapUserInformation.currentGPSLocation = null;
            Accept();
            // Searching port 8 first leaves a searched port behind, which cancelling the map below
            // must not pick up.
            Run("tap searchButton", "row portsList 8", "nav menu_tools", "row toolsList 2", "nav action_add_user_port");
            var screen = Device.Screen();
            Assert.Contains("EditUserPortNameTextField EditText \"Port 1\"", screen);
            // Save stays disabled while no reference port is chosen.
            Assert.Contains("saveButton Button \"Save\" (disabled)", screen);
            // Two steps up and one down leave a single step, shown as 0.1 ft.
            Run("tap AddHeightButton", "tap AddHeightButton", "tap SubtractHeightButton");
            Assert.Contains("EditUserPortHeightText TextView \"0.1 ft\"", Device.Screen());

            // Leaving the map without a pick keeps the reference as it was (none), not the port searched before.
            Run("tap SelectText", "back");
            Assert.Contains("SelectText TextView \"Select\"", Device.Screen());
            Run("tap SelectText", "row portsList 6");
            Assert.Equal("Selected Saint-Malo", Device.Toasts.Last());
            screen = Device.Screen();
            Assert.Contains("SelectText TextView \"Saint-Malo - 48.6406N 2.0281W\"", screen);
            Assert.Contains("latitudeField EditText \"48.6406\"", screen);
            Assert.Contains("longitudeField EditText \"-2.0281\"", screen);
            // Save needs both a reference and a name: it enables after the pick and disables again
            // when the name is typed empty.
            Assert.Contains("saveButton Button \"Save\"\n", screen);
            Run("type EditUserPortNameTextField");
            Assert.Contains("saveButton Button \"Save\" (disabled)", Device.Screen());

            // The GPS button writes the device position into the fields; only the latitude is
            // checked before the longitude is typed over.
            Run("type EditUserPortNameTextField Harbour", "tap GpsButton");
            Assert.Equal("Set 50.8000N 1.1000W", Device.Toasts.Last());
            Assert.Contains("latitudeField EditText \"50.8000\"", Device.Screen());
            Run("type longitudeField -1.25", "tap saveButton");
            Assert.Equal("Port saved", Device.Toasts.Last());
            // Renaming and saving again updates the same port instead of adding one, so the list
            // still holds two ports.
            Run("type EditUserPortNameTextField Harbour 2", "tap saveButton", "back");
            Assert.Equal(new[] { "\"Port 0\" | \"Dover\" | <rightArrow>", "\"Harbour 2\" | \"Saint-Malo\" | <rightArrow>" }, Rows("UserPortsList"));
            string kept = Kept("user_ports.json");
            // The file holds the GPS latitude, the typed longitude, the new name, the Saint-Malo
            // SID and 0.1, the same number the feet display showed.
            foreach (var field in new[] { "\"name\":\"Harbour 2\"", "\"referenceSID\":\"saintmalo\"", "\"lat\":50.8", "\"lon\":-1.25", "\"heightOffset\":0.1" })
                Assert.Contains(field, kept);
        }

        /// <summary>
        /// Matches the favourite action when disabled; the optional " *" lets one pattern fit
        /// either way the screen prints the title.
        /// </summary>
        const string FavouriteDisabled = @"action_favourite ""Favourite""( \*)? \(disabled\)";

        [Fact]
        public void EditUserPort_FavouriteUntilFullAndBackAsksWhenUnsaved()
        {
            // Makes MAX_FAVOURITES + 1 ports and favourites the first MAX_FAVOURITES - 1, so port
            // index MAX_FAVOURITES - 1 fills the last place and the port after it meets a full
            // list.
            for (int i = 0; i <= Config.MAX_FAVOURITES; i++)
            {
                var port = NewPort("P" + i, "dover");
                if (i < Config.MAX_FAVOURITES - 1) FavouritePorts.AddFavourite(port, true);
            }
            Accept();
            int last = Config.MAX_FAVOURITES - 1;
            Run("nav menu_tools", "row toolsList 2", $"row UserPortsList {last}", "nav action_favourite");
            Assert.Equal($"P{last} added to favourites", Device.Toasts.Last());
            // Once the port is a favourite, its favourite action is disabled.
            Assert.Matches(FavouriteDisabled, Device.Screen());
            Assert.Contains(Ports.GetInstance().UserPorts[last].GetSID(), Kept("favourites.json"));

            Run("back", $"row UserPortsList {last + 1}", "nav action_favourite");
            Assert.Contains($"message \"The most favourites you can keep is {Config.MAX_FAVOURITES}\"", Device.Screen());
            Run("dialog neutral");
            // The refused port adds no toast, and its action stays enabled.
            Assert.Equal(new[] { $"P{last} added to favourites" }, Device.Toasts);
            Assert.DoesNotMatch(FavouriteDisabled, Device.Screen());
            // An unsaved height change makes back ask first; negative stays in the editor,
            // positive leaves without saving.
            Run("tap AddHeightButton", "back");
            Assert.Contains("message \"Leave without saving?\"", Device.Screen());
            Run("dialog negative");
            Assert.Equal("EditUserPortActivity", Device.Top.GetType().Name);
            Run("back", "dialog positive");
            Assert.Equal("UserPortsActivity", Device.Top.GetType().Name);
            Assert.DoesNotContain("\"heightOffset\":0.1", Kept("user_ports.json"));
        }

        [Fact]
        public void TidesTab_ListsUserPortsWithTheirReference_SearchedPortJoinsRecents()
        {
            var alpha = NewPort("Alpha", "dover");
            FavouritePorts.AddFavourite(alpha, true);
            Accept();
            // A favourite user port shows its reference and an arrow; recents start empty, and
            // opening the favourite adds it there without the arrow.
            Assert.Equal(new[] { "\"Alpha\" | \"Dover\" | <rightArrow>" }, Rows("favouritesList"));
            Assert.Empty(Rows("recentsList"));
            Run("row favouritesList 0");
            Assert.Equal(new[] { "\"Alpha\" | \"Dover\"" }, Rows("recentsList"));

            Run("tap searchButton");
            // The search list shows every standard port in order, each with its coordinate's
            // string.
            Assert.Equal(Ports.GetInstance().StandardPorts.Select(p => $"\"{p.Name}\" | \"{p.Coordinate}\""), Rows("portsList"));
            Run("row portsList 7");
            // The searched port goes to the top of recents; a standard port shows only its name, a
            // user port also its reference.
            Assert.Equal(new[] { "\"Cherbourg\"", "\"Alpha\" | \"Dover\"" }, Rows("recentsList"));
            // Recents are saved as SIDs, newest first.
            Assert.Equal("[\"cherbourg\",\"" + alpha.GetSID() + "\"]", Kept("recents.json"));
            var recents = Device.Top.FindViewById<ListView>(Id.recentsList);
            // Reads a recents row's text colour; only the user port row, row 1, is asserted dark
            // green.
            Color Colour(int row) => recents.GetChildAt(row).FindViewById<TextView>(Id.portTextView).TextColor;
            Assert.NotEqual(Color.DarkGreen, Colour(0));
            Assert.Equal(Color.DarkGreen, Colour(1));
        }

        [Fact]
        public void TidesTab_EditModeDeletesAndReordersBothLists()
        {
            var alpha = NewPort("Alpha", "dover");
            FavouritePorts.AddFavourite(alpha, true);
            FavouritePorts.AddFavourite(NewPort("Beta", "brest"), true);
            RecentPorts.AddRecent(Ports.GetInstance().GetPortByID("dover"));
            RecentPorts.AddRecent(Ports.GetInstance().GetPortByID("brest"));
            Accept();
            // Recents start Brest, Dover (newest first), so both drags swap their lists: Beta
            // leads the favourites and Dover the recents.
            Run("tap editButton", "drag favouritesList 0 1", "drag recentsList 0 1");
            Assert.StartsWith("\"Beta\"", Rows("favouritesList")[0]);
            Assert.Contains("\"Dover\"", Rows("recentsList")[0]);
            // A favourite asks before deleting, while a recent goes at once with its remove
            // button; tapping edit again leaves edit mode.
            Run("tap favouritesList 0 deleteButton", "dialog YES", "tap recentsList 1 removeButton", "tap editButton");
            Assert.Equal(new[] { "\"Alpha\" | \"Dover\" | <rightArrow>" }, Rows("favouritesList"));
            Assert.Equal(new[] { "\"Dover\"" }, Rows("recentsList"));
            Assert.Equal("[\"" + alpha.GetSID() + "\"]", Kept("favourites.json"));
            // Both files keep only the remaining SIDs.
            Assert.Equal("[\"dover\"]", Kept("recents.json"));
        }

        [Fact]
        public void CurrentsTab_EachStationWithItsFlowNow()
        {
            Accept();
            Run("nav menu_currents");
            // UtcNow is passed because the conversion takes wall-clock fields as UTC, as the
            // prediction tests show, so this is the real current time.
            long now = TimeUtils.ConvertDateTimeToTimestamp(DateTime.UtcNow);
            var rows = Rows("currentsList");
            // A heading row comes first, then one row per station in the station list's order.
            Assert.Equal("\"Currents now\"", rows[0]);
            Assert.Equal(TidalStreams.TidalStreamStations.Count, rows.Length - 1);
            foreach (var (station, row) in TidalStreams.TidalStreamStations.Zip(rows.Skip(1)))
            {
                var flow = TidalStreams.FlowForStream(station, now, false);
                var m = System.Text.RegularExpressions.Regex.Match(row, @"^""(.+)"" \| ""(\d+\.\d) kn (\d{3})°""$");
                Assert.True(m.Success, row);
                Assert.Equal(station.name, m.Groups[1].Value);
                // The screen shows the rate to one decimal and is read a moment later, so a
                // difference of up to 0.1 knot is allowed.
                Assert.InRange(float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture), flow.rate - 0.1f, flow.rate + 0.1f);
                // The direction is printed as three digits in degrees and must match exactly.
                Assert.Equal(flow.direction, int.Parse(m.Groups[3].Value));
            }
        }
    }
}
