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
using Android.OS;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { NoGravity = 0, Left = 3, Right = 5, Top = 48, Bottom = 80, CenterVertical = 16, CenterHorizontal = 1, Center = 17, Start = 8388611, End = 8388613 }

    [Flags]
    public enum SoftInput { StateUnspecified = 0, AdjustResize = 16, AdjustPan = 32, AdjustNothing = 48 }

    public enum MotionEventActions
    {
        Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, PointerDown = 5, PointerUp = 6,
        Pointer1Down = 5, Pointer1Up = 6, Pointer2Down = 261, Pointer2Up = 262, Pointer3Down = 517, Pointer3Up = 518,
        Mask = 255, PointerIndexMask = 65280, PointerIndexShift = 8
    }

    public class MotionEvent : Java.Lang.Object
    {
        readonly float[] xs, ys;
        internal MotionEvent(MotionEventActions action, float[] xs, float[] ys) { Action = action; this.xs = xs; this.ys = ys; }

        public MotionEventActions Action { get; }
        public int PointerCount => xs.Length;
        public float GetX(int pointerIndex) => xs[pointerIndex];
        public float GetY(int pointerIndex) => ys[pointerIndex];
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
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }

        public Context Context { get; }
        public Content.Res.Resources Resources => Context.Resources;
        public int Id { get; set; } = -1;
        public ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public float Alpha { get; set; } = 1f;
        public float TranslationY { get; set; }
        public IViewParent Parent { get; internal set; }
        public int Top { get; internal set; }
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public Color BackgroundColor { get; private set; } = Color.Transparent;

        public event EventHandler Click;
        public event EventHandler<TouchEventArgs> Touch;

        public Java.Lang.Object GetTag(int key) => tags.TryGetValue(key, out var v) ? v : null;
        public void SetTag(int key, Java.Lang.Object tag) => tags[key] = tag;
        public void SetBackgroundColor(Color color) => BackgroundColor = color;
        public void ClearAnimation() { }

        public virtual bool PerformClick()
        {
            if (Click == null) return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (Touch != null && Enabled)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled) return true;
            }
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e) => false;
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
        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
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
                    Title = h.Text(LayoutInflater.A(e, "title")),
                    IsVisible = LayoutInflater.A(e, "visible") != "false",
                    IsEnabled = LayoutInflater.A(e, "enabled") != "false",
                    IsChecked = LayoutInflater.A(e, "checked") == "true",
                });
            }
        }
    }

    /// <summary>Builds a view tree from Resources/layout/NAME.xml: element names map to the stand-in widgets, dotted
    /// names to the app's class of that name (namespace case ignored); android:id, text, visibility, enabled,
    /// checked, src and app:menu are read; &lt;fragment android:name&gt; creates and registers the fragment;
    /// &lt;include layout&gt; inflates that layout in place.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly Dictionary<string, Type> widgets = new(StringComparer.OrdinalIgnoreCase)
        {
            ["View"] = typeof(View), ["TextView"] = typeof(Widget.TextView), ["Button"] = typeof(Widget.Button), ["EditText"] = typeof(Widget.EditText),
            ["ImageView"] = typeof(Widget.ImageView), ["ImageButton"] = typeof(Widget.ImageButton), ["ListView"] = typeof(Widget.ListView),
            ["RadioButton"] = typeof(Widget.RadioButton), ["RadioGroup"] = typeof(Widget.RadioGroup), ["ProgressBar"] = typeof(Widget.ProgressBar),
            ["LinearLayout"] = typeof(Widget.LinearLayout), ["RelativeLayout"] = typeof(Widget.RelativeLayout),
            ["FrameLayout"] = typeof(Widget.FrameLayout), ["ScrollView"] = typeof(Widget.ScrollView),
            ["Toolbar"] = typeof(AndroidX.AppCompat.Widget.Toolbar), ["BottomNavigationView"] = typeof(Google.Android.Material.BottomNavigation.BottomNavigationView),
            ["SKCanvasView"] = typeof(SkiaSharp.Views.Android.SKCanvasView),
        };

        readonly Context context;
        internal LayoutInflater(Context context) { this.context = context; }

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Build(DeviceHost.Current.LoadXml("layout", resource).Root);
            if (root == null || !attachToRoot) return view;
            root.AddView(view);
            return root;
        }

        internal static string A(XElement e, string name) => (string)e.Attributes().FirstOrDefault(a => a.Name.LocalName == name);

        class Attrs : IAttributeSet
        {
            readonly XElement e;
            public Attrs(XElement e) { this.e = e; }
            public string GetAttributeValue(string namespaceUri, string name) => A(e, name);
        }

        View Build(XElement e)
        {
            var h = DeviceHost.Current;
            string tag = e.Name.LocalName;
            if (tag == "include")
            {
                var inc = Inflate(h.IdOf(A(e, "layout")), null);
                if (A(e, "id") != null) inc.Id = h.IdOf(A(e, "id"));
                return inc;
            }
            if (tag == "fragment") return BuildFragment(e);
            var type = TypeFor(tag, e.HasElements);
            if (type == null) return null;
            var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            View v;
            try { v = (View)(ctor != null ? ctor.Invoke(new object[] { context, new Attrs(e) }) : Activator.CreateInstance(type, context)); }
            catch (TargetInvocationException x) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(x.InnerException); throw; }

            if (A(e, "id") != null) v.Id = h.IdOf(A(e, "id"));
            v.Visibility = A(e, "visibility") switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };
            if (A(e, "enabled") == "false") v.Enabled = false;
            if (v is Widget.TextView t && A(e, "text") != null) t.Text = h.Text(A(e, "text"));
            if (v is Widget.CompoundButton c && A(e, "checked") == "true") c.Checked = true;
            if (v is Widget.ImageView iv && (A(e, "src") ?? A(e, "srcCompat")) is string src) iv.SetImageResource(h.IdOf(src));
            if (v is Google.Android.Material.Navigation.NavigationBarView nav && A(e, "menu") != null) nav.InflateMenu(h.IdOf(A(e, "menu")));
            if (v is ViewGroup g)
                foreach (var child in e.Elements().Select(Build).Where(c => c != null)) g.AddView(child);
            return v;
        }

        Type TypeFor(string tag, bool hasChildren)
        {
            if (!tag.Contains('.')) return widgets.TryGetValue(tag, out var w) ? w : char.IsUpper(tag[0]) ? (hasChildren ? typeof(ViewGroup) : typeof(View)) : null;
            return DeviceHost.Current.AppType(tag)
                ?? (widgets.TryGetValue(tag.Substring(tag.LastIndexOf('.') + 1), out var known) ? known : null)
                ?? (tag.EndsWith("Layout") ? typeof(ViewGroup) : hasChildren ? typeof(ViewGroup) : typeof(View));
        }

        View BuildFragment(XElement e)
        {
            var h = DeviceHost.Current;
            var type = h.AppType(A(e, "name") ?? A(e, "class")) ?? throw new InvalidOperationException("Unknown fragment " + (A(e, "name") ?? A(e, "class")));
            var activity = (App.Activity)context;
            var fragment = (App.Fragment)Activator.CreateInstance(type);
            int id = h.IdOf(A(e, "id"));
            activity.FragmentManager.Attach(fragment, A(e, "tag"), id);
            fragment.OnCreate(null);
            var view = fragment.OnCreateView(this, null, null) ?? new View(context);
            if (view.Id == -1) view.Id = id;
            return view;
        }
    }
}
