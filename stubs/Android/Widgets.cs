// Stand-in for Android.Widget (text, buttons, images, lists and adapters, toasts, popups), Android.Text, AndroidX
// Toolbar, Material's bottom navigation (ViewPager, ContextCompat and tabs: names only), and SkiaSharp.Views.Android
// .SKCanvasView (painting with the real SkiaSharp onto a real SKSurface).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Device;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs { }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0 }

    public class Toast : Java.Lang.Object
    {
        string text;
        /// <summary>
        /// The duration is ignored, and ToastLength has only Short; Android also has Long and shows
        /// the toast for the time chosen.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };
        public void Show() => DeviceHost.Current.ShowToast(text);
    }

    public class TextView(Context context, IAttributeSet attrs) : View(context, attrs)
    {
        string text = "";

        public event EventHandler<TextChangedEventArgs> TextChanged;

        /// <summary>Setting the text raises TextChanged, as Android's setText does.</summary>
        public string Text
        {
            get => text;
            set
            {
                text = value ?? "";
                TextChanged?.Invoke(this, new TextChangedEventArgs());
            }
        }
        public float TextSize { get; set; } = 14;
        public GravityFlags Gravity { get; set; }
        public Color TextColor { get; private set; } = Color.Black;
        public void SetTextColor(Color color) => TextColor = color;
    }

    public class Button(Context context, IAttributeSet attrs) : TextView(context, attrs) { }
    public class EditText(Context context, IAttributeSet attrs) : TextView(context, attrs) { }

    public class CompoundButton(Context context, IAttributeSet attrs) : Button(context, attrs)
    {
        bool isChecked;

        /// <summary>Checking a RadioButton unchecks the other RadioButtons of its RadioGroup.</summary>
        public bool Checked
        {
            get => isChecked;
            set
            {
                isChecked = value;
                if (value && this is RadioButton && Parent is RadioGroup g)
                    foreach (var other in g.Buttons.Where(b => b != this)) other.isChecked = false;
            }
        }

        public virtual void Toggle() => Checked = !Checked;
        public override bool PerformClick() { Toggle(); return base.PerformClick(); }
    }

    public class RadioButton(Context context, IAttributeSet attrs) : CompoundButton(context, attrs)
    {
        public override void Toggle() { if (!Checked) Checked = true; }
    }

    public class ImageView(Context context, IAttributeSet attrs) : View(context, attrs)
    {
        /// <summary>The drawable resource id shown (0: none).</summary>
        public int DrawableId { get; private set; }
        /// <summary>
        /// Only the id is recorded and nothing is loaded or drawn, whereas Android's
        /// SetImageResource loads the drawable and shows it.
        /// </summary>
        public void SetImageResource(int resId) => DrawableId = resId;
    }

    public class ImageButton(Context context, IAttributeSet attrs) : ImageView(context, attrs) { }

    public class ProgressBar(Context context, IAttributeSet attrs) : View(context, attrs) { public int Progress { get; set; } }

    public class LinearLayout(Context context, IAttributeSet attrs) : ViewGroup(context, attrs) { }
    public class FrameLayout(Context context, IAttributeSet attrs) : ViewGroup(context, attrs) { }
    public class ScrollView(Context context, IAttributeSet attrs) : FrameLayout(context, attrs) { }

    public class RadioGroup(Context context, IAttributeSet attrs) : LinearLayout(context, attrs)
    {
        internal IEnumerable<RadioButton> Buttons => Children.OfType<RadioButton>();
    }

    public class DatePicker(Context context, IAttributeSet attrs) : FrameLayout(context, attrs)
    {
        /// <summary>Bounds in milliseconds since the epoch, read in the device's time zone as Android does.</summary>
        public long MinDate { get; set; } = new DateTimeOffset(1900, 1, 1, 0, 0, 0, TimeSpan.Zero).ToUnixTimeMilliseconds();
        public long MaxDate { get; set; } = new DateTimeOffset(2100, 12, 31, 0, 0, 0, TimeSpan.Zero).ToUnixTimeMilliseconds();
        DateTime date = DateTime.Today;
        /// <summary>The date shown, held within MinDate..MaxDate.</summary>
        internal DateTime Date => date < Day(MinDate) ? Day(MinDate) : date > Day(MaxDate) ? Day(MaxDate) : date;
        internal static DateTime Day(long ms) => DateTimeOffset.FromUnixTimeMilliseconds(ms).LocalDateTime.Date;

        /// <summary>Month is 0-based.</summary>
        public void UpdateDate(int year, int month, int dayOfMonth) => date = new DateTime(year, month + 1, dayOfMonth);
    }

    public interface IListAdapter
    {
        int Count { get; }
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal event Action Changed;
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public void NotifyDataSetChanged() => Changed?.Invoke();
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public class AdapterView(Context context, IAttributeSet attrs) : ViewGroup(context, attrs)
    {
        public class ItemClickEventArgs(int position) : EventArgs
        {
            public int Position { get; } = position;
        }

        public class ItemLongClickEventArgs(bool handled, int position) : EventArgs
        {
            public bool Handled { get; set; } = handled;
            public int Position { get; } = position;
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        internal void PerformItemClick(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs(position));
        internal void PerformItemLongClick(int position) => ItemLongClick?.Invoke(this, new ItemLongClickEventArgs(true, position));
    }

    /// <summary>Shows Adapter.GetView for every row, laid out again on the looper after NotifyDataSetChanged, when
    /// each row gets its old view back as convertView (a new adapter starts with none); rows are RowHeight pixels
    /// high, so PointToPosition and GetChildAt(position) agree.</summary>
    public class ListView(Context context, IAttributeSet attrs) : AdapterView(context, attrs)
    {
        /// <summary>
        /// Each row is a fixed 100 pixels and each adapter row gets a child view, unlike Android's
        /// ListView, which measures rows and creates views only for the rows on screen.
        /// </summary>
        public const int RowHeight = 100;
        IListAdapter adapter;
        bool layoutPending;

        public IListAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter is BaseAdapter old) old.Changed -= RequestLayout;
                RemoveAllViews();
                adapter = value;
                if (value is BaseAdapter b) b.Changed += RequestLayout;
                RequestLayout();
            }
        }

        public int PointToPosition(int x, int y) => y >= 0 && y / RowHeight < ChildCount ? y / RowHeight : -1;

        void RequestLayout()
        {
            if (layoutPending) return;
            layoutPending = true;
            Post(Layout);
        }

        void Layout()
        {
            layoutPending = false;
            var old = Enumerable.Range(0, ChildCount).Select(GetChildAt).ToList();
            RemoveAllViews();
            for (int i = 0; i < (adapter?.Count ?? 0); i++) AddView(adapter.GetView(i, i < old.Count ? old[i] : null, this));
        }
    }

    public class ExpandableListView(Context context, IAttributeSet attrs) : ListView(context, attrs) { }

    /// <summary>Shown on top of its activity until dismissed; focusable ones are closed by Back.</summary>
    public class PopupWindow : Java.Lang.Object
    {
        /// <summary>
        /// Width and height are ignored in this stub, whereas Android sizes the popup by them.
        /// </summary>
        public PopupWindow(View contentView, int width, int height, bool focusable) { ContentView = contentView; Focusable = focusable; }

        public View ContentView { get; }
        public bool Focusable { get; }
        public bool IsShowing { get; private set; }

        /// <summary>
        /// Empty in this stub; Android sets this drawable as the popup's background.
        /// </summary>
        public void SetBackgroundDrawable(Drawable background) { }

        /// <summary>
        /// Gravity, x and y are ignored here, whereas Android places the popup on the screen by
        /// them.
        /// </summary>
        public void ShowAtLocation(View parent, GravityFlags gravity, int x, int y)
        {
            if (IsShowing) return;
            IsShowing = true;
            DeviceHost.Current.AddWindow(parent.Context as App.Activity, this);
        }

        public void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            DeviceHost.Current.RemoveWindow(this);
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar(Context context, IAttributeSet attrs) : Android.Widget.FrameLayout(context, attrs) { }
}

namespace AndroidX.ViewPager.Widget
{
    public class ViewPager { }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat { }
}

namespace Google.Android.Material.Tabs
{
    public class TabLayout { }
}

namespace Google.Android.Material.Navigation
{
    public class NavigationBarView : global::Android.Widget.FrameLayout
    {
        public const int LabelVisibilityLabeled = 1, LabelVisibilityUnlabeled = 2;

        public class ItemSelectedEventArgs(bool handled, IMenuItem item) : EventArgs
        {
            public bool Handled { get; set; } = handled;
            public IMenuItem Item { get; } = item;
        }

        readonly Menu menu = new();
        public NavigationBarView(Context context) : base(context, null) { }
        public NavigationBarView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// defStyleAttr is dropped in this stub, whereas Android applies that style attribute to
        /// the view.
        /// </summary>
        public NavigationBarView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public IMenu Menu => menu;
        public int LabelVisibilityMode { get; set; }
        public void InflateMenu(int resId) => menu.Inflate(resId);

        public int SelectedItemId
        {
            get => menu.Items.FirstOrDefault(i => i.IsChecked)?.ItemId ?? 0;
            set { if (menu.FindItem(value) is IMenuItem item) Select(item); }
        }

        /// <summary>Raises ItemSelected; the item becomes the checked one unless a handler sets Handled = false.</summary>
        internal void Select(IMenuItem item)
        {
            var e = new ItemSelectedEventArgs(true, item);
            ItemSelected?.Invoke(this, e);
            if (!e.Handled) return;
            menu.Items.ForEach(i => i.IsChecked = false);
            ((MenuItem)item).IsChecked = true;
        }
    }
}

namespace Google.Android.Material.BottomNavigation
{
    public class BottomNavigationView : Navigation.NavigationBarView
    {
        public BottomNavigationView(Context context) : base(context) { }
        public BottomNavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public BottomNavigationView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }
}

namespace SkiaSharp.Views.Android
{
    using global::Android.Views;

    public class SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info) : EventArgs
    {
        public SKSurface Surface { get; } = surface;
        public SKImageInfo Info { get; } = info;
    }

    /// <summary>Invalidate paints on the looper through PaintSurface onto a real SKSurface of the view's size (the
    /// display width by its height less 280); the last frame is kept.</summary>
    public class SKCanvasView : View
    {
        bool pending;
        public SKCanvasView(Context context) : base(context) { Invalidate(); }
        public SKCanvasView(Context context, IAttributeSet attrs) : base(context, attrs) { Invalidate(); }

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;
        public SKSize CanvasSize => new SKSize(Info.Width, Info.Height);
        internal SKImage LastFrame { get; private set; }
        /// <summary>
        /// SkiaSharp's own SKCanvasView sizes the surface from the view's laid-out size; this size
        /// never follows layout.
        /// </summary>
        SKImageInfo Info => new SKImageInfo(Resources.DisplayMetrics.WidthPixels, Resources.DisplayMetrics.HeightPixels - 280);

        public override void Invalidate()
        {
            if (pending) return;
            pending = true;
            Post(Paint);
        }

        internal void Paint()
        {
            pending = false;
            using var surface = SKSurface.Create(Info);
            PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, Info));
            LastFrame?.Dispose();
            LastFrame = surface.Snapshot();
        }
    }
}
