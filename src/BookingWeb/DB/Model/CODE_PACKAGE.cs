using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BookingWeb.DB.Model
{
    /// <summary>
    /// 【件数类别字典表】
    /// </summary>
    [Table("CODE_PACKAGE")]
    public class CODE_PACKAGE
    {
        [Key]
        public string GID { get; set; }
        /// <summary>
        /// 内件数类别
        /// </summary>
        public string PKGS { get; set; }
        /// <summary>
        /// 说明
        /// </summary>
        public string CEXPLAIN { get; set; }
        /// <summary>
        /// EDI编码
        /// </summary>
        public string EDICODE { get; set; }
    }
}
