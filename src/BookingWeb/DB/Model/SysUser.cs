/*
 * Entity for the SYS_USER table; BaseController turns a row into the session's current user and
 * company objects through AsCurrentUser and AsCurrentCompany.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BookingWeb.DB.Model
{
    [Table("SYS_USER")]
    public class SysUser
    {
        [Key]
        public string GID { get; set; }

        public string CLIENT_ID { get; set; }

        public string NAME { get; set; }

        public string TEL { get; set; }

        public string MOBILE { get; set; }

        public string PASSWORD { get; set; }

        public string EMAIL { get; set; }

        public string COMPANY_NAME { get; set; }

        public string COMPANY_SHORT_NAME { get; set; }

        public string COMPANY_CODE { get; set; }

        public string ADDRESS { get; set; }

        public string IDENTIFICATION_STATE { get; set; }

        /// <summary>
        /// ManageController's admin check reads the managerId setting, not this flag.
        /// </summary>
        public bool IS_ADMIN { get; set; }

        /// <summary>
        /// Non-nullable, so a NULL column fails to load, and a new object holds DateTime.MinValue
        /// unless set.
        /// </summary>
        public DateTime REG_TIME { get; set; }

        public string PIC_PATH { get; set; }

        public string REMARK { get; set; }

        public string PARENT_ID { get; set; }

        public string STATUS { get; set; }

        public string INFO_CLIENT { get; set; }
    }
}
