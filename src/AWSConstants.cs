/*
 * Holds the shared S3 settings: the credentials and region the S3 client is built from, the bucket
 * to read, the key prefix that item folders sit under, and the HTTP status codes for bucket
 * errors.
 */
using Amazon;

using System.Net;

namespace Tides.Droid
{
    public class AWSConstants
    {
        public static readonly string s3User = "YOUR_AWS_ACCESS_KEY_ID";
        public static readonly string s3key = "YOUR_AWS_SECRET_ACCESS_KEY";

        public static readonly string BUCKET_NAME = "sample-bucket";
        /// <summary>
        /// Joined with "/" and an item name to build the listing prefix, so it takes no trailing
        /// slash.
        /// </summary>
        public static readonly string BUCKET_SUBFOLDER = "atlas_highRes";

        //cognito constants
        public const string COGNITO_POOL_ID = "";

        //bucket and region
        public static readonly RegionEndpoint REGION = RegionEndpoint.EUWest1;

        public const HttpStatusCode NO_SUCH_BUCKET_STATUS_CODE = HttpStatusCode.NotFound;
        public const HttpStatusCode BUCKET_ACCESS_FORBIDDEN_STATUS_CODE = HttpStatusCode.Forbidden;
        public const HttpStatusCode BUCKET_REDIRECT_STATUS_CODE = HttpStatusCode.Redirect;
    }
}
