/*
 * Returns one page of sub-account list rows together with the overall count.
 */
using System.Collections.Generic;

namespace BookingWeb.Models
{
    public class RespListUser : RespCommon
    {
        public List<SubAccountListViewModel> Data { get; set; }
        public int Total { get; set; }

    }
}
