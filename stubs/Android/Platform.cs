// Stand-in for Java.Lang, Java.Util.Locale, Android.Runtime, Android.Manifest, Android.Net.Uri, the namespaces the app
// only names (Webkit, Provider, Annotation, Text.Method, Views.Animations, AppCenter), and the plug-ins
// CurrentActivity, DeviceInfo, Xamarin.Essentials.Platform and SkiaSharp.Extended.Svg. Nothing here is the real thing.
using System;
using Android.App;
using Android.OS;

namespace Java.Lang
{
    /// <summary>IDisposable as on Android: DraggableListAdapter disposes an AlertDialog.Builder with using.</summary>
    public class Object : IDisposable
    {
        /// <summary>
        /// This does nothing here. In Xamarin.Android, Dispose releases the object's reference to
        /// its Java peer.
        /// </summary>
        public void Dispose() { }
    }

    public interface IRunnable { void Run(); }

    public class Runnable : Object, IRunnable
    {
        readonly Action handler;
        public Runnable(Action handler) { this.handler = handler; }
        public void Run() => handler();
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        readonly string name;
        Locale(string name) { this.name = name; }
        public static Locale Default => new Locale(System.Globalization.CultureInfo.CurrentCulture.Name.Replace('-', '_'));
        public override string ToString() => name;
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute { }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => text;
    }
}

namespace Android.Webkit { public class WebView { } }
namespace Android.Provider { public static class Settings { } }
namespace Android.Annotation { public class TargetApiAttribute : Attribute { } }
namespace Android.Text.Method { public class LinkMovementMethod : Java.Lang.Object { } }
namespace Android.Views.Animations { public class Animation : Java.Lang.Object { } }
namespace Microsoft.AppCenter.Crashes { public static class Crashes { } }
namespace Microsoft.AppCenter.Analytics { public static class Analytics { } }
namespace SkiaSharp.Extended.Svg { public class SKSvg { } }

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();
        /// <summary>
        /// Both arguments are ignored. The real plug-in records the activity and tracks later ones
        /// through lifecycle callbacks.
        /// </summary>
        public void Init(Activity activity, Bundle bundle) { }
    }
}

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform { Android }
}

namespace Plugin.DeviceInfo
{
    public class CrossDeviceInfo
    {
        public static CrossDeviceInfo Current { get; } = new CrossDeviceInfo();
        public string Model => Android.Device.DeviceHost.Model;
        public string Version => Android.Device.DeviceHost.OsVersion;
        public Abstractions.Platform Platform => Abstractions.Platform.Android;
    }
}

namespace Xamarin.Essentials
{
    // Only this class is stood in; the real Xamarin.Essentials package serves the rest (e.g. Location).
    public static class Platform
    {
        /// <summary>
        /// This is empty. The real Init keeps the activity and registers the lifecycle callbacks
        /// that other Essentials features rely on.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle) { }
    }
}
