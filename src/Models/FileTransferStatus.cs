/*
 * Transfer states. The local file check sets only Failed or Successful.
 */
namespace DispenseAlpacaWindowsService.Models
{
    public enum FileTransferStatus
    {
        Pending = 0,
        Verifying = 1,
        Failed = 2,
        Successful = 3
    }
}
