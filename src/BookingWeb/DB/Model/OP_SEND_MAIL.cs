/*
 * Entity for one queued outgoing mail in OP_SEND_MAIL; the constructor fills in defaults so a new
 * row starts with status Create, empty text fields and a Text body type.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BookingWeb.DB.Model
{
    /// <summary>
    /// 待发送邮件 
    /// </summary>
    [Table("OP_SEND_MAIL")]
    public class OP_SEND_MAIL
    {
        public OP_SEND_MAIL()
        {
            CREATE_TIME = DateTime.Now;
            // Enums are stored as their names, such as "Create" and "Text", so renaming an enum
            // member changes the stored value.
            STATUS = SendMailStatus.Create.ToString();
            TITLE = string.Empty;
            BODY = string.Empty;
            SEND_TO = string.Empty;
            CC_TO = string.Empty;
            BODY_TYPE = SendMailBodyType.Text.ToString();
        }

        [Key]
        public string GID { get; set; }

        public string TITLE { get; set; }

        public string SEND_TO { get; set; }

        public string CC_TO { get; set; }

        public string BODY { get; set; }

        public string BODY_TYPE { get; set; }

        public string STATUS { get; set; }

        public DateTime CREATE_TIME { get; set; }

        public DateTime? SEND_TIME { get; set; }

        /// <summary>
        /// Starts at 0, the int default.
        /// </summary>
        public int TRY_COUNT { get; set; }

        public string CLIENT_ID { get; set; }
    }
}
