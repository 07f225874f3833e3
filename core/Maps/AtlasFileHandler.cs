using System.Collections.Generic;
using System.Linq;
using Tides.Core.Helpers;
using static Tides.Core.User.UIStructures;

namespace Tides.Core.Maps
{
    /// <summary>
    /// The UK and French atlas lists (Data/atlases.json), which of them are downloaded (in the
    /// user's order) and the atlas the tide atlas screen shows, kept in the Personal folder.
    /// </summary>
    public static class AtlasFileHandler
    {
        public class AtlasObject
        {
            public string title = "", subTitle = "", filename = "", refPortSID = "";
            public bool downloaded;
        }

        const string DownloadedFile = "downloaded_atlases.json", CurrentFile = "current_atlas.json";
        static string loadedFrom;
        static List<AtlasObject> uk, shom, downloaded;
        static List<ListCell> cells;
        static List<string> current;

        static void Load()
        {
            if (!Storage.Stale(ref loadedFrom))
                return;
            var lists = Storage.Data<Dictionary<string, List<AtlasObject>>>("atlases.json");
            uk = lists["UK"];
            shom = lists["SHOM"];
            downloaded = Storage.Load(DownloadedFile, new List<string>()).Select(name => uk.Concat(shom).FirstOrDefault(a => a.filename == name)).Where(a => a != null).ToList();
            downloaded.ForEach(a => a.downloaded = true);
            current = Storage.Load(CurrentFile, new List<string> { "sample", "" });
            cells = new List<ListCell>();
            RefreshCells();
        }

        static void Save()
        {
            Storage.Save(DownloadedFile, downloaded.Select(a => a.filename).ToList());
            RefreshCells();
        }

        /// <summary>
        /// Refreshes the cells in place, so adapters holding them see the change.
        /// </summary>
        static void RefreshCells()
        {
            cells.Clear();
            cells.AddRange(downloaded.Select(a => new ListCell(a.title, a.subTitle, a.filename)));
        }

        public static List<AtlasObject> AtlasListUK { get { Load(); return uk; } }

        public static List<AtlasObject> AtlasListSHOM { get { Load(); return shom; } }

        public static List<AtlasObject> DownloadedAtlas { get { Load(); return downloaded; } }

        public static List<string> DownloadedAtlasStringList => DownloadedAtlas.Select(a => a.filename).ToList();

        /// <summary>
        /// One cell per downloaded atlas: heading title, subheading subTitle, action filename.
        /// </summary>
        public static List<ListCell> DownloadedAtlasCellList { get { Load(); return cells; } }

        public static void ChangeDownloadStatusUK(int index)
        {
            ChangeDownloadStatus(AtlasListUK[index]);
        }

        public static void ChangeDownloadStatusSHOM(int index)
        {
            ChangeDownloadStatus(AtlasListSHOM[index]);
        }

        /// <summary>
        /// Flips the atlas's status; a newly downloaded atlas goes to the end of the list.
        /// </summary>
        static void ChangeDownloadStatus(AtlasObject atlas)
        {
            atlas.downloaded = !atlas.downloaded;
            if (atlas.downloaded)
                downloaded.Add(atlas);
            else
                downloaded.Remove(atlas);
            Save();
        }

        public static bool IsUK(AtlasObject atlas) => AtlasListUK.Contains(atlas);

        public static bool IsSHOM(AtlasObject atlas) => AtlasListSHOM.Contains(atlas);

        public static AtlasObject GetAtlasByTitle(string title)
        {
            return AtlasListUK.Concat(shom).FirstOrDefault(a => a.title == title);
        }

        /// <summary>
        /// An unknown name, such as "sample", gives an atlas with empty fields rather than null.
        /// </summary>
        public static AtlasObject GetAtlasByFilename(string filename)
        {
            return AtlasListUK.Concat(shom).FirstOrDefault(a => a.filename == filename) ?? new AtlasObject();
        }

        public static void SwapItems(int indexOne, int indexTwo)
        {
            Storage.Swap(DownloadedAtlas, indexOne, indexTwo);
            Save();
        }

        /// <summary>
        /// [filename, reference port SID], or ["sample", ""] until an atlas is chosen.
        /// </summary>
        public static List<string> GetCurrentAtlas()
        {
            Load();
            return new List<string>(current);
        }

        public static void WriteCurrentAtlas(AtlasObject atlas)
        {
            Load();
            current = new List<string> { atlas.filename, atlas.refPortSID };
            Storage.Save(CurrentFile, current);
        }
    }
}
