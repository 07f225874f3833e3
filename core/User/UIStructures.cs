/*
 * Holds the fixed rows that the app's lists and information pages show. Each row is a ListCell
 * with a heading, a subheading and, on rows that lead somewhere, an action key such as "ourApps"
 * or "glossarySprings"; rows that only give information leave the action null. All lists and
 * single cells are public static fields built once when the class is first used, so every reader
 * shares the same objects and a change to one is seen everywhere. Header rows come from Header,
 * which sets isHeader and leaves an empty subheading.
 */
using System.Collections.Generic;

namespace Tides.Core.User
{
    /// <summary>
    /// The rows of the app's lists and information pages. Core knows no drawable ids, so image
    /// and endingImage are 0.
    /// </summary>
    public static class UIStructures
    {
        /// <summary>
        /// All fields are public and can be changed; nothing here checks them, so a null heading or
        /// subheading is stored as given.
        /// </summary>
        public class ListCell
        {
            /// <summary>
            /// Neither constructor sets endingText, so it stays null on every row built in this
            /// class.
            /// </summary>
            public string heading, subheading, endingText, action;
            public int image, endingImage;
            public bool isHeader;

            /// <summary>
            /// Leaves every string null, both images 0 and isHeader false, for callers that fill
            /// the fields one by one.
            /// </summary>
            public ListCell()
            {
            }

            /// <summary>
            /// Ordinary rows pass only a heading and a subheading, which gives a null action and
            /// isHeader false; menu rows add an action key, and header rows also set isHeader to
            /// true.
            /// </summary>
            public ListCell(string heading, string subheading, string action = null, bool isHeader = false)
            {
                this.heading = heading;
                this.subheading = subheading;
                this.action = action;
                this.isHeader = isHeader;
            }
        }

        /// <summary>
        /// The subheading is an empty string rather than null: Header("This release") gives heading
        /// "This release", subheading "" and no action.
        /// </summary>
        static ListCell Header(string heading) => new ListCell(heading, "", null, true);

        /// <summary>
        /// The third argument of each row is its action key; the keys are plain strings, so nothing
        /// checks a misspelt one when the code is compiled.
        /// </summary>
        public static List<ListCell> aboutTabListItems = new List<ListCell>
        {
            new ListCell("Our apps", "More apps from the same makers", "ourApps"),
            new ListCell("Share", "Tell a friend about Tides", "share"),
            new ListCell("What's new", "Changes in this release", "new"),
            new ListCell("Quick guide", "How to use each screen", "quickGuide"),
            new ListCell("About", "Support and download help", "about"),
            new ListCell("Data copyright", "Where the data comes from", "copyright"),
            new ListCell("Legal", "Terms of use", "legal"),
        };

        /// <summary>
        /// Both rows carry action keys, like the rows of the about tab list.
        /// </summary>
        public static List<ListCell> aboutMenuListItems = new List<ListCell>
        {
            new ListCell("Contact support", "E-mail us with your app and device details", "contactSupport"),
            new ListCell("Download issues", "The status of the last atlas download", "downloadIssues"),
        };

        /// <summary>
        /// No action is passed, so these rows are text only.
        /// </summary>
        public static List<ListCell> copyrightInformationListItems = new List<ListCell>
        {
            new ListCell("Tide predictions", "Computed from published reference high waters. For guidance only."),
            new ListCell("Tidal stream atlases", "Charts remain the copyright of their publishers in the UK and France."),
            new ListCell("App", "Copyright the Tides app authors. All rights reserved."),
        };

        public static List<ListCell> legalInformationListItems = new List<ListCell>
        {
            new ListCell("Not for navigation", "Predictions can differ from real tides. Use official tables and charts."),
            new ListCell("No liability", "The app is provided as is, without warranty."),
            new ListCell("Privacy", "Your ports and notes stay on this device unless you e-mail them."),
        };

        /// <summary>
        /// The first row is built by Header, so this list puts a header above plain rows.
        /// </summary>
        public static List<ListCell> newReleaseInformationListItems = new List<ListCell>
        {
            Header("This release"),
            new ListCell("Tide atlas", "Hourly tidal stream charts for the UK and France."),
            new ListCell("Notepad", "Keep high water times and e-mail them."),
            new ListCell("User ports", "Add your own ports with a height offset."),
        };

        /// <summary>
        /// Every row here carries an action key that ends in "QuickGuide".
        /// </summary>
        public static List<ListCell> quickGuideMenuListItems = new List<ListCell>
        {
            new ListCell("FAQ", "Common questions", "faqQuickGuide"),
            new ListCell("Glossary", "Tide words explained", "glossaryQuickGuide"),
            new ListCell("Favourites", "Keeping your ports at hand", "favouritesQuickGuide"),
            new ListCell("Tides panel", "Reading the tide times", "tidesPanelQuickGuide"),
            new ListCell("Map search", "Finding a port on the map", "mapSearchQuickGuide"),
            new ListCell("Alphabetical search", "Finding a port by name", "alphabetSearchQuickGuide"),
            new ListCell("Notepad", "Saving and sending notes", "notepadQuickGuide"),
            new ListCell("Preferences", "Units and time settings", "preferencesQuickGuide"),
        };

        public static List<ListCell> faqListItems = new List<ListCell>
        {
            new ListCell("Why do my times differ from the tables?", "Predictions are approximate; weather changes the tide."),
            new ListCell("How do I get other dates?", "Buy an annual licence in App extensions."),
            new ListCell("Where are my atlases?", "Downloaded atlases are listed in the tide atlas menu."),
        };

        /// <summary>
        /// These four cells hold the full glossary text. Their headings match the rows of
        /// glossaryListItems, whose subheadings are empty and whose actions are keys such as
        /// "glossarySprings".
        /// </summary>
        public static ListCell glossaryTidesSprings = new ListCell("Springs", "The largest tides, a day or two after new and full moon.");
        public static ListCell glossaryTidesNeaps = new ListCell("Neaps", "The smallest tides, near the first and last quarter moon.");
        public static ListCell glossaryTidesAroundTheWorld = new ListCell("Tides around the world", "Most coasts have two high waters a day, some only one.");
        public static ListCell glossaryAccuracy = new ListCell("Accuracy", "Times are predictions; wind and pressure can move them.");

        public static List<ListCell> glossaryListItems = new List<ListCell>
        {
            new ListCell("Springs", "", "glossarySprings"),
            new ListCell("Neaps", "", "glossaryNeaps"),
            new ListCell("Tides around the world", "", "glossaryAroundTheWorld"),
            new ListCell("Accuracy", "", "glossaryAccuracy"),
        };

        public static List<ListCell> favouriteQuickGuideListItems = new List<ListCell>
        {
            new ListCell("Add a favourite", "Open a user port and tap the star."),
            new ListCell("Reorder or delete", "Tap edit on the Tides tab, then drag or delete."),
        };

        /// <summary>
        /// The action keys in tidesPanelQuickGuideListItems, "tidesPanel2" and "tidesPanel3", are
        /// exactly these field names, unlike the glossary keys, which differ from their field
        /// names.
        /// </summary>
        public static ListCell tidesPanel2 = new ListCell("Times", "Each port shows its next high waters.");
        public static ListCell tidesPanel3 = new ListCell("Notepad", "Tap a port to note its high waters.");

        public static List<ListCell> tidesPanelQuickGuideListItems = new List<ListCell>
        {
            new ListCell("Times", "", "tidesPanel2"),
            new ListCell("Notepad", "", "tidesPanel3"),
        };

        public static List<ListCell> mapSearchQuickGuideListItems = new List<ListCell>
        {
            new ListCell("Search", "Tap search on the Tides tab and pick a port."),
        };

        public static List<ListCell> alphabeticalSearchQuickGuideListItems = new List<ListCell>
        {
            new ListCell("By name", "Ports are listed by name; tap one to choose it."),
        };

        public static List<ListCell> notepadQuickGuideListItems = new List<ListCell>
        {
            new ListCell("Select", "Tap entries to select them."),
            new ListCell("E-mail", "Send the selected entries or all of them."),
        };

        public static List<ListCell> preferencesQuickGuideListItems = new List<ListCell>
        {
            new ListCell("Units", "Choose depth, distance and speed units."),
            new ListCell("Time", "Choose local or UT time, 24 hour or AM/PM."),
        };

        public static List<ListCell> appExtensionsDetailsListItems = new List<ListCell>
        {
            new ListCell("Annual licences", "Each year unlocks other dates and the atlas hour steps."),
            new ListCell("Tidal stream atlases", "Unlock the UK or French atlas downloads."),
            new ListCell("Port regions", "Add the secondary ports of a country."),
        };
    }
}
