/*
 * Entity for CODE_LOADPORT, exposed as InfoDB.Loadports, keyed by string PORTID with three
 * unconstrained text columns.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BookingWeb.DB.Model
{
    /// <summary>
    /// 【装货港字典表】
    /// </summary>
    [Table("CODE_LOADPORT")]
    public class CODE_LOADPORT
    {
        [Key]
        public string PORTID { get; set; }

        public string PORT { get; set; }

        public string CNAME { get; set; }

        public string EDICODE { get; set; }
    }
}
