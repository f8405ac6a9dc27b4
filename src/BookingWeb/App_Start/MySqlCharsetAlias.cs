/*
 * MariaDB 10.6+ names its 3-byte UTF-8 charset "utf8mb3" (system strings, SHOW WARNINGS, NVARCHAR
 * columns), a name that MySql.Data 6.9.5 does not know: any such result throws "Character set
 * 'utf8mb3' is not supported" and drops the connection. The connector keeps its known charsets in a
 * private static map; this adds "utf8mb3" there as its "utf8" entry, once at start.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using MySql.Data.MySqlClient;

namespace BookingWeb
{
    public static class MySqlCharsetAlias
    {
        public static void Register()
        {
            var type = typeof(MySqlConnection).Assembly.GetType("MySql.Data.MySqlClient.CharSetMap");
            RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            var mapping = (IDictionary)type.GetField("mapping", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            if (!mapping.Contains("utf8mb3"))
            {
                mapping["utf8mb3"] = mapping["utf8"];
            }
        }
    }
}
