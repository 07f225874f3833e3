using System.IO;
using System.Threading;
using System.Threading.Tasks;

/// Amazon ///
using Amazon.S3.Model;
using Amazon.S3.Transfer;
using Amazon.S3;
using System;

namespace Tides.Droid
{
    /// <summary>
    /// Downloads every object under BUCKET_SUBFOLDER/&lt;filename&gt; into the app's personal
    /// folder. It writes the combined progress into one slot of the adapter's
    /// downloadingItemsProgress.
    /// </summary>
    class AWSS3Utils
    {
        /// <summary>
        /// The client is static and created only when it is still null, so all instances share one
        /// client.
        /// </summary>
        public static IAmazonS3 s3Client;   // publicly accessible to every activity
        /// <summary>
        /// Static, so every instance reports to the adapter passed to the most recent
        /// AWSS3Utils(ala).
        /// </summary>
        public static AtlasListAdapter atlasListAdapter;

        //event = empty method you can listen on
        public event EventHandler NotifyAtlasListAdapter;

        // global private variables
        int noObjectsToDownload;
        /// <summary>
        /// Progress state for a single GetObject call. Overlapping calls on one instance would
        /// share these fields.
        /// </summary>
        int runningPercentage = 0;
        int percentDone = 0;
        int index;
        int previousProgress = 0;

        // constructors ....
        public AWSS3Utils(AtlasListAdapter ala)
        {
            atlasListAdapter = ala;
        }

        public AWSS3Utils()
        {
            if (s3Client == null)
            {
                s3Client = new AmazonS3Client(AWSConstants.s3User, AWSConstants.s3key, AWSConstants.REGION);
            }
        }

        // Methods ...

        //************************************************
        // PURPOSE : CALL GetObject method for filename
        //************************************************
        public async Task GetObject(string filename, CancellationToken ct = default(CancellationToken), int idx = -1)
        {
            // Reset here so that progress from an earlier call on this instance does not carry
            // into this one.
            runningPercentage = 0;
            percentDone = 0;
            previousProgress = 0;
            index = idx;


            try
            {
                ct.ThrowIfCancellationRequested();

                // first call is to create a bucket request object
                GetObjectRequest request = new GetObjectRequest
                {
                    BucketName = AWSConstants.BUCKET_NAME
                    // leave out 'key' - need to find all those objects under Bucket_Subfolder
                };

                // next call is to create a objects list request (containing list of object), setting the bucket name and folder/prefix
                ListObjectsRequest loRequest = new ListObjectsRequest()
                {
                    BucketName = request.BucketName,
                    Prefix = AWSConstants.BUCKET_SUBFOLDER + "/" + filename
                };

                //*********
                // find all objects inside a given object/folder
                // in this case we want to download all files inside the filename folder
                ListObjectsResponse s3Objects = await s3Client.ListObjectsAsync(loRequest);
                // a long listing comes in pages: each next page starts after the last key of the page before
                ListObjectsResponse page = s3Objects;
                while (page.IsTruncated)
                {
                    loRequest.Marker = page.S3Objects[page.S3Objects.Count - 1].Key;
                    page = await s3Client.ListObjectsAsync(loRequest);
                    // AddRange appends to the first response's list, so s3Objects ends up holding
                    // the keys of every page.
                    s3Objects.S3Objects.AddRange(page.S3Objects);
                }
                ct.ThrowIfCancellationRequested();

                try
                {
                    // save the list of objects to see how many we're going to download
                    noObjectsToDownload = s3Objects.S3Objects.Count;
                    // An empty listing ends the call with an exception. This also keeps
                    // noObjectsToDownload non-zero for the division in displayProgress.
                    if (noObjectsToDownload == 0)
                    {
                        throw new Exception();
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }

                ct.ThrowIfCancellationRequested();
                string deviceDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                string deviceAtlasHighResDir = Path.Combine(deviceDir, "atlas_highRes/");
                string countryDir = Path.Combine(deviceAtlasHighResDir, filename + "/");

                var fileTransferUtility = new TransferUtility(s3Client);

                TransferUtilityDownloadRequest tudr = new TransferUtilityDownloadRequest
                {
                    BucketName = AWSConstants.BUCKET_NAME
                };

                // One request object is reused for every key, so the handler is attached only
                // once.
                tudr.WriteObjectProgressEvent += new EventHandler<WriteObjectProgressArgs>(displayProgress);

                ct.ThrowIfCancellationRequested();
                foreach (S3Object s3object in s3Objects.S3Objects) // iterate the list of objects retrieved from s3
                {
                    ct.ThrowIfCancellationRequested();
                    tudr.Key = s3object.Key;
                    // The key keeps its BUCKET_SUBFOLDER prefix. For example, key
                    // atlas_highRes/X/a.png is saved as <personal>/atlas_highRes/X/a.png.
                    tudr.FilePath = deviceDir + "/" + s3object.Key;

                    try
                    {
                        // don't bother to download directory type objects and if the required object exists on the device already
                        if (!s3object.Key.EndsWith("/") && !System.IO.File.Exists(deviceDir + "/" + s3object.Key))
                        {
                            ct.ThrowIfCancellationRequested();

                            await fileTransferUtility.DownloadAsync(tudr);
                            // percentDone holds this file's share as of its last progress event.
                            // Adding it banks that share before the next file starts again from 0.
                            // Skipped keys add nothing.
                            runningPercentage += percentDone;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw;
                    }
                }

            }
            catch (Exception e)
            {
                throw;
            }

        }

        // Progress 
        void displayProgress(object sender, WriteObjectProgressArgs args)
        {
            // Each file counts as 1/noObjectsToDownload of the total. With 4 objects, 60% of the
            // current file gives floor(60/4) = 15.
            percentDone = (int)Math.Floor((double)args.PercentDone / noObjectsToDownload);

            atlasListAdapter.downloadingItemsProgress[index] = percentDone + runningPercentage;

            // this method is just a pointer to the adapter
            // it keeps calling the adapter until the download is complete
            if (NotifyAtlasListAdapter != null && percentDone + runningPercentage - previousProgress > 10)
            {
                previousProgress = percentDone + runningPercentage;
                NotifyAtlasListAdapter(sender, null);
            }
        }
    }
}
