/*
 * Entity for the CODE_FRT lookup, exposed as InfoDB.Frts. FEID is the string key; the other
 * columns are text with no length or required constraint declared.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BookingWeb.DB.Model
{
    /// <summary>
    /// 【付费方式字典表】
    /// </summary>
    [Table("CODE_FRT")]
    public class CODE_FRT
    {
        [Key]
        public string FEID { get; set; }

        public string FRT { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string FRTCNAME { get; set; }
        /// <summary>
        /// EDI编码
        /// </summary>
        public string EDICODE { get; set; }

    }
}
