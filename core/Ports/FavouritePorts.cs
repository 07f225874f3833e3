using System.Collections.Generic;
using System.Linq;
using Tides.Core.Helpers;
using static Tides.Core.User.UIStructures;

namespace Tides.Core.Ports
{
    /// <summary>
    /// A list of ports kept by SID in a file of the Personal folder, with a cell per port
    /// refreshed in place on every change.
    /// </summary>
    class SavedPorts
    {
        readonly string file;
        string loadedFrom;
        List<Port> items;
        List<ListCell> cells;

        public SavedPorts(string file)
        {
            this.file = file;
        }

        public List<Port> Items { get { Load(); return items; } }

        public List<ListCell> Cells { get { Load(); return cells; } }

        void Load()
        {
            if (!Storage.Stale(ref loadedFrom))
                return;
            Ports ports = Ports.GetInstance();
            items = Storage.Load(file, new List<string>()).Select(ports.GetPortByID).Where(p => p != null).ToList();
            cells = new List<ListCell>();
            RefreshCells();
        }

        public void Save()
        {
            Storage.Save(file, Items.Select(p => p.GetSID()).ToList());
            RefreshCells();
        }

        public void RefreshCells()
        {
            Load();
            cells.Clear();
            cells.AddRange(items.Select(Ports.PortCell));
        }

        public void Remove(string sid)
        {
            if (Items.RemoveAll(p => p.GetSID() == sid) > 0)
                Save();
        }

        public void Swap(int indexOne, int indexTwo)
        {
            Storage.Swap(Items, indexOne, indexTwo);
            Save();
        }
    }

    public static class FavouritePorts
    {
        static readonly SavedPorts favourites = new SavedPorts("favourites.json");

        public static List<Port> FavouriteItems => favourites.Items;

        /// <summary>
        /// One cell per favourite (see Ports.PortCell), in FavouriteItems' order.
        /// </summary>
        public static List<ListCell> FavouriteCellList => favourites.Cells;

        /// <summary>
        /// False when Config.MAX_FAVOURITES ports are already held. A port already held is not
        /// added twice. Every caller saves (save is true).
        /// </summary>
        public static bool AddFavourite(Port port, bool save)
        {
            if (FavouriteItems.Count >= Config.MAX_FAVOURITES)
                return false;
            if (!FavouriteItems.Exists(p => p.GetSID() == port.GetSID()))
                FavouriteItems.Add(port);
            favourites.Save();
            return true;
        }

        public static void SwapItems(int indexOne, int indexTwo)
        {
            favourites.Swap(indexOne, indexTwo);
        }

        public static void DeleteFavouriteAtIndex(int index)
        {
            FavouriteItems.RemoveAt(index);
            favourites.Save();
        }

        internal static void Remove(string sid)
        {
            favourites.Remove(sid);
        }

        internal static void RefreshCells()
        {
            favourites.RefreshCells();
        }
    }

    /// <summary>
    /// The ports picked most recently, newest first.
    /// </summary>
    public static class RecentPorts
    {
        static readonly SavedPorts recents = new SavedPorts("recents.json");

        public static List<Port> RecentItems => recents.Items;

        /// <summary>
        /// Puts the port first, moving it there if it is already listed.
        /// </summary>
        public static void AddRecent(Port port)
        {
            RecentItems.RemoveAll(p => p.GetSID() == port.GetSID());
            RecentItems.Insert(0, port);
            recents.Save();
        }

        public static void DeleteRecent(Port port)
        {
            recents.Remove(port.GetSID());
        }

        public static void SwapItems(int indexOne, int indexTwo)
        {
            recents.Swap(indexOne, indexTwo);
        }

        internal static void Remove(string sid)
        {
            recents.Remove(sid);
        }
    }
}
