/*
 * One file transfer record: its id, file name, details, status and the time it was last updated.
 */
using System;

namespace DispenseAlpacaWindowsService.Models
{
    public class FileTransferResponse
    {
        public string Id { get; set; }
        public string FileName { get; set; }
        public string Details { get; set; }
        public FileTransferStatus Status { get; set; }
        public DateTime LastUpdateDate { get; set; }
    }
}
