/*
 * Shape of an SQS message body; Cmd, Target and Table are read back in lower case so that
 * comparisons ignore case.
 */
using System.Collections.Generic;

namespace DispenseAlpacaWindowsService.Models
{
    public class SQSReponse
    {
        private string _cmd;
        public string Cmd
        {
            // The raw value is stored and lower-cased on each read, so "LOAD" reads as "load";
            // null and "" are returned unchanged.
            get => string.IsNullOrEmpty(_cmd) ? _cmd : _cmd.ToLower();

            set => _cmd = value;
        }

        private string _target;
        public string Target
        {
            get => string.IsNullOrEmpty(_target) ? _target : _target.ToLower();

            set => _target = value;
        }

        private string _table;
        public string Table
        {
            get => string.IsNullOrEmpty(_table) ? _table : _table.ToLower();

            set => _table = value;
        }

        public bool IsSuperAdmin { get; set; }

        public string Timestamp { get; set; }

        public IEnumerable<KeyValuePair<string, string>> Payload { get; set; }

        public bool IsRepeat { get; set; }

        public bool IsDeleteRepeat { get; set; }

        public int Interval { get; set; }

        public string ScheduleTaskId { get; set; }
    }
}
