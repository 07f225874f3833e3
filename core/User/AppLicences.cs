using System.Collections.Generic;
using System.Linq;
using Tides.Core.Helpers;
using Tides.Core.Resources;

namespace Tides.Core.User
{
    /// <summary>
    /// The app extensions and which of them the user owns (a row's downloaded flag). Held in
    /// memory only: ownership comes from the billing store (restore or purchase) through
    /// ChangeLicenceStatus, and starts empty again on another device (Personal folder).
    /// </summary>
    public static class AppLicences
    {
        public class AppLicenseObject
        {
            public string heading, subheading, price = "", action;
            public int image;
            public bool isHeader, downloaded;
        }

        static readonly int[] years = { 2018, 2019, 2020, 2021, 2022, 2023, 2024 };
        static string loadedFrom;
        static List<AppLicenseObject> extensions;

        /// <summary>
        /// Header rows, one row per product (action = product id, downloaded = owned, price from
        /// the store) and a "licenceDetails" row.
        /// </summary>
        public static List<AppLicenseObject> ExtensionsList { get { Load(); return extensions; } }

        static void Load()
        {
            if (!Storage.Stale(ref loadedFrom))
                return;
            extensions = new List<AppLicenseObject> { Header("Annual tide predictions") };
            extensions.AddRange(years.Select(year => Row("licence" + year, year + " tide predictions", "Other dates and atlas hours in " + year)));
            extensions.Add(Header("Tidal stream atlases"));
            extensions.Add(Row("licencetideatlas", "UK tidal stream atlas", "Download the UK and Channel atlases"));
            extensions.Add(Row("licencefranceatlas", "France currents atlas", "Download the French atlases"));
            extensions.Add(Header("Port regions"));
            extensions.Add(Row("licenseukho", "UK ports", "Secondary ports of the UK"));
            extensions.Add(Row("licencefrance", "France ports", "Secondary ports of France"));
            extensions.Add(Row("licencenetherlands", "Netherlands ports", "Secondary ports of the Netherlands"));
            extensions.Add(Row("licencebelgium", "Belgium ports", "Secondary ports of Belgium"));
            extensions.Add(Row("licencespain", "Spain ports", "Secondary ports of Spain"));
            extensions.Add(Row("licenceportugal", "Portugal ports", "Secondary ports of Portugal"));
            extensions.Add(Row("licenceindonesia", "Indonesia ports", "Secondary ports of Indonesia"));
            extensions.Add(Header("Information"));
            extensions.Add(Row("licenceDetails", "Licence details", "What each extension gives"));
        }

        static AppLicenseObject Header(string heading) => new AppLicenseObject { heading = heading, isHeader = true };

        static AppLicenseObject Row(string id, string heading, string subheading) => new AppLicenseObject { action = id, heading = heading, subheading = subheading };

        static List<AppLicenseObject> Rows(string id) => ExtensionsList.FindAll(row => row.action == id);

        public static void ClearLicences()
        {
            ExtensionsList.ForEach(row => row.downloaded = false);
        }

        public static void ChangeLicenceStatus(string id, bool isOwned)
        {
            Rows(id).ForEach(row => row.downloaded = isOwned);
        }

        public static bool CheckLicenceStatus(string id) => Rows(id).Exists(row => row.downloaded);

        public static void UpdateExtensionsListPrice(string id, string price, string currency)
        {
            Rows(id).ForEach(row => row.price = price);
        }

        public static bool HasYearLicence(int year) => CheckLicenceStatus("licence" + year);

        public static bool AnyYearLicensePurchased => years.Any(HasYearLicence);

        /// <summary>
        /// "Today", then each year whose licence ("licence" + year) is owned, in order.
        /// </summary>
        public static List<string> GetYearList()
        {
            var list = new List<string> { AppResources.today };
            list.AddRange(years.Where(HasYearLicence).Select(year => year.ToString()));
            return list;
        }

        /// <summary>
        /// Stepping the atlas an hour needs an annual licence (any year).
        /// </summary>
        public static bool CanViewPreviousHour(long timeRef) => AnyYearLicensePurchased;

        public static bool CanViewNextHour(long timeRef) => AnyYearLicensePurchased;

        public static bool TidalStreamAtlasLicence => CheckLicenceStatus("licencetideatlas");

        public static bool CurrentsAtlasFranceLicence => CheckLicenceStatus("licencefranceatlas");
    }
}
