/*
 * Entity for the SYS_CLIENT table; BaseController looks rows up by GID from the route's client
 * value, and ManageController.ClientSave copies every column except GID from a posted form.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BookingWeb.DB.Model
{
    [Table("SYS_CLIENT")]
    public class SysClient
    {
        [Key]
        public string GID { get; set; }

        public string NAME { get; set; }

        public string CODE { get; set; }

        public string URL { get; set; }

        public string BANK_NAME_RMB { get; set; }

        public string BANK_ACCOUNT_RMB { get; set; }

        public string BANK_NAME_USD { get; set; }

        public string BANK_ACCOUNT_USD { get; set; }

        public string ADDRESS { get; set; }

        public string TEL { get; set; }

        public string REMARK { get; set; }

        public string EMAIL { get; set; }

        public string SMTP_SERVER { get; set; }

        /// <summary>
        /// Plain int and bool, so a missing form value saves as 0 or false.
        /// </summary>
        public int SMTP_PORT { get; set; }

        public bool SMTP_SSL { get; set; }

        public string MAIL_ACCOUNT { get; set; }

        public string MAIL_PASSWORD { get; set; }
    }
}
