/*
 * Exercises the core port and atlas stores on their own: favourites, user ports with recents, and
 * the atlas download list. Every test starts from CoreTestHome.Fresh. A reload is shown by moving
 * to a second fresh folder, where the stores must be empty, and then back to the first with Use,
 * where they must read again what was written there.
 */
using System.Linq;
using Tides.Core;
using Tides.Core.Maps;
using Tides.Core.Ports;
using Tides.Core.TidePrediction;
using Xunit;

namespace Tides.Tests
{
    public class CorePortsTests
    {
        [Fact]
        public void Favourites_FullAtMax()
        {
            CoreTestHome.Fresh();
            Port dover = Ports.GetInstance().GetPortByID("dover");
            // Fills the list with new user ports, so that Dover itself is the port refused at the
            // limit.
            for (int i = 0; i < Config.MAX_FAVOURITES; i++)
                Assert.True(FavouritePorts.AddFavourite(Ports.GetInstance().CreateNewUserPort("Port " + i, dover.Coordinate, 0, dover), true));
            Assert.False(FavouritePorts.AddFavourite(dover, true));
            Assert.Equal(Config.MAX_FAVOURITES, FavouritePorts.FavouriteItems.Count);

            // Deleting one entry frees a place, and the display cell list shrinks along with the
            // item list.
            FavouritePorts.DeleteFavouriteAtIndex(0);
            Assert.Equal(Config.MAX_FAVOURITES - 1, FavouritePorts.FavouriteCellList.Count);
            Assert.True(FavouritePorts.AddFavourite(dover, true));
        }

        [Fact]
        public void UserPorts_KeptAcrossReload()
        {
            string home = CoreTestHome.Fresh();
            Port dover = Ports.GetInstance().GetPortByID("dover");
            UserPort port = Ports.GetInstance().CreateNewUserPort("Port 0", new Coordinate(1.5f, 51), 0.5f, dover);
            RecentPorts.AddRecent(dover);
            RecentPorts.AddRecent(port);

            // An empty store in a fresh folder proves the data lives in the folder and not only in
            // memory.
            CoreTestHome.Fresh();
            Assert.Empty(Ports.GetInstance().UserPorts);
            Assert.Empty(RecentPorts.RecentItems);

            CoreTestHome.Use(home);
            UserPort loaded = Ports.GetInstance().UserPorts.Single();
            Assert.Equal(port.GetSID(), loaded.GetSID());
            Assert.Equal("Dover", loaded.ReferencePort.Name);
            Assert.Equal(0.5f, loaded.HeightOffset);
            Assert.Equal(51, loaded.Coordinate.Latitude);
            Assert.Equal("Port 0", Ports.GetInstance().userPortListCellList[0].heading);
            // The recent entry resolves to the same object as the reloaded user port, not to a
            // separate copy.
            Assert.Same(loaded, RecentPorts.RecentItems[0]);

            // Deleting the user port also drops it from recents, leaving only the standard port.
            Ports.GetInstance().DeleteAtIndexUserPort(0);
            Assert.Equal(new[] { "dover" }, RecentPorts.RecentItems.Select(p => p.GetSID()));
        }

        [Fact]
        public void AtlasFileHandler_StatusFlipsAndCurrentAtlas()
        {
            string home = CoreTestHome.Fresh();
            // With nothing downloaded, the current atlas is the sample with an empty reference
            // SID.
            Assert.Equal(new[] { "sample", "" }, AtlasFileHandler.GetCurrentAtlas());
            Assert.Equal("", AtlasFileHandler.GetAtlasByFilename("sample").title);

            // Each call flips one atlas's downloaded flag: UK index 1 and SHOM index 0 become
            // downloaded here, and a second SHOM call further down clears it again.
            AtlasFileHandler.ChangeDownloadStatusUK(1);
            AtlasFileHandler.ChangeDownloadStatusSHOM(0);
            var solent = AtlasFileHandler.AtlasListUK[1];
            Assert.True(solent.downloaded && AtlasFileHandler.IsUK(solent));
            // After the swap the downloaded order is SHOM first, then Solent, and that order
            // survives the reload.
            AtlasFileHandler.SwapItems(0, 1);
            AtlasFileHandler.WriteCurrentAtlas(solent);

            CoreTestHome.Fresh();
            Assert.Empty(AtlasFileHandler.DownloadedAtlas);
            CoreTestHome.Use(home);
            var shom = AtlasFileHandler.AtlasListSHOM[0];
            Assert.Equal(new[] { shom.filename, solent.filename }, AtlasFileHandler.DownloadedAtlasStringList);
            Assert.Equal(shom.title, AtlasFileHandler.DownloadedAtlasCellList[0].heading);
            // The current atlas is stored as its filename and its reference port SID.
            Assert.Equal(new[] { solent.filename, solent.refPortSID }, AtlasFileHandler.GetCurrentAtlas());

            AtlasFileHandler.ChangeDownloadStatusSHOM(0);
            Assert.False(AtlasFileHandler.AtlasListSHOM[0].downloaded);
            // Once the SHOM atlas is cleared, only Solent's cell is left.
            Assert.Single(AtlasFileHandler.DownloadedAtlasCellList);
        }

        [Fact]
        public void AtlasData_NamesAreNoPrefixesAndEachReferenceHasAStation()
        {
            CoreTestHome.Fresh();
            var atlases = AtlasFileHandler.AtlasListUK.Concat(AtlasFileHandler.AtlasListSHOM).ToList();
            // Checks pair by pair that no atlas filename is the start of another atlas's filename.
            Assert.DoesNotContain(atlases, a => atlases.Any(b => a != b && b.filename.StartsWith(a.filename)));
            // Every atlas's reference SID must name a tidal stream station that is also a known
            // port.
            Assert.All(atlases, a => Assert.Contains(TidalStreams.TidalStreamStations, s => s.sID == a.refPortSID && Ports.GetInstance().GetPortByID(s.sID) != null));
        }
    }
}
