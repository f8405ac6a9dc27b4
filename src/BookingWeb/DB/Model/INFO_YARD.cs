/*
 * Entity for INFO_YARD, exposed as InfoDB.Yards. It is keyed by string GID and holds code, name,
 * description and yard code columns plus LOGINNAME and PASSWORD string columns.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BookingWeb.DB.Model
{
    /// <summary>
    /// 【公司信息字典表-码头】
    /// </summary>
    [Table("INFO_YARD")]
    public class INFO_YARD
    {
        [Key]
        public string GID { get; set; }

        public string CODENAME { get; set; }

        public string SHORTNAME { get; set; }

        public string DESCRIPTION { get; set; }

        public string YARDCODE { get; set; }

        public string LOGINNAME { get; set; }

        public string PASSWORD { get; set; }
    }
}
