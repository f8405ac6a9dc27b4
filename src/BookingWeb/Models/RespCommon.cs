/*
 * Defines the JSON shapes sent back to the browser. The base type holds a success flag and a
 * message, and the redirect and list responses extend it. The other shapes are paged data, a
 * suggestion result with a numeric code, a container list, and a yard payload with its item rows.
 */
using System.Collections.Generic;
using System.Web;

namespace BookingWeb.Models
{
    public class RespCommon
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    public class RespRedirect : RespCommon
    {
        public string Url { get; set; }
    }

    public class RespPageData
    {
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public int Total { get; set; }
        /// <summary>
        /// Typed as object, so any list or projection can be placed here and the serializer writes
        /// whatever it holds.
        /// </summary>
        public object DataList { get; set; }
    }

    public class RespSuggest
    {
        // 200正确！
        public int code { get; set; }
        public string message { get; set; }
        public object value { get; set; }
    }

    /// <summary>
    /// Declares its own Success and Message instead of extending RespCommon, so it cannot be passed
    /// where a RespCommon is expected.
    /// </summary>
    public class RespCtrnData
    {
        public bool Success { get; set; }
        public string Message { get; set; }

        public List<OpCtnConfirmEditViewModel> List { get; set; }
    }

    public class YardDataJsonModel
    {
        public string status { get; set; }
        /// <summary>
        /// In this shape, message holds the item rows rather than text as in the other responses,
        /// and status sits beside it.
        /// </summary>
        public List<YardDataJsonItemModel> message { get; set; }
    }
    public class YardDataJsonItemModel
    {
        public string CNTRNO { get; set; }
        public string SEALNO { get; set; }
        public string CTNALL { get; set; }
        public int XiangLiang { get; set; }
        public decimal TAREWEIGHT { get; set; }
        public string KINDPKGS { get; set; }
        public decimal CBM { get; set; }
        public int PKGS { get; set; }
        public decimal KGS { get; set; }

    }

}
