using System.Configuration;

namespace DispenseAlpacaWindowsService.Helper
{
    public class DataSettingsManager
    {
        public static string UATApiURL
        {
            get { return ConfigurationManager.AppSettings["ApiURL"]; }
        }

        public static string UserNameUAT
        {
            get { return ConfigurationManager.AppSettings["UserName"]; }
        }

        public static string PassWordUAT
        {
            get { return ConfigurationManager.AppSettings["PassWord"]; }
        }

        public static string Client_Id
        {
            get
            {
                return ConfigurationManager.AppSettings["Client_Id"];
            }
        }

        public static string Client_Secret
        {
            get
            {
                return ConfigurationManager.AppSettings["Client_Secret"];
            }
        }

        public static string Upload_Interval
        {
            get
            {
                return ConfigurationManager.AppSettings["Upload_Interval"];
            }
        }
        public static string Upload_IntervalSyncDispense
        {
            get
            {
                return ConfigurationManager.AppSettings["Upload_IntervalSyncDispense"];
            }
        }

        public static string AWSHostLink
        {
            get
            {
                return ConfigurationManager.AppSettings["AWSHostLink"];
            }
        }

        public static string AWSAccessKey
        {
            get
            {
                return ConfigurationManager.AppSettings["AWSAccessKey"];
            }
        }

        public static string AWSSecretKey
        {
            get
            {
                return ConfigurationManager.AppSettings["AWSSecretKey"];
            }
        }

        public static string AWSSQSOwnerAccountId
        {
            get
            {
                return ConfigurationManager.AppSettings["AWSSQSOwnerAccountId"];
            }
        }

        public static string AWSSQSQueue
        {
            get
            {
                return ConfigurationManager.AppSettings["AWSSQSQueue"];
            }
        }

        public static string FredNXTURL
        {
            get
            {
                return ConfigurationManager.AppSettings["FredNXTURL"];
            }
        }

        public static string FredNXTFredAccessKey
        {
            get
            {
                return ConfigurationManager.AppSettings["FredNXTFredAccessKey"];
            }
        }

        public static string FredNXTAccessKey
        {
            get
            {
                return ConfigurationManager.AppSettings["FredNXTAccessKey"];
            }
        }

        public static string FredNXTSubscriptionKey
        {
            get
            {
                return ConfigurationManager.AppSettings["FredNXTSubscriptionKey"];
            }
        }

        public static string FredNXTSyncInterval
        {
            get
            {
                return ConfigurationManager.AppSettings["FredNXTSyncInterval"];
            }
        }

        public static string FredNXTIsSyncPatient
        {
            get
            {
                return ConfigurationManager.AppSettings["FredNXTIsSyncPatient"];
            }
        }

        public static string FredNXTIsSyncDrug
        {
            get
            {
                return ConfigurationManager.AppSettings["FredNXTIsSyncDrug"];
            }
        }

        public static string FredNXTIsSyncDoctor
        {
            get
            {
                return ConfigurationManager.AppSettings["FredNXTIsSyncDoctor"];
            }
        }

        public static string FredNXTUseFromDate
        {
            get
            {
                return ConfigurationManager.AppSettings["FredNXTUseFromDate"];
            }
        }

        public static string FredNXTUseToDate
        {
            get
            {
                return ConfigurationManager.AppSettings["FredNXTUseToDate"];
            }
        }

        public static string FredNXTSpecificFac
        {
            get
            {
                return ConfigurationManager.AppSettings["FredNXTSpecificFac"];
            }
        }

        public static string FredNXTSpecificPat
        {
            get
            {
                return ConfigurationManager.AppSettings["FredNXTSpecificPat"];
            }
        }

        public static string FredNXTEnableUpload
        {
            get
            {
                return ConfigurationManager.AppSettings["FredNXTEnableUpload"];
            }
        }

        public static string FredNXTFromDate
        {
            get
            {
                return ConfigurationManager.AppSettings["FredNXTFromDate"];
            }
        }

        public static string FredNXTToDate
        {
            get
            {
                return ConfigurationManager.AppSettings["FredNXTToDate"];
            }
        }

        public static string AlpacaBlistersOriginalFolder
        {
            get
            {
                return ConfigurationManager.AppSettings["AlpacaBlistersOriginalFolder"];
            }
        }

        public static string CheckFileTransferInterval
        {
            get
            {
                return ConfigurationManager.AppSettings["CheckFileTransferInterval"];
            }
        }
        public static string UpdateSyncStatusInterval
        {
            get
            {
                return ConfigurationManager.AppSettings["UpdateSyncStatusInterval"];
            }
        }

        public static string BuildVersion
        {
            get
            {
                return ConfigurationManager.AppSettings["Build_Version"];
            }
        }
    }
}
