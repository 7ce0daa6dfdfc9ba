using DispenseAlpacaWindowsService.Interfaces;

namespace DispenseAlpacaWindowsService.Helper
{
    /// <summary>
    /// Every property is read on each access, so edits to the settings file or the data settings
    /// show up without a restart. Cloud credentials come from alnovio-cloud-config.xml, the AWS
    /// values come from DataSettingsManager, and the bucket and log folder come from the app
    /// config.
    /// </summary>
    public class ConfigurationManager : IConfigurationManager
    {
        public string AlnoVioCloudUrl => ConfigurationHelper.GetConfigValue("ApiURL");

        public string AlnoVioCloudUsername => ConfigurationHelper.GetConfigValue("UserName");

        public string AlnoVioCloudPassword => ConfigurationHelper.GetConfigValue("PassWord");
        public string AlnoVioCloudClientId => ConfigurationHelper.GetConfigValue("Client_Id");

        public string AlnoVioCloudClientSecret => ConfigurationHelper.GetConfigValue("Client_Secret");

        public string UploadInterval => DataSettingsManager.Upload_Interval;

        public string CheckFileTransferInterval => DataSettingsManager.CheckFileTransferInterval;

        public string AWSHostLink => DataSettingsManager.AWSHostLink;

        public string AWSAccessKey => DataSettingsManager.AWSAccessKey;

        public string AWSSecretKey => DataSettingsManager.AWSSecretKey;

        public string AWSSQSOwnerAccountId => DataSettingsManager.AWSSQSOwnerAccountId;

        public string AWSSQSQueue => DataSettingsManager.AWSSQSQueue;

        public string AlpacaBlistersOriginalFolder => DataSettingsManager.AlpacaBlistersOriginalFolder;
        /// <summary>
        /// These two read the executable's own app config, not alnovio-cloud-config.xml.
        /// </summary>
        public string AWSBucketName => System.Configuration.ConfigurationManager.AppSettings["AWSBucketName"];

        public string AWSFolderNameLog => System.Configuration.ConfigurationManager.AppSettings["AWSFolderNameLog"];
    }
}
