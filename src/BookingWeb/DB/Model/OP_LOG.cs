/*
 * Entity for one operation log row, added through InfoDB.Logs by LogHelper.Log, which fills every
 * column except LogId from the session and its own arguments.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BookingWeb.DB.Model
{
    /// <summary>
    /// 操作日志表
    /// </summary>
    [Table("OP_LOG")]
    public class OP_LOG
    {
        /// <summary>
        /// LogId is an identity column, so it stays 0 on a new object until SaveChanges reads the
        /// generated value back.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int LogId { get; set; }
        /// <summary>
        /// 操作时间
        /// </summary>
        public DateTime OpTime { get; set; }
        /// <summary>
        /// 操作人ID
        /// </summary>
        public string OpUserId { get; set; }
        /// <summary>
        /// 操作人姓名
        /// </summary>
        public string OpUserName { get; set; }
        public string OpCompanyId { get; set; }
        public string OpCompanyName { get; set; }
        public string Module { get; set; }
        public string Type { get; set; }
        public string BillNO { get; set; }
        public string MBLNO { get; set; }
        public string JsonValue { get; set; }
    }
}
