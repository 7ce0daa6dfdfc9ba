/*
 * Exposes the service's appSettings entries as static string properties, one property per key.
 * Each getter reads ConfigurationManager.AppSettings on every access, so nothing is cached and no
 * value is parsed or checked here. A key missing from the config file reads as null, and
 * intervals, flags and dates come back as raw text for the caller to convert.
 */
using System.Configuration;

namespace DispenseAlpacaWindowsService.Helper
{
    /// <summary>
    /// Holds no state; every member is a static read-through to the config file.
    /// </summary>
    public class DataSettingsManager
    {
        /// <summary>
        /// The property name differs from its key: this one reads "ApiURL".
        /// </summary>
        public static string UATApiURL
        {
            get { return System.Configuration.ConfigurationManager.AppSettings["ApiURL"]; }
        }

        /// <summary>
        /// Reads the key "UserName", not a key named after the property.
        /// </summary>
        public static string UserNameUAT
        {
            get { return System.Configuration.ConfigurationManager.AppSettings["UserName"]; }
        }

        /// <summary>
        /// Reads the key "PassWord" and returns it exactly as stored in the config file.
        /// </summary>
        public static string PassWordUAT
        {
            get { return System.Configuration.ConfigurationManager.AppSettings["PassWord"]; }
        }

        /// <summary>
        /// Client_Id and Client_Secret are returned exactly as stored; nothing in this class passes
        /// them through EncryptHelper.
        /// </summary>
        public static string Client_Id
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["Client_Id"];
            }
        }

        public static string Client_Secret
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["Client_Secret"];
            }
        }

        /// <summary>
        /// Interval settings come back as text. Whoever reads them must parse them, pick the unit
        /// and handle the null returned when the key is absent.
        /// </summary>
        public static string Upload_Interval
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["Upload_Interval"];
            }
        }
        public static string Upload_IntervalSyncDispense
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["Upload_IntervalSyncDispense"];
            }
        }

        /// <summary>
        /// The AWS entries here are returned raw. S3Helper gets its keys through
        /// IConfigurationManager instead and runs them through EncryptHelper.DecryptString itself.
        /// </summary>
        public static string AWSHostLink
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["AWSHostLink"];
            }
        }

        public static string AWSAccessKey
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["AWSAccessKey"];
            }
        }

        public static string AWSSecretKey
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["AWSSecretKey"];
            }
        }

        public static string AWSSQSOwnerAccountId
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["AWSSQSOwnerAccountId"];
            }
        }

        public static string AWSSQSQueue
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["AWSSQSQueue"];
            }
        }

        /// <summary>
        /// The FredNXT entries from here on are read one key each, with the same name as their
        /// property, and returned unconverted.
        /// </summary>
        public static string FredNXTURL
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["FredNXTURL"];
            }
        }

        public static string FredNXTFredAccessKey
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["FredNXTFredAccessKey"];
            }
        }

        public static string FredNXTAccessKey
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["FredNXTAccessKey"];
            }
        }

        public static string FredNXTSubscriptionKey
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["FredNXTSubscriptionKey"];
            }
        }

        public static string FredNXTSyncInterval
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["FredNXTSyncInterval"];
            }
        }

        /// <summary>
        /// The IsSync and Enable flags come back as text with no bool conversion, so the caller
        /// decides whether "True", "true" or "1" counts as on.
        /// </summary>
        public static string FredNXTIsSyncPatient
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["FredNXTIsSyncPatient"];
            }
        }

        public static string FredNXTIsSyncDrug
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["FredNXTIsSyncDrug"];
            }
        }

        public static string FredNXTIsSyncDoctor
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["FredNXTIsSyncDoctor"];
            }
        }

        /// <summary>
        /// UseFromDate, UseToDate, FromDate and ToDate are four separate keys, all returned as raw
        /// strings with no date format enforced here.
        /// </summary>
        public static string FredNXTUseFromDate
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["FredNXTUseFromDate"];
            }
        }

        public static string FredNXTUseToDate
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["FredNXTUseToDate"];
            }
        }

        public static string FredNXTSpecificFac
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["FredNXTSpecificFac"];
            }
        }

        public static string FredNXTSpecificPat
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["FredNXTSpecificPat"];
            }
        }

        public static string FredNXTEnableUpload
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["FredNXTEnableUpload"];
            }
        }

        public static string FredNXTFromDate
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["FredNXTFromDate"];
            }
        }

        public static string FredNXTToDate
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["FredNXTToDate"];
            }
        }

        /// <summary>
        /// Returns folder path text with no check that the folder exists.
        /// </summary>
        public static string AlpacaBlistersOriginalFolder
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["AlpacaBlistersOriginalFolder"];
            }
        }

        /// <summary>
        /// Another interval returned as text, under the same parsing rules as the upload intervals
        /// above.
        /// </summary>
        public static string CheckFileTransferInterval
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["CheckFileTransferInterval"];
            }
        }
        public static string UpdateSyncStatusInterval
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["UpdateSyncStatusInterval"];
            }
        }

        /// <summary>
        /// Reads "Build_Version"; the key has an underscore that the property name lacks.
        /// </summary>
        public static string BuildVersion
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["Build_Version"];
            }
        }
    }
}
