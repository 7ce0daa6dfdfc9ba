/*
 * Reconciles the cloud's file-transfer records with files on disk. For each record it looks for
 * the record's file name plus .csv in the configured Alpaca originals folder, then picks
 * Successful if the file exists and Failed if not. It sends a status update only when that result
 * differs from the status the record already has.
 */
using System.IO;
using NLog;
using DispenseAlpacaWindowsService.Interfaces;
using DispenseAlpacaWindowsService.Models;

namespace DispenseAlpacaWindowsService.Controller
{
    /// <summary>
    /// FileTransferController
    /// </summary>
    public class FileTransferController
    {
        private static Logger logger = LogManager.GetLogger("AlnovioSync");
        private readonly WebApiConfig _webApiConfig;
        private readonly IAlnoVioCloudHelper _alnoVioCloudHelper;
        private readonly IConfigurationManager _configurationManager;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="webApiConfig"></param>
        /// <param name="alnoVioCloudHelper"></param>
        /// <param name="configurationManager"></param>
        public FileTransferController(WebApiConfig webApiConfig,
            IAlnoVioCloudHelper alnoVioCloudHelper,
            IConfigurationManager configurationManager)
        {
            _webApiConfig = webApiConfig;
            _alnoVioCloudHelper = alnoVioCloudHelper;
            _configurationManager = configurationManager;
        }

        /// <summary>
        /// Check Alpaca File
        /// </summary>
        public void CheckAlpacaFile()
        {
            var alpacaBlistersOriginalFolder = _configurationManager.AlpacaBlistersOriginalFolder;

            // A missing folder stops the check before any cloud call is made.
            if (string.IsNullOrEmpty(alpacaBlistersOriginalFolder))
            {
                logger.Error("The Alpaca export folder was not configured");
                return;
            }

            var fileTransferResponseModels = _alnoVioCloudHelper.GetFileTransfer(_webApiConfig);

            foreach (var fileTransferResponseModel in fileTransferResponseModels)
            {
                var fileName = fileTransferResponseModel.FileName;
                // Failed is the default. Records still Pending or Verifying always differ from the
                // result, so each of them is moved to Failed or Successful.
                var status = FileTransferStatus.Failed;

                // For example, folder X and file name B12 give the path X\B12.csv.
                var existFilePath = Path.Combine(alpacaBlistersOriginalFolder, fileName + ".csv");

                if (File.Exists(existFilePath))
                {
                    status = FileTransferStatus.Successful;
                }

                // A record already Successful whose file is present gets no update call.
                if (fileTransferResponseModel.Status != status)
                {
                    _alnoVioCloudHelper.UpdateFileTransferStatus(_webApiConfig, fileName, status);
                }
            }
        }
    }
}
