using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Tides.Droid.Adapters;

namespace Tides.Droid
{
    /// <summary>
    /// A list whose rows can be reordered. While _reorderingEnabled is set, a long press picks a row up and
    /// dragging it over other rows swaps it through the adapter one row at a time; the adapter must be an
    /// IDraggableListAdapter.
    /// </summary>
    public class DraggingListView : ListView
    {
        public bool _reorderingEnabled;

        public DraggingListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            ItemLongClick += (sender, e) =>
            {
                if (!_reorderingEnabled)
                {
                    return;
                }
                // The adapter draws the picked-up row invisible while it moves.
                ((IDraggableListAdapter)Adapter).mMobileCellPosition = e.Position;
                ((BaseAdapter)Adapter).NotifyDataSetChanged();
            };

            Touch += (sender, e) =>
            {
                e.Handled = false;
                // A row is picked up while mMobileCellPosition holds it; int.MinValue matches no row.
                IDraggableListAdapter adapter = Adapter as IDraggableListAdapter;
                if (adapter == null || adapter.mMobileCellPosition == int.MinValue)
                {
                    return;
                }
                if (e.Event.Action == MotionEventActions.Move)
                {
                    // Steps the row towards the one under the finger, swapping with each neighbour on the way.
                    int position = PointToPosition((int)e.Event.GetX(0), (int)e.Event.GetY(0));
                    while (position >= 0 && position != adapter.mMobileCellPosition)
                    {
                        int from = adapter.mMobileCellPosition;
                        int to = position > from ? from + 1 : from - 1;
                        adapter.SwapItems(from, to);
                        adapter.mMobileCellPosition = to;
                    }
                    e.Handled = true;
                }
                else if (e.Event.Action == MotionEventActions.Up || e.Event.Action == MotionEventActions.Cancel)
                {
                    // Every row shows again.
                    adapter.mMobileCellPosition = int.MinValue;
                    ((BaseAdapter)Adapter).NotifyDataSetChanged();
                    e.Handled = true;
                }
            };
        }
    }
}
