/*
 * Entity for the OP_STATUS_LOG table, recording a status together with its operator and time.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace BookingWeb.DB.Model
{
    [Table("OP_STATUS_LOG")] //业主系统发送过来的状态反馈
    public class OP_STATUS_LOG
    {
        public OP_STATUS_LOG()
        {
            // Local server time at construction; Entity Framework overwrites it with the stored
            // value when loading.
            OP_TIME = DateTime.Now;
        }

        [Key]
        public string GID { get; set; }
        public string RELATIVE_ID { get; set; }
        public string STATUS { get; set; }
        public DateTime OP_TIME { get; set; }
        public string OP_USER { get; set; }
    }
}
