/*
 * Entity for the CODE_DISPORT lookup, read through InfoDB.Disports. PORTID is the string primary
 * key with no database generation declared, and every other column is a string that may be null.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BookingWeb.DB.Model
{
    /// <summary>
    /// 【卸货港字典表】
    /// </summary>
    [Table("CODE_DISPORT")]
    public class CODE_DISPORT
    {
        [Key]
        public string PORTID { get; set; }

        public string PORT { get; set; }

        public string CNAME { get; set; }

        public string COUNTRY { get; set; }

        public string CHAU { get; set; }

        public string EXPLAIN { get; set; }

        public string PORTTYPE { get; set; }

        public string COUNTRYID { get; set; }

        public string LANEGID { get; set; }

        public string EDICODE { get; set; }
    }
}
