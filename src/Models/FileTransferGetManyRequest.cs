/*
 * Request shape for fetching file transfers filtered by a list of statuses, one page at a time by
 * index and size.
 */
using System.Collections.Generic;

namespace DispenseAlpacaWindowsService.Models
{
    public class FileTransferGetManyRequest
    {
        public List<FileTransferStatus> Statuses { get; set; }

        public int PageIndex { get; set; }

        public int PageSize { get; set; }
    }
}
