/*
 * Binds the recent ports list to rows, marking user-defined ports, showing delete buttons in
 * delete mode and hiding the row being dragged. Deletion and reordering go through RecentPorts and
 * then NotifyDataSetChanged, so the rows redraw from items.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Tides;
using Tides.Core.Ports;
using System.Collections.Generic;
using Android.Graphics;
using Java.Lang;
using Tides.Droid.Adapters;

namespace Tides.Droid
{
    public class RecentsListAdapter : BaseAdapter<Port>, IDraggableListAdapter
	{
		/// <summary>
		/// Position of the row being dragged, which is drawn invisible so that its slot stays
		/// empty. Int32.MinValue matches no position, so it hides no row.
		/// </summary>
		public int mMobileCellPosition { get; set; }

		public bool deleteMode = false;

		private readonly List<Port> items;
		private readonly Activity context;

		public bool draggable = false;

		public RecentsListAdapter(Activity context, List<Port> items)
		{
			this.context = context;
			this.items = items;
			mMobileCellPosition = System.Int32.MinValue;
			deleteMode = false;
		}

		/// <summary>
		/// Ids are positions, so they change when rows are swapped or removed.
		/// </summary>
		public override long GetItemId(int position)
		{
			return position;
		}

		public override Port this[int position]
		{
			get { return items[position]; }
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
            
			var item = items[position];
			View view = context.LayoutInflater.Inflate(Resource.Layout.RecentsListCell, null);
			view.FindViewById<TextView>(Resource.Id.portTextView).Text = item.Name;

			// A port counts as a user port when its SID matches one in the user list. The cast
			// below then requires the item itself to be a UserPort.
			if (Core.Ports.Ports.GetInstance().GetUserPorts().Exists((port) => port.GetSID() == item.GetSID()))
			{
				var userPort = (UserPort)item;
				view.FindViewById<TextView>(Resource.Id.referenceTextView).Text = userPort.ReferencePort.Name;
				view.FindViewById<TextView>(Resource.Id.portTextView).SetTextColor(Color.DarkGreen);
			}
			else
			{
				view.FindViewById<TextView>(Resource.Id.referenceTextView).Visibility = ViewStates.Gone;
			}
			
			var deleteButton = view.FindViewById<ImageButton>(Resource.Id.removeButton);

			if (deleteMode)
			{
				view.FindViewById<TextView>(Resource.Id.referenceTextView).Visibility = ViewStates.Gone;
				view.FindViewById<ImageView>(Resource.Id.colourFavourite).SetImageResource(Resource.Drawable.roundedNoneDeleteMode);
				deleteButton.Visibility = ViewStates.Visible;
				deleteButton.Click += (sender, e) =>
				{
					// Fades the row to transparent over 100 ms, then removes the port and sets
					// alpha back to 1 so the row view is not left invisible.
					view.Animate().SetDuration(100).Alpha(0).WithEndAction(new Runnable(() =>
					{
						Core.Ports.RecentPorts.DeleteRecent(item);
						NotifyDataSetChanged();//Refreshes the items list
						view.Alpha = 1;
					}));
				};
			}
			else
			{
				deleteButton.Visibility = ViewStates.Gone;
			}

			if (draggable)
			{
				view.SetBackgroundColor(new Color(197, 203, 214));
			}

			view.Visibility = mMobileCellPosition == position ? ViewStates.Invisible : ViewStates.Visible;
			view.TranslationY = 0;

			return view;
		}

		public override int Count { get { return items.Count; } }

		/// <summary>
		/// Moving mMobileCellPosition to indexTwo keeps the dragged port's row hidden at its new
		/// slot after the refresh.
		/// </summary>
		public void SwapItems(int indexOne, int indexTwo)
		{
			RecentPorts.SwapItems(indexOne, indexTwo);
			this.mMobileCellPosition = indexTwo;
			NotifyDataSetChanged();
		}
	}
}
