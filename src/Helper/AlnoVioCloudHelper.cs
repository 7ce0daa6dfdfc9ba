/*
 * Talks to the cloud web API for the service: it fetches configuration text, lists file transfers
 * and updates their status, and downloads a pack job's file as a ZIP that it unpacks into an
 * export folder. Each request first takes a token from the injected ITokenProvider and sends it as
 * the Authorization header when one is present. The download runs DownloadAlpacaFiles, then
 * TryDownloadAlpacaFiles, ExtractAndMoveFiles and MoveFiles, with CleanupTemporaryFiles removing
 * the ZIP. Each stage reports back as a bool and message pair instead of throwing. The outcome
 * lands on the AlpacaJob's IsSuccess flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Security;
using DispenseAlpacaWindowsService.Models;
using Newtonsoft.Json;
using NLog;
using DispenseAlpacaWindowsService.Interfaces;
using Newtonsoft.Json.Serialization;
using System.IO;

namespace DispenseAlpacaWindowsService.Helper
{
    public class AlnoVioCloudHelper : IAlnoVioCloudHelper
    {
        /// <summary>
        /// Shared by every request method here; GetToken may log in on first use, and RefreshToken
        /// is called directly only after a 401 in GetConfigFromCloud.
        /// </summary>
        private readonly ITokenProvider _tokenProvider;
        public AlnoVioCloudHelper(ITokenProvider tokenProvider)
        {
            _tokenProvider = tokenProvider;
        }
        #region GET
        /// <summary>
        /// Downloads the text at URL with a GET; the webApiConfig argument is not read, so the
        /// caller supplies the full URL. A 401 response triggers one token refresh and one repeat
        /// of the request, and that repeat sits outside the catch, so a second failure propagates
        /// to the caller.
        /// </summary>
        public string GetConfigFromCloud(WebApiConfig webApiConfig, string URL)
        {
            using (var client = new WebClient())
            {
                var token = _tokenProvider.GetToken();
                if (token != null && !string.IsNullOrEmpty(token.token))
                {
                    client.Headers.Add("Authorization", token.token);
                }
                try
                {
                    return client.DownloadString(URL);
                }
                catch (WebException ex)
                {
                    // The cast is reached only for protocol errors, where a response came back.
                    // Anything other than a 401, or a refresh that yields null, falls through to
                    // the rethrow so the caller sees the original exception.
                    if (ex.Status == WebExceptionStatus.ProtocolError &&
                        ((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.Unauthorized)
                    {
                        logger.Error("Session expired, re-logging in...");
                        var refreshedToken = _tokenProvider.RefreshToken();
                        if (refreshedToken != null)
                        {
                            // The indexer replaces the header set earlier; Headers.Add would
                            // append a second value to it instead.
                            client.Headers["Authorization"] = refreshedToken.token;
                            return client.DownloadString(URL);
                        }
                    }
                    throw;
                }

            }
        }
        #endregion
        #region GENERAL
        /// <summary>
        /// Uses the logger name "AlnovioSync", the same name TokenProvider uses, so both classes
        /// follow the same NLog rules.
        /// </summary>
        private static NLog.Logger logger = LogManager.GetLogger("AlnovioSync");
        #endregion
        #region ALPACA
        /// <summary>
        /// A separate logger name for the pack-file download path, which lets NLog route that
        /// output apart from the sync log.
        /// </summary>
        private static NLog.Logger alpacaLogger = LogManager.GetLogger("Alpaca");

        /// <summary>
        /// Tries the download up to three times. A failed result or an exception waits 2000 ms
        /// before the next attempt but not after the last one, so a job that fails every time
        /// spends 4 seconds sleeping plus three request times. Success returns at once, with
        /// IsSuccess already set true by TryDownloadAlpacaFiles. After three failures the job is
        /// marked IsSuccess = false and no exception reaches the caller.
        /// </summary>
        public void DownloadAlpacaFiles(WebApiConfig webApiConfig, AlpacaJob alpacaJob, string alpacaExportFolder)
        {
            StringBuilder fullExceptionEx = new StringBuilder();
            int maxRetryAttempts = 3;

            for (int attempt = 0; attempt < maxRetryAttempts; attempt++)
            {
                try
                {
                    var result = TryDownloadAlpacaFiles(webApiConfig, alpacaJob, alpacaExportFolder);

                    if (result.Key)
                    {
                        alpacaLogger.Info($"Download alpaca files successful for job {alpacaJob.Id}");
                        return;
                    }

                    fullExceptionEx.AppendLine($"Attempt {attempt + 1}/{maxRetryAttempts}: Download alpaca files failed: {result.Value}");
                    alpacaLogger.Error($"Attempt {attempt + 1}/{maxRetryAttempts}: Download alpaca files failed: {result.Value}");
                    if (attempt < maxRetryAttempts - 1)
                    {
                        alpacaLogger.Warn($"Download alpaca files failed, retrying {attempt + 2}/{maxRetryAttempts} after 2000ms");
                        System.Threading.Thread.Sleep(2000);
                    }
                }
                catch (Exception ex)
                {
                    alpacaLogger.Error($"Error downloading alpaca files (attempt {attempt + 1}/{maxRetryAttempts}): {ex.Message}");

                    if (attempt < maxRetryAttempts - 1)
                    {
                        System.Threading.Thread.Sleep(2000);
                    }
                }
            }

            alpacaLogger.Error($"Download alpaca files failed after {maxRetryAttempts} attempts for job {alpacaJob.Id}");
            alpacaJob.IsSuccess = false;
        }

        /// <summary>
        /// Posts the job id to /api/packjobs/alpaca-file, saves the response bytes as a ZIP under
        /// CommonApplicationData\alnoVioSync, then hands it to ExtractAndMoveFiles. A missing
        /// export folder setting fails before any request is made. Once extraction starts, the
        /// saved ZIP is deleted on success and on every failure branch.
        /// </summary>
        private KeyValuePair<bool, string> TryDownloadAlpacaFiles(WebApiConfig webApiConfig, AlpacaJob alpacaJob, string alpacaExportFolder)
        {
            if (string.IsNullOrEmpty(alpacaExportFolder))
            {
                return new KeyValuePair<bool, string>(false, "The Alpaca export folder was not configured");
            }

            string downloadedZipPath = null;

            try
            {
                using (var web = new WebClient())
                {
                    var token = _tokenProvider.GetToken();
                    if (token != null && !string.IsNullOrEmpty(token.token))
                    {
                        web.Headers.Add("Authorization", token.token);
                    }
                    web.Headers[HttpRequestHeader.ContentType] = "application/json";

                    // For job id "42" this serializes to {"ids":["42"]}; the body holds a list
                    // even though only one id is sent.
                    var requestBody = JsonConvert.SerializeObject(new { ids = new List<string> { alpacaJob.Id } });
                    var url = $"{webApiConfig.URL}/api/packjobs/alpaca-file";

                    // UploadData throws WebException on a non-success status, and the catch below
                    // turns that into a false result carrying the message.
                    byte[] responseBytes = web.UploadData(url, "POST", Encoding.UTF8.GetBytes(requestBody));

                    string tempDirectory = System.IO.Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                        "alnoVioSync");

                    if (!System.IO.Directory.Exists(tempDirectory))
                    {
                        System.IO.Directory.CreateDirectory(tempDirectory);
                    }

                    // A new GUID plus a yyyyMMdd-HHmmss timestamp gives each download its own ZIP
                    // name, so repeated or overlapping downloads do not overwrite each other's
                    // file.
                    string uniqueFilename = $"alpaca-exported-{Guid.NewGuid()}-{DateTime.Now.ToString("yyyyMMdd-HHmmss")}.zip";
                    downloadedZipPath = System.IO.Path.Combine(tempDirectory, uniqueFilename);

                    System.IO.File.WriteAllBytes(downloadedZipPath, responseBytes);

                    alpacaLogger.Info($"Saved ZIP file: {downloadedZipPath}, Size: {responseBytes.Length} bytes");
                }
            }
            catch (Exception ex)
            {
                return new KeyValuePair<bool, string>(false, "Download failed: " + ex.Message);
            }

            // Extraction has its own try so its failures get a different message prefix from
            // download failures and still reach CleanupTemporaryFiles.
            try
            {
                var result = ExtractAndMoveFiles(downloadedZipPath, alpacaExportFolder);

                if (!result.Key)
                {
                    CleanupTemporaryFiles(downloadedZipPath);
                    return new KeyValuePair<bool, string>(false, $"Error processing downloaded files: {result.Value}");
                }

                CleanupTemporaryFiles(downloadedZipPath);
                alpacaJob.IsSuccess = true;
                return new KeyValuePair<bool, string>(true, "Download alpaca files completed successfully");
            }
            catch (Exception ex)
            {
                CleanupTemporaryFiles(downloadedZipPath);
                return new KeyValuePair<bool, string>(false, $"Error processing downloaded files: {ex.Message}");
            }
        }

        /// <summary>
        /// Unpacks the ZIP into a new folder beside it and checks that every entry stays inside
        /// that folder before writing anything. It then moves the extracted files into the export
        /// folder, keeping their relative paths, and deletes the extraction folder. Any exception
        /// becomes a false result with its message, and a partial move returns false with the error
        /// list from MoveFiles.
        /// </summary>
        private KeyValuePair<bool, string> ExtractAndMoveFiles(string zipPath, string alpacaExportFolder)
        {
            try
            {
                if (!System.IO.Directory.Exists(alpacaExportFolder))
                {
                    System.IO.Directory.CreateDirectory(alpacaExportFolder);
                }

                string zipDirectory = System.IO.Path.GetDirectoryName(zipPath);
                string zipNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(zipPath);

                // For C:\ProgramData\alnoVioSync\x.zip the target is ...\alnoVioSync\x; if that
                // exists the loop tries "x (1)", then "x (2)", and so on until a name is free.
                string extractPath = System.IO.Path.Combine(zipDirectory, zipNameWithoutExtension);

                int counter = 1;
                while (System.IO.Directory.Exists(extractPath))
                {
                    string newDirNamePostfix = $"{zipNameWithoutExtension} ({counter})";
                    extractPath = System.IO.Path.Combine(zipDirectory, newDirNamePostfix);
                    counter++;
                }

                using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(zipPath))
                {
                    // Every entry is checked before ExtractAll, so one entry that escapes the
                    // folder stops the whole archive with nothing written.
                    foreach (Ionic.Zip.ZipEntry entry in zip)
                    {
                        if (!IsEntryInsideFolder(extractPath, entry.FileName))
                        {
                            throw new System.IO.InvalidDataException($"Archive entry '{entry.FileName}' points outside the extraction folder");
                        }
                    }

                    // The folder is new, so OverwriteSilently matters only for entries with the
                    // same name inside the archive.
                    zip.ExtractAll(extractPath, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);

                    var result = MoveFiles(extractPath, alpacaExportFolder);
                    alpacaLogger.Info("MoveFiles : " + extractPath + " to " + alpacaExportFolder);
                    if (!result.Key)
                    {
                        return new KeyValuePair<bool, string>(false, result.Value);
                    }
                    // Reached only when every file moved.
                    System.IO.Directory.Delete(extractPath, true);
                }

                return new KeyValuePair<bool, string>(true, "Extract and move files successfully");
            }
            catch (Exception ex)
            {
                alpacaLogger.Error("ExtractAndMoveFiles Err : " + ex.ToString());
                return new KeyValuePair<bool, string>(false, "Extract and move files failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns true when entryName, resolved against folder, is the folder itself or lies
        /// beneath it. Forward slashes from ZIP names become the platform separator, and
        /// GetFullPath collapses any "..". With folder C:\t\x, "sub/a.txt" gives C:\t\x\sub\a.txt
        /// and passes, while "../a.txt" gives C:\t\a.txt and fails. A rooted entry name replaces
        /// the root in Path.Combine, so it fails unless it already points inside. Appending the
        /// separator before StartsWith stops C:\t\x2\a.txt from matching the prefix C:\t\x, and
        /// case is ignored as in Windows paths.
        /// </summary>
        private static bool IsEntryInsideFolder(string folder, string entryName)
        {
            string root = System.IO.Path.GetFullPath(folder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            string relative = (entryName ?? string.Empty).Replace('/', System.IO.Path.DirectorySeparatorChar);
            string target = System.IO.Path.GetFullPath(System.IO.Path.Combine(root, relative)).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            return string.Equals(target, root, StringComparison.OrdinalIgnoreCase)
                || target.StartsWith(root + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Moves every file under sourceDirectory, at any depth, to the same relative path under
        /// destinationDirectory, and both folders must already exist. If one file fails, its error
        /// is logged and collected and the loop goes on. The result is false with all messages
        /// joined by "; ", or true when no file failed.
        /// </summary>
        private KeyValuePair<bool, string> MoveFiles(string sourceDirectory, string destinationDirectory)
        {
            try
            {
                if (!System.IO.Directory.Exists(sourceDirectory))
                {
                    return new KeyValuePair<bool, string>(false, "Source directory does not exist.");
                }

                if (!System.IO.Directory.Exists(destinationDirectory))
                {
                    return new KeyValuePair<bool, string>(false, "Destination directory does not exist.");
                }

                List<string> errors = new List<string>();

                string[] files = System.IO.Directory.GetFiles(sourceDirectory, "*", System.IO.SearchOption.AllDirectories);
                alpacaLogger.Info($"Found {files.Length} files to move from {sourceDirectory}");

                foreach (string file in files)
                {
                    try
                    {
                        // Strips the source prefix to get the relative path: source C:\t\x and
                        // file C:\t\x\sub\a.txt give sub\a.txt, which lands at
                        // destination\sub\a.txt.
                        string fileName = file.Substring(sourceDirectory.Length).TrimStart(System.IO.Path.DirectorySeparatorChar);
                        string destinationFile = System.IO.Path.Combine(destinationDirectory, fileName);
                        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(destinationFile));

                        // File.Move throws when the target exists, so an older file with the same
                        // name is deleted first and the new download replaces it.
                        if (System.IO.File.Exists(destinationFile))
                        {
                            System.IO.File.Delete(destinationFile);
                        }

                        System.IO.File.Move(file, destinationFile);
                        alpacaLogger.Info($"Successfully moved '{file}' to '{destinationFile}'");
                    }
                    catch (Exception ex)
                    {
                        string errorMsg = $"Error moving '{file}': {ex.Message}";
                        alpacaLogger.Error(errorMsg);
                        errors.Add(errorMsg);
                    }
                }

                if (errors.Count > 0)
                {
                    return new KeyValuePair<bool, string>(false, string.Join("; ", errors));
                }

                return new KeyValuePair<bool, string>(true, "All files moved successfully");
            }
            catch (Exception ex)
            {
                return new KeyValuePair<bool, string>(false, ex.Message);
            }
        }

        /// <summary>
        /// Deletes the downloaded ZIP if it exists; a null path finds no file and does nothing. A
        /// failed delete is only logged as a warning, so it never changes the job's result.
        /// </summary>
        private void CleanupTemporaryFiles(string zipPath)
        {
            try
            {
                if (System.IO.File.Exists(zipPath))
                {
                    System.IO.File.Delete(zipPath);
                    logger.Debug($"Deleted temporary file: {zipPath}");
                }
            }
            catch (Exception ex)
            {
                logger.Warn($"Could not delete temporary file {zipPath}: {ex.Message}");
            }
        }

        /// <summary>
        /// Posts a list query for transfers in Verifying or Failed status and returns the
        /// response's Data list. PageIndex 1 with PageSize int.MaxValue asks for every match in a
        /// single page. Any failure, network or JSON, is logged and yields an empty list, so
        /// callers see the same result for an error and for no work.
        /// </summary>
        public IEnumerable<FileTransferResponse> GetFileTransfer(WebApiConfig webApiConfig)
        {
            using (var client = new WebClient())
            {
                var token = _tokenProvider.GetToken();
                if (token != null && !string.IsNullOrEmpty(token.token))
                {
                    client.Headers.Add("Authorization", token.token);
                }
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                var url = $"{webApiConfig.URL}/api/file-transfer/list";
                var data = JsonConvert.SerializeObject(
                    new FileTransferGetManyRequest
                    {
                        PageIndex = 1,
                        PageSize = int.MaxValue,
                        Statuses = new List<FileTransferStatus> { FileTransferStatus.Verifying, FileTransferStatus.Failed }
                    });
                try
                {
                    return JsonConvert.DeserializeObject<BaseMultipleResponse<FileTransferResponse>>(client.UploadString(url, data)).Data;
                }
                catch (Exception ex)
                {
                    logger.Error("GetFileTransfer Error: " + ex.Message);
                    return new List<FileTransferResponse>();
                }
            }
        }

        /// <summary>
        /// Sends a form-encoded PUT to /api/file-transfer/{fileName} whose body is the enum's
        /// integer value, for example status=2 for the member numbered 2. fileName goes into the
        /// path as it is given. Errors are logged and swallowed, so the method returns normally
        /// either way.
        /// </summary>
        public void UpdateFileTransferStatus(WebApiConfig webApiConfig, string fileName, FileTransferStatus status)
        {
            logger.Info($"Updating file transfer {fileName} status {status}");
            var url = $"{webApiConfig.URL}/api/file-transfer/{fileName}";
            using (var client = new WebClient())
            {
                var token = _tokenProvider.GetToken();
                if (token != null && !string.IsNullOrEmpty(token.token))
                {
                    client.Headers.Add("Authorization", token.token);
                }
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                var data = $"status={(int)status}";
                try
                {
                    client.UploadString(url, "PUT", data);
                    logger.Info("Update file transfer status successfully");
                }
                catch (Exception ex)
                {
                    logger.Error("UpdateFileTransferStatus Error: " + ex.Message);
                }
            }
        }

        #endregion
    }
}
