/*
 * Runs a service loop that logs in to the cloud, loads the pharmacy configuration, then polls an
 * SQS queue on one timer while a second timer checks file transfers. OnStart must finish the login
 * and build sqsConfig before either timer starts, and if login never succeeds no timer runs. Each
 * timer handler stops its own timer and restarts it in finally, so runs don't overlap and the
 * interval counts from the end of the previous run. pharmacyConfig, sqsConfig, messenger and
 * lastQueueName are shared by the config fetch and the polling handler: a fresh config clears
 * messenger so the next tick rebuilds it for the new queue.
 */
using System;
using System.ServiceProcess;
using System.Timers;
using DispenseAlpacaWindowsService.Controller;
using DispenseAlpacaWindowsService.Helper;
using DispenseAlpacaWindowsService.Interfaces;
using DispenseAlpacaWindowsService.Models;
using DispenseAlpacaWindowsService.SQSMessage;
using Ionic.Zip;
using NLog;
using Timer = System.Timers.Timer;

namespace DispenseAlpacaWindowsService
{
    public class CymeVanDispenseWindowsService
    {
        /// <summary>
        /// Drives StartAutoTask every timerInterval milliseconds; it is created only after a
        /// successful login, so it stays null if OnStart returns early.
        /// </summary>
        private Timer timer;
        private Timer checkFileTransferTimer;
        static Logger logger = LogManager.GetLogger("CymeVanSync");
        /// <summary>
        /// Upload interval in milliseconds, kept so log lines can report the pause in seconds, for
        /// example 30000 logs as 30.
        /// </summary>
        private double timerInterval;

        private WebApiConfig webApiConfig;
        private SQSConfig sqsConfig;
        private OIPharmacyConfigDTO pharmacyConfig;
        private IMessenger messenger;
        /// <summary>
        /// Queue name the current messenger was built for; a mismatch with sqsConfig.AWSSQSQueue
        /// forces a new Messenger.
        /// </summary>
        private string lastQueueName;

        private readonly ITokenProvider tokenProvider;
        private readonly IConfigurationManager configurationManager;
        private readonly IAlnoVioCloudHelper alnoVioCloudHelper;
        private readonly IS3Helper s3Helper;

        public CymeVanDispenseWindowsService(IConfigurationManager configManager,
            IAlnoVioCloudHelper cloudHelper,
            IS3Helper s3Helper,
            ITokenProvider tokenProvider)
        {
            configurationManager = configManager;
            alnoVioCloudHelper = cloudHelper;
            this.s3Helper = s3Helper;
            this.tokenProvider = tokenProvider;
        }

        public void OnStart()
        {
            try
            {
                // Runs first so the configuration manager's cloud settings are read from a seeded
                // alnovio-cloud-config.xml instead of finding no file and returning empty strings.
                ConfigurationHelper.CreateConfigurationFile();
                logger.Info("Service has been started");

                webApiConfig = new WebApiConfig
                {
                    URL = configurationManager.AlnoVioCloudUrl,
                    UserName = configurationManager.AlnoVioCloudUsername,
                    Password = configurationManager.AlnoVioCloudPassword,
                    Client_Id = configurationManager.AlnoVioCloudClientId,
                    Client_Secret = configurationManager.AlnoVioCloudClientSecret,
                };

                //Login and get Auth Token
                var retryLogin = 9;
                // The loop allows one initial login plus up to 9 re-logins, each a round of up to
                // 3 attempts and a pause.
                var currentRetryLoginOrder = 0;
                var loginController = new LoginController(tokenProvider);
                logger.Info("Login into cloud server");
                var token = loginController.Login();

                // Each pass makes one ReLogin call; the loop ends on the first non-null token or
                // after 9 passes.
                for (; token == null && currentRetryLoginOrder < retryLogin; currentRetryLoginOrder++)
                {
                    logger.Error($"Failed to login, try re-logging, {currentRetryLoginOrder + 1} times");
                    token = loginController.ReLogin();
                }

                // Returning here leaves sqsConfig and both timers unset, so the service stays
                // idle.
                if (token == null)
                {
                    logger.Error("Failed to login, and reach max retry");
                    return;
                }

                //Init SQS Config          
                sqsConfig = new SQSConfig
                {
                    URL = configurationManager.AWSHostLink,
                    AccessKeyID = EncryptHelper.DecryptString(configurationManager.AWSAccessKey),
                    SecretAccessKey = EncryptHelper.DecryptString(configurationManager.AWSSecretKey),
                    AWSSQSOwnerAccountId = EncryptHelper.DecryptString(configurationManager.AWSSQSOwnerAccountId),
                };

                //Get pharmacy configure from cloud server
                GetPharmacyConfigFromCloud();

                //Watching Task
                timerInterval = Convert.ToDouble(configurationManager.UploadInterval);
                // The interval string is parsed as milliseconds, as System.Timers.Timer expects,
                // so "60000" polls once a minute. sqsConfig must already exist because
                // GetPharmacyConfigFromCloud, called just above, writes the queue name into it.
                timer = new Timer(timerInterval);
                timer.Elapsed += StartAutoTask;
                timer.Start();

                // Independent second timer with its own interval; its handler does not read
                // pharmacyConfig.
                checkFileTransferTimer = new Timer(Convert.ToDouble(configurationManager.CheckFileTransferInterval));
                checkFileTransferTimer.Elapsed += AutoCheckFileTransfer;
                checkFileTransferTimer.Start();
            }
            catch (Exception error)
            {
                // Any exception, including one from parsing the intervals, is only logged; timers
                // not yet created stay null, which OnStop allows for.
                logger.Error(error.ToString());
            }
        }

        private void StartAutoTask(object sender, ElapsedEventArgs e)
        {
            // Stopped first so a slow poll can't overlap the next Elapsed event; the finally block
            // restarts it whatever happens.
            timer.Stop();

            try
            {
                // A config with no PharmacyGuid is fetched again on each tick, but a non-null
                // config still lets polling go ahead below.
                if (pharmacyConfig == null || string.IsNullOrEmpty(pharmacyConfig.PharmacyGuid))
                {
                    logger.Info("Awaiting recover Pharmacy Configure on AlnoVio Cloud...");
                    GetPharmacyConfigFromCloud();
                }

                if (pharmacyConfig != null)
                {
                    var currentQueueName = sqsConfig.AWSSQSQueue;
                    // Building a new Messenger also fetches new temporary AWS credentials; the
                    // config fetch sets messenger to null to force this.
                    if (messenger == null || currentQueueName != lastQueueName)
                    {
                        messenger = new Messenger(sqsConfig);
                        lastQueueName = currentQueueName;
                    }
                    // Passing true removes the message from the queue as it is read, so it is gone
                    // even if ProcessUploadData then throws.
                    var msg = messenger.FetchMessageFromSQS(true);
                    if (msg != null)
                    {
                        var obj = Newtonsoft.Json.JsonConvert.DeserializeObject<SQSReponse>(msg);
                        ProcessUploadData(obj);
                        logger.Info($"message fetched {msg}");
                    }
                    else
                    {
                        logger.Info(
                            $"Waiting for new msg in SQS. Pause for {TimeSpan.FromMilliseconds(timerInterval).TotalSeconds} seconds");
                    }
                }
                else
                {
                    logger.Error("Unable to get the pharmacy configuration. Failed to start Sync process");
                }
            }
            catch (Exception ex)
            {
                // Falls back to "unknown" when no queue name has been set yet.
                logger.Error($" {sqsConfig?.AWSSQSQueue ?? "unknown"} Error {ex.Source} - {ex}, wait {TimeSpan.FromMilliseconds(timerInterval).TotalSeconds} second and retry.");
            }
            finally
            {
                timer.Start();
            }
        }

        private void GetPharmacyConfigFromCloud()
        {
            try
            {
                var api = "sqs/api/pharconfigsqs";

                // An ApiURL of X gives X/sqs/api/pharconfigsqs.
                var url = $"{webApiConfig.URL}/{api}";

                var reponseConfig = alnoVioCloudHelper.GetConfigFromCloud(webApiConfig, url);
                logger.Info("reponseConfig url " + url);
                if (reponseConfig != null)
                {
                    logger.Info("reponseConfig received");
                    // A body that deserializes to null clears pharmacyConfig, so StartAutoTask
                    // logs an error and fetches again on the next tick.
                    pharmacyConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<OIPharmacyConfigDTO>(reponseConfig);
                    if (pharmacyConfig != null)
                    {
                        // Only a null SQSAlpacaQueueName falls back to the configured queue; an
                        // empty string is kept as it is.
                        sqsConfig.AWSSQSQueue = pharmacyConfig.SQSAlpacaQueueName ?? configurationManager.AWSSQSQueue;
                        // Clearing both forces StartAutoTask to build a new Messenger even when
                        // the queue name is unchanged.
                        messenger = null;
                        lastQueueName = null;
                        logger.Info("Pharmacy config fetched succeed!");
                    }
                }
                else
                {
                    logger.Info($"Waiting for new msg get pharmacy config in SQS. Pause for {TimeSpan.FromMilliseconds(timerInterval).TotalSeconds} seconds");
                }
            }
            catch (Exception ex)
            {
                // Errors are swallowed, so any previous pharmacyConfig stays in use.
                logger.Error(ex.ToString());
            }
        }

        private void ProcessUploadData(SQSReponse sqsReponse)
        {
            // SQSReponse lower-cases Target and Cmd, so "Alpaca" and "LOAD" also match; any other
            // pair is ignored without logging.
            if (sqsReponse.Target == "alpaca" && sqsReponse.Cmd == "load")
            {
                // A new controller is made for each message and given the current pharmacyConfig.
                var syncController = new AlpacaSyncController(webApiConfig, pharmacyConfig, sqsReponse, alnoVioCloudHelper);
                syncController.HandleAlpacaProcess();
            }
            else
            {
                if (sqsReponse.Target == "programinfo" && sqsReponse.Cmd == "upload_alpaca_log")
                {
                    UploadLogFileToAWSS3();
                }
            }
        }

        public void OnStop()
        {
            // The null checks below cover an OnStart that returned or failed before creating a
            // timer.
            logger.Info("All Task has been stopped");
            /*timer*/
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
            }
            /*File transfer checker timer*/
            if (checkFileTransferTimer != null)
            {
                checkFileTransferTimer.Stop();
                checkFileTransferTimer.Dispose();
            }
        }
        /// <summary>
        /// Zips the logs folder beside the executable into a timestamped file, for example
        /// cymeVanSync_05032024T143000.zip. It uploads the zip and then deletes the local copy.
        /// </summary>
        public void UploadLogFileToAWSS3()
        {
            string zipFileName = "cymeVanSync_" + DateTime.Now.ToString("ddMMyyyyTHHmmss") + ".zip";
            var path = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            string zipFilePath = System.IO.Path.Combine(path, zipFileName);
            using (ZipFile zip = new ZipFile())
            {
                // The zip is saved beside the executable, outside the logs folder, so it is not
                // packed into itself.
                zip.AddDirectory(path + "/logs/");
                zip.Save(zipFilePath);
            }
            // The using block closes the stream before File.Delete runs; if the upload throws, the
            // delete is skipped and the zip stays on disk.
            using (var stream = System.IO.File.OpenRead(zipFilePath))
            {
                s3Helper.UploadReportToS3(stream, zipFileName, "zip");
            }

            System.IO.File.Delete(zipFilePath);
        }

        private void AutoCheckFileTransfer(object sender, ElapsedEventArgs e)
        {
            // Uses the same stop-then-restart pattern as StartAutoTask, so checks never overlap.
            checkFileTransferTimer.Stop();
            try
            {
                logger.Debug("version New: Checking  File Transfer");
                // A new controller is made on each tick, and only error.Message is logged, not the
                // stack trace.
                var fileTransferService = new FileTransferController(webApiConfig, alnoVioCloudHelper, configurationManager);
                fileTransferService.CheckAlpacaFile();
            }
            catch (Exception error)
            {
                logger.Error("AutoCheckFileTransfer Error: " + error.Message);
            }
            finally
            {
                checkFileTransferTimer.Start();
            }
        }
    }
}
