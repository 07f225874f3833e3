/*
 * Lists AppLicenseObject entries as heading rows or detail rows, showing a tick for downloaded
 * entries and the price text for the rest.
 */
using System.Collections.Generic;
using Android.Widget;
using Android.App;
using Android.Views;
using Tides.Core.Helpers;
using static Tides.Core.User.AppLicences;
using Android.Webkit;

namespace Tides.Droid.Adapters
{
    class ExtensionListAdapter : BaseAdapter<AppLicenseObject>
    {
        private readonly List<AppLicenseObject> items;
        private readonly Activity context;

        public ExtensionListAdapter(Activity context, List<AppLicenseObject> items) : base()
        {
            this.context = context;
            this.items = items;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override AppLicenseObject this[int position]
        {
            get { return items[position]; }
        }

        /// <summary>
        /// A null items list gives a count of zero, so no rows are requested.
        /// </summary>
        public override int Count
        {
            get { return items != null ? items.Count : 0; }
        }

        /// <summary>
        /// A new layout is inflated on every call; convertView is replaced rather than recycled.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            AppLicenseObject item = items[position];
            View view = convertView;

            if (!item.isHeader)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.app_settings_list_cell, null);
                view.FindViewById<ImageView>(Resource.Id.image).SetImageResource(item.image);
                view.FindViewById<TextView>(Resource.Id.top_text_view).Text = item.heading;
                // A null or empty subheading hides the bottom line and centres the heading
                // vertically.
                if (item.subheading == "" || item.subheading == null)
                {
                    view.FindViewById<TextView>(Resource.Id.bottom_text_view).Visibility = ViewStates.Gone;
                    view.FindViewById<TextView>(Resource.Id.top_text_view).Gravity = GravityFlags.CenterVertical;
                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.bottom_text_view).Text = item.subheading;
                }

                ImageButton extensionDownloadButton = view.FindViewById<ImageButton>(Resource.Id.extensionDownloadButton);
                ImageView rightImageView = view.FindViewById<ImageView>(Resource.Id.right_icon_image_view);
                // The download button is hidden in every detail row; only the right icon or the
                // right text shows the download state.
                extensionDownloadButton.Visibility = ViewStates.Gone;
                // Downloaded entries get a tick image. Others keep the layout's default right icon
                // and show item.price as text.
                if (item.downloaded)
                {
                    rightImageView.SetImageResource(Resource.Drawable.Tick);
                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.right_text_view).Text = item.price;
                }
            }
            else
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.heading_list_cell, null);
                view.FindViewById<TextView>(Resource.Id.listHeading).Text = item.heading;
            }

            return view;
        }

        /// <summary>
        /// Public entry point for NotifyDataSetChanged, which makes the list call GetView again for
        /// its visible rows.
        /// </summary>
        public void refreshView()
        {
            NotifyDataSetChanged();
        }
    }
}
