// Stand-in for the phone itself: boots a device on a data folder, keeps the main looper (one UI thread), the
// activity stack and the windows on top of it, reads the app's resources, and runs the start's commands
// (the README's command list) as a person's taps would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Navigation;
using SkiaSharp;
using SkiaSharp.Views.Android;

namespace Android.Device
{
    /// <summary>The main looper: a single-threaded SynchronizationContext pumped on the caller's thread. Idle means
    /// an empty queue and no async void method still running.</summary>
    sealed class Looper : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback Callback, object State)> queue = new();
        int operations;
        Thread thread;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (queue) { queue.Enqueue((d, state)); Monitor.PulseAll(queue); }
        }

        public void Post(Action action) => Post(_ => action(), null);

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref operations);
            lock (queue) Monitor.PulseAll(queue);
        }

        public void RunOnUiThread(Action action)
        {
            if (Thread.CurrentThread == thread) action(); else Post(action);
        }

        /// <summary>Runs queued work until idle (true) or the time limit (false); a callback's exception goes to onError.</summary>
        public bool Pump(TimeSpan limit, Action<Exception> onError)
        {
            var old = Current;
            SetSynchronizationContext(this);
            thread = Thread.CurrentThread;
            var end = DateTime.UtcNow + limit;
            try
            {
                while (true)
                {
                    (SendOrPostCallback Callback, object State) item;
                    lock (queue)
                    {
                        while (queue.Count == 0)
                        {
                            if (Volatile.Read(ref operations) <= 0) return true;
                            var left = end - DateTime.UtcNow;
                            if (left <= TimeSpan.Zero) return false;
                            Monitor.Wait(queue, left);
                        }
                        item = queue.Dequeue();
                    }
                    try { item.Callback(item.State); }
                    catch (Exception e) { onError(e); }
                    if (DateTime.UtcNow > end) return false;
                }
            }
            finally { SetSynchronizationContext(old); }
        }
    }

    class CommandException(string message) : Exception(message) { }

    public sealed class DeviceHost
    {
        internal static DeviceHost Current;

        /// <summary>Device settings: the GPS fix that LocationManager reports, and what CrossDeviceInfo answers.</summary>
        public static double Latitude = 50.8, Longitude = -1.1;
        public static string Model = "Stand-in phone", OsVersion = "13";
        /// <summary>Seconds a command may run before it returns with its work still going (a test may shorten it, e.g.
        /// to act during a download).</summary>
        public double TimeLimit { get; set; } = 20;

        internal readonly Looper Looper = new();
        internal readonly Content.Res.Resources Resources = new();
        internal readonly string DataFolder, AssetsFolder, PackageName, VersionName;
        internal readonly int VersionCode;
        readonly string resFolder;
        readonly Assembly app;
        readonly List<Type> types;
        readonly Dictionary<string, Dictionary<string, int>> ids = new();
        readonly Dictionary<int, string> names = new();
        readonly Dictionary<string, string> values = new();
        readonly List<Activity> stack = new();
        readonly StringBuilder log = new();
        int nextId = 0x7f990000;

        public List<string> Toasts { get; } = new();
        public List<Intent> SentIntents { get; } = new();
        public List<Exception> Errors { get; } = new();
        public Activity Top => stack.LastOrDefault();

        public DeviceHost(string dataFolder, Assembly app)
        {
            Current = this;
            this.app = app;
            DataFolder = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(DataFolder);
            // Environment.SpecialFolder.Personal is $XDG_DOCUMENTS_DIR (else $HOME/Documents) on .NET for Linux.
            Environment.SetEnvironmentVariable("HOME", DataFolder);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", DataFolder);
            // The culture is fixed to en-GB for every run, whatever the machine's own, where a
            // phone follows the locale its user picked in settings.
            var locale = new CultureInfo("en-GB");
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = locale;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = locale;

            string baseDir = AppContext.BaseDirectory;
            resFolder = Path.Combine(baseDir, "Resources");
            AssetsFolder = Path.Combine(baseDir, "Assets");
            types = app.GetTypes().Concat(typeof(DeviceHost).Assembly.GetTypes()).ToList();

            foreach (var kind in app.GetTypes().First(t => t.Name == "Resource" && t.DeclaringType == null).GetNestedTypes())
                foreach (var f in kind.GetFields().Where(f => f.IsLiteral && f.FieldType == typeof(int)))
                    Register(kind.Name.ToLowerInvariant(), f.Name, (int)f.GetRawConstantValue());
            foreach (var file in Files("values"))
                foreach (var e in XDocument.Load(file).Root.Elements().Where(e => e.Attribute("name") != null))
                    values[((string)e.Attribute("type") ?? e.Name.LocalName) + "/" + (string)e.Attribute("name")] = e.Value.Trim();

            XNamespace android = "http://schemas.android.com/apk/res/android";
            var root = XDocument.Load(Path.Combine(baseDir, "Properties", "AndroidManifest.xml")).Root;
            PackageName = (string)root.Attribute("package");
            VersionName = (string)root.Attribute(android + "versionName");
            VersionCode = (int)root.Attribute(android + "versionCode");

            Application.Context = new Application();
            BillingStore.Reset();
        }

        // ---- resources ----

        void Register(string kind, string name, int id)
        {
            if (!ids.TryGetValue(kind, out var map)) ids[kind] = map = new();
            map[name] = id;
            names[id] = name;
        }

        internal int IdOf(string kind, string name)
        {
            if (ids.TryGetValue(kind, out var map) && map.TryGetValue(name, out int id)) return id;
            Register(kind, name, ++nextId);
            return nextId;
        }

        /// <summary>The id of a reference such as "@+id/name".</summary>
        internal int IdOf(string reference)
        {
            var parts = reference.TrimStart('@', '+').Split('/');
            return IdOf(parts[0], parts[1]);
        }

        internal string NameOf(int id) => names.TryGetValue(id, out var n) ? n : null;
        internal string ValueOf(string kind, int id) => NameOf(id) is string n && values.TryGetValue(kind + "/" + n, out var v) ? v : null;

        IEnumerable<string> Files(string folder) => Directory.GetFiles(Path.Combine(resFolder, folder), "*.xml");

        internal XDocument LoadXml(string folder, int id)
        {
            string name = NameOf(id);
            var file = Files(folder).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
            return XDocument.Load(file ?? throw new Content.Res.Resources.NotFoundException($"No {folder} resource {name ?? id.ToString("x")}"));
        }

        /// <summary>The app's (or the stand-in's) class of a layout's dotted name, ignoring the namespace's case.</summary>
        internal Type AppType(string name) => types.FirstOrDefault(t =>
            string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase));

        // ---- activities, windows, toasts ----

        internal void StartActivity(Intent intent, Activity caller, int requestCode)
        {
            // Only an intent whose Component is an Activity type starts anything, and it starts on
            // a later looper turn. Any other intent is only added to SentIntents and logged.
            // Android would hand it to another app, or throw ActivityNotFoundException when
            // nothing matches it.
            if (intent.Component != null && typeof(Activity).IsAssignableFrom(intent.Component))
                Looper.Post(() => Create(intent, caller, requestCode, null));
            else
            {
                SentIntents.Add(intent);
                log.AppendLine("intent: " + intent);
            }
        }

        /// <summary>
        /// The new activity goes on top with only OnCreate and then OnResume called. The activity
        /// below gets no pause, and there is no onStart. On Android, each of these lifecycle steps
        /// runs.
        /// </summary>
        void Create(Intent intent, Activity caller, int requestCode, Bundle state)
        {
            var a = (Activity)Activator.CreateInstance(intent.Component);
            a.Intent = intent; a.Caller = caller; a.RequestCode = requestCode;
            stack.Add(a);
            a.OnCreate(state);
            if (!a.IsFinishing) a.OnResume();
        }

        /// <summary>
        /// Here the closing activity's OnDestroy runs first. The caller then gets OnActivityResult,
        /// always with null data and only while it is still on the stack, and then OnResume. On
        /// Android, the caller receives its result and resumes before the closing activity is
        /// stopped and destroyed.
        /// </summary>
        internal void Destroy(Activity a)
        {
            bool wasTop = a == Top;
            if (!stack.Remove(a)) return;
            a.Windows.Clear();
            a.OnDestroy();
            if (a.RequestCode >= 0 && stack.Contains(a.Caller)) a.Caller.OnActivityResult(a.RequestCode, a.ResultCode, null);
            if (wasTop && Top != null) Top.OnResume();
        }

        internal void AddWindow(Activity owner, object window) => (owner ?? Top)?.Windows.Add(window);
        internal void RemoveWindow(object window) => stack.ForEach(a => a.Windows.Remove(window));

        internal void ShowToast(string text)
        {
            Toasts.Add(text);
            log.AppendLine("toast: " + text);
        }

        void Error(Exception e)
        {
            if (e is TargetInvocationException { InnerException: not null } t) e = t.InnerException;
            Errors.Add(e);
            log.AppendLine("error: " + e);
        }

        // ---- running ----

        /// <summary>Each step runs on the looper until idle (or the time limit); then what happened is reported.</summary>
        string Exec(double seconds, params Action[] steps)
        {
            Steps(seconds, steps);
            return log + "top: " + TopLine() + "\n";
        }

        void Steps(double seconds, Action[] steps)
        {
            log.Clear();
            bool idle = true, failed = false;
            foreach (var step in steps.DefaultIfEmpty(() => { }))
            {
                Looper.Post(() =>
                {
                    if (failed) return;
                    try { step(); }
                    catch (CommandException c) { failed = true; log.AppendLine("? " + c.Message); }
                });
                idle &= Looper.Pump(TimeSpan.FromSeconds(seconds), Error);
            }
            if (!idle) log.AppendLine($"busy: still working after {seconds} s");
        }

        string TopLine() => Top == null ? "(none: the app is closed)" : Top.GetType().Name + string.Concat(Top.Windows.Select(w => " + " + w switch
        {
            DatePickerDialog => "date picker",
            ProgressDialog => "progress",
            Dialog d => "dialog " + Q(d.Title ?? d.Message ?? ""),
            _ => "popup"
        }));

        /// <summary>Starts the activity whose [Activity] has MainLauncher = true.</summary>
        public string Launch()
        {
            var main = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("No activity has MainLauncher = true");
            return Exec(TimeLimit, () => StartActivity(new Intent { Component = main }, null, -1));
        }

        /// <summary>One command of the start (the README's list): screen, tap, row, hold, drag, nav, type, dialog, date, touch,
        /// shot, back, rotate, wait (the start itself reads quit).</summary>
        public string Run(string command)
        {
            var w = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string Rest(int from) => string.Join(' ', command.Trim().Split(' ', from + 1, StringSplitOptions.RemoveEmptyEntries).Skip(from));
            int N(int i) => i < w.Length && int.TryParse(w[i], out int n) ? n : throw new CommandException("expected a number: " + command);
            switch (w[0])
            {
                case "screen": Steps(TimeLimit, Array.Empty<Action>()); return log + Screen();
                case "tap" when w.Length >= 4: return Exec(TimeLimit, () => Tap(RowView(List(w[1]), N(2)).FindViewById(IdOf("id", w[3])) ?? throw new CommandException("no view " + w[3] + " in row " + w[2])));
                case "tap" when w.Length == 2: return Exec(TimeLimit, () => Tap(Find(w[1])));
                case "row" when w.Length == 3: return Exec(TimeLimit, () => { var l = List(w[1]); RowView(l, N(2)); l.PerformItemClick(N(2)); });
                case "hold" when w.Length == 3: return Exec(TimeLimit, Touch(w[1], "down", N(2)), () => LongClick(List(w[1]), N(2)), Touch(w[1], "up", N(2)));
                case "drag" when w.Length == 4:
                    {
                        int from = N(2), to = N(3), steps = Math.Abs(to - from) * 4;
                        var moves = Enumerable.Range(1, steps).Select(k => Touch(w[1], "move", from, Math.Sign(to - from) * k * ListView.RowHeight / 4));
                        return Exec(TimeLimit, new[] { Touch(w[1], "down", from), () => LongClick(List(w[1]), from) }.Concat(moves)
                            .Append(Touch(w[1], "up", from, (to - from) * ListView.RowHeight)).ToArray());
                    }
                case "nav" when w.Length == 2: return Exec(TimeLimit, () => Nav(w[1]));
                case "type" when w.Length >= 2: return Exec(TimeLimit, () => (Find(w[1]) as TextView ?? throw new CommandException(w[1] + " is not a text field")).Text = Rest(2));
                case "dialog" when w.Length >= 2: return Exec(TimeLimit, () => Choose(Rest(1)));
                case "date" when w.Length == 2:
                    return Exec(TimeLimit, () =>
                    {
                        var d = Top?.Windows.OfType<DatePickerDialog>().LastOrDefault() ?? throw new CommandException("no date picker");
                        var date = DateTime.ParseExact(w[1], "yyyy-MM-dd", CultureInfo.InvariantCulture);
                        d.DatePicker.UpdateDate(date.Year, date.Month - 1, date.Day);
                        d.Choose(Dialog.Positive);
                    });
                case "touch" when w.Length is 5 or 7:
                    return Exec(TimeLimit, () =>
                    {
                        var p = w.Skip(3).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                        bool two = p.Length == 4;
                        var action = w[2] switch
                        {
                            "down" => two ? MotionEventActions.Pointer2Down : MotionEventActions.Down,
                            "move" => MotionEventActions.Move,
                            "up" => two ? MotionEventActions.Pointer2Up : MotionEventActions.Up,
                            _ => throw new CommandException("touch ID down|move|up X Y [X2 Y2]")
                        };
                        Find(w[1]).DispatchTouchEvent(new MotionEvent(action, two ? new[] { p[0], p[2] } : new[] { p[0] }, two ? new[] { p[1], p[3] } : new[] { p[1] }));
                    });
                case "shot" when w.Length == 3: return Exec(TimeLimit, () => { if (!SavePng(w[1], w[2])) throw new CommandException("no canvas view " + w[1]); log.AppendLine("saved " + w[2]); });
                case "back": return Exec(TimeLimit, Back);
                case "rotate": return Exec(TimeLimit, Rotate);
                case "wait":
                    {
                        double s = w.Length > 1 ? double.Parse(w[1], CultureInfo.InvariantCulture) : TimeLimit;
                        if (w.Length > 1) Thread.Sleep(TimeSpan.FromSeconds(s));
                        return Exec(s);
                    }
                default: return "? unknown command: " + command + "\n";
            }
        }

        // ---- commands ----

        static bool Shown(View v) => v.Visibility == ViewStates.Visible && (v.Parent is not View p || Shown(p));

        /// <summary>The root a tap reaches: the popup on top, else the activity's content (a dialog on top blocks it).</summary>
        View Root()
        {
            var top = Top ?? throw new CommandException("the app is closed");
            return top.Windows.LastOrDefault() switch
            {
                null => top.ContentView,
                PopupWindow p => p.ContentView,
                _ => throw new CommandException("a dialog is on top (use dialog, date or back)")
            };
        }

        View Find(string idName)
        {
            int id = IdOf("id", idName);
            var root = Root();
            var v = root?.Find(x => x.Id == id && Shown(x)) ?? root?.Find(x => x.Id == id);
            if (v == null) throw new CommandException("no view " + idName);
            if (!Shown(v)) throw new CommandException(idName + " is not visible");
            return v;
        }

        ListView List(string idName) => Find(idName) as ListView ?? throw new CommandException(idName + " is not a list");

        static View RowView(ListView list, int pos) => list.GetChildAt(pos) ?? throw new CommandException($"no row {pos} (the list has {list.ChildCount})");

        static void Tap(View v)
        {
            if (!Shown(v)) throw new CommandException("not visible");
            if (!v.Enabled) throw new CommandException("disabled");
            v.PerformClick();
        }

        static void LongClick(ListView list, int pos) { RowView(list, pos); list.PerformItemLongClick(pos); }

        Action Touch(string listId, string what, int pos, int dy = 0) => () =>
        {
            var list = List(listId);
            float y = pos * ListView.RowHeight + ListView.RowHeight / 2 + dy;
            var action = what == "down" ? MotionEventActions.Down : what == "up" ? MotionEventActions.Up : MotionEventActions.Move;
            list.DispatchTouchEvent(new MotionEvent(action, new[] { list.Resources.DisplayMetrics.WidthPixels / 2f }, new[] { y }));
        };

        void Nav(string idName)
        {
            int id = IdOf("id", idName);
            var bar = Root().Find(v => v is NavigationBarView n && n.Menu.FindItem(id) != null && Shown(v)) as NavigationBarView
                ?? throw new CommandException("no bottom bar item " + idName);
            var item = (Views.MenuItem)bar.Menu.FindItem(id);
            if (!item.IsVisible || !item.IsEnabled) throw new CommandException(idName + " is disabled");
            bar.Select(item);
        }

        void Choose(string what)
        {
            var d = Top?.Windows.OfType<Dialog>().LastOrDefault() ?? throw new CommandException("no dialog");
            bool Same(string s) => string.Equals(s, what, StringComparison.OrdinalIgnoreCase);
            var items = d.Items ?? Array.Empty<string>();
            int which = what switch
            {
                "positive" => Dialog.Positive,
                "negative" => Dialog.Negative,
                "neutral" => Dialog.Neutral,
                _ when int.TryParse(what, out int i) && i >= 0 && i < items.Length => i,
                _ when Array.FindIndex(items, Same) is int i && i >= 0 => i,
                _ => d.Buttons.Where(b => Same(b.Value.Text)).Select(b => (int?)b.Key).FirstOrDefault() ?? throw new CommandException("the dialog has no " + what)
            };
            if (which < 0 && !d.Buttons.ContainsKey(which)) throw new CommandException("the dialog has no " + what + " button");
            d.Choose(which);
        }

        void Back()
        {
            var top = Top ?? throw new CommandException("the app is closed");
            switch (top.Windows.LastOrDefault())
            {
                case Dialog d: if (d.Cancelable) d.Cancel(); break;
                case PopupWindow p when p.Focusable: p.Dismiss(); break;
                default: top.OnBackPressed(); break;
            }
        }

        /// <summary>Recreates the top activity with its saved state, unless its [Activity] handles orientation itself.</summary>
        void Rotate()
        {
            var a = Top ?? throw new CommandException("the app is closed");
            // An activity whose ConfigurationChanges include Orientation stays alive. It gets a
            // newly constructed Configuration rather than one that describes the new orientation,
            // as Android would send.
            if ((a.GetType().GetCustomAttribute<ActivityAttribute>()?.ConfigurationChanges ?? 0).HasFlag(ConfigChanges.Orientation))
            {
                a.OnConfigurationChanged(new Content.Res.Configuration());
                return;
            }
            // The old instance gets OnSaveInstanceState and then OnDestroy, with no onPause or
            // onStop. The new one sees the saved Bundle only in OnCreate. The host never calls
            // OnRestoreInstanceState, which Android calls after onStart.
            a.IsChangingConfigurations = true;
            var dialogs = a.FragmentManager.ShownDialogs;
            var state = new Bundle();
            a.OnSaveInstanceState(state);
            stack.Remove(a);
            a.Windows.Clear();
            a.OnDestroy();
            Create(a.Intent, a.Caller, a.RequestCode, state);
            // The fragment manager brings shown dialog fragments back on the new activity.
            foreach (var f in dialogs)
            {
                // Each shown dialog fragment is rebuilt from its type's parameterless constructor
                // with the old Arguments and Tag. Unlike Android, the fragment's own saved
                // instance state is not carried over, so anything it kept outside Arguments is
                // lost.
                var again = (DialogFragment)Activator.CreateInstance(f.GetType());
                again.Arguments = f.Arguments;
                Top.FragmentManager.Add(again, f.Tag);
            }
        }

        /// <summary>Saves the last frame of the SKCanvasView with this id name (painting it first if it has none).</summary>
        public bool SavePng(string viewIdName, string file)
        {
            int id = IdOf("id", viewIdName);
            if (Top?.ContentView?.Find(v => v.Id == id && v is SKCanvasView) is not SKCanvasView view) return false;
            if (view.LastFrame == null) view.Paint();
            using var data = view.LastFrame.Encode(SKEncodedImageFormat.Png, 100);
            File.WriteAllBytes(file, data.ToArray());
            return true;
        }

        // ---- the screen ----

        static string Q(string s) => "\"" + (s.Length > 160 ? s.Substring(0, 160) + "…" : s).Replace("\n", "\\n") + "\"";

        static readonly Type[] plain = { typeof(LinearLayout), typeof(ScrollView), typeof(RadioGroup), typeof(AndroidX.AppCompat.Widget.Toolbar) };

        /// <summary>The top activity, then each dialog, popup or picker on top: every visible view with its id name, type,
        /// text, state and image, and list rows by position.</summary>
        public string Screen()
        {
            var sb = new StringBuilder();
            var top = Top;
            if (top == null) return "(no activity: the app is closed)\n";
            sb.AppendLine(top.GetType().Name);
            Dump(top.ContentView, sb);
            foreach (var w in top.Windows)
            {
                switch (w)
                {
                    case DatePickerDialog p:
                        sb.AppendLine($"date picker {p.DatePicker.Date:yyyy-MM-dd} (from {DatePicker.Day(p.DatePicker.MinDate):yyyy-MM-dd} to {DatePicker.Day(p.DatePicker.MaxDate):yyyy-MM-dd})");
                        break;
                    case Dialog d:
                        sb.AppendLine((d is ProgressDialog ? "progress" : "dialog") + (d.Title != null ? " " + Q(d.Title) : "") + (d.IconId != 0 ? " <" + NameOf(d.IconId) + ">" : ""));
                        if (d.Message != null) sb.AppendLine("  message " + Q(d.Message));
                        for (int i = 0; i < (d.Items?.Length ?? 0); i++) sb.AppendLine($"  [{i}] {Q(d.Items[i])}");
                        foreach (var b in d.Buttons.OrderBy(b => b.Key).Reverse())
                            sb.AppendLine($"  {(b.Key == Dialog.Positive ? "positive" : b.Key == Dialog.Negative ? "negative" : "neutral")} {Q(b.Value.Text ?? "")}");
                        break;
                    case PopupWindow p:
                        sb.AppendLine("popup");
                        Dump(p.ContentView, sb);
                        break;
                }
            }
            return sb.ToString();
        }

        void Dump(View v, StringBuilder sb)
        {
            if (v == null || v.Visibility != ViewStates.Visible) return;
            var parts = Parts(v);
            string id = NameOf(v.Id);
            if ((id != null && !plain.Contains(v.GetType())) || parts.Count > 0)
                sb.AppendLine("  " + (id ?? "-") + " " + v.GetType().Name + (parts.Count > 0 ? " " + string.Join(" ", parts) : ""));
            if (v is ListView list)
            {
                for (int i = 0; i < list.ChildCount; i++)
                {
                    var row = list.GetChildAt(i);
                    var texts = new List<string>();
                    RowParts(row, texts);
                    sb.AppendLine($"    [{i}] " + (row.Visibility != ViewStates.Visible ? "(hidden)" : string.Join(" | ", texts)));
                }
                return;
            }
            foreach (var c in v.Children) Dump(c, sb);
        }

        void RowParts(View v, List<string> texts)
        {
            if (v.Visibility != ViewStates.Visible) return;
            // A row's own state (its background) follows the texts of the views in it.
            foreach (var c in v.Children) RowParts(c, texts);
            texts.AddRange(Parts(v));
        }

        List<string> Parts(View v)
        {
            var parts = new List<string>();
            if (v is TextView t && t.Text.Length > 0) parts.Add(Q(t.Text));
            if (v is CompoundButton c) parts.Add(c.Checked ? "[x]" : "[ ]");
            if (v is ImageView i && i.DrawableId != 0) parts.Add("<" + NameOf(i.DrawableId) + ">");
            if (v is ProgressBar p) parts.Add(p.Progress + "%");
            if (v is NavigationBarView n)
                parts.Add(string.Join(" | ", ((Menu)n.Menu).Items.Where(m => m.IsVisible).Select(m =>
                    NameOf(m.ItemId) + (m.Title != null ? " " + Q(m.Title) : "") + (m.IsChecked ? " *" : "") + (m.IsEnabled ? "" : " (disabled)"))));
            if (!v.Enabled) parts.Add("(disabled)");
            if (v.BackgroundColor is Android.Graphics.Color b && b.A != 0) parts.Add($"(background #{b.R:x2}{b.G:x2}{b.B:x2})");
            return parts;
        }
    }
}
