/*
 * Shows ListCell rows for one of four stored lists (favourites, user ports, notepad or atlases).
 * Heading rows and detail rows are inflated separately, and a detail row's icons, colours and
 * delete button depend on the adapter's public mode flags. Reordering and deletion go to the store
 * that matches listType and are not applied to Items directly; NotifyDataSetChanged then redraws
 * the list. mMobileCellPosition marks one row that GetView renders invisible, and SwapItems moves
 * that mark to the swap target. Deletion fades the row out before it changes the store.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using Tides.Core;
using Tides.Core.Helpers;
using Tides.Core.Maps;
using Tides.Core.Ports;
using Tides.Core.Resources;
using Tides.Core.User;
using static Tides.Core.User.UIStructures;
using Xamarin.Essentials;
using static Android.Views.View;

namespace Tides.Droid.Adapters
{
    /// <summary>
    /// Contract for an adapter whose rows can be reordered: a position that marks one row, and a
    /// swap of two row positions.
    /// </summary>
    public interface IDraggableListAdapter
    {
        int mMobileCellPosition { get; set; }

        void SwapItems(int from, int to);
    }

    public class DraggableListAdapter : BaseAdapter<ListCell>, IDraggableListAdapter
    {
        /// <summary>
        /// Selects which store SwapItems and DeleteItem change and which per-type styling GetView
        /// applies.
        /// </summary>
        public enum ListType { FAVOURITES, USERPORTS, NOTEPAD, ATLAS };

        public List<ListCell> Items { get; set; }
        public int mMobileCellPosition { get; set; }
        /// <summary>
        /// GetView reads these mode flags on every call, so a change shows when rows are next
        /// rendered.
        /// </summary>
        public bool deleteMode = false;
        public bool fullScreenMode = false;
        public bool draggable = false;
        /// <summary>
        /// listType defaults to FAVOURITES, the first enum value, unless it is set after
        /// construction.
        /// </summary>
        public ListType listType;

        private Activity context;

        public DraggableListAdapter(Activity context, List<ListCell> items) : base()
        {
            Items = items;
            this.context = context;
            // int.MinValue is a sentinel that matches no valid position, so no row starts hidden.
            mMobileCellPosition = int.MinValue;
            deleteMode = false;
            fullScreenMode = false;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override ListCell this[int position]
        {
            get { return Items[position]; }
        }

        /// <summary>
        /// Both branches inflate a new layout, so convertView is never reused and each call builds
        /// the row from scratch.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ListCell item = Items[position];
            View view = convertView;

            if (!item.isHeader)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.app_settings_list_cell, null);
                view.FindViewById<ImageView>(Resource.Id.image).SetImageResource(item.image);
                view.FindViewById<TextView>(Resource.Id.top_text_view).Text = item.heading;
                ImageView rightIcon = view.FindViewById<ImageView>(Resource.Id.right_icon_image_view);
                rightIcon.SetImageResource(Resource.Drawable.rightArrow);
                // Notepad rows show no arrow outside delete mode; Invisible rather than Gone keeps
                // the icon's space in the layout.
                if (listType == ListType.NOTEPAD && !deleteMode)
                {
                    rightIcon.Visibility = ViewStates.Invisible;
                }

                // An empty subheading hides the bottom line and centres the heading vertically in
                // the row.
                if (item.subheading == "")
                {
                    view.FindViewById<TextView>(Resource.Id.bottom_text_view).Visibility = ViewStates.Gone;
                    view.FindViewById<TextView>(Resource.Id.top_text_view).Gravity = GravityFlags.CenterVertical;
                }
                else
                {
                    if (fullScreenMode)
                    {
                        view.FindViewById<TextView>(Resource.Id.bottom_text_view).Text = item.subheading;
                    }
                    else
                    {
                        // Outside full-screen mode the subheading is trimmed to its first two lines;
                        // for example, "a\nb\nc" and "a\nb" both show "a\nb".
                        string[] lines = item.subheading.Split(new string[] { "\n" }, System.StringSplitOptions.None);
                        view.FindViewById<TextView>(Resource.Id.bottom_text_view).Text = lines.Length > 1 ? lines[0] + "\n" + lines[1] : lines[0];
                    }
                }

                // In delete mode the right icon becomes a delete symbol and the delete button is
                // shown; each newly inflated button gets exactly one Click handler.
                ImageButton deleteButton = view.FindViewById<ImageButton>(Resource.Id.deleteButton);
                if (deleteMode)
                {
                    rightIcon.SetImageResource(Resource.Drawable.delete);
                    deleteButton.Visibility = ViewStates.Visible;
                    deleteButton.Click += delegate {
                        using (var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(context, Resource.Style.NoBorderAlertDialog))
                        {
                            builder.SetTitle(AppResources.deleteFromFavouriteDialogTitle);
                            builder.SetPositiveButton(AppResources.yes.ToUpper(), (sender1, e1) => {
                                // position is captured from this GetView call, so the confirmed
                                // deletion targets the row index the button was drawn for.
                                DeleteItem(position, view);
                            });
                            builder.SetNegativeButton(AppResources.no.ToUpper(), (sender1, e1) => { });
                            var dialog = builder.Create();
                            dialog.Show();
                        }
                    };
                }
                else
                {
                    // Outside delete mode, an atlas row gets a tick when its heading and
                    // subheading equal the title and subtitle of the atlas found from the first
                    // entry of GetCurrentAtlas().
                    if (listType == ListType.ATLAS)
                    {
                        AtlasFileHandler.AtlasObject atlas = AtlasFileHandler.GetAtlasByFilename(AtlasFileHandler.GetCurrentAtlas()[0]);
                        if (atlas.title == item.heading && atlas.subTitle == item.subheading)
                        {
                            view.FindViewById<ImageView>(Resource.Id.right_icon_image_view).SetImageResource(Resource.Drawable.Tick);
                        }
                    }
                    deleteButton.Visibility = ViewStates.Gone;
                }

                // Drag mode greys every detail row. Otherwise notepad rows are shaded by their
                // action string, darker for SELECTED and lighter for NOT_SELECTED, and any other
                // value keeps the layout's default background.
                if (draggable)
                {
                    view.SetBackgroundColor(new Color(197, 203, 214));// gray
                }
                else
                {
                    if (listType == ListType.NOTEPAD && item.action == "SELECTED")
                    {
                        view.SetBackgroundColor(new Color(220, 220, 220));
                    }
                    else if (listType == ListType.NOTEPAD && item.action == "NOT_SELECTED")
                    {
                        view.SetBackgroundColor(new Color(247, 247, 247));
                    }
                }
            }
            else
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.heading_list_cell, null);
                view.FindViewById<TextView>(Resource.Id.listHeading).Text = item.heading;
            }

            // The row at mMobileCellPosition is hidden while every other row is shown, and any
            // vertical offset is cleared.
            view.Visibility = (mMobileCellPosition == position) ? ViewStates.Invisible : ViewStates.Visible;
            view.TranslationY = 0;
            return view;
        }

        public override int Count
        {
            get { return Items.Count; }
        }

        /// <summary>
        /// Swaps the two positions in the store for listType; Items is not touched here. The mark
        /// then follows the moved row: swapping 2 and 3 leaves mMobileCellPosition at 3, and the
        /// redraw hides row 3.
        /// </summary>
        public void SwapItems(int indexOne, int indexTwo)
        {
            switch (listType)
            {
                case ListType.FAVOURITES:
                    FavouritePorts.SwapItems(indexOne, indexTwo);
                    break;
                case ListType.USERPORTS:
                    Ports.GetInstance().SwapUserPort(indexOne, indexTwo);
                    break;
                case ListType.NOTEPAD:
                    Notepad.SwapItems(indexOne, indexTwo);
                    break;
                case ListType.ATLAS:
                    AtlasFileHandler.SwapItems(indexOne, indexTwo);
                    break;
                default:
                    break;
            }
            mMobileCellPosition = indexTwo;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Each case fades the row to transparent over 100 ms and changes the store only in the end
        /// action; alpha is set back to 1 after the redraw is requested.
        /// </summary>
        void DeleteItem(int atPosition, View withAnimatedView)
        {
            switch (listType)
            {
                case ListType.FAVOURITES:
                    withAnimatedView.Animate()
                        .SetDuration(100)
                        .Alpha(0)
                        .WithEndAction(new Java.Lang.Runnable(() =>
                        {
                            FavouritePorts.DeleteFavouriteAtIndex(atPosition);
                            NotifyDataSetChanged();
                            withAnimatedView.Alpha = 1;
                        }));
                    break;
                case ListType.USERPORTS:
                    withAnimatedView.Animate()
                        .SetDuration(100)
                        .Alpha(0)
                        .WithEndAction(new Java.Lang.Runnable(() =>
                        {
                            Ports.GetInstance().DeleteAtIndexUserPort(atPosition);
                            NotifyDataSetChanged();
                            withAnimatedView.Alpha = 1;
                        }));
                    break;
                case ListType.NOTEPAD:
                    withAnimatedView.Animate()
                        .SetDuration(100)
                        .Alpha(0)
                        .WithEndAction(new Java.Lang.Runnable(() =>
                        {
                            Notepad.DeleteNotepadItem(atPosition);
                            NotifyDataSetChanged();
                            withAnimatedView.Alpha = 1;
                        }));
                    break;
                case ListType.ATLAS:
                    withAnimatedView.Animate()
                        .SetDuration(100)
                        .Alpha(0)
                        .WithEndAction(new Java.Lang.Runnable(() =>
                        {
                            // Once the fade ends, the atlas is looked up by the row heading and
                            // its download status is changed through its index in the UK or SHOM
                            // list; an atlas in neither list only triggers the redraw.
                            AtlasFileHandler.AtlasObject atlas = AtlasFileHandler.GetAtlasByTitle(Items[atPosition].heading);
                            if (AtlasFileHandler.IsUK(atlas))
                            {
                                AtlasFileHandler.ChangeDownloadStatusUK(AtlasFileHandler.AtlasListUK.IndexOf(atlas));
                            }
                            else if (AtlasFileHandler.IsSHOM(atlas))
                            {
                                AtlasFileHandler.ChangeDownloadStatusSHOM(AtlasFileHandler.AtlasListSHOM.IndexOf(atlas));
                            }
                            NotifyDataSetChanged();
                            withAnimatedView.Alpha = 1;
                        }));
                    break;
                default:
                    break;
            }
        }
    }
}
