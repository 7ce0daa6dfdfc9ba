namespace DispenseAlpacaWindowsService.Interfaces
{
    /// <summary>
    /// Configuration Manager Interface
    /// </summary>
    public interface IConfigurationManager
    {
        #region AlnoVioCloud Setting

        /// <summary>
        /// AlnoVioCloudUrl
        /// </summary>
        string AlnoVioCloudUrl { get; }

        /// <summary>
        /// AlnoVioCloudUsername
        /// </summary>
        string AlnoVioCloudUsername { get; }

        /// <summary>
        /// AlnoVioCloudPassword
        /// </summary>
        string AlnoVioCloudPassword { get; }

        /// <summary>
        /// AlnoVioCloudClientId
        /// </summary>
        string AlnoVioCloudClientId { get; }

        /// <summary>
        /// AlnoVioCloudClientSecret
        /// </summary>
        string AlnoVioCloudClientSecret { get; }

        #endregion

        /// <summary>
        /// Upload Interval
        /// </summary>
        string UploadInterval { get; }


        /// <summary>
        /// CheckFileTransferInterval
        /// </summary>
        string CheckFileTransferInterval { get; }

        #region AWS variable

        /// <summary>
        /// AWSHostLink
        /// </summary>
        string AWSHostLink { get; }

        /// <summary>
        /// AWSAccessKey
        /// </summary>
        string AWSAccessKey { get; }

        /// <summary>
        /// AWSSecretKey
        /// </summary>
        string AWSSecretKey { get; }

        /// <summary>
        /// AWSSQSOwnerAccountId
        /// </summary>
        string AWSSQSOwnerAccountId { get; }

        /// <summary>
        /// AWSSQSQueue
        /// </summary>
        string AWSSQSQueue { get; }

        /// <summary>
        /// AlpacaBlistersOriginalFolder
        /// </summary>
        string AlpacaBlistersOriginalFolder { get; }

        /// <summary>
        /// AWSBucketName
        /// </summary>
        string AWSBucketName { get; }

        /// <summary>
        /// AWSFolderNameLog
        /// </summary>
        string AWSFolderNameLog { get; }

        #endregion
    }
}
