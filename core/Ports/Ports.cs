using System;
using System.Collections.Generic;
using System.Linq;
using Tides.Core.Helpers;
using Tides.Core.Maps;
using static Tides.Core.User.UIStructures;

namespace Tides.Core.Ports
{
    /// <summary>
    /// The standard ports (Data/ports.json) and the user's own ports (kept in the Personal
    /// folder). GetInstance loads again when the Personal folder changes.
    /// </summary>
    public class Ports
    {
        class StandardPortRecord
        {
            public string sid, name;
            public float lat, lon;
            public long highWater;
        }

        class UserPortRecord
        {
            public string sid, name, referenceSID;
            public float lat, lon, heightOffset;
        }

        const string UserPortsFile = "user_ports.json";
        static Ports instance;
        static string loadedFrom;

        /// <summary>
        /// Set by the map screen to the port the user picked.
        /// </summary>
        public static Port selectedPort;

        public List<Port> StandardPorts { get; }
        public List<UserPort> UserPorts { get; } = new List<UserPort>();

        /// <summary>
        /// One cell per user port in UserPorts' order, refreshed in place on every change.
        /// </summary>
        public List<ListCell> userPortListCellList { get; } = new List<ListCell>();

        Ports()
        {
            StandardPorts = Storage.Data<List<StandardPortRecord>>("ports.json").Select(p => new Port(p.sid, p.name, new Coordinate(p.lon, p.lat), p.highWater)).ToList();
            foreach (var p in Storage.Load(UserPortsFile, new List<UserPortRecord>()))
                UserPorts.Add(new UserPort(p.sid, p.name, new Coordinate(p.lon, p.lat), p.heightOffset, GetPortByID(p.referenceSID)));
            RefreshCells();
        }

        public static Ports GetInstance()
        {
            if (Storage.Stale(ref loadedFrom))
                instance = new Ports();
            return instance;
        }

        /// <summary>
        /// A cell for a port: its name, and for a user port its reference port's name. The action
        /// is the port's SID.
        /// </summary>
        internal static ListCell PortCell(Port port)
        {
            return new ListCell(port.Name, (port as UserPort)?.ReferencePort?.Name ?? "", port.GetSID());
        }

        public Port GetPortByID(string sid)
        {
            return StandardPorts.Find(p => p.GetSID() == sid) ?? UserPorts.Find(p => p.GetSID() == sid);
        }

        public List<UserPort> GetUserPorts()
        {
            return UserPorts;
        }

        public UserPort CreateNewUserPort(string name, Coordinate coordinate, float heightOffset, Port referencePort)
        {
            var port = new UserPort("user-" + Guid.NewGuid().ToString("N"), name, coordinate, heightOffset, referencePort);
            UserPorts.Add(port);
            SaveUserPorts();
            return port;
        }

        public void SaveUserPorts()
        {
            Storage.Save(UserPortsFile, UserPorts.Select(p => new UserPortRecord { sid = p.GetSID(), name = p.Name, referenceSID = p.ReferencePort?.GetSID(), lat = p.Coordinate.Latitude, lon = p.Coordinate.Longitude, heightOffset = p.HeightOffset }).ToList());
            RefreshCells();
            FavouritePorts.RefreshCells();
        }

        public void SwapUserPort(int indexOne, int indexTwo)
        {
            Storage.Swap(UserPorts, indexOne, indexTwo);
            SaveUserPorts();
        }

        /// <summary>
        /// The port also leaves the favourites and the recents.
        /// </summary>
        public void DeleteAtIndexUserPort(int index)
        {
            string sid = UserPorts[index].GetSID();
            UserPorts.RemoveAt(index);
            SaveUserPorts();
            FavouritePorts.Remove(sid);
            RecentPorts.Remove(sid);
        }

        void RefreshCells()
        {
            userPortListCellList.Clear();
            userPortListCellList.AddRange(UserPorts.Select(PortCell));
        }
    }
}
