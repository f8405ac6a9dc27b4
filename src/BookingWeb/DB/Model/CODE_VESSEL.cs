/*
 * Entity for CODE_VESSEL, exposed as InfoDB.Vessels and keyed by string VSID. CARRIER is plain
 * text with no declared link to INFO_CARRIER, so nothing here enforces a match.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BookingWeb.DB.Model
{
    /// <summary>
    /// 【船名航次字典表】
    /// </summary>
    [Table("CODE_VESSEL")]
    public class CODE_VESSEL
    {
        [Key]
        public string VSID { get; set; }

        public string VESSEL { get; set; }

        public string CNAME { get; set; }

        public string CARRIER { get; set; }
        /// <summary>
        /// EDI编码
        /// </summary>
        public string EDICODE { get; set; }
    }
}
