/*
 * Holds a dispense job's identity, patient name, dates and success flag, with a subclass that
 * copies a job and adds an error message.
 */
using System;

namespace DispenseAlpacaWindowsService.Models
{
    public class AlpacaJob
    {
        public string Id { get; set; }

        public string JobNumber { get; set; }

        public DateTime PackStartDate { get; set; }

        public string PatientFirstName { get; set; }

        public string PatientLastName { get; set; }

        public DateTime CreatedDate { get; set; }
        public bool IsSuccess { get; set; }
    }

    public class AlpacaJobErrorModel : AlpacaJob
    {
        /// <summary>
        /// Copies each field from job one by one; a null job throws a NullReferenceException, and
        /// messageError defaults to "".
        /// </summary>
        public AlpacaJobErrorModel(AlpacaJob job, string messageError = "")
        {
            Id = job.Id;
            JobNumber = job.JobNumber;
            PackStartDate = job.PackStartDate;
            PatientFirstName = job.PatientFirstName;
            PatientLastName = job.PatientLastName;
            CreatedDate = job.CreatedDate;
            IsSuccess = job.IsSuccess;
            MessageError = messageError;
        }

        public string MessageError { get; set; }
    }
}
