/*
 * Checks three core user stores without a device: preferences with their display strings, year and
 * atlas licences, and the notepad. For preferences and licences, moving to a fresh folder brings
 * back the defaults. For preferences, moving back to the first folder loads the saved values
 * again.
 */
using System.Collections.Generic;
using Tides.Core.Ports;
using Tides.Core.Resources;
using Tides.Core.User;
using Xunit;

namespace Tides.Tests
{
    public class CoreUserTests
    {
        [Fact]
        public void Preferences_StringsAndSaveLoad()
        {
            string home = CoreTestHome.Fresh();
            // The defaults are metres and zero draught.
            Assert.Equal("0.0 m", Preferences.GetDraughtString());
            Preferences.Depth = Preferences.DEPTH.FEET;
            Preferences.Draught = 3;
            Preferences.Speed = Preferences.SPEED.KMH;
            Preferences.TimeZone = Preferences.TIMEZONE.UTGMT;
            Assert.Equal("3.0 ft", Preferences.GetDraughtString());
            Assert.Equal("Feet", Preferences.GetDepthString());
            Assert.Equal("km/h", Preferences.GetSpeedString());
            Assert.Equal("UT/GMT", Preferences.GetTimeZoneString());
            // Depth values use the chosen unit with one decimal place.
            Assert.Equal("1.5 ft", Preferences.DepthValueString(1.5f));
            // The values are written to this folder here; the checks after Use(home) read them
            // back.
            Preferences.SavePreferences();

            CoreTestHome.Fresh();
            Assert.Equal(Preferences.DEPTH.METERS, Preferences.Depth);
            Assert.Equal(0, Preferences.Draught);

            CoreTestHome.Use(home);
            Assert.Equal(Preferences.DEPTH.FEET, Preferences.Depth);
            Assert.Equal(3, Preferences.Draught);
            Assert.Equal(Preferences.SPEED.KMH, Preferences.Speed);
            Assert.Equal(Preferences.TIMEZONE.UTGMT, Preferences.TimeZone);
        }

        [Fact]
        public void AppLicences_NothingOwnedUntilTheStoreSaysSo()
        {
            CoreTestHome.Fresh();
            // A fresh folder owns no licence, so both hour steps are refused and the year list
            // holds only Today.
            Assert.False(AppLicences.HasYearLicence(2024));
            Assert.False(AppLicences.AnyYearLicensePurchased);
            Assert.False(AppLicences.CanViewNextHour(0) || AppLicences.CanViewPreviousHour(0));
            Assert.False(AppLicences.TidalStreamAtlasLicence || AppLicences.CurrentsAtlasFranceLicence);
            Assert.Equal(new List<string> { AppResources.today }, AppLicences.GetYearList());
            Assert.Contains(AppLicences.ExtensionsList, row => row.action == "licenceDetails");

            // Marking a single year as owned opens the hour steps and adds that year after Today.
            AppLicences.ChangeLicenceStatus("licence2023", true);
            AppLicences.UpdateExtensionsListPrice("licence2023", "£3.99", "GBP");
            Assert.True(AppLicences.HasYearLicence(2023) && AppLicences.CanViewNextHour(0));
            Assert.Equal(new List<string> { AppResources.today, "2023" }, AppLicences.GetYearList());
            // The price lands on the extensions row whose action matches the product name.
            Assert.Equal("£3.99", AppLicences.ExtensionsList.Find(row => row.action == "licence2023").price);

            CoreTestHome.Fresh();
            // A fresh folder owns nothing again.
            Assert.False(AppLicences.AnyYearLicensePurchased);
        }

        [Fact]
        public void Notepad_SelectionAndEmailText()
        {
            CoreTestHome.Fresh();
            Notepad.AddNotepadItem("Dover", "HW 11:23");
            Notepad.AddNotepadItem("Brest", "HW 05:33");
            Notepad.AddNotepadItem("Cherbourg", "HW 08:33");
            // New entries start as NOT_SELECTED.
            Assert.All(Notepad.notepad, cell => Assert.Equal("NOT_SELECTED", cell.action));

            // ChangeSelection toggles: the first call selects row 1, and the second clears it, so
            // the selected text becomes empty.
            Notepad.ChangeSelection(1);
            Assert.Equal("SELECTED", Notepad.notepad[1].action);
            Assert.Equal("Brest\nHW 05:33", Notepad.GetEmailSelectedText());
            // Entries appear in the order added, each as name, newline, text, with a blank line
            // between entries.
            Assert.Equal("Dover\nHW 11:23\n\nBrest\nHW 05:33\n\nCherbourg\nHW 08:33", Notepad.GetEmailText());
            Notepad.ChangeSelection(1);
            Assert.Equal("", Notepad.GetEmailSelectedText());

            Notepad.DeleteEntireNotepad();
            Assert.Empty(Notepad.notepad);
        }
    }
}
