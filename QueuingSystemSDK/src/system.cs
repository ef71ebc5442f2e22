/*
 * Reads and writes rows of a key/value/memo settings table named system through DbHelperSQL, and
 * also answers lookups against a special_taxers table. An instance holds one row in KEY, VALUE and
 * MEMO: the keyed constructor or GetModel fills them from the database, and Add or Update write
 * them back. Exists and Delete act on a key passed in, and do not use the instance fields. GetList
 * builds one instance per row from a caller-supplied filter, and GetField turns missing or NULL
 * columns into defaults.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.SqlClient;

namespace QueuingSystemSDK
{
    [Serializable]
    public class system
    {
        /// <summary>
        /// Leaves all three fields null. GetList uses it before filling each instance from a row.
        /// </summary>
        public system()
        { }

        #region Model
        private string _key;
        private string _value;
        private string _memo;
        public string KEY
        {
            set { _key = value; }
            get { return _key; }
        }
        public string VALUE
        {
            set { _value = value; }
            get { return _value; }
        }
        public string MEMO
        {
            set { _memo = value; }
            get { return _memo; }
        }
        #endregion Model

        /// <summary>
        /// Loads the row for KEY, and falls back to DefaultValue when no usable VALUE is found. For
        /// example, if no row exists, VALUE stays null and becomes DefaultValue. If the stored
        /// value is "  ", it is also replaced, because the check is IsNullOrWhiteSpace.
        /// </summary>
        public system(string KEY, string DefaultValue = null)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("select [KEY],VALUE,MEMO ");
                strSql.Append(" FROM [system] ");
                strSql.Append(" where [KEY]=@KEY ");
                SqlParameter[] parameters = {
					new SqlParameter("@KEY", SqlDbType.NVarChar,-1)			};
                parameters[0].Value = KEY;

                DataSet ds = DbHelperSQL.Query(strSql.ToString(), parameters);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // A database NULL arrives as DBNull.Value, not null, so this check passes and
                    // ToString gives "". For VALUE, that empty string is then replaced by
                    // DefaultValue in the finally block.
                    if (ds.Tables[0].Rows[0]["KEY"] != null)
                    {
                        this.KEY = ds.Tables[0].Rows[0]["KEY"].ToString();
                    }
                    if (ds.Tables[0].Rows[0]["VALUE"] != null)
                    {
                        this.VALUE = ds.Tables[0].Rows[0]["VALUE"].ToString();
                    }
                    if (ds.Tables[0].Rows[0]["MEMO"] != null)
                    {
                        this.MEMO = ds.Tables[0].Rows[0]["MEMO"].ToString();
                    }
                }
            }
            catch (Exception)
            { }
            finally
            {
                // This runs in finally, so the default also applies when the query throws. The
                // empty catch swallows that exception.
                if (string.IsNullOrWhiteSpace(VALUE))
                {
                    VALUE = DefaultValue;
                }
            }
        }

        /// <summary>
        /// Counts the rows matching KEY and reports whether any exist. It ignores the instance's
        /// own KEY field.
        /// </summary>
        public bool Exists(string KEY)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from [system]");
            strSql.Append(" where [KEY]=@KEY ");
            SqlParameter[] parameters = {
					new SqlParameter("@KEY", SqlDbType.NVarChar,-1)			};
            parameters[0].Value = KEY;

            return DbHelperSQL.Exists(strSql.ToString(), parameters);
        }

        /// <summary>
        /// Accepts a single run of word characters, optionally wrapped in brackets. For example,
        /// "tax_no" and "[tax_no]" pass, while "a b", "x;y" and null fail.
        /// </summary>
        private static bool IsSafeField(string field)
        {
            return field != null && Regex.IsMatch(field, @"^\[?\w+\]?$");
        }

        /// <summary>
        /// 字段包含判断
        /// </summary>
        public bool IsSpecialTaxer(string field, string value)
        {
            if (!IsSafeField(field))
            {
                return false;
            }
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from [special_taxers]");
            // The column name is spliced into the SQL text, so it only gets here after IsSafeField
            // accepts it. The search value itself is bound as a parameter.
            strSql.Append(" where "+field+"=@SEARCHVALUE ");
            SqlParameter[] parameters = {
       			  new SqlParameter("@SEARCHVALUE", SqlDbType.NVarChar,-1)		};
            parameters[0].Value = value;

            return DbHelperSQL.Exists(strSql.ToString(), parameters);
        }

        /// <summary>
        /// 获取字段
        /// </summary>
        public string SpecialTaxerWords(string field, string value)
        {
            if (!IsSafeField(field))
            {
                return null;
            }
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select special_text from [special_taxers]");
            strSql.Append(" where " + field + "=@SEARCHVALUE ");
            SqlParameter[] parameters = {
       			  new SqlParameter("@SEARCHVALUE", SqlDbType.NVarChar,-1)		};
            parameters[0].Value = value;

            var specialText = DbHelperSQL.GetSingle(strSql.ToString(), parameters);
            // Both a null scalar and an empty string map to null, so callers only need a null
            // check.
            if(specialText != null && !string.IsNullOrEmpty(specialText.ToString()))
            {
                return specialText.ToString();
            }

            return null;
        }

        /// <summary>
        /// Inserts the instance's current KEY, VALUE and MEMO as a new row.
        /// </summary>
        public void Add()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into [system] (");
            strSql.Append("[KEY],VALUE,MEMO)");
            strSql.Append(" values (");
            strSql.Append("@KEY,@VALUE,@MEMO)");
            // These parameters declare sizes of 20 for KEY and 255 for VALUE and MEMO. The lookup
            // methods declare -1, which maps to nvarchar(max).
            SqlParameter[] parameters = {
					new SqlParameter("@KEY", SqlDbType.NVarChar,20),
					new SqlParameter("@VALUE", SqlDbType.NVarChar,255),
                    new SqlParameter("@MEMO", SqlDbType.NVarChar,255)};
            parameters[0].Value = KEY;
            parameters[1].Value = VALUE;
            parameters[2].Value = MEMO;

            DbHelperSQL.ExecuteSql(strSql.ToString(), parameters);
        }
        /// <summary>
        /// Writes VALUE and MEMO onto the row whose key equals the instance's KEY. It returns true
        /// only when at least one row matched.
        /// </summary>
        public bool Update()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update [system] set ");
            strSql.Append("VALUE=@VALUE,");
            strSql.Append("MEMO=@MEMO");
            strSql.Append(" where [KEY]=@KEY ");
            SqlParameter[] parameters = {
					new SqlParameter("@VALUE", SqlDbType.NVarChar,255),
					new SqlParameter("@MEMO", SqlDbType.NVarChar,255),
                    new SqlParameter("@KEY", SqlDbType.NVarChar,20)};
            parameters[0].Value = VALUE;
            parameters[1].Value = MEMO;
            parameters[2].Value = KEY;

            int rowsAffected = DbHelperSQL.ExecuteSql(strSql.ToString(), parameters);
            if (rowsAffected > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the rows matching the given key. It returns false when none matched.
        /// </summary>
        public bool Delete(string KEY)
        {

            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from [system] ");
            strSql.Append(" where [KEY]=@KEY ");
            SqlParameter[] parameters = {
					new SqlParameter("@KEY", SqlDbType.NVarChar,-1)			};
            parameters[0].Value = KEY;

            int rowsAffected = DbHelperSQL.ExecuteSql(strSql.ToString(), parameters);
            if (rowsAffected > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Refreshes the instance from the row for KEY. Unlike the keyed constructor, it catches no
        /// exception and applies no default. When no row matches, all three fields keep their
        /// earlier values.
        /// </summary>
        public void GetModel(string KEY)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select [KEY],VALUE,MEMO ");
            strSql.Append(" FROM [system] ");
            strSql.Append(" where [KEY]=@KEY ");
            SqlParameter[] parameters = {
					new SqlParameter("@KEY", SqlDbType.NVarChar,-1)			};
            parameters[0].Value = KEY;

            DataSet ds = DbHelperSQL.Query(strSql.ToString(), parameters);
            if (ds.Tables[0].Rows.Count > 0)
            {
                if (ds.Tables[0].Rows[0]["KEY"] != null)
                {
                    this.KEY = ds.Tables[0].Rows[0]["KEY"].ToString();
                }
                if (ds.Tables[0].Rows[0]["VALUE"] != null)
                {
                    this.VALUE = ds.Tables[0].Rows[0]["VALUE"].ToString();
                }
                if (ds.Tables[0].Rows[0]["MEMO"] != null)
                {
                    this.MEMO = ds.Tables[0].Rows[0]["MEMO"].ToString();
                }
            }
        }

        /// <summary>
        /// strWhere is appended as raw SQL, and it must not be null because Trim is called on it.
        /// For example, "VALUE='1'" yields "select * FROM [system] where VALUE='1'".
        /// </summary>
        public static System.Collections.Generic.List<system> GetList(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            strSql.Append(" FROM [system] ");
            // An empty or whitespace-only filter adds no where clause, so every row is returned.
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            DataSet source = DbHelperSQL.Query(strSql.ToString());
            System.Collections.Generic.List<system> systemDatas = new System.Collections.Generic.List<system>();
            foreach (DataRow dataRow in source.Tables[0].Rows)
            {
                system systemData = new system();
                systemData.KEY = GetField<string>(dataRow, "KEY");
                systemData.MEMO = GetField<string>(dataRow, "MEMO");
                systemData.VALUE = GetField<string>(dataRow, "VALUE");
                systemDatas.Add(systemData);
            }
            return systemDatas;
        }

        /// <summary>
        /// Returns default(T), which is null for string, when the cast fails. That happens when the
        /// column is missing (ArgumentException) or holds DBNull (InvalidCastException). It is
        /// unlike the constructor path, which turns DBNull into "".
        /// </summary>
        private static T GetField<T>(DataRow row, string fieldname)
        {
            var value = default(T);
            try
            {
                value = (T)row[fieldname];
            }
            catch (Exception)
            {
                // 如果字段不存在，则返回类型默认值
            }
            return value;
        }
    }
}
