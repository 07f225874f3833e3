using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Android.Device;
using SkiaSharp;
using Tides.Core.Maps;
using Tides.Droid;
using Xunit;
using Xunit.Abstractions;

namespace Tides.Tests
{
    /// <summary>
    /// The tide atlas and its downloads behind the licence gates, against moto_server seeded by stubs/S3/seed.py.
    /// </summary>
    public class AtlasDownloadTests : DeviceTest
    {
        readonly S3Server s3 = new S3Server();
        readonly ITestOutputHelper output;

        public AtlasDownloadTests(ITestOutputHelper output) => this.output = output;

        /// <summary>As the base's Run, also writing each command and what it printed to the test's output.</summary>
        new string Run(params string[] commands) => commands.Select(c => { string o = Device.Run(c); output.WriteLine("> " + c + "\n" + o); return o; }).ToList().Last();

        string Folder(string atlas) => Path.Combine(Data, "atlas_highRes", atlas);

        /// <summary>Grants the products in the store, restores them on App extensions, and opens the UK download list.</summary>
        void OpenUKDownloads(params string[] products)
        {
            foreach (var p in products) BillingStore.GrantForTest(p);
            Accept();
            Run("nav menu_tools", "row toolsList 4", "tap restoreMenuButton", "dialog 0", "back", "row toolsList 0", "tap downloadButton", "dialog 0");
            Assert.IsType<AtlasDownloadActivity>(Device.Top);
        }

        /// <summary>Saves the atlas view as NAME.png in the data folder.</summary>
        string Shot(string name)
        {
            string png = Path.Combine(Data, name + ".png");
            Assert.True(Device.SavePng("atlasView", png));
            return png;
        }

        /// <summary>The hour from high water of the chart on screen: where the seeded chart's dark band sits, -6 at the top.</summary>
        int ShownHour()
        {
            using var shot = SKBitmap.Decode(Shot("shot"));
            var rows = Enumerable.Range(0, shot.Height).Select(y => shot.GetPixel(shot.Width / 2, y)).ToList();
            int top = rows.FindIndex(c => c.Alpha > 0), bottom = rows.FindLastIndex(c => c.Alpha > 0);
            int band = rows.FindIndex(c => c.Alpha > 0 && c.Red < 100);
            return (int)Math.Round((band - top) * 13.0 / (bottom - top + 1)) - 6;
        }

        /// <summary>n of the subtitle "Dover HW+n NP->SP ..." (0 for "Dover HW").</summary>
        int SubtitleHour()
        {
            var m = Regex.Match(Run("screen"), @"secondLineText TextView ""Dover HW([+-]\d)? NP->SP \d+%""");
            Assert.True(m.Success, "no Dover subtitle");
            return m.Groups[1].Success ? int.Parse(m.Groups[1].Value) : 0;
        }

        [Fact]
        public void AtlasDownload_TwoUKAtlasesThenTheChartStepsByTheHourThenDelete()
        {
            OpenUKDownloads("licencetideatlas", "licence2024");
            // A checkbox tapped twice is clear again, however often its row was drawn.
            Run("tap AtlasListView 2 checkboxForAtlas", "tap AtlasListView 2 checkboxForAtlas", "tap AtlasListView 3 checkboxForAtlas");
            Device.TimeLimit = 0;
            string during = Run("tap AtlasListView 0 atlasItem_download", "screen");
            Device.TimeLimit = 20;
            Assert.Equal(2, Regex.Matches(during, @"\| 0% \| ""0%""").Count);
            string after = Run("screen");
            Assert.Empty(Device.Toasts);
            Assert.Equal(2, Regex.Matches(after, "<ic_delete_grey600_24dp>").Count);
            foreach (var atlas in new[] { "UK_ChannelEast", "UK_Thames" })
                Assert.Equal(13, Directory.GetFiles(Folder(atlas)).Length);
            Assert.Equal(new[] { "UK_ChannelEast", "UK_Thames" }, AtlasFileHandler.DownloadedAtlasStringList.OrderBy(s => s));

            // The delete icon of a downloaded row starts no download.
            Assert.Equal(2, Regex.Matches(Run("tap AtlasListView 0 atlasItem_download", "screen"), "<ic_delete_grey600_24dp>").Count);
            Assert.Equal(new[] { "UK_ChannelEast", "UK_Thames" }, AtlasFileHandler.DownloadedAtlasStringList.OrderBy(s => s));

            Run("back");
            var sample = File.ReadAllBytes(Shot("sample"));
            Run("nav calendar", "dialog 2024", "date 2024-03-10", "nav menu", "row chartsList 0");
            Assert.Equal(AtlasFileHandler.DownloadedAtlasStringList[0], AtlasFileHandler.GetCurrentAtlas()[0]);
            int hour = SubtitleHour();
            Assert.Equal(hour, ShownHour());
            Run("nav nextHour");
            int next = SubtitleHour();
            Assert.Equal(hour == 6 ? -6 : hour + 1, next);
            Assert.Equal(next, ShownHour());

            // Today shows the chart, title and subtitle for now.
            string today = DateTime.Now.ToString("ddd dd MMM yyyy");
            Run("nav calendar", "dialog Today");
            Assert.Contains($"topBarText TextView \"{today} at ", Run("screen"));
            Assert.Equal(SubtitleHour(), ShownHour());

            // The shown atlas deleted in the popup: the next hour shows the sample as a first open does.
            string kept = AtlasFileHandler.DownloadedAtlasStringList[1];
            Run("nav calendar", "dialog 2024", "date 2024-03-10", "nav menu", "tap downloadButton", "tap chartsList 0 deleteButton", "dialog positive", "tap downloadButton", "tap doneButton", "nav nextHour");
            Assert.Contains("topBarText TextView \"Sample\"\n  secondLineText TextView\n", Run("screen"));
            Assert.Equal(sample, File.ReadAllBytes(Shot("sample-again")));

            Run("tap downloadButton", "dialog 0", "tap editIcon", "nav buttonSelect", "nav buttonDelete");
            Assert.Equal(4, Regex.Matches(Run("screen"), "<ic_file_download_bla_24dp>").Count);
            Assert.False(Directory.Exists(Folder(kept)));
            Assert.Empty(AtlasFileHandler.DownloadedAtlas);
        }

        [Fact]
        public void AtlasDownload_TwelveChartsAreNotDownloaded_AndAStoppedServerFails()
        {
            using (var client = new AmazonS3Client("testing", "testing", RegionEndpoint.EUWest1))
                client.DeleteObjectAsync("sample-bucket", "atlas_highRes/UK_Solent/UK_Solent+6.png").Wait();
            OpenUKDownloads("licencetideatlas");
            Run("tap AtlasListView 0 checkboxForAtlas", "tap AtlasListView 1 atlasItem_download");
            Assert.Empty(Device.Toasts);
            Assert.Equal(12, Directory.GetFiles(Folder("UK_Solent")).Length);
            Assert.Equal(new[] { "UK_ChannelEast" }, AtlasFileHandler.DownloadedAtlasStringList);

            s3.Stop();
            string screen = Run("tap AtlasListView 2 atlasItem_download", "screen");
            Assert.Equal(new[] { "Download failed." }, Device.Toasts);
            Assert.Equal(3, Regex.Matches(screen, "<checkbox_blank_grey600_24dp> .* <ic_file_download_bla_24dp>").Count);
            Assert.Equal(new[] { "UK_ChannelEast" }, AtlasFileHandler.DownloadedAtlasStringList);
        }

        /// <summary>An S3 client whose listings are slow and empty, counting how many run at once.</summary>
        public class SlowEmptyS3 : DispatchProxy
        {
            public static int Running, Most, Calls;

            protected override object Invoke(MethodInfo method, object[] args) =>
                method.Name == "ListObjectsAsync" ? List() : throw new NotSupportedException(method.Name);

            static async Task<ListObjectsResponse> List()
            {
                Interlocked.Increment(ref Calls);
                int running = Interlocked.Increment(ref Running);
                lock (typeof(SlowEmptyS3)) Most = Math.Max(Most, running);
                await Task.Delay(100);
                Interlocked.Decrement(ref Running);
                return new ListObjectsResponse();
            }
        }

        [Fact]
        public async Task AtlasDownload_RunsInBatchesOfTen_AndAFailedOrCancelledAtlasEndsOnlyItself()
        {
            var atlases = Enumerable.Range(0, 23).Select(i => new AtlasFileHandler.AtlasObject { filename = "B" + i }).ToList();
            var adapter = new AtlasListAdapter(new Android.App.Activity(), atlases) { selectAvalibleAll = true };
            adapter.SetUpSelected();
            adapter.SetUpDownloading();
            typeof(AtlasListAdapter).Assembly.GetType("Tides.Droid.AWSS3Utils").GetField("s3Client").SetValue(null, DispatchProxy.Create<IAmazonS3, SlowEmptyS3>());
            SlowEmptyS3.Most = SlowEmptyS3.Calls = 0;
            Assert.False(await adapter.DownloadAtlasAsync());
            Assert.Equal(23, SlowEmptyS3.Calls);
            Assert.Equal(10, SlowEmptyS3.Most);

            // Cancelled before any atlas folder exists: the run ends as cancelled, not failed.
            adapter.SetUpSelected();
            var run = adapter.DownloadAtlasAsync();
            adapter.cts.Cancel();
            Assert.True(await run);
        }

        public override void Dispose()
        {
            s3.Dispose();
            base.Dispose();
        }
    }
}
