using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using QueuingSystemSDK;
using Xunit;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace QueuingSystem.Tests
{
    internal static class Tenants
    {
        /// <summary>
        /// Opens both tenants from App.config before any test runs. Under Mono, in xunit's AppDomain (no entry
        /// assembly), the first use of System.Web (HttpUtility, in TorroTro) swaps the configuration system for
        /// one that no longer reads this assembly's config file; DbHelperSQL keeps what it opened.
        /// </summary>
        [ModuleInitializer]
        internal static void Open()
        {
            DbHelperSQL.GetInstance("");
            DbHelperSQL.GetInstance("center");
        }
    }

    [CollectionDefinition("database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }

    /// <summary>
    /// The databases of the tests, reached as the programs reach theirs: App.config names the provider, and
    /// |DataDirectory| is a temporary folder of this run. Fresh() holds what the SDK's sql scripts create;
    /// Updated() also went through DBUpdateManager.CheckUpdate (built once, copied for each test).
    /// </summary>
    public class DatabaseFixture : IDisposable
    {
        private static readonly string folder = Path.Combine(Path.GetTempPath(), "qs-tests-" + Process.GetCurrentProcess().Id);
        private static readonly string[] tenants = { "default", "center" };
        private static bool built;

        public DatabaseFixture()
        {
            Directory.CreateDirectory(folder);
            AppDomain.CurrentDomain.SetData("DataDirectory", folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        public static void Fresh()
        {
            foreach (string tenant in tenants)
            {
                File.Delete(Path.Combine(folder, tenant + ".db"));
                DbHelperSQL.GetInstance(tenant == "default" ? "" : tenant).ExecuteSql(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", tenant + ".sql")));
            }
        }

        public static void Updated()
        {
            if (!built)
            {
                Fresh();
                DBUpdateManager.CheckUpdate();
                Copy(".db", ".template");
                built = true;
            }
            Copy(".template", ".db");
        }

        private static void Copy(string from, string to)
        {
            foreach (string tenant in tenants)
            {
                File.Copy(Path.Combine(folder, tenant + from), Path.Combine(folder, tenant + to), true);
            }
        }

        /// <summary>
        /// Runs SQL on a tenant ("" default, "center") with the values as @p0, @p1 ...
        /// </summary>
        public static int Exec(string tenant, string sql, params object[] values)
        {
            return DbHelperSQL.GetInstance(tenant).ExecuteSql(sql, Parameters(values));
        }

        public static DataTable Rows(string tenant, string sql, params object[] values)
        {
            return DbHelperSQL.GetInstance(tenant).Query(sql, Parameters(values)).Tables[0];
        }

        private static SqlParameter[] Parameters(object[] values)
        {
            SqlParameter[] parameters = new SqlParameter[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                parameters[i] = new SqlParameter("@p" + i, values[i] ?? DBNull.Value);
            }
            return parameters;
        }

        public static business AddBusiness(string prefix, string name)
        {
            Exec("", "insert into [business] (PREFIX,NAME,ENABLED,TYPE) values (@p0,@p1,1,0)", prefix, name);
            return business.GetList("PREFIX='" + prefix + "'", false)[0];
        }

        /// <summary>
        /// A ticket of the given day (0 today, -1 yesterday) as the kiosk would have issued it.
        /// </summary>
        public static ticket AddTicket(string id, int day, string time, int? bizUid, ticket_status status)
        {
            ticket t = new ticket { TKT_ID = id, TKT_DATE = DateTime.Today.AddDays(day), TKT_TIME = time, BIZ_UID = bizUid, STATUS = (int)status, IS_LINK = 0 };
            t.Add();
            return t;
        }
    }
}
