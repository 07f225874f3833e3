// Stand-in for Android.Views: View, ViewGroup, MotionEvent, menus, ViewPropertyAnimator and LayoutInflater, which
// builds views from the app's layout XML (Resources/layout) on the stand-in device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Device;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { CenterVertical = 16, Center = 17 }

    [Flags]
    public enum SoftInput { AdjustPan = 32 }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, PointerDown = 5, PointerUp = 6, Pointer2Down = 261, Pointer2Up = 262 }

    public class MotionEvent : Java.Lang.Object
    {
        readonly float[] xs, ys;
        internal MotionEvent(MotionEventActions action, float[] xs, float[] ys) { Action = action; this.xs = xs; this.ys = ys; }

        public MotionEventActions Action { get; }
        public int PointerCount => xs.Length;
        public float GetX(int pointerIndex) => xs[pointerIndex];
        public float GetY(int pointerIndex) => ys[pointerIndex];
        /// <summary>
        /// Pressure is always 1 here, whereas a real touch event reports what the screen measured.
        /// </summary>
        public float GetPressure(int pointerIndex) => 1f;
    }

    public class View : Java.Lang.Object
    {
        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        readonly Dictionary<int, Java.Lang.Object> tags = new();

        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }

        public Context Context { get; }
        public Content.Res.Resources Resources => Context.Resources;
        public int Id { get; set; } = -1;
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public float Alpha { get; set; } = 1f;
        public float TranslationY { get; set; }
        public IViewParent Parent { get; internal set; }

        public event EventHandler Click;
        public event EventHandler<TouchEventArgs> Touch;

        public Java.Lang.Object GetTag(int key) => tags.TryGetValue(key, out var v) ? v : null;
        public void SetTag(int key, Java.Lang.Object tag) => tags[key] = tag;
        public Color? BackgroundColor { get; private set; }
        public void SetBackgroundColor(Color color) => BackgroundColor = color;
        public void ClearAnimation() { }

        public virtual bool PerformClick()
        {
            if (Click == null) return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        public bool DispatchTouchEvent(MotionEvent e)
        {
            // The event goes only to this view's own Touch handlers. Android's ViewGroup would
            // first route it to the child under the pointer, and it would fall back to
            // OnTouchEvent when no listener handles it.
            if (Touch == null || !Enabled) return false;
            var args = new TouchEventArgs(true, e);
            Touch(this, args);
            return args.Handled;
        }
        /// <summary>
        /// Nothing is redrawn here. On Android, Invalidate schedules a new draw pass.
        /// </summary>
        public virtual void Invalidate() { }
        public bool Post(Action action) { DeviceHost.Current.Looper.Post(action); return true; }
        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);

        public View FindViewById(int id) => Find(v => v.Id == id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        internal virtual View Find(Func<View, bool> match) => match(this) ? this : null;
        internal virtual IEnumerable<View> Children => Enumerable.Empty<View>();
    }

    public interface IViewParent { }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new();
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        /// <summary>
        /// There is no check that the child already has a parent. Android throws
        /// IllegalStateException when it does.
        /// </summary>
        public void AddView(View child) { children.Add(child); child.Parent = this; }
        public void RemoveAllViews() { children.ForEach(c => c.Parent = null); children.Clear(); }
        internal override IEnumerable<View> Children => children;
        internal override View Find(Func<View, bool> match) =>
            match(this) ? this : children.Select(c => c.Find(match)).FirstOrDefault(v => v != null);
    }

    public class ViewPropertyAnimator : Java.Lang.Object
    {
        float? alpha;
        Java.Lang.IRunnable endAction;

        internal ViewPropertyAnimator(View view)
        {
            // Starts on the next turn of the looper, as Android's animator does; the end values apply at once.
            view.Post(() =>
            {
                if (alpha.HasValue) view.Alpha = alpha.Value;
                endAction?.Run();
            });
        }

        /// <summary>
        /// The duration is ignored, so the end values land on the next looper turn however long the
        /// animation was meant to take.
        /// </summary>
        public ViewPropertyAnimator SetDuration(long duration) => this;
        public ViewPropertyAnimator Alpha(float value) { alpha = value; return this; }
        public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable runnable) { endAction = runnable; return this; }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        Drawable Icon { get; }
        IMenuItem SetTitle(string title);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        int Size();
    }

    class MenuItem : Java.Lang.Object, IMenuItem
    {
        public int ItemId { get; set; }
        public string Title { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public bool IsChecked { get; set; }
        public Drawable Icon { get; } = new Drawable();
        public IMenuItem SetTitle(string title) { Title = title; return this; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
    }

    class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItem> Items = new();
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
        public IMenuItem GetItem(int index) => Items[index];
        public int Size() => Items.Count;

        /// <summary>Adds the items of Resources/menu/NAME.xml (groups flattened).</summary>
        internal void Inflate(int menuRes)
        {
            var h = DeviceHost.Current;
            foreach (var e in h.LoadXml("menu", menuRes).Descendants("item"))
            {
                Items.Add(new MenuItem
                {
                    ItemId = h.IdOf(LayoutInflater.A(e, "id")),
                    Title = LayoutInflater.A(e, "title"),
                    IsVisible = LayoutInflater.A(e, "visible") != "false",
                });
            }
        }
    }

    /// <summary>Builds a view tree from Resources/layout/NAME.xml: element names map to the stand-in widgets, dotted
    /// names to the app's class of that name (namespace case ignored); android:id, text and visibility are read;
    /// &lt;fragment android:name&gt; creates and registers the fragment.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly Dictionary<string, Type> widgets = new(StringComparer.OrdinalIgnoreCase)
        {
            ["TextView"] = typeof(Widget.TextView), ["Button"] = typeof(Widget.Button), ["EditText"] = typeof(Widget.EditText),
            ["ImageView"] = typeof(Widget.ImageView), ["ImageButton"] = typeof(Widget.ImageButton), ["ListView"] = typeof(Widget.ListView),
            ["RadioButton"] = typeof(Widget.RadioButton), ["RadioGroup"] = typeof(Widget.RadioGroup), ["ProgressBar"] = typeof(Widget.ProgressBar),
            ["LinearLayout"] = typeof(Widget.LinearLayout), ["ScrollView"] = typeof(Widget.ScrollView),
        };

        readonly Context context;
        internal LayoutInflater(Context context) { this.context = context; }

        /// <summary>The app passes no root to attach to, so the built view is returned as is.</summary>
        public View Inflate(int resource, ViewGroup root) => Build(DeviceHost.Current.LoadXml("layout", resource).Root);
        /// <summary>
        /// attachToRoot is ignored as well. Android would add the view to a non-null root and
        /// return that root instead.
        /// </summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Inflate(resource, root);

        internal static string A(XElement e, string name) => (string)e.Attributes().FirstOrDefault(a => a.Name.LocalName == name);

        View Build(XElement e)
        {
            var h = DeviceHost.Current;
            string tag = e.Name.LocalName;
            if (tag == "fragment") return BuildFragment(e);
            // An unknown tag throws InvalidOperationException, where Android's inflater throws
            // InflateException.
            var type = (tag.Contains('.') ? h.AppType(tag) : widgets.GetValueOrDefault(tag)) ?? throw new InvalidOperationException("Unknown view " + tag);
            View v;
            // Every view is constructed with null attributes. Only id, visibility and text are
            // read afterwards, so other layout attributes never reach the view, unlike on Android.
            try { v = (View)type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) }).Invoke(new object[] { context, null }); }
            catch (TargetInvocationException x) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(x.InnerException); throw; }

            if (A(e, "id") != null) v.Id = h.IdOf(A(e, "id"));
            v.Visibility = A(e, "visibility") switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };
            if (v is Widget.TextView t && A(e, "text") != null) t.Text = A(e, "text");
            if (v is ViewGroup g)
                foreach (var child in e.Elements().Select(Build)) g.AddView(child);
            return v;
        }

        View BuildFragment(XElement e)
        {
            var h = DeviceHost.Current;
            var fragment = (App.Fragment)Activator.CreateInstance(h.AppType(A(e, "name")));
            int id = h.IdOf(A(e, "id"));
            ((App.Activity)context).FragmentManager.Attach(fragment, null, id);
            fragment.OnCreate(null);
            var view = fragment.OnCreateView(this, null, null);
            if (view.Id == -1) view.Id = id;
            return view;
        }
    }
}
