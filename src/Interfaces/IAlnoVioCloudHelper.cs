using DispenseAlpacaWindowsService.Models;
using System.Collections.Generic;

namespace DispenseAlpacaWindowsService.Interfaces
{
    /// <summary>
    /// AlnoVio Cloud Helper interface
    /// </summary>
    public interface IAlnoVioCloudHelper
    {
        /// <summary>
        /// Get Config From Cloud
        /// </summary>
        /// <param name="webApiConfig"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        string GetConfigFromCloud(WebApiConfig webApiConfig, string url);

        /// <summary>
        /// Download Alpaca Files
        /// </summary>
        /// <param name="webApiConfig"></param>
        /// <param name="alpacaJob"></param>
        /// <param name="alpacaExportFolder"></param>
        void DownloadAlpacaFiles(WebApiConfig webApiConfig, AlpacaJob alpacaJob, string alpacaExportFolder);


        /// <summary>
        /// Results are enumerated directly by the caller, so a null result there would throw.
        /// </summary>
        IEnumerable<FileTransferResponse> GetFileTransfer(WebApiConfig webApiConfig);

        /// <summary>
        /// Called only when the locally judged status differs from the one the cloud reported.
        /// </summary>
        void UpdateFileTransferStatus(WebApiConfig webApiConfig, string fileName, FileTransferStatus status);
    }
}
