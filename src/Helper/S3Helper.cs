/*
 * Uploads streams to one S3 bucket and deletes objects from it, always in the AP Southeast 2
 * region. The constructor captures the bucket name, folder prefix and key pair from
 * IConfigurationManager, passing both keys through EncryptHelper.DecryptString. Each public call
 * first exchanges that key pair for a two-hour STS session and builds a fresh S3 client from it,
 * so no client or session is kept between calls. S3 service errors are printed to the console and
 * turned into an empty string or false, while failures in getting the session are not caught here.
 */
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.SecurityToken;
using Amazon.SecurityToken.Model;
using DispenseAlpacaWindowsService;
using DispenseAlpacaWindowsService.Interfaces;
using System;
using System.IO;

namespace DispenseAlpacaWindowsService.Helper
{
    public class S3Helper : IS3Helper
    {
        private readonly string _bucketName;
        private readonly string _accessKey;
        private readonly string _secretKey;
        private readonly string _amazonFileFolder;

        public S3Helper(IConfigurationManager configurationManager)
        {
            _bucketName = configurationManager.AWSBucketName;
            _accessKey = EncryptHelper.DecryptString(configurationManager.AWSAccessKey);
            _secretKey = EncryptHelper.DecryptString(configurationManager.AWSSecretKey);
            _amazonFileFolder = configurationManager.AWSFolderNameLog;
        }

        /// <summary>
        /// Stores the stream under the folder prefix: folder "logs" and name "r.pdf" give the key
        /// "logs/r.pdf", and an empty folder leaves the name unchanged. Returns that key on success
        /// and "" after an AmazonS3Exception.
        /// </summary>
        public string UploadReportToS3(Stream fileStream, string fileName, string contentType = "application/pdf")
        {
            // GetTemporaryCredentials runs before the try, so an STS error propagates to the
            // caller instead of producing "".
            using (IAmazonS3 client = new AmazonS3Client(GetTemporaryCredentials(_accessKey, _secretKey), RegionEndpoint.APSoutheast2))
            {
                try
                {
                    fileName = (string.IsNullOrEmpty(_amazonFileFolder) ? "" : _amazonFileFolder + "/") + fileName;
                    PutObjectRequest request = new PutObjectRequest()
                    {
                        BucketName = _bucketName,
                        Key = fileName,
                        InputStream = fileStream,
                        ContentType = contentType,
                        CannedACL = S3CannedACL.Private
                    };

                    client.PutObject(request);

                    return fileName;
                }
                catch (AmazonS3Exception amazonS3Exception)
                {
                    // Credential-related error codes print a hint and any other S3 error prints
                    // its message; both paths fall through to return "".
                    if (amazonS3Exception.ErrorCode != null &&
                        (amazonS3Exception.ErrorCode.Equals("InvalidAccessKeyId") ||
                         amazonS3Exception.ErrorCode.Equals("InvalidSecurity")))
                    {
                        Console.WriteLine("Check the provided AWS Credentials.");
                        Console.WriteLine("For service sign up go to http://aws.amazon.com/s3");
                    }
                    else
                    {
                        Console.WriteLine("Error occurred. Message:'{0}' when writing an object",
                                          amazonS3Exception.Message);
                    }
                }
                return "";
            }

        }

        /// <summary>
        /// Deletes the object with exactly the given key and adds no folder prefix, so callers pass
        /// the full key that UploadReportToS3 returned. Returns true once the request succeeds and
        /// false after an AmazonS3Exception.
        /// </summary>
        public bool DeletePhotoFromS3(string photoNameInS3)
        {
            using (IAmazonS3 client = new AmazonS3Client(GetTemporaryCredentials(_accessKey, _secretKey), RegionEndpoint.APSoutheast2))
            {
                try
                {
                    DeleteObjectRequest request = new DeleteObjectRequest
                    {
                        BucketName = _bucketName,
                        Key = photoNameInS3
                    };

                    client.DeleteObject(request);

                    return true;
                }
                catch (AmazonS3Exception amazonS3Exception)
                {
                    Console.WriteLine(amazonS3Exception.Message, amazonS3Exception.InnerException);
                }
            }
            return false;
        }

        #region Privates



        /// <summary>
        /// Asks STS for a session token with the long-term key pair, then wraps the returned
        /// temporary key, secret and session token as SessionAWSCredentials. 7200 seconds is two
        /// hours, far longer than the single request each caller makes with it.
        /// </summary>
        private static SessionAWSCredentials GetTemporaryCredentials(string accessKeyId, string secretAccessKeyId)
        {
            using (AmazonSecurityTokenServiceClient stsClient =
                           new AmazonSecurityTokenServiceClient(accessKeyId, secretAccessKeyId))
            {
                GetSessionTokenRequest getSessionTokenRequest = new GetSessionTokenRequest();
                //Set Duration for 2 hours
                getSessionTokenRequest.DurationSeconds = 7200; // seconds

                GetSessionTokenResponse sessionTokenResponse =
                              stsClient.GetSessionToken(getSessionTokenRequest);

                Credentials credentials = sessionTokenResponse.Credentials;

                SessionAWSCredentials sessionCredentials =
                    new SessionAWSCredentials(credentials.AccessKeyId,
                                              credentials.SecretAccessKey,
                                              credentials.SessionToken);
                return sessionCredentials;
            }
        }

        /// <summary>
        /// Returns the bucket's region as text from GetBucketLocation; exceptions are not caught.
        /// </summary>
        private string FindBucketLocation(IAmazonS3 client)
        {
            GetBucketLocationRequest request = new GetBucketLocationRequest()
            {
                BucketName = _bucketName
            };
            return client.GetBucketLocation(request).Location.ToString();
        }

        /// <summary>
        /// Creates the configured bucket in the client's region. S3 errors are printed as in
        /// UploadReportToS3 and not rethrown.
        /// </summary>
        private void CreateABucket(IAmazonS3 client)
        {
            try
            {
                PutBucketRequest request = new PutBucketRequest()
                {
                    BucketName = _bucketName,
                    UseClientRegion = true,
                    CannedACL = S3CannedACL.PublicReadWrite,
                };
                client.PutBucket(request);
            }
            catch (AmazonS3Exception amazonS3Exception)
            {
                if (amazonS3Exception.ErrorCode != null &&
                    (amazonS3Exception.ErrorCode.Equals("InvalidAccessKeyId") ||
                     amazonS3Exception.ErrorCode.Equals("InvalidSecurity")))
                {
                    Console.WriteLine("Check the provided AWS Credentials.");
                    Console.WriteLine("For service sign up go to http://aws.amazon.com/s3");
                }
                else
                {
                    Console.WriteLine("Error occurred. Message:'{0}' when writing an object", amazonS3Exception.Message);
                }
            }
        }
        #endregion
    }
}
