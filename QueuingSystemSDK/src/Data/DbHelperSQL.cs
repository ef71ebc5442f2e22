/*
 * Gives the program access to SQL databases named in the application's connectionStrings. A
 * DataBase holds one connection string and its provider factory; every call opens a new
 * connection, builds one command with the given parameters, runs a single action and disposes
 * both. DbHelperSQL caches one DataBase per tenant name and sends its static methods to the
 * "default" entry. It also offers helpers for next ids, server time, table and column checks, and
 * config keys kept through the system type, including the DB_VERSION step check.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace QueuingSystemSDK
{
    /// <summary>
    /// 数据库访问类：一个租户（connectionStrings 中的一项）一个实例，"" 为默认库
    /// </summary>
    public class DataBase
    {
        private readonly string connectionString;
        private readonly DbProviderFactory factory;

        public DataBase(ConnectionStringSettings settings)
        {
            connectionString = settings.ConnectionString;
            // An empty provider name falls back to the SQL Server client; any named provider must
            // be registered, or GetFactory throws.
            factory = DbProviderFactories.GetFactory(string.IsNullOrEmpty(settings.ProviderName) ? "System.Data.SqlClient" : settings.ProviderName);
        }

        /// <summary>
        /// Null parameter values are replaced with DBNull.Value because ADO.NET treats a null Value
        /// as a parameter that was not supplied. The replacement changes the caller's own parameter
        /// objects.
        /// </summary>
        private DbCommand CreateCommand(DbConnection connection, string SQLString, SqlParameter[] cmdParms)
        {
            DbCommand cmd = connection.CreateCommand();
            cmd.CommandText = SQLString;
            if (cmdParms != null)
            {
                foreach (SqlParameter parameter in cmdParms)
                {
                    if (parameter.Value == null)
                    {
                        parameter.Value = DBNull.Value;
                    }
                    cmd.Parameters.Add(parameter);
                }
            }
            return cmd;
        }

        /// <summary>
        /// The using blocks dispose the connection and the command on every return and exception
        /// path.
        /// </summary>
        private T Execute<T>(string SQLString, SqlParameter[] cmdParms, Func<DbCommand, T> action)
        {
            using (DbConnection connection = factory.CreateConnection())
            {
                connection.ConnectionString = connectionString;
                connection.Open();
                using (DbCommand cmd = CreateCommand(connection, SQLString, cmdParms))
                {
                    try
                    {
                        return action(cmd);
                    }
                    finally
                    {
                        // Detaches the parameters so the same SqlParameter objects can be added to
                        // another command later; a SqlParameter already in a collection throws
                        // when added again. ReportWindowStatus relies on this.
                        cmd.Parameters.Clear();
                    }
                }
            }
        }

        public DataSet Query(string SQLString, params SqlParameter[] cmdParms)
        {
            return Execute(SQLString, cmdParms, cmd =>
            {
                // Only the first result set is loaded, as the single table of the returned
                // DataSet.
                DataSet ds = new DataSet();
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    DataTable table = new DataTable();
                    table.Load(reader);
                    ds.Tables.Add(table);
                }
                return ds;
            });
        }

        public int ExecuteSql(string SQLString, params SqlParameter[] cmdParms)
        {
            return Execute(SQLString, cmdParms, cmd => cmd.ExecuteNonQuery());
        }

        /// <summary>
        /// 第一行第一列，无结果或 NULL 时返回 null
        /// </summary>
        public object GetSingle(string SQLString, params SqlParameter[] cmdParms)
        {
            object obj = Execute(SQLString, cmdParms, cmd => cmd.ExecuteScalar());
            // ExecuteScalar gives null when there are no rows and DBNull when the first cell is
            // NULL; both become null here.
            return (obj == null || obj == DBNull.Value) ? null : obj;
        }

        public bool Exists(string strSql, params SqlParameter[] cmdParms)
        {
            object obj = GetSingle(strSql, cmdParms);
            // Any nonzero numeric first cell counts as true, so this serves count(1) queries as
            // well as OBJECT_ID and COL_LENGTH. A non-numeric value makes Convert.ToDecimal throw.
            return obj != null && Convert.ToDecimal(obj) != 0;
        }
    }

    /// <summary>
    /// 默认库的静态访问入口，连接串来自程序配置文件的 connectionStrings
    /// </summary>
    public static class DbHelperSQL
    {
        private const string DefaultName = "default";
        private const string VersionKey = "DB_VERSION";
        /// <summary>
        /// Keyed by tenant, with null folded into "". Locking on the dictionary keeps concurrent
        /// first calls from creating two instances.
        /// </summary>
        private static readonly Dictionary<string, DataBase> instances = new Dictionary<string, DataBase>();

        private static ConnectionStringSettings GetSettings(string tenant)
        {
            // A null or empty tenant maps to the connection string named "default".
            return ConfigurationManager.ConnectionStrings[string.IsNullOrEmpty(tenant) ? DefaultName : tenant];
        }

        public static string GetConnectionString(string tenant = "")
        {
            ConnectionStringSettings settings = GetSettings(tenant);
            // Returns "" rather than null when the entry is missing.
            return settings == null ? "" : settings.ConnectionString;
        }

        public static DataBase GetInstance(string tenant)
        {
            lock (instances)
            {
                DataBase db;
                // GetInstance(null) and GetInstance("") share one cached instance. A missing entry
                // throws before anything is cached, so a later call tries the configuration again.
                if (!instances.TryGetValue(tenant ?? "", out db))
                {
                    ConnectionStringSettings settings = GetSettings(tenant);
                    if (settings == null)
                    {
                        throw new ConfigurationErrorsException("未配置数据库连接：" + tenant);
                    }
                    db = new DataBase(settings);
                    instances[tenant ?? ""] = db;
                }
                return db;
            }
        }

        private static DataBase Default { get { return GetInstance(""); } }

        public static DataSet Query(string SQLString, params SqlParameter[] cmdParms)
        {
            return Default.Query(SQLString, cmdParms);
        }

        public static bool Exists(string strSql, params SqlParameter[] cmdParms)
        {
            return Default.Exists(strSql, cmdParms);
        }

        public static object GetSingle(string SQLString, params SqlParameter[] cmdParms)
        {
            return Default.GetSingle(SQLString, cmdParms);
        }

        public static int ExecuteSql(string SQLString, params SqlParameter[] cmdParms)
        {
            return Default.ExecuteSql(SQLString, cmdParms);
        }

        public static int GetMaxID(string FieldName, string TableName, SqlParameter[] cmdParms)
        {
            // Yields max+1, or 1 when the table is empty because max returns NULL. For example, a
            // highest id of 41 gives 42.
            object obj = GetSingle("select max(" + FieldName + ")+1 from [" + TableName + "]", cmdParms);
            return obj == null ? 1 : Convert.ToInt32(obj);
        }

        public static DateTime GetServerTime(bool throwOnError = false)
        {
            try
            {
                // Reads the database server's clock; on any failure it returns the local clock,
                // unless throwOnError is set.
                return Convert.ToDateTime(GetSingle("select GETDATE()"));
            }
            catch (Exception)
            {
                if (throwOnError)
                {
                    throw;
                }
                return DateTime.Now;
            }
        }

        public static bool ExistsTable(string tableName)
        {
            // OBJECT_ID returns NULL for a name that does not exist, so Exists returns false;
            // otherwise it returns a nonzero object id.
            return Exists("select OBJECT_ID(@NAME)", new SqlParameter("@NAME", tableName));
        }

        public static bool ExistsTableColumn(string tableName, string columnName)
        {
            // COL_LENGTH returns NULL when the table or the column is missing, and the column's
            // byte length otherwise.
            return Exists("select COL_LENGTH(@TABLE, @COLUMN)", new SqlParameter("@TABLE", tableName), new SqlParameter("@COLUMN", columnName));
        }

        public static void CheckConfigKey(string key, string defaultValue, string memo)
        {
            system config = new system();
            // Inserts only when the key is absent; an existing value and memo are left as they
            // are.
            if (!config.Exists(key))
            {
                config.KEY = key;
                config.VALUE = defaultValue;
                config.MEMO = memo;
                config.Add();
            }
        }

        public static void RemoveConfigKey(string key)
        {
            new system().Delete(key);
        }

        /// <summary>
        /// 数据库结构版本检查：日期晚于库中记录的版本（或 DBUpdateManager.SkipCheckVersion）时执行该步骤并记录版本
        /// </summary>
        public static bool CheckDBVersion(int version)
        {
            // Loads with "0" as the default; if the stored value does not parse, TryParse leaves
            // current at 0.
            system config = new system(VersionKey, "0");
            int current;
            int.TryParse(config.VALUE, out current);
            // For example, stored 20 with version 15 returns false. With SkipCheckVersion set, the
            // step runs again, but 20 stays stored because only a higher number is written.
            // Version 25 stores 25 and returns true.
            if (!DBUpdateManager.SkipCheckVersion && version <= current)
            {
                return false;
            }
            if (version > current)
            {
                config.VALUE = version.ToString();
                // When Update reports no row changed, the key is added with its memo.
                if (!config.Update())
                {
                    config.KEY = VersionKey;
                    config.MEMO = "数据库结构版本";
                    config.Add();
                }
            }
            return true;
        }
    }
}
