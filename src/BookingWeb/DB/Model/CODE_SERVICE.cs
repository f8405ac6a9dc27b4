/*
 * Entity for CODE_SERVICE, exposed as InfoDB.Services: a string GID key and a single SERVICE text
 * column.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BookingWeb.DB.Model
{
    /// <summary>
    /// 【装卸方式字典表】
    /// </summary>
    [Table("CODE_SERVICE")]
    public class CODE_SERVICE
    {
        [Key]
        public string GID { get; set; }
        /// <summary>
        /// 服务内容
        /// </summary>
        public string SERVICE { get; set; }
    }
}
