/*
 * Entity for INFO_CARRIER, exposed as InfoDB.Carriers: a string GID key and nine text columns,
 * none marked required, so any of them may come back null.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BookingWeb.DB.Model
{
    [Table("INFO_CARRIER")]
    public class INFO_CARRIER
    {
        [Key]
        public string GID { get; set; }

        public string CODENAME { get; set; }

        public string SHORTNAME { get; set; }

        public string DESCRIPTION { get; set; }

        public string NAME { get; set; }

        public string ENAME { get; set; }

        public string ADDR { get; set; }

        public string EMAIL { get; set; }

        public string WEB { get; set; }

        public string TEL { get; set; }
    }
}
