using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using Tides.Core.Maps;
using Tides.Core.Ports;
using Tides.Core.Resources;
using Tides.Core.User;

namespace Tides.Droid
{
    /// <summary>
    /// Picks a standard port for the caller: a tap puts it in Ports.selectedPort and the recents, then closes with Result.Ok.
    /// Opening it also records the device's last known position for the user port editor's GPS button.
    /// </summary>
    [Activity(Label = "Tides", MainLauncher = false, Theme = "@style/Dalnebex")]
    public class MapActivity : AppCompatActivity
    {
        List<Port> ports;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            LockOrientation();
            SetContentView(Resource.Layout.Map);

            FindViewById<TextView>(Resource.Id.toolbar_title).Text = AppResources.selectPort;
            ActivityUtils.ActivateBackButton(this);

            // No fix known leaves the stored location as it was.
            LocationManager locationManager = GetSystemService(LocationService) as LocationManager;
            Android.Locations.Location location = locationManager.GetLastKnownLocation(LocationManager.GpsProvider);
            if (location != null)
            {
                MapUserInformation.currentGPSLocation = new Xamarin.Essentials.Location(location.Latitude, location.Longitude);
            }

            SetUpList();
        }

        void SetUpList()
        {
            ports = Ports.GetInstance().StandardPorts;
            ListView portsList = FindViewById<ListView>(Resource.Id.portsList);
            portsList.Adapter = new ListCellAdapter(this, ports.Select(port => new UIStructures.ListCell(port.Name, port.Coordinate.ToString())).ToList());
            portsList.ItemClick += OnListItemClick;
        }

        void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            Ports.selectedPort = ports[e.Position];
            RecentPorts.AddRecent(ports[e.Position]);
            SetResult(Result.Ok);
            Finish();
        }

        public void LockOrientation()
        {
            if (!Resources.GetBoolean(Resource.Boolean.isTablet))
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }
        }
    }
}
