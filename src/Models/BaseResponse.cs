/*
 * Holds a success flag and a list of error strings that derived response types inherit.
 */
using System.Collections.Generic;

namespace DispenseAlpacaWindowsService.Models
{
    public class BaseResponse
    {
        public bool IsSuccess { get; set; }

        public List<string> Errors { get; set; }
    }
}
