/*
 * Fills each list row from a ListCell by setting an icon, a heading and a subheading on an
 * about_list_cell layout. The items list and the activity come from the ListCellAdapter base.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Tides.Core.Helpers;
using static Tides.Core.User.UIStructures;
using Android.Content;
using Android.Widget;
using Android.Graphics;

namespace Tides.Droid.Adapters
{
    public class AboutListItemsAdapter : ListCellAdapter
    {

        public AboutListItemsAdapter(Activity context, List<ListCell> items) : base(context, items)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ListCell item = items[position];
            // convertView is ignored, so every call inflates a new row view.
            View view = context.LayoutInflater.Inflate(Resource.Layout.about_list_cell, null);
            view.FindViewById<ImageView>(Resource.Id.image).SetImageResource(item.image);
            view.FindViewById<TextView>(Resource.Id.top_text_view).Text = item.heading;
            view.FindViewById<TextView>(Resource.Id.bottom_text_view).Text = item.subheading;
            return view;
        }

    }
}
