/*
 * Entity for a saved text template; TemplateController fills GID with a new Guid string and UID
 * with the owner's GID, and filters by UID and CATE.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace BookingWeb.DB.Model
{
    [Table("OP_TEMPLATE")]
    public class OP_TEMPLATE
    {
        [Key]
        public string GID { get; set; }
        public string NAME { get; set; }
        public string UID { get; set; }
        public string CATE { get; set; }
        public string CONTENT { get; set; }
        public DateTime? CREATE_TIME { get; set; }
    }
}
