/*
 * Declares an upload of a named stream, with PDF as the default content type.
 */
using System.IO;

namespace DispenseAlpacaWindowsService.Interfaces
{
    public interface IS3Helper
    {
        string UploadReportToS3(Stream fileStream, string fileName, string contentType = "application/pdf");
    }
}
