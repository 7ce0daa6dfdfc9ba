/*
 * Takes a queued message payload, reads its JOBIDS entry as a JSON list of Alpaca jobs, and asks
 * the cloud helper to download each job's files into the pharmacy's Alpaca export folder. Errors
 * are logged, not thrown. A summary line for every parsed job is then written to the Alpaca log,
 * whether or not the downloads worked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DispenseAlpacaWindowsService.Interfaces;
using DispenseAlpacaWindowsService.Models;
using NLog;
using Newtonsoft.Json;

namespace DispenseAlpacaWindowsService.Controller
{
    /// <summary>
    /// Alpaca Controller
    /// </summary>
    public class AlpacaSyncController
    {
        /// <summary>
        /// Process-level errors go to the AlnovioSync log, while per-job download errors and job
        /// summaries go to the Alpaca log.
        /// </summary>
        private static Logger logger = NLog.LogManager.GetLogger("AlnovioSync");
        private Logger alpacaLogger = NLog.LogManager.GetLogger("Alpaca");
        private readonly WebApiConfig webApiConfig;
        private readonly SQSReponse _sqsReponse;
        private readonly OIPharmacyConfigDTO pharConfig;
        private readonly IAlnoVioCloudHelper _alnoVioCloudHelper;

        /// <summary>
        /// Constructor
        /// </summary>
        public AlpacaSyncController(WebApiConfig config
            , OIPharmacyConfigDTO pharConfig
            , SQSReponse sqsReponse
            , IAlnoVioCloudHelper alnoVioCloudHelper
            )
        {
            webApiConfig = config;
            _sqsReponse = sqsReponse;
            this.pharConfig = pharConfig;
            _alnoVioCloudHelper = alnoVioCloudHelper;
        }

        #region public methods

        /// <summary>
        /// Handle Alpaca Process
        /// </summary>
        public void HandleAlpacaProcess()
        {
            // Starts empty so the finally block logs nothing when no JOBIDS entry is found.
            var alpacaJobList = new List<AlpacaJob>();
            try
            {
                logger.Info("Starting download Alpaca file...");
                var alpacaKeyValuePair = _sqsReponse.Payload.FirstOrDefault(x => x.Key == "JOBIDS");

                // FirstOrDefault on key-value pairs returns the default pair, with a null key,
                // when no entry matches, so equality with default means the key is absent.
                if (!alpacaKeyValuePair.Equals(default(KeyValuePair<string, string>)))
                {
                    alpacaJobList = JsonConvert.DeserializeObject<List<AlpacaJob>>(alpacaKeyValuePair.Value);

                    // The loop sits inside this try, so one failed download stops the jobs after
                    // it. Only the message is logged, while JSON or lookup errors reach the outer
                    // catch with the full exception text.
                    try
                    {
                        foreach (var alpacaJob in alpacaJobList)
                        {
                            _alnoVioCloudHelper.DownloadAlpacaFiles(webApiConfig, alpacaJob,
                            pharConfig.AlpacaFileExportFolder);
                        }
                    }
                    catch (Exception e)
                    {
                        alpacaLogger.Error(e.Message);
                    }
                }
            }
            catch (Exception exception)
            {
                logger.Error(exception.ToString());
            }
            finally
            {
                foreach (var alpacaJob in alpacaJobList)
                {
                    var alpacaLoggerString = "Job Number: " + alpacaJob.JobNumber;
                    alpacaLoggerString += ", Patient Name: " + alpacaJob.PatientFirstName + " " + alpacaJob.PatientLastName;
                    // Dates are written day first with two-digit day and month, separated by
                    // dashes.
                    alpacaLoggerString += ", Pack start date: " + alpacaJob.PackStartDate.ToString("dd-MM-yyyy");
                    alpacaLoggerString += ", Date created: " + alpacaJob.CreatedDate.ToString("dd-MM-yyyy");
                    alpacaLoggerString += ", Is Success: " + alpacaJob.IsSuccess;

                    alpacaLogger.Info(alpacaLoggerString);
                }
            }
        }

        #endregion
    }
}
