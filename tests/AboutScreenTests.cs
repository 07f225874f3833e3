/*
 * Each test drives the app through the inherited Device, Run and Accept helpers by typing commands
 * such as "tap", "nav", "row" and "back". Each test checks the "top:" line that Run or Launch
 * returns, the indented screen dump from Device.Screen, and the intents gathered in
 * Device.SentIntents. Expected list rows come from the UIStructures tables and AppResources
 * strings, so the checks follow those tables rather than fixed text. The first test also boots a
 * second DeviceHost on the same Data folder to check what the first run saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Device;
using Tides.Core.Resources;
using Tides.Droid;
using Xunit;
using static Tides.Core.User.UIStructures;

namespace Tides.Tests
{
    /// <summary>
    /// The first start, the tabs and the About tab's screens, tapped through the device.
    /// </summary>
    public class AboutScreenTests : DeviceTest
    {
        /// <summary>Each cell's heading on its own row, in order, and no row more.</summary>
        internal static void AssertRows(string screen, List<ListCell> cells)
        {
            // Without this check an empty table would pass as long as no "[0] " row was shown.
            // With three cells, the loop needs "[0] \"h0\"", "[1] \"h1\"" and "[2] \"h2\"", and
            // the line after it rejects any "[3] " row.
            Assert.NotEmpty(cells);
            for (int i = 0; i < cells.Count; i++) Assert.Contains($"[{i}] \"{cells[i].heading}\"", screen);
            Assert.DoesNotContain($"[{cells.Count}] ", screen);
        }

        /// <summary>
        /// Finds the row index from the cell's action in aboutTabListItems. An action that is not
        /// in the table gives FindIndex's -1 and so the command "row aboutList -1".
        /// </summary>
        static string AboutRow(string action) => "row aboutList " + aboutTabListItems.FindIndex(c => c.action == action);

        [Fact]
        public void FirstStart_ShowsTheTerms_AcceptKeepsIt_NextStartOpensTides()
        {
            // A first start with no saved acceptance puts ColdAcceptance on top.
            Assert.Contains("top: ColdAcceptance", Device.Launch());
            string screen = Device.Screen();
            // The two-space indent and the trailing quote require each cold view to be listed with
            // shown text, not just to be named somewhere on the screen.
            foreach (var id in new[] { "title", "menu", "menulist", "warning", "disclaimer", "acknowledgement", "copyright", "webaddress", "android" })
                Assert.Contains($"  cold{id} TextView \"", screen);
            Assert.Contains("btnAccept Button \"" + AppResources.acceptButton + "\"", screen);

            Assert.Contains("top: TidesTabActivity", Run("tap btnAccept"));
            // Acceptance is written to the shared preferences file under the data folder; only the
            // key's presence is checked, not its value.
            Assert.Contains("\"UserAcceptance\"", File.ReadAllText(Path.Combine(Data, "shared_prefs", "Tides.xml")));

            // A fresh DeviceHost on the same folder stands for a restart, so skipping the terms
            // can only come from what the first run saved.
            var again = new DeviceHost(Data, typeof(TidesTabActivity).Assembly);
            Assert.Contains("top: TidesTabActivity", again.Launch());
            Assert.Empty(again.Errors);
        }

        [Fact]
        public void Tabs_BottomBarMovesBetweenAllFourTabs()
        {
            Accept();
            var tabs = new Dictionary<string, string> { ["tides"] = "Tides", ["currents"] = "Currents", ["tools"] = "Tools", ["about"] = "About" };
            // Every tab to every other tab once.
            foreach (var tab in "currents tides tools tides about currents tools currents about tools about tides".Split(' '))
            {
                // The trailing "\n" makes the activity name match whole, not as a prefix of a
                // longer name.
                Assert.Contains($"top: {tabs[tab]}TabActivity\n", Run("nav menu_" + tab));
                // Single fails if the bar's line is missing or shown twice. The items are split on
                // '|', and exactly one of them may carry the '*' checked mark.
                string bar = Device.Screen().Split('\n').Single(l => l.Contains("bottomNavigation"));
                Assert.Single(bar.Split('|'), item => item.Contains('*'));
                Assert.Contains($"menu_{tab} \"{tabs[tab]}\" *", bar);
            }
        }

        [Fact]
        public void AboutTab_OpensItsScreens_AndSharesAndLinksToOurApps()
        {
            Accept();
            Run("nav menu_about");
            AssertRows(Device.Screen(), aboutTabListItems);
            // Pairs each About row's action with the activity it must open; each is closed with
            // back before the next.
            var opens = new[] { ("new", "NewReleaseInfomation"), ("quickGuide", "QuickGuideMenu"), ("about", "AboutInformation"), ("copyright", "CopyrightInformation"), ("legal", "LegalInformation") };
            foreach (var (action, screen) in opens)
            {
                Assert.Contains("top: " + screen + "\n", Run(AboutRow(action)));
                Assert.Contains("top: AboutTabActivity", Run("back"));
            }
            Run(AboutRow("ourApps"));
            // SentIntents accumulates during a test, so Single also shows that nothing was sent
            // before this row; the share intent that follows becomes index 1.
            Assert.Equal(Intent.ActionView, Device.SentIntents.Single().Action);
            Assert.StartsWith("http://play.google.com/store/", Device.SentIntents[0].Data.ToString());

            Assert.Contains("intent: {act=" + Intent.ActionChooser, Run(AboutRow("share")));
            // Newlines are flattened so that one pattern spans the intent's printed lines, and the
            // doubled braces are literal braces. The pattern needs a chooser wrapping a text/plain
            // send whose text holds the testing link.
            Assert.Matches($"^{{act={Intent.ActionChooser} {Intent.ExtraIntent}={{act={Intent.ActionSend} type=text/plain {Intent.ExtraText}=.*https://play.google.com/apps/testing/com.example.tides.planner",
                Device.SentIntents[1].ToString().Replace("\n", " "));
        }

        [Fact]
        public void About_ContactSupportMailsVersionAndDevice_DownloadIssuesShowsOnlyTheStatus()
        {
            Accept();
            Run("nav menu_about", AboutRow("about"));
            AssertRows(Device.Screen(), aboutMenuListItems);

            Run("row listView " + aboutMenuListItems.FindIndex(c => c.action == "contactSupport"));
            var mail = Device.SentIntents.Single();
            XNamespace android = "http://schemas.android.com/apk/res/android";
            // The manifest is read from the test's output folder, so the expected mail body
            // follows whatever version name and code it declares.
            var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml")).Root;
            Assert.Equal((Intent.ActionSend, "message/rfc822"), (mail.Action, mail.Type));
            Assert.Equal($"Application version name/code: {manifest.Attribute(android + "versionName").Value}/{manifest.Attribute(android + "versionCode").Value}\n" +
                $"Platform information: {DeviceHost.Model} Android {DeviceHost.OsVersion}\n\n", mail.GetStringExtra(Intent.ExtraText));
            // Only the prefix of the recipient in the email extra is checked.
            Assert.Contains(Intent.ExtraEmail + "=[support@", mail.ToString());

            Assert.Contains("top: InformationPageActivity", Run("row listView " + aboutMenuListItems.FindIndex(c => c.action == "downloadIssues")));
            string page = Device.Screen();
            Assert.Contains($"titleText TextView \"{AppResources.aboutPageIssuesDownloadHeading}\"", page);
            Assert.Contains($"subheadingText TextView \"{AppResources.lastDownloadSuccessful}\"", page);
            // Removing "subheadingText" first stops it from matching "headingText" inside it, so
            // this proves the heading view itself is gone from the page.
            Assert.DoesNotContain("headingText", page.Replace("subheadingText", ""));
            Assert.DoesNotContain("illustratorImage", page);
        }

        [Theory]
        [InlineData("copyright", "listView")]
        [InlineData("legal", "listView")]
        [InlineData("new", "routesInfoList")]
        public void CopyrightLegalAndNewRelease_ShowTheirLists(string action, string list)
        {
            Accept();
            Run("nav menu_about", AboutRow(action));
            string screen = Device.Screen();
            // Chooses the table for the row opened; "new" shows a different list id, as the
            // InlineData gives.
            AssertRows(screen, action == "copyright" ? copyrightInformationListItems : action == "legal" ? legalInformationListItems : newReleaseInformationListItems);
            Assert.Contains($"  {list} ListView", screen);
            // New release information hides its back button; the others show it.
            Assert.Equal(action != "new", screen.Contains("backBtn ImageButton") || screen.Contains("backButton"));
        }

        [Fact]
        public void QuickGuide_EachGuideOpensWithItsTitleAndRows()
        {
            Accept();
            Run("nav menu_about", AboutRow("quickGuide"));
            AssertRows(Device.Screen(), quickGuideMenuListItems);
            var guides = new[]
            {
                (AppResources.quickGuideFAQHeading, faqListItems), (AppResources.quickGuideGlossaryHeading, glossaryListItems),
                (AppResources.quickGuideFavouritesHeading, favouriteQuickGuideListItems), (AppResources.quickGuideTidesPanelHeading, tidesPanelQuickGuideListItems),
                (AppResources.quickGuideMapSearchHeading, mapSearchQuickGuideListItems), (AppResources.quickGuideAlphabeticalSearchHeading, alphabeticalSearchQuickGuideListItems),
                (AppResources.quickGuideNotepadHeading, notepadQuickGuideListItems), (AppResources.quickGuidePreferencesHeading, preferencesQuickGuideListItems)
            };
            // Row i of the quick guide menu is expected to open guides[i], so the array order must
            // follow quickGuideMenuListItems.
            for (int i = 0; i < guides.Length; i++)
            {
                Assert.Contains("top: QuickGuide\n", Run("row listView " + i));
                string screen = Device.Screen();
                Assert.Contains($"titleText TextView \"{guides[i].Item1}\"", screen);
                AssertRows(screen, guides[i].Item2);
                // Returning to the menu keeps "row listView i" pointing at the menu's rows on the
                // next pass.
                Run("back");
            }
        }

        [Fact]
        public void QuickGuide_GlossaryAndTidesPanelRowsOpenTheirPages()
        {
            Accept();
            Run("nav menu_about", AboutRow("quickGuide"));
            // Each tuple holds the guide's row in the menu (1 is Glossary and 3 is Tides panel, as
            // in the array above), the row within that guide, the expected cell and the page
            // title.
            var pages = new[]
            {
                (1, 0, glossaryTidesSprings, AppResources.glossaryTidesSpringsHeading), (1, 1, glossaryTidesNeaps, AppResources.glossaryTidesNeapsHeading),
                (1, 2, glossaryTidesAroundTheWorld, AppResources.glossaryTidesAroundWorldHeading), (1, 3, glossaryAccuracy, AppResources.glossaryAboutPredictionsHeading),
                (3, tidesPanelQuickGuideListItems.FindIndex(c => c.action == "tidesPanel2"), tidesPanel2, AppResources.tidesPanelQuickGuidePanel2Heading),
                (3, tidesPanelQuickGuideListItems.FindIndex(c => c.action == "tidesPanel3"), tidesPanel3, AppResources.tidesPanelQuickGuidePanel3Heading)
            };
            foreach (var (guide, row, cell, title) in pages)
            {
                Run("row listView " + guide);
                Assert.Contains("top: InformationPageActivity\n", Run("row listView " + row));
                string screen = Device.Screen();
                Assert.Contains($"titleText TextView \"{title}\"", screen);
                Assert.Contains($"headingText TextView \"{cell.heading}\"", screen);
                Assert.Contains($"subheadingText TextView \"{cell.subheading}\"", screen);
                // Two backs: from the page to the guide, then from the guide to the menu.
                Run("back", "back");
            }
        }

        [Fact]
        public void QuickGuideAndInformationPage_WithoutTheirExtra_KeepTheLayoutAsInflated()
        {
            Accept();
            // Started straight from the top activity with no extra; Run("screen") must equal the
            // dump exactly.
            Device.Top.StartActivity(new Intent(Device.Top, typeof(QuickGuide)));
            // No view carries text, and no view is removed, unlike the filled pages in the earlier
            // tests.
            Assert.Equal("QuickGuide\n  backBtn ImageButton\n  titleText TextView\n  listView ListView\n", Run("screen"));
            // Started from the new top, QuickGuide. headingText and illustratorImage stay here,
            // though the download-issues page drops them.
            Device.Top.StartActivity(new Intent(Device.Top, typeof(InformationPageActivity)));
            Assert.Equal("InformationPageActivity\n  backBtn ImageButton\n  titleText TextView\n  headingText TextView\n  illustratorImage ImageView\n  subheadingText TextView\n", Run("screen"));
        }
    }
}
