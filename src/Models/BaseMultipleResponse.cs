/*
 * Adds a total count and a sequence of items to the success flag and error list inherited from
 * BaseResponse.
 */
using System.Collections.Generic;

namespace DispenseAlpacaWindowsService.Models
{
    public class BaseMultipleResponse<T> : BaseResponse
    {
        public int TotalCount { get; set; }

        public IEnumerable<T> Data { get; set; }
    }
}
