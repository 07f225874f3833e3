/*
 * Backs the atlas download list, where each row shows an atlas title, a selection checkbox, a
 * download or delete icon and, while downloading, a progress bar. Row state lives in dictionaries
 * keyed by position, which SetUpSelected and SetUpDownloading must fill before GetView runs. A
 * download tap marks the selected rows as downloading and calls InitiateDownload, which runs
 * DownloadAtlasAsync to fetch atlases through AWSS3Utils in groups of up to ten. Each atlas's
 * status is updated once its folder holds enough files. Download events come back through
 * HandleDownloadNotification, which refreshes the list on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Amazon.S3;
using Android.App;
using Android.Views;
using Android.Widget;
using Tides.Core;
using Tides.Core.Maps;
using Tides.Core.Resources;
using Tides.Core.User;
using Path = System.IO.Path;

namespace Tides.Droid
{
    public class AtlasListAdapter : BaseAdapter<AtlasFileHandler.AtlasObject>
    {
        readonly List<AtlasFileHandler.AtlasObject> items;
        readonly Activity context;
        public bool editMode;
        /// <summary>
        /// Chooses which status change a finished or deleted atlas gets: the UK one when true, the
        /// SHOM one otherwise.
        /// </summary>
        public bool UKAtlas = false;
        /// <summary>
        /// Defaults used by SetUpSelected: selectDownloadedAll for downloaded rows and
        /// selectAvalibleAll for the rest.
        /// </summary>
        public bool selectDownloadedAll = false, selectAvalibleAll = false;
        ProgressDialog progress;
        /// <summary>
        /// Used only inside GetView, where it holds the row being built and is then returned.
        /// </summary>
        View view;
        /// <summary>
        /// Reset at the start of each group and read by DownloadAtlas to decide when to refresh.
        /// </summary>
        int noDownloaded;
        /// <summary>
        /// The selection captured by DownloadAtlasAsync, mapping index to filename. atlasListSub
        /// holds the indices of the group now running, and DownloadAtlas uses its size in the
        /// refresh rule.
        /// </summary>
        Dictionary<int, string> atlasList;
        List<int> atlasListSub;
        /// <summary>
        /// Recreated at the start of every DownloadAtlasAsync run. Its token is passed to each
        /// GetObject call of that run and of DownloadAllSelected, which depends on it having been
        /// set.
        /// </summary>
        public CancellationTokenSource cts;

        /// <summary>
        /// Keyed by position. GetView and the click handlers index them directly, so a position
        /// without a key throws KeyNotFoundException.
        /// </summary>
        public Dictionary<int, bool> selectedItems, downloadingItems;
        public Dictionary<int, int> downloadingItemsProgress;

        /// <summary>
        /// Set once the cancellation toast has appeared, so later cancelled downloads stay silent.
        /// Nothing in this class resets it.
        /// </summary>
        public bool downloadsCancelledMessageShown = false;

        public AtlasListAdapter(Activity context, List<AtlasFileHandler.AtlasObject> items)
        {
            this.context = context;
            this.items = items;
            // Stores this adapter in a static field of AWSS3Utils, so that field holds the adapter
            // constructed last. It also builds the S3 client the downloads use from the
            // AWSConstants values.
            AWSS3Utils.atlasListAdapter = this;
            AWSS3Utils.s3Client = new AmazonS3Client(AWSConstants.s3User, AWSConstants.s3key, AWSConstants.REGION);
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        public override AtlasFileHandler.AtlasObject this[int position]
        {
            get { return items[position]; }
        }
        public override int Count
        {
            get { return items.Count; }
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            AtlasListAdapterViewHolder holder;
            var item = items[position];
            view = convertView;
            // A recycled view is reused only if it carries a holder under this position's tag key.
            // Otherwise, and always for positions without a key of their own, a fresh row is
            // inflated.
            if (view != null && ReturnCellId(position) != -1)
            {
                holder = view.GetTag(ReturnCellId(position)) as AtlasListAdapterViewHolder;

            }
            else
            {
                holder = null;
            }
            if (holder == null)
            {
                holder = new AtlasListAdapterViewHolder();
                view = context.LayoutInflater.Inflate(Resource.Layout.atlasItem, null);
                holder.CheckBox = view.FindViewById<ImageButton>(Resource.Id.checkboxForAtlas);
                holder.Heading = view.FindViewById<TextView>(Resource.Id.atlasItem_title);
                holder.Subheading = view.FindViewById<TextView>(Resource.Id.atlasItem_subtitle);
                holder.DownloadItem = view.FindViewById<ImageButton>(Resource.Id.atlasItem_download);
                holder.DownloadProgress = view.FindViewById<ProgressBar>(Resource.Id.atlasItem_downloadProgress);
                holder.DownloadProgressPercentage = view.FindViewById<TextView>(Resource.Id.atlasItem_downloadProgressPercentage);

                // This handler captures the position and item of the row when the row is created.
                // On a row neither downloading nor downloaded, it marks the tapped row together
                // with every other selected row as downloading, then starts a single download run
                // for all of them.
                holder.DownloadItem.Click += (sender, e) => {
                    if (!downloadingItems[position] && !item.downloaded){
                        if (editMode)
                        {
                            // In edit mode the ticks are meant for deletion, so SetUpSelected
                            // clears the ticks on downloaded rows and they are not pulled into the
                            // download. Available rows take selectAvalibleAll. For example, with
                            // downloaded row 0 ticked, a tap on row 1's download button unticks
                            // row 0, marks row 1, and row 1 downloads.
                            selectDownloadedAll = false;
                            SetUpSelected();
                        }
                        selectedItems[position] = true;
                        // Relies on SetUpSelected having created keys 0 to Count-1, so i reaches
                        // every row.
                        for (int i = 0; i < selectedItems.Count; i++)
                        {
                            if (selectedItems[i])
                            {
                                downloadingItems[i] = true;
                            }
                        }
                        // InitiateDownload is async void and returns at its first pending await,
                        // so the refresh below draws the marked rows as downloading while they
                        // load.
                        InitiateDownload();
                        NotifyDataSetChanged();
                    }
                };

                // Attached once, when the row is made, so one tap toggles the selection once.
                holder.CheckBox.Click += (sender, e) => {
                    selectedItems[position] = !selectedItems[position];
                    // The icon chosen here follows GetView's rules: a plain tick for an available
                    // row and a marked box for a downloaded one. The refresh that follows redraws
                    // every row with the same rules.
                    if (selectedItems[position])
                    {
                        if (!item.downloaded)
                        {
                            holder.CheckBox.SetImageResource(Resource.Drawable.check_grey600_24dp);
                        }
                        else
                        {
                            holder.CheckBox.SetImageResource(Resource.Drawable.checkbox_marked_grey600_24dp);
                        }
                    }
                    else
                    {
                        holder.CheckBox.SetImageResource(Resource.Drawable.checkbox_blank_grey600_24dp);
                    }
                    this.NotifyDataSetChanged();
                };

                // The holder is stored under this position's own key, so only a later request for
                // the same position can find it on a recycled view.
                view.SetTag(ReturnCellId(position), holder);
            }

            holder.Heading.Text = item.title;
            holder.Subheading.Text = item.subTitle;

            // Three display states, checked in this order: downloading (progress shown, button
            // hidden, grey), downloaded (delete icon, white) and available (download icon, grey).
            if (downloadingItems[position])
            {
                holder.DownloadItem.Visibility = ViewStates.Gone;
                holder.DownloadProgress.Visibility = ViewStates.Visible;
                try
                {
                    // For example, a stored progress of 40 sets the bar to 40 and the label to
                    // "40%". If the lookup fails, the exception is swallowed and the previous
                    // values stay.
                    int progress = downloadingItemsProgress[position];
                    holder.DownloadProgress.Progress = progress;
                    holder.DownloadProgressPercentage.Text = progress.ToString() + "%";

                }
                catch (Exception ex) { }
                view.SetBackgroundColor(Android.Graphics.Color.LightGray);
            } else if (item.downloaded)
            {
                holder.DownloadItem.Visibility = ViewStates.Visible;
                holder.DownloadItem.SetImageResource(Resource.Drawable.ic_delete_grey600_24dp);
                view.SetBackgroundColor(Android.Graphics.Color.White);
            } else {
               
                holder.DownloadItem.Visibility = ViewStates.Visible;
                holder.DownloadItem.SetImageResource(Resource.Drawable.ic_file_download_bla_24dp);
                view.SetBackgroundColor(Android.Graphics.Color.LightGray);
            }

            // Edit mode shows checkboxes only on downloaded rows, for deletion. Normal mode shows
            // them only on available rows, for download. Invisible rather than Gone keeps the row
            // layout the same in both modes.
            if (editMode) {
                if (!item.downloaded)
                {
                    holder.CheckBox.Visibility = ViewStates.Invisible;
                }
                else {
                    holder.CheckBox.Visibility = ViewStates.Visible;
                    if (selectedItems[position])
                    {
                        holder.CheckBox.SetImageResource(Resource.Drawable.checkbox_marked_grey600_24dp);
                    }
                    else
                    {
                        holder.CheckBox.SetImageResource(Resource.Drawable.checkbox_blank_grey600_24dp);
                    }
                }
            } else {
                if (!item.downloaded)
                {
                    holder.CheckBox.Visibility = ViewStates.Visible;
                    if (selectedItems[position])
                    {
                        // Selected available rows use a plain tick, while selected downloaded rows
                        // use the marked box.
                        holder.CheckBox.SetImageResource(Resource.Drawable.check_grey600_24dp);
                    }
                    else
                    {
                        holder.CheckBox.SetImageResource(Resource.Drawable.checkbox_blank_grey600_24dp);
                    }
                }
                else {
                    holder.CheckBox.Visibility = ViewStates.Invisible;
                }
            }

            return view;
        }

        /// <summary>
        /// For each selected row, removes the folder named by its filename under atlas_highRes in
        /// the personal folder, contents included, and skips folders that do not exist. It then
        /// passes the index to the UK or SHOM status change according to UKAtlas. Selections are
        /// left as they were, and one refresh follows the loop.
        /// </summary>
        public void DeleteAllSelected() {
            for (int i = 0; i < items.Count; i++)
            {
                if (selectedItems[i])
                {
                    String dir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "atlas_highRes", items[i].filename);
                    if (System.IO.Directory.Exists(dir))
                    {
                        System.IO.Directory.Delete(dir, true);
                    }
                    if (UKAtlas)
                    {
                        AtlasFileHandler.ChangeDownloadStatusUK(i);
                    }
                    else 
                    {
                        AtlasFileHandler.ChangeDownloadStatusSHOM(i);
                    }

                }
            }
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Returns index-to-filename entries for every selected row and clears those selections as
        /// it goes, so the selection is used up. With rows 0 and 3 ticked, it returns entries 0 and
        /// 3 with their filenames, and a second call returns an empty dictionary.
        /// </summary>
        public Dictionary<int, string> SetUpFilenameList() {
            Dictionary<int, string> filenamesList = new Dictionary<int, string>();
            for (int i = 0; i < items.Count; i++)
            {
                if (selectedItems[i])
                {
                    filenamesList.Add(i, items[i].filename);
                    selectedItems[i] = false;
                }
            }
            return filenamesList;
        }

        /// <summary>
        /// Returns true only if every download in every group reported true, and also returns true
        /// when nothing was selected, since All on an empty list is true. A WebException rethrown
        /// by DownloadAtlas surfaces here from firstFinishedTask.Result wrapped in an
        /// AggregateException. That is why InitiateDownload looks at InnerException.
        /// </summary>
        public async Task<bool> DownloadAtlasAsync() {
            cts = new CancellationTokenSource();
            var results = new List<bool>();

            atlasList = SetUpFilenameList();

            //download atlases in batches of 10 at a time for performance
            for (int i = 0; i < atlasList.Count; i += 10)
            {
                // Takes the next group of up to ten indices. For example, 23 selected indices give
                // groups of 10, 10 and 3.
                atlasListSub = atlasList.Keys.ToList().GetRange(i, Math.Min(10, atlasList.Count - i));
                // Reset per group, so the refresh rule in DownloadAtlas counts from the group's
                // first completion. ToList below starts every download of the group at once.
                noDownloaded = 0;

                // Creating query to create tasks list to download
                var downloadTasksQuery = from index in atlasListSub select DownloadAtlas(index);

                // Creating tasks list
                List<Task<bool>> downloadTasks = downloadTasksQuery.ToList();

                // Loading tasks when completed
                while (downloadTasks.Count > 0)
                {
                    // Identifying first task that completes
                    Task<bool> firstFinishedTask = await Task.WhenAny(downloadTasks);

                    // Remove that task from the pending tasks list and save result in List variable                
                    results.Add(firstFinishedTask.Result);
                    // Removing the finished task stops WhenAny from returning it again on the next
                    // pass.
                    downloadTasks.Remove(firstFinishedTask);
                    // noDownloaded counts the completions of the current group.
                    noDownloaded++;
                }
            }
            // One false result anywhere makes the whole run report failure.
            return results.All(x => x);
        }
        /// <summary>
        /// Downloads one atlas by index, then updates its flags. A cancellation keeps the result
        /// true and shows the cancel toast at most once. A WebException is rethrown and skips the
        /// status update and flag reset below. Any other failure returns false but still runs them.
        /// </summary>
        public async Task<bool> DownloadAtlas(int index) {
            var downloaded = true;
            try{
            AWSS3Utils downloadInstance = new AWSS3Utils();
                // The download object's notifications go to HandleDownloadNotification, so
                // progress changes redraw the list.
                downloadInstance.NotifyAtlasListAdapter += (sender, e) => HandleDownloadNotification(sender, e);
                await downloadInstance.GetObject(items[index].filename, cts.Token, index);
            } catch (OperationCanceledException){
                if (!downloadsCancelledMessageShown)
                {
                    Toast.MakeText(context, AppResources.downloadsCancelled, ToastLength.Short).Show();
                    downloadsCancelledMessageShown = true;
                }
            } catch (System.Net.WebException ex){
                throw ex;
            } catch (Exception ex) {
                downloaded = false;
            }

            String downloadDir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "atlas_highRes", items[index].filename);
            // The atlas counts as downloaded only when its folder holds at least 13 files. A run
            // that failed or was cancelled before the folder was made counts none.
            int fileCount = System.IO.Directory.Exists(downloadDir) ? System.IO.Directory.GetFiles(downloadDir).Length : 0;
            if (fileCount >= 13) {
                if (UKAtlas)
                {
                    AtlasFileHandler.ChangeDownloadStatusUK(index);
                }
                else 
                {
                    AtlasFileHandler.ChangeDownloadStatusSHOM(index);
                }
            }
            // Both flags are cleared whatever the outcome, so the row leaves the downloading state
            // even after a failure or cancellation.
            selectedItems[index] = false;
            downloadingItems[index] = false;
            // Refreshes only on some completions to limit redraws. For a group of 10, the step is
            // ceil(10/5) = 2, so it refreshes when noDownloaded is 0, 2, 4, 6, 8 or 9. For a group
            // of 3, the step is 1 and every completion refreshes.
            if (noDownloaded % Math.Ceiling((double)atlasListSub.Count / 5) == 0 || noDownloaded == atlasListSub.Count - 1)
            {
                NotifyDataSetChanged();
            }
            return downloaded;
        }

        /// <summary>
        /// Works through the same selection one atlas at a time, passing -1 as the index to
        /// GetObject, and refreshes once at the end. It uses the cts field, which this class
        /// creates only in DownloadAtlasAsync. A failure other than WebException sets the result to
        /// false and moves to the next row, leaving that row's selected and downloading flags set.
        /// </summary>
        public async Task<bool> DownloadAllSelected() {
            var allDownloaded = true;
            for (int i = 0; i < items.Count; i++)
            {
                if (selectedItems[i])
                {
                    try
                    {
                        AWSS3Utils downloadInstance = new AWSS3Utils();
                        downloadInstance.NotifyAtlasListAdapter += (sender, e) => HandleDownloadNotification(sender, e);
                        await downloadInstance.GetObject(items[i].filename, cts.Token, -1);
                    } catch (System.Net.WebException ex){
                        throw ex;
                    } catch (Exception ex) {
                        allDownloaded = false;
                        continue;
                    }
                    String downloadDir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "atlas_highRes", items[i].filename);
                    int fileCount = System.IO.Directory.GetFiles(downloadDir).Length;
                    // The same 13-file threshold as DownloadAtlas decides whether the status
                    // changes.
                    if (fileCount >= 13)
                    {
                        if (UKAtlas)
                        {
                            AtlasFileHandler.ChangeDownloadStatusUK(i);
                        }
                        else
                        {
                            AtlasFileHandler.ChangeDownloadStatusSHOM(i);
                        }
                    }
                    selectedItems[i] = false;
                    downloadingItems[i] = false;
                }
            }
            NotifyDataSetChanged();
            return allDownloaded;
        }

        /// <summary>
        /// Rebuilds the selection for every row: downloaded rows take selectDownloadedAll and the
        /// rest take selectAvalibleAll. For example, with selectAvalibleAll true and
        /// selectDownloadedAll false, every row not yet downloaded starts ticked.
        /// </summary>
        public void SetUpSelected() {
            selectedItems = new Dictionary<int, bool>();
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].downloaded)
                {
                    selectedItems.Add(i, selectDownloadedAll);
                }
                else {
                    selectedItems.Add(i, selectAvalibleAll);
                }
            }
        }

        /// <summary>
        /// Gives every row a false downloading flag and 0 progress. GetView and the click handler
        /// read both without checking for missing keys.
        /// </summary>
        public void SetUpDownloading()
        {
            downloadingItemsProgress = new Dictionary<int, int>();
            downloadingItems = new Dictionary<int, bool>();
            for (int i = 0; i < items.Count; i++)
            {
                downloadingItems.Add(i, false);
                downloadingItemsProgress.Add(i, 0);
            }
        }

        public void ShowProgress()
        {
            // An indeterminate spinner kept in the progress field. SetCancelable(false) also makes
            // it ignore the back key.
            progress = new ProgressDialog(context);
            progress.Indeterminate = true;
            progress.SetProgressStyle(ProgressDialogStyle.Spinner);
            progress.SetCancelable(false); // disable dismiss by tapping outside of the dialog
            progress.SetMessage(AppResources.downloadingAtlasMessage);
            progress.Show();
        }

        /// <summary>
        /// Snapshots the selected indices before DownloadAtlasAsync clears them, so that on failure
        /// exactly those rows can leave the downloading state. A WebException counts as a network
        /// failure whether it is thrown directly or found as the InnerException of another
        /// exception. Any other exception leaves success false and brings the generic failure
        /// toast. On success nothing is shown, because DownloadAtlas has already reset each row.
        /// </summary>
        public async void InitiateDownload() {
            var networkFail = false;
            var success = false;
            List<int> toBeDownloaded = new List<int>();
            for (int i = 0; i < items.Count; i++)
            {
                if (selectedItems[i]){
                    toBeDownloaded.Add(i);
                }
            }
            try
            {
                success = await DownloadAtlasAsync();
            } catch (System.Net.WebException){
                networkFail = true;
            } catch (Exception ex)
            {
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is System.Net.WebException)
                    {
                        networkFail = true;

                    }
                }
            }
            if (networkFail)
            {
                Toast.MakeText(context, AppResources.networkError, ToastLength.Short).Show();
                foreach (var index in toBeDownloaded)
                {
                    downloadingItems[index] = false;
                }
                NotifyDataSetChanged();
            } else if (!success) {
                Toast.MakeText(context, AppResources.downloadFailure, ToastLength.Short).Show();
                foreach (var index in toBeDownloaded)
                {
                    downloadingItems[index] = false;
                }
                NotifyDataSetChanged();
            }
        }

        public void HandleDownloadNotification(object sender, EventArgs e)
        {
            // Adapter refreshes must run on the UI thread, so the call is posted there whichever
            // thread raised the event.
            context.RunOnUiThread(() => NotifyDataSetChanged());
        }
        /// <summary>
        /// Maps positions 1 to 32 to their own view-tag keys, item1 to item32. Position 0 and
        /// anything above 32 return -1, which makes GetView inflate a fresh row for them every
        /// time.
        /// </summary>
        int ReturnCellId(int position) {
            switch (position)
            {
                case 1:
                    return Resource.Id.item1;
                case 2:
                    return Resource.Id.item2;
                case 3:
                    return Resource.Id.item3;
                case 4:
                    return Resource.Id.item4;
                case 5:
                    return Resource.Id.item5;
                case 6:
                    return Resource.Id.item6;
                case 7:
                    return Resource.Id.item7;
                case 8:
                    return Resource.Id.item8;
                case 9:
                    return Resource.Id.item9;
                case 10:
                    return Resource.Id.item10;
                case 11:
                    return Resource.Id.item11;
                case 12:
                    return Resource.Id.item12;
                case 13:
                    return Resource.Id.item13;
                case 14:
                    return Resource.Id.item14;
                case 15:
                    return Resource.Id.item15;
                case 16:
                    return Resource.Id.item16;
                case 17:
                    return Resource.Id.item17;
                case 18:
                    return Resource.Id.item18;
                case 19:
                    return Resource.Id.item19;
                case 20:
                    return Resource.Id.item20;
                case 21:
                    return Resource.Id.item21;
                case 22:
                    return Resource.Id.item22;
                case 23:
                    return Resource.Id.item23;
                case 24:
                    return Resource.Id.item24;
                case 25:
                    return Resource.Id.item25;
                case 26:
                    return Resource.Id.item26;
                case 27:
                    return Resource.Id.item27;
                case 28:
                    return Resource.Id.item28;
                case 29:
                    return Resource.Id.item29;
                case 30:
                    return Resource.Id.item30;
                case 31:
                    return Resource.Id.item31;
                case 32:
                    return Resource.Id.item32;
                default:
                    return -1;
            }
        }
    }
}
