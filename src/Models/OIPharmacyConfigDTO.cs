/*
 * Pharmacy settings deserialized from the cloud reply in GetPharmacyConfigFromCloud. The service
 * reads only PharmacyGuid and SQSAlpacaQueueName itself, and passes the whole object to
 * AlpacaSyncController.
 */
using System.Collections.Generic;
using DispenseAlpacaWindowsService.Common;

namespace DispenseAlpacaWindowsService.Models
{
    public class OIPharmacyConfigDTO
    {
        public DispensingSystem DispensingSystem { get; set; }

        public bool FredPakStatusActive { get; set; }

        public string MinfosServerURL { get; set; }

        public string MinfosUserName { get; set; }

        public string MinfosPassword { get; set; }

        public string MinfosBusinessCode { get; set; }

        public string LotsSQLHost { get; set; }

        public string LotsSQLDatabase { get; set; }

        public string LotsSQLUserName { get; set; }

        public string LotsSQLPassword { get; set; }

        public string FredDataBaseFolder { get; set; }

        public string PathForDORPTS { get; set; }

        public string FredPakPath { get; set; }

        /// <summary>
        /// The service takes its queue from SQSAlpacaQueueName below, not from this property.
        /// </summary>
        public string AWSSQSQueueName { get; set; }

        /// <summary>
        /// Null or empty makes the service fetch the configuration again on each polling tick.
        /// </summary>
        public string PharmacyGuid { get; set; }

        public IEnumerable<string> SyncCollection { get; set; }

        public int MaxDaysToCheckScript { get; set; }

        public string DispenseConnectionStringOleDB { get; set; }

        public string DispenseConnectionStringSQL { get; set; }

        public string AquariusWebServiceURL { get; set; }

        public string AquariusWebServicePort { get; set; }

        public string FredNXTAPIURL { get; set; }

        public string FredNXTAccessKey { get; set; }

        public string FredNXTSubscriptionKey { get; set; }

        public string FredNXTAPIPlusURL { get; set; }

        public string FredNXTAPIPlusKey { get; set; }

        public string FredNXTSubscriptionPlusKey { get; set; }

        public string AlpacaFileExportFolder { get; set; }

        public string ZAPIServiceURL { get; set; }

        public string ZAPIVendorAccessKey { get; set; }

        public string ZAPIStoreAccessKey { get; set; }

        public string ZAPIUserName { get; set; }

        public string ZAPIBatchId { get; set; }

        public string DWHost { get; set; }

        public string DWDatabase { get; set; }

        public bool DWTrustedConnection { get; set; }

        public string DWUserName { get; set; }

        public string DWPassword { get; set; }

        public string DWQScriptExportFolder { get; set; }

        public string SQSAlpacaQueueName { get; set; }
        /// <summary>
        /// Built on each read from the DW fields. With DWTrustedConnection true it yields
        /// Provider=sqloledb;Data Source=h;Initial Catalog=d;Integrated Security=SSPI and ignores
        /// the user name and password; otherwise it puts User Id and Password in place of
        /// Integrated Security.
        /// </summary>
        public string DispensingWorkOleDBConnectionString
        {
            get
            {
                if (DWTrustedConnection)
                {
                    return $"Provider=sqloledb;Data Source={DWHost};Initial Catalog={DWDatabase};Integrated Security=SSPI";
                }
                return $"Provider=sqloledb;Data Source={DWHost};Initial Catalog={DWDatabase};User Id={DWUserName};Password={DWPassword}";
            }
        }
    }
}
