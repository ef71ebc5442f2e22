// Stands in for SQL Server's sqlcmd: runs T-SQL script files into a SQLite database through the stand-in.
// Usage: mono SqlServerStandIn.exe <database file> <script.sql>...
using System;
using System.Data.Common;
using System.IO;

namespace SqlServerStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: mono SqlServerStandIn.exe <database file> <script.sql>...");
                return 2;
            }
            using (DbConnection connection = StandInFactory.Instance.CreateConnection())
            {
                connection.ConnectionString = "Data Source=" + args[0];
                connection.Open();
                for (int i = 1; i < args.Length; i++)
                {
                    using (DbCommand cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = File.ReadAllText(args[i]);
                        cmd.ExecuteNonQuery();
                    }
                    Console.WriteLine("{0}: {1}", args[0], args[i]);
                }
            }
            return 0;
        }
    }
}
