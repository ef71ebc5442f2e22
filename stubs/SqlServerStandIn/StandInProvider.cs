// Stands in for SQL Server (System.Data.SqlClient) over SQLite: the factory, connection and command that
// DbHelperSQL opens through DbProviderFactories. Commands take any DbParameter (the code hands SqlParameter
// objects), rewrite the T-SQL the code sends (TSql.cs) and read results back with SQL Server's types.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public sealed class StandInFactory : DbProviderFactory
    {
        public static readonly StandInFactory Instance = new StandInFactory();

        /// <summary>
        /// Only connections come from this factory. CreateCommand and CreateParameter keep
        /// DbProviderFactory's default and return null, unlike SqlClientFactory.
        /// </summary>
        public override DbConnection CreateConnection() { return new StandInConnection(); }
    }

    /// <summary>
    /// Connection string as SQLite reads it: "Data Source=/path/hall.db" (|DataDirectory| is expanded).
    /// </summary>
    public sealed class StandInConnection : DbConnection
    {
        internal readonly SqliteConnection Inner = new SqliteConnection();

        public override string ConnectionString { get { return Inner.ConnectionString; } set { Inner.ConnectionString = value; } }
        public override string Database { get { return Inner.Database; } }
        public override string DataSource { get { return Inner.DataSource; } }
        public override string ServerVersion { get { return Inner.ServerVersion; } }
        public override ConnectionState State { get { return Inner.State; } }
        public override void ChangeDatabase(string databaseName) { Inner.ChangeDatabase(databaseName); }
        public override void Open() { Inner.Open(); }
        public override void Close() { Inner.Close(); }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return Inner.BeginTransaction(isolationLevel); }
        protected override DbCommand CreateDbCommand() { return new StandInCommand { Connection = this }; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public sealed class StandInCommand : DbCommand
    {
        private readonly StandInParameterCollection parameters = new StandInParameterCollection();

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbTransaction DbTransaction { get; set; }
        protected override DbParameterCollection DbParameterCollection { get { return parameters; } }
        /// <summary>
        /// Cancel and Prepare do nothing, and CommandTimeout and CommandType are stored but never
        /// read. A StoredProcedure command type therefore still runs CommandText as SQL.
        /// </summary>
        public override void Cancel() { }
        public override void Prepare() { }
        /// <summary>
        /// Returns a SqliteParameter where SqlCommand would return a SqlParameter.
        /// </summary>
        protected override DbParameter CreateDbParameter() { return new SqliteParameter(); }

        private SqliteCommand CreateInner()
        {
            SqliteCommand cmd = ((StandInConnection)Connection).Inner.CreateCommand();
            cmd.CommandText = TSql.Rewrite(CommandText);
            foreach (DbParameter parameter in parameters.Items)
            {
                // Only the name and converted value are copied. Direction is ignored, so output
                // parameters are never filled back, unlike SqlCommand.
                cmd.Parameters.Add(new SqliteParameter(parameter.ParameterName, TSql.ToSqlite(parameter)));
            }
            return cmd;
        }

        public override int ExecuteNonQuery()
        {
            using (SqliteCommand cmd = CreateInner())
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public override object ExecuteScalar()
        {
            using (DbDataReader reader = ExecuteReader())
            {
                return reader.Read() ? reader.GetValue(0) : null;
            }
        }

        /// <summary>
        /// Reads every result set into tables without constraints: a time column gives TimeSpan as SqlClient
        /// does, a column without declared type keeps each value as SQLite gives it.
        /// </summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            // The behavior argument is ignored, including CloseConnection, and every row is
            // buffered before the reader is returned.
            List<DataTable> tables = new List<DataTable>();
            using (SqliteCommand cmd = CreateInner())
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                do
                {
                    DataTable table = new DataTable();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        string declared = reader.GetDataTypeName(i);
                        table.Columns.Add(reader.GetName(i), declared.StartsWith("time", StringComparison.OrdinalIgnoreCase) ? typeof(TimeSpan)
                            : declared == "" ? typeof(object) : reader.GetFieldType(i));
                    }
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        for (int i = 0; i < row.Length; i++)
                        {
                            row[i] = reader.IsDBNull(i) ? DBNull.Value : reader.GetValue(i);
                            if (row[i] is DateTime && table.Columns[i].DataType == typeof(TimeSpan))
                            {
                                row[i] = ((DateTime)row[i]).TimeOfDay;
                            }
                        }
                        table.Rows.Add(row);
                    }
                    tables.Add(table);
                } while (reader.NextResult());
            }
            return new DataTableReader(tables.ToArray());
        }
    }
}
