/*
 * Holds the views of one atlas list row. It derives from Java.Lang.Object, which is the type that
 * Android view tags take.
 */
using Android.Widget;
using Java.Lang;

namespace Tides.Droid
{
    class AtlasListAdapterViewHolder : Object
    {
        public ImageButton CheckBox { get; set; }
        public TextView Heading { get; set; }
        public TextView Subheading { get; set; }
        public ImageButton DownloadItem { get; set; }
        public ProgressBar DownloadProgress { get; set; }
        public TextView DownloadProgressPercentage { get; set; }
    }
}
