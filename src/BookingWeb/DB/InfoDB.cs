/*
 * Second Entity Framework context on the same BookingDB connection, holding the CODE_ and INFO_
 * dictionary tables plus the operation log, which LogHelper writes through a new instance for each
 * call.
 */
using BookingWeb.DB.Model;
using System.Data.Entity;
using System.Web;

namespace BookingWeb.DB
{
    public class InfoDB:DbContext
    {
        public InfoDB()
            : base("BookingDB")
        {

        }

        public DbSet<INFO_YARD> Yards { get; set; }

        public DbSet<CODE_DISPORT> Disports { get; set; }

        public DbSet<CODE_FRT> Frts { get; set; }

        public DbSet<CODE_ISSUTYPE> IssuTypes { get; set; }

        public DbSet<CODE_LOADPORT> Loadports { get; set; }

        public DbSet<CODE_PACKAGE> Packages { get; set; }

        public DbSet<INFO_CARRIER> Carriers { get; set; }

        public DbSet<CODE_SERVICE> Services { get; set; }

        public DbSet<CODE_VESSEL> Vessels { get; set; }

        public DbSet<CODE_CTN> Ctns { get; set; }

        /// <summary>
        /// 操作日志
        /// </summary>
        public DbSet<OP_LOG> Logs { get; set; }
    }
}
