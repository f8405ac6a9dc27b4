/*
 * Carries a response listing per-field changes, each holding an old and a new value and working
 * out whether they differ.
 */
using System.Collections.Generic;

namespace BookingWeb.Models
{
    public class RespChangeLog : RespCommon
    {
        public List<ChangeLog> ChangeList { get; set; }
    }

    public class ChangeLog
    {
        public string Field { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// object.Equals treats two nulls as equal, and compares boxed values by value, so a boxed
        /// 5 against a boxed 5 counts as unchanged.
        /// </summary>
        public bool IsChanged {
            get { return !object.Equals(SrcValue, DestValue); }
        }
        public object SrcValue { get; set; }
        public object DestValue { get; set; }
    }

  
}
