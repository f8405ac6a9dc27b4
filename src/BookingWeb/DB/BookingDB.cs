/*
 * Entity Framework context for the booking side of the app, opened by the name or connection
 * string BookingDB. Orders, their containers and cargo lines, templates, status and operation logs
 * and queued mails each map to their entity's table. Callers create a context, query or add, then
 * call SaveChanges.
 */
using BookingWeb.DB.Model;
using System.Data.Entity;
using System.Web;

namespace BookingWeb.DB
{
    public class BookingDB:DbContext
    {
        /// <summary>
        /// InfoDB passes the same name, so both contexts reach one database and both map OP_LOG to
        /// the same table.
        /// </summary>
        public BookingDB()
            : base("BookingDB")
        {

        }

        public DbSet<SysClient> Clients { get; set; }

        public DbSet<SysUser> Users { get; set; }

        public DbSet<OP_SEAE_ORDER> Orders { get; set; }

        /// <summary>
        /// 提单集装箱信息
        /// </summary>
        public DbSet<OP_CTN> Ctns { get; set; }

        /// <summary>
        /// 提单集装箱内货物
        /// </summary>
        public DbSet<OP_CTN_DETAIL> CtnDetails { get; set; }

        /// <summary>
        /// 提单模板
        /// </summary>
        public DbSet<OP_TEMPLATE> Templates { get; set; }

        public DbSet<OP_SEAE_SI> Confirms { get; set; }


        public DbSet<OP_STATUS_LOG> StatusLogs { get; set; }


        /// <summary>
        /// 操作日志
        /// </summary>
        public DbSet<OP_LOG> Logs { get; set; }

        /// <summary>
        /// 待发邮件记录表
        /// </summary>
        public DbSet<OP_SEND_MAIL> SendMails { get; set; }
    }
}
