/*
 * Entity for the CODE_ISSUTYPE lookup, exposed as InfoDB.IssuTypes, keyed by string GID with one
 * text column.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BookingWeb.DB.Model
{
    /// <summary>
    /// 【提单类型字典表】
    /// </summary>
    [Table("CODE_ISSUTYPE")]
    public class CODE_ISSUTYPE
    {
        [Key]
        public string GID { get; set; }

        public string BLTYPE { get; set; }
    }
}
