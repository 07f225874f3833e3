/*
 * Drives the Tools tab through the device host's text commands and checks what they leave behind:
 * the rendered screen, toasts, dialogs, the stored Preferences and the shared tide graph. Most
 * tests first reach a tool with OpenTool, then pick lines out of the screen text with Row and
 * Line. Row 3 of toolsList is Preferences and row 4 is App extensions. The last two theories call
 * parsePrice directly, with no device.
 */
using System;
using System.IO;
using System.Linq;
using Android.Device;
using Tides.Core.Resources;
using Tides.Core.User;
using Tides.Droid;
using Xunit;

namespace Tides.Tests
{
    /// <summary>
    /// The Tools tab, App extensions and Preferences, tapped through the device;
    /// and the price rule App extensions rests on.
    /// </summary>
    public class ToolsScreenTests : DeviceTest
    {
        /// <summary>
        /// Screen rows are labelled "[index]" by their position in ExtensionsList, so this turns a
        /// product id into that label. FindIndex gives -1 for an unknown id, and no row carries
        /// that label.
        /// </summary>
        static int Row(string productId) => AppLicences.ExtensionsList.FindIndex(r => r.action == productId);

        /// <summary>
        /// Single throws when no trimmed line or more than one starts with the prefix. That is why
        /// callers add a trailing space to a button id: "rb_m" alone would also match "rb_mph" and
        /// "rb_miles".
        /// </summary>
        static string Line(string screen, string start) => screen.Split('\n').Select(l => l.Trim()).Single(l => l.StartsWith(start));

        void OpenTool(int row)
        {
            Accept();
            Run("nav menu_tools", "row toolsList " + row);
        }

        [Fact]
        public void ToolsTab_OpensEachTool()
        {
            Accept();
            Run("nav menu_tools");
            // Each name's index is the toolsList row that opens it.
            var tools = new[] { "AtlasActivity", "NotepadActivity", "UserPortsActivity", "PreferencesActivity", "AppExtentionsActivity" };
            for (int i = 0; i < tools.Length; i++)
            {
                Assert.Contains($"top: {tools[i]}\n", Run("row toolsList " + i));
                // Going back after each tool means the next row tap starts again from the list.
                Assert.Contains("top: ToolsTabActivity\n", Run("back"));
            }
        }

        [Fact]
        public void AppExtensions_ListsStorePrices_AndDetailsOpens()
        {
            OpenTool(4);
            string screen = Device.Screen();
            Assert.Contains($"[{Row("licence2018")}] \"2018 tide predictions\" | \"Other dates and atlas hours in 2018\" | \"£3.99\"", screen);
            Assert.EndsWith("| \"£9.99\"", Line(screen, $"[{Row("licencetideatlas")}]"));
            // Every product row, except headers and the details entry, must end in a price of
            // pounds and two digits of pence.
            foreach (var product in AppLicences.ExtensionsList.Where(r => !r.isHeader && r.action != "licenceDetails"))
                Assert.Matches("\\| \"£\\d+\\.\\d\\d\"$", Line(screen, $"[{Row(product.action)}]"));

            Assert.Contains("top: AppExtentionsDetailsActivity\n", Run("row sliderListView " + Row("licenceDetails")));
            string details = Device.Screen();
            Assert.Contains($"infoSingle_title TextView \"{AppResources.details}\"", details);
            AboutScreenTests.AssertRows(details, UIStructures.appExtensionsDetailsListItems);
        }

        [Fact]
        public void AppExtensions_BuyingAnUnownedProduct_IsAnsweredUnpaid()
        {
            OpenTool(4);
            Assert.Contains("top: AppExtentionsActivity\n", Run("row sliderListView " + Row("licence2018")));
            // Exactly one toast may be shown, and it must be the store error.
            Assert.Equal($"{AppResources.googlePlayErrorTitle} - {AppResources.googlePlayErrorText}", Device.Toasts.Single());
            Assert.False(AppLicences.CheckLicenceStatus("licence2018"));
            Assert.EndsWith("\"£3.99\"", Line(Device.Screen(), $"[{Row("licence2018")}]"));
        }

        [Fact]
        public void AppExtensions_RestoreAsksThenTicksOwned_AndAnOwnedProductSaysSo()
        {
            OpenTool(4);
            // The grant comes before the restore, so only the restore can bring the tick onto the
            // screen.
            BillingStore.GrantForTest("licence2019");
            Assert.Contains($"dialog \"{AppResources.restoreExtensionsMenuItem}\"", Run("tap restoreMenuButton"));
            // Restore asks first, so nothing is ticked until dialog button 0 confirms it.
            Assert.DoesNotContain("<Tick>", Device.Screen());
            Run("dialog 0");
            string screen = Device.Screen();
            Assert.EndsWith("<Tick>", Line(screen, $"[{Row("licence2019")}]"));
            // Only the granted product is ticked.
            Assert.Single(screen.Split('\n'), l => l.Contains("<Tick>"));

            Assert.Contains($"dialog \"{AppResources.appExtensionErrorTitle}\"", Run("row sliderListView " + Row("licence2019")));
            Assert.Contains($"message \"{AppResources.appExtensionErrorText}\"", Device.Screen());
            // The neutral button closes the dialog and leaves the extensions list on top, with no
            // toast.
            Assert.Equal("top: AppExtentionsActivity\n", Run("dialog neutral"));
            Assert.Empty(Device.Toasts);
        }

        [Fact]
        public void Preferences_EachRadioButtonSetsItsUnitAndSummary()
        {
            OpenTool(3);
            var buttons = new[]
            {
                ("rb_ft", "depth", "Feet"), ("rb_m", "depth", "Metres"), ("rb_km", "distance", "Kilometres"), ("rb_miles", "distance", "Miles"),
                ("rb_NM", "distance", "Nautical miles"), ("rb_kmh", "speed", "km/h"), ("rb_mph", "speed", "mph"), ("rb_knot", "speed", "Knots"),
                ("rb_utgmt", "timezone", "UT/GMT"), ("rb_local", "timezone", "Local time"), ("rb_12h", "time", "12 hour (AM/PM)"),
                ("rb_24h", "time", "24 hour"), ("rb_heightOn", "max_depth", "On"), ("rb_heightOff", "max_depth", "Off")
            };
            // Each tap must check its own button and change only that unit's summary text.
            foreach (var (button, summary, text) in buttons)
            {
                Run("tap " + button);
                string screen = Device.Screen();
                Assert.EndsWith("[x]", Line(screen, button + " "));
                Assert.Equal($"string_{summary} TextView \"{text}\"", Line(screen, $"string_{summary} "));
            }
        }

        [Fact]
        public void Preferences_DraughtStepsAndConvertsWithTheDepthUnit()
        {
            OpenTool(3);
            Assert.EndsWith("(disabled)", Line(Device.Screen(), "heightMinusPrefsLayout"));
            // Draught starts at 0 with minus disabled. Five plus taps enable minus and reach 0.5
            // m, which is 0.1 m a step.
            Run(Enumerable.Repeat("tap heightPlusPrefsLayout", 5).ToArray());
            Assert.Equal("heightMinusPrefsLayout Button \"-\"", Line(Device.Screen(), "heightMinusPrefsLayout"));

            // The second tap on the already selected unit must not convert again. The expected
            // value is a single conversion, 0.5 m × 3.28084 = 1.64 ft, shown as "1.6 ft".
            Run("tap rb_ft", "tap rb_ft");
            Assert.Equal(0.5 * 3.28084, Preferences.Draught, 9);
            Assert.Contains("draughtPrefsLayout TextView \"1.6 ft\"", Device.Screen());
            Run("tap heightPlusPrefsLayout", "tap heightPlusPrefsLayout", "tap rb_m");
            // In feet each plus adds 0.1 ft, so 1.64 + 0.2 = 1.84 ft, and 1.84 × 0.3048 ≈ 0.561 m,
            // shown as "0.6 m".
            Assert.Equal((0.5 * 3.28084 + 0.2) * 0.3048, Preferences.Draught, 9);
            Assert.Contains("draughtPrefsLayout TextView \"0.6 m\"", Device.Screen());
            // 0.561 m: the sixth minus steps from 0.061 to 0, not below.
            Run(Enumerable.Repeat("tap heightMinusPrefsLayout", 6).ToArray());
            string screen = Device.Screen();
            Assert.Contains("string_draught TextView \"0.0 m\"", screen);
            Assert.EndsWith("(disabled)", Line(screen, "heightMinusPrefsLayout"));
            Assert.Equal(0, Preferences.Draught);
        }

        [Fact]
        public void Preferences_MaxDepthOnResetsTheGraphLevel()
        {
            OpenTool(3);
            // The graph is a shared instance, so the level set here is the one the preference taps
            // act on.
            var graph = Tides.Core.TideGraph.TideGraph.GetInstance();
            graph.setMaxDepthLevel(2.5f);
            Run("tap rb_heightOn");
            // Turning max depth on resets the level to 0, while turning it off leaves a level set
            // afterwards untouched.
            Assert.Equal(0, graph.MaxDepthLevel);
            graph.setMaxDepthLevel(2.5f);
            Run("tap rb_heightOff");
            Assert.Equal(2.5f, graph.MaxDepthLevel);
        }

        [Fact]
        public void Preferences_AreKeptAfterARestart()
        {
            OpenTool(3);
            // A single plus tap in feet leaves a draught of 0.1 ft, and "back" leaves the
            // preferences screen before the copy is made.
            Run("tap rb_ft", "tap rb_miles", "tap rb_kmh", "tap rb_utgmt", "tap rb_12h", "tap rb_heightOn", "tap heightPlusPrefsLayout", "back");

            // A restart: a new device on a copy of the data folder, so nothing the app holds in memory survives.
            string copy = Data + "-restart";
            // Each file keeps its path relative to Data, and its folders are created before the
            // copy.
            foreach (string file in Directory.GetFiles(Data, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(copy + file.Substring(Data.Length)));
                File.Copy(file, copy + file.Substring(Data.Length));
            }
            // The new host loads the same app assembly but reads only the copied folder.
            var again = new DeviceHost(copy, typeof(PreferencesActivity).Assembly);
            Assert.Contains("top: TidesTabActivity", again.Launch());
            again.Run("nav menu_tools");
            again.Run("row toolsList 3");
            string screen = again.Screen();
            foreach (string button in new[] { "rb_ft", "rb_miles", "rb_kmh", "rb_utgmt", "rb_12h", "rb_heightOn" })
                Assert.EndsWith("[x]", Line(screen, button + " "));
            Assert.Contains("draughtPrefsLayout TextView \"0.1 ft\"", screen);
            // The relaunch and navigation must record no errors.
            Assert.Empty(again.Errors);
        }

        [Theory]
        [InlineData("£3.99", "£3.99")]
        [InlineData("1.234,56 €", "£1234.56")]
        [InlineData("0,99 €", "£0.99")]
        public void ParsePrice_KeepsTheDigitsWithTheLastTwoAsPence(string price, string parsed)
        {
            Assert.Equal(parsed, AppExtentionsActivity.parsePrice(price));
        }

        [Theory]
        [InlineData("£5")]
        [InlineData("free")]
        public void ParsePrice_FewerThanTwoDigitsThrows(string price)
        {
            // "£5" has one digit and "free" has none, too few for two digits of pence.
            Assert.Throws<ArgumentOutOfRangeException>(() => AppExtentionsActivity.parsePrice(price));
        }
    }
}
