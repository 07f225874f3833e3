// Stand-in for Android.Content (Context, Intent, SharedPreferences), .Content.PM, .Content.Res, Android.OS.Bundle,
// Android.Util, Android.Graphics(.Drawables) and Android.Locations, answering from the stand-in device (Android.Device).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.Device;
using Android.OS;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }

    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000 }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string LocationService = "location";

        public Resources Resources => DeviceHost.Current.Resources;
        public AssetManager Assets => new AssetManager();
        public Context ApplicationContext => App.Application.Context;
        public string PackageName => DeviceHost.Current.PackageName;
        public PackageManager PackageManager => new PackageManager();

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => new SharedPreferences(name);

        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            LayoutInflaterService => new Views.LayoutInflater(this),
            LocationService => new Locations.LocationManager(),
            _ => null
        };

        public void StartActivity(Intent intent) => DeviceHost.Current.StartActivity(intent, null, -1);
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = type; }

        public string Action { get; set; }
        public string Type { get; set; }
        public Android.Net.Uri Data { get; set; }
        public Type Component { get; set; }
        public Bundle Extras { get; } = new Bundle();

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public ActivityFlags Flags { get; private set; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent PutExtra(string name, string value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, int value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, bool value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, Intent value) { Extras.Put(name, value); return this; }
        public bool HasExtra(string name) => Extras.ContainsKey(name);
        public string GetStringExtra(string name) => Extras.Get(name) as string;
        public int GetIntExtra(string name, int defaultValue) => Extras.Get(name) is int i ? i : defaultValue;
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras.Get(name) is bool b ? b : defaultValue;

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);

        /// <summary>
        /// The text here has no leading "Intent" and lists each extra as key=value. Android instead
        /// prints "Intent { ... }" and shows extras only as "(has extras)".
        /// </summary>
        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add("act=" + Action);
            if (Data != null) parts.Add("dat=" + Data);
            if (Type != null) parts.Add("type=" + Type);
            if (Flags != 0) parts.Add("flg=0x" + ((int)Flags).ToString("x"));
            if (Component != null) parts.Add("cmp=" + Component.Name);
            parts.AddRange(Extras.Keys.Select(k => k + "=" + Bundle.Show(Extras.Get(k))));
            return "{" + string.Join(" ", parts) + "}";
        }
    }

    public interface ISharedPreferences
    {
        bool Contains(string key);
        bool GetBoolean(string key, bool defValue);
        long GetLong(string key, long defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutLong(string key, long value);
        void Apply();
    }

    /// <summary>One XML file per name under the current device's data folder, read on every access as the app
    /// may keep the object across boots.</summary>
    class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        readonly string name;
        public SharedPreferences(string name) { this.name = name; }

        string FilePath => Path.Combine(DeviceHost.Current.DataFolder, "shared_prefs", name + ".xml");

        internal Dictionary<string, object> Load()
        {
            var map = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return map;
            foreach (var e in XDocument.Load(FilePath).Root.Elements())
            {
                string key = (string)e.Attribute("name"), v = (string)e.Attribute("value");
                map[key] = e.Name.LocalName == "boolean" ? bool.Parse(v) : long.Parse(v);
            }
            return map;
        }

        internal void Save(Dictionary<string, object> map)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            new XDocument(new XElement("map", map.Select(p => new XElement(p.Value is bool ? "boolean" : "long",
                new XAttribute("name", p.Key), new XAttribute("value", p.Value is bool b ? (b ? "true" : "false") : p.Value))))).Save(FilePath);
        }

        T Get<T>(string key, T defValue) => Load().TryGetValue(key, out var v) ? (T)v : defValue;
        public bool Contains(string key) => Load().ContainsKey(key);
        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public long GetLong(string key, long defValue) => Get(key, defValue);
        public ISharedPreferencesEditor Edit() => new Editor(this);

        class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences prefs;
            readonly List<Action<Dictionary<string, object>>> changes = new();
            public Editor(SharedPreferences prefs) { this.prefs = prefs; }
            ISharedPreferencesEditor Put(string key, object value) { changes.Add(m => m[key] = value); return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);

            /// <summary>
            /// In this stub, Apply writes the file before returning. Android updates memory at once
            /// and writes to disk in the background.
            /// </summary>
            public void Apply()
            {
                var map = prefs.Load();
                changes.ForEach(c => c(map));
                changes.Clear();
                prefs.Save(map);
            }
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Portrait = 1, SensorPortrait = 7 }

    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenLayout = 256, ScreenSize = 1024 }

    public enum PackageInfoFlags { }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// The package name and flags are ignored in this stub, so any name gives the device's own
        /// version. Android throws NameNotFoundException for a package that is not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) =>
            new PackageInfo { VersionName = DeviceHost.Current.VersionName, VersionCode = DeviceHost.Current.VersionCode };
    }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object { }

    public class Resources : Java.Lang.Object
    {
        public class NotFoundException : Exception { public NotFoundException(string message) : base(message) { } }

        public Util.DisplayMetrics DisplayMetrics { get; } = new Util.DisplayMetrics();

        string Value(string kind, int id) =>
            DeviceHost.Current.ValueOf(kind, id) ?? throw new NotFoundException("Resource ID #0x" + id.ToString("x"));

        public bool GetBoolean(int id) => bool.Parse(Value("bool", id));
    }

    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(DeviceHost.Current.AssetsFolder, fileName));
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> map = new();
        internal void Put(string key, object value) => map[key] = value;
        internal object Get(string key) => map.TryGetValue(key, out var v) ? v : null;
        internal IEnumerable<string> Keys => map.Keys;
        T Get<T>(string key, T defValue) => map.TryGetValue(key, out var v) && v is T t ? t : defValue;

        public bool ContainsKey(string key) => map.ContainsKey(key);
        public void PutBoolean(string key, bool value) => Put(key, value);
        public void PutIntArray(string key, int[] value) => Put(key, value);
        public void PutBooleanArray(string key, bool[] value) => Put(key, value);
        public bool GetBoolean(string key) => Get(key, false);
        public int[] GetIntArray(string key) => Get<int[]>(key, null);
        public bool[] GetBooleanArray(string key) => Get<bool[]>(key, null);

        internal static string Show(object v) => v switch
        {
            System.Collections.IEnumerable e and not string => "[" + string.Join(", ", e.Cast<object>()) + "]",
            _ => v?.ToString()
        };
    }
}

namespace Android.Util
{
    public interface IAttributeSet { }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// These are fixed values in this stub (1080 by 1920 pixels, density 2) whatever the
        /// device, unlike Android, which reports the real display.
        /// </summary>
        public int WidthPixels => 1080;
        public int HeightPixels => 1920;
        public float Density => 2f;
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public byte R, G, B, A;
        public Color(int r, int g, int b) : this(r, g, b, 255) { }
        public Color(int r, int g, int b, int a) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }

        public static Color Transparent => new Color(0, 0, 0, 0);
        public static Color White => new Color(255, 255, 255);
        public static Color Black => new Color(0, 0, 0);
        public static Color LightGray => new Color(0xcc, 0xcc, 0xcc);
        public static Color DarkGreen => new Color(0, 100, 0);
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public int Alpha { get; set; } = 255;
    }

    public class BitmapDrawable : Drawable { }
}

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    /// <summary>Answers the last known location from the device setting (DeviceHost.Latitude/Longitude).</summary>
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        /// <summary>
        /// In this stub the provider is ignored and a location is always returned. Android gives
        /// null when that provider has no last fix, and the call needs location permission.
        /// </summary>
        public Location GetLastKnownLocation(string provider) =>
            new Location { Latitude = DeviceHost.Latitude, Longitude = DeviceHost.Longitude };
    }
}
