// Stands in for SQL Server's T-SQL dialect: rewrites the constructs the code and the schema scripts send into
// SQLite, statement by statement, and stores parameter values as SQL Server would compare them (ISO text).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public static class TSql
    {
        private const string Id = @"[\w.\[\]]+(?:\(\))?";

        // Applied in this order to each statement.
        private static readonly string[,] Rules =
        {
            { @"\[dbo\]\.", "" },
            { @"\bCOLLATE\s+\w+", "" },
            { @"\bCLUSTERED\b", "" },
            { @"\bWITH\s+VALUES\b", "" },                       // SQLite fills existing rows with the default anyway
            { @"\(\s*MAX\s*\)", "" },
            { @"(?<!\w)\[?(?:big)?int\]?\s+(?:NOT\s+NULL\s+)?(?:PRIMARY\s+KEY\s+)?IDENTITY(?:\s*\(\s*1\s*,\s*1\s*\))?(?:\s+NOT\s+NULL)?",
                "INTEGER PRIMARY KEY AUTOINCREMENT" },
            { @"(AUTOINCREMENT.*),\s*PRIMARY\s+KEY\s*\([^)]*\)", "$1" },
            // SQLite cannot add a key to a table: a unique index keeps the rule (redundant on the identity key).
            { @"^\s*ALTER\s+TABLE\s+\[?(\w+)\]?\s+ADD\s+PRIMARY\s+KEY\s*(\(.*\))\s*$", "CREATE UNIQUE INDEX IF NOT EXISTS [pk_$1] ON [$1] $2" },
            // SQLite cannot change a column type and stores any value in any column; the only use is window.LED_ADDRESS -> text.
            { @"^\s*ALTER\s+TABLE\s+.*\bALTER\s+COLUMN\b.*$", "SELECT 0 WHERE 0" },
            { @"^(\s*select)\s+top\s+(\d+)\b(.*)$", "$1$3 LIMIT $2" },
            { @"@@IDENTITY", "last_insert_rowid()" },
            { @"\bdatediff\s*\(\s*day\s*,\s*(" + Id + @")\s*,\s*(" + Id + @")\s*\)", "CAST(julianday(date($2)) - julianday(date($1)) AS INTEGER)" },
            { @"\bGETDATE\s*\(\s*\)", "datetime('now','localtime')" },
            { @"\bISNULL\s*\(", "IFNULL(" },
            { @"\bCONVERT\s*\(\s*varchar\s*,\s*([^,()]+?)\s*,\s*120\s*\)", "substr($1,1,19)" },
            { @"\bCONVERT\s*\(\s*varchar\s*,\s*([^,()]+?)\s*,\s*24\s*\)", "time($1)" },
            { @"\bCONVERT\s*\(\s*datetime\s*,", "datetime(" },
            { @"\bOBJECT_ID\s*\(\s*([^,()]+?)\s*(?:,[^()]*)?\)", "(select 1 from sqlite_master where type in ('table','view') and name=$1 collate nocase)" },
            { @"\bCOL_LENGTH\s*\(\s*([^,()]+?)\s*,\s*([^,()]+?)\s*\)", "(select 1 from pragma_table_info($1) where name=$2 collate nocase)" },
        };

        /// <summary>
        /// Splits at ';' outside string literals, drops the N of N'...', turns '+' next to a string literal into
        /// '||', then applies the rules to each statement.
        /// </summary>
        public static string Rewrite(string sql)
        {
            List<string> statements = new List<string>();
            StringBuilder current = new StringBuilder();
            string[] parts = Regex.Split(sql, "('(?:[^']|'')*')");
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i];
                if (i % 2 == 1)
                {
                    current.Append(part);
                    continue;
                }
                if (i > 0)
                {
                    part = Regex.Replace(part, @"^\s*\+", " ||");
                }
                if (i < parts.Length - 1)
                {
                    part = Regex.Replace(Regex.Replace(part, @"(?<![\w@])N$", ""), @"\+\s*$", "|| ");
                }
                string[] pieces = part.Split(';');
                for (int j = 0; j < pieces.Length; j++)
                {
                    if (j > 0)
                    {
                        statements.Add(current.ToString());
                        current.Clear();
                    }
                    current.Append(pieces[j]);
                }
            }
            statements.Add(current.ToString());

            StringBuilder result = new StringBuilder();
            foreach (string statement in statements)
            {
                if (statement.Trim() == "")
                {
                    continue;
                }
                string text = statement;
                for (int r = 0; r < Rules.GetLength(0); r++)
                {
                    text = Regex.Replace(text, Rules[r, 0], Rules[r, 1], RegexOptions.IgnoreCase | RegexOptions.Singleline);
                }
                result.Append(text).Append(";\n");
            }
            return result.ToString();
        }

        /// <summary>
        /// date "yyyy-MM-dd", time "HH:mm:ss", datetime "yyyy-MM-dd HH:mm:ss[.fff]", bool 1/0, null DBNull;
        /// other values (numbers, strings, byte[]) as they are.
        /// </summary>
        public static object ToSqlite(DbParameter parameter)
        {
            object value = parameter.Value;
            if (value is DateTime)
            {
                string format = parameter.DbType == DbType.Date ? "yyyy-MM-dd" : parameter.DbType == DbType.Time ? "HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.FFF";
                return ((DateTime)value).ToString(format, CultureInfo.InvariantCulture);
            }
            if (value is TimeSpan)
            {
                return ((TimeSpan)value).ToString(@"hh\:mm\:ss");
            }
            if (value is bool)
            {
                return (bool)value ? 1 : 0;
            }
            return value ?? DBNull.Value;
        }
    }
}
