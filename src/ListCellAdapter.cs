/*
 * Maps a list of ListCell records onto a ListView, drawing headers and normal rows from two
 * different layouts. Each item id is simply its position. GetView chooses the layout from
 * isHeader, then hides the optional parts a row does not have: subheading, ending text and ending
 * image. A row that has an action but no ending text or image gets a right chevron.
 */
using Android.App;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using Android.Text.Method;

using static Tides.Core.User.UIStructures;
using Tides.Core.User;


namespace Tides.Droid
{
    public class ListCellAdapter : BaseAdapter<ListCell>
    {
        /// <summary>
        /// The list is stored by reference, so the adapter works on the caller's list itself.
        /// </summary>
        protected readonly List<ListCell> items;
        protected readonly Activity context;

        public ListCellAdapter(Activity context, List<ListCell> items) : base()
        {
            this.context = context;
            this.items = items;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override ListCell this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ListCell item = items[position];

            // Both branches below replace this with a newly inflated view, so a recycled view is
            // never reused and no setting carries over from an earlier row.
            View view = convertView;

            if (!item.isHeader)
            {

                // layout the basic layout ...
                view = context.LayoutInflater.Inflate(Resource.Layout.ListCell, null);


                // attach the layout ...
                view.FindViewById<ImageView>(Resource.Id.listImage).SetImageResource(item.image);
                view.FindViewById<TextView>(Resource.Id.listHeading).Text = item.heading;


                // Empty and null subheadings are handled the same way: the subheading is hidden
                // and the heading is centred vertically.
                if (item.subheading == "" || item.subheading == null)
                {
                    view.FindViewById<TextView>(Resource.Id.listSubheading).Visibility = ViewStates.Gone;
                    view.FindViewById<TextView>(Resource.Id.listHeading).Gravity = GravityFlags.CenterVertical;
                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.listSubheading).Text = item.subheading;
                }

                if (item.endingText == "" || item.endingText == null)
                {
                    view.FindViewById<TextView>(Resource.Id.endingText).Visibility = ViewStates.Gone;
                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.endingText).Text = item.endingText;
                }

                // A drawable id of 0 means the row has no ending image.
                if (item.endingImage == 0)
                {
                    view.FindViewById<ImageView>(Resource.Id.endingImage).Visibility = ViewStates.Gone;
                }
                else
                {
                    view.FindViewById<ImageView>(Resource.Id.endingImage).SetImageResource(item.endingImage);
                }

                var downloadButton = view.FindViewById<ImageButton>(Resource.Id.listDownloadBtn);
                // The row layout's download button is always hidden in this adapter.
                downloadButton.Visibility = ViewStates.Gone;

                // Example: a cell with action "about", endingImage 0 and no endingText shows
                // chevron_right. The same cell with endingText set shows that text and no chevron.
                if (item.action != "" && item.action != null && item.endingImage == 0 && (item.endingText == "" || item.endingText == null))
                {
                    view.FindViewById<ImageView>(Resource.Id.endingImage).Visibility = ViewStates.Visible;
                    view.FindViewById<ImageView>(Resource.Id.endingImage).SetImageResource(Resource.Drawable.chevron_right);
                }
            }
                // populate the header instead ...
                else
            {
                // A header shows only its heading, in listFeedback. Its subheading, images and
                // action are not used.
                view = context.LayoutInflater.Inflate(Resource.Layout.ListHeader, null);
                view.FindViewById<TextView>(Resource.Id.listFeedback).Text = item.heading;
            }
            return view;
        }
    }
}
