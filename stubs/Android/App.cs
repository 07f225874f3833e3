// Stand-in for Android.App (Activity, Application, Fragment, FragmentManager/Transaction, DialogFragment) and
// AndroidX.AppCompat.App.AppCompatActivity. Lifecycle calls are made by the stand-in device (Android.Device.DeviceHost).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Device;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }
    public enum DialogFragmentStyle { Normal = 0 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    public class Application : Context
    {
        public static Context Context { get; internal set; }
    }

    public class Activity : Context
    {
        internal readonly List<object> Windows = new();
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal View ContentView;

        public Activity() { FragmentManager = new FragmentManager(this); }

        public Intent Intent { get; set; }
        public bool IsFinishing { get; internal set; }
        public bool IsChangingConfigurations { get; internal set; }
        /// <summary>
        /// In this stub, setting this only stores the value. On Android it asks the system for that
        /// orientation, which can rotate the screen and recreate the activity.
        /// </summary>
        public ScreenOrientation RequestedOrientation { get; set; }
        public FragmentManager FragmentManager { get; }
        public LayoutInflater LayoutInflater => new LayoutInflater(this);

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnDestroy() { }
        protected internal virtual void OnSaveInstanceState(Bundle outState) { }
        protected internal virtual void OnActivityResult(int requestCode, [Runtime.GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnBackPressed() => Finish();

        public void SetContentView(int layoutResID) => ContentView = LayoutInflater.Inflate(layoutResID, null);
        public View FindViewById(int id) => ContentView?.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public void StartActivityForResult(Intent intent, int requestCode) => DeviceHost.Current.StartActivity(intent, this, requestCode);
        public void SetResult(Result resultCode) => ResultCode = resultCode;
        /// <summary>
        /// Both animation arguments are ignored in this stub. On Android they set the animations of
        /// the activity switch just started or finished, and (0, 0) means none.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }
        public void RunOnUiThread(Action action) => DeviceHost.Current.Looper.RunOnUiThread(action);

        /// <summary>Closed on the next turn of the looper: the caller gets OnActivityResult and resumes.</summary>
        public void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            DeviceHost.Current.Looper.Post(() => DeviceHost.Current.Destroy(this));
        }
    }

    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }
        public Bundle Arguments { get; set; }
        public string Tag { get; internal set; }
        public int Id { get; internal set; }

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
    }

    public class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);
        /// <summary>
        /// Style and theme are ignored in this stub, unlike Android, which applies them to the
        /// dialog the fragment creates.
        /// </summary>
        public void SetStyle(DialogFragmentStyle style, int theme) { }
        public void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();
        public int Show(FragmentTransaction transaction, string tag) => transaction.Add(this, tag).Commit();

        internal void ShowDialog()
        {
            Dialog = OnCreateDialog(null);
            Dialog.Fragment = this;
            Dialog.Owner = Activity;
            Dialog.Show();
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly Activity activity;
        readonly List<Fragment> fragments = new();
        internal FragmentManager(Activity activity) { this.activity = activity; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        public Fragment FindFragmentByTag(string tag) => fragments.LastOrDefault(f => f.Tag == tag);
        public Fragment FindFragmentById(int id) => fragments.LastOrDefault(f => f.Id == id);

        internal void Attach(Fragment f, string tag, int id)
        {
            f.Activity = activity; f.Tag = tag; f.Id = id;
            fragments.Add(f);
        }

        internal void Detach(Fragment f) => fragments.Remove(f);
        internal IEnumerable<DialogFragment> ShownDialogs => fragments.OfType<DialogFragment>().Where(f => f.Dialog?.IsShowing == true).ToList();

        internal void Add(Fragment f, string tag)
        {
            if (activity.IsFinishing) return;
            Attach(f, tag, 0);
            f.OnCreate(null);
            if (f is DialogFragment d) d.ShowDialog();
        }

        internal void Remove(Fragment f)
        {
            Detach(f);
            if (f is DialogFragment d) d.Dialog?.Dismiss();
        }
    }

    /// <summary>Commit applies the operations on the next turn of the looper, as Android does.</summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        readonly List<Action> ops = new();
        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        public FragmentTransaction Add(Fragment fragment, string tag) { ops.Add(() => manager.Add(fragment, tag)); return this; }
        public FragmentTransaction Remove(Fragment fragment) { ops.Add(() => manager.Remove(fragment)); return this; }
        /// <summary>
        /// In this stub the name is ignored and nothing goes on a back stack, unlike Android, where
        /// Back then reverses the transaction. Commit here also always returns 0, rather than a
        /// back-stack entry id or a negative number.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name) => this;
        public int Commit() { DeviceHost.Current.Looper.Post(() => ops.ForEach(o => o())); return 0; }
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity { }
}
