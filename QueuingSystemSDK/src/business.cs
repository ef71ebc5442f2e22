/*
 * Holds business records and the employee record type. A business loads itself by UID and saves
 * its ENABLED flag. GetList builds a filtered select whose rows Query maps to objects, and
 * GetModel reuses Query to copy the first row into the current instance. employee only carries
 * values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace QueuingSystemSDK
{
    /// <summary>
    /// 数据访问类:business
    /// </summary>
    [Serializable]
    public class business
    {
        public business()
        { }

        /// <summary>
        /// Loads the row at once; when no row has that UID, the properties keep their defaults,
        /// including UID at 0.
        /// </summary>
        public business(int UID)
        {
            GetModel(UID);
        }

        #region Model
        public int UID { get; set; }
        public string NAME { get; set; }
        public string PREFIX { get; set; }
        public int? ENABLED { get; set; }
        #endregion Model

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public void GetModel(int UID)
        {
            SqlParameter[] parameters = {
                    new SqlParameter("@UID", SqlDbType.Int,4)};
            parameters[0].Value = UID;
            List<business> list = Query("select * FROM [business] where UID=@UID", parameters);
            if (list.Count > 0)
            {
                this.UID = list[0].UID;
                this.NAME = list[0].NAME;
                this.PREFIX = list[0].PREFIX;
                this.ENABLED = list[0].ENABLED;
            }
        }

        /// <summary>
        /// 保存是否启用（取号端的业务配置）
        /// </summary>
        public void UpdateEnabled()
        {
            SqlParameter[] parameters = {
                    new SqlParameter("@ENABLED", SqlDbType.Int,4),
                    new SqlParameter("@UID", SqlDbType.Int,4)};
            parameters[0].Value = ENABLED;
            parameters[1].Value = UID;
            DbHelperSQL.ExecuteSql("update [business] set ENABLED=@ENABLED where UID=@UID", parameters);
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public static List<business> GetList(string strWhere, bool onlyEnabled)
        {
            StringBuilder strSql = new StringBuilder();
            // The 1=1 lets each optional condition start with AND. For example, onlyEnabled with
            // strWhere "PREFIX='A'" ends in "where 1=1  AND ENABLED = 1  AND PREFIX='A'".
            strSql.Append("select * FROM [business] where 1=1 ");
            if (onlyEnabled)
            {
                strSql.Append(" AND ENABLED = 1 ");
            }
            // strWhere is appended as raw SQL and must not be null, because Trim is called on it.
            if (strWhere.Trim() != "")
            {
                strSql.Append(" AND " + strWhere);
            }
            return Query(strSql.ToString());
        }

        internal static List<business> Query(string strSql, params SqlParameter[] parameters)
        {
            DataSet ds = DbHelperSQL.Query(strSql, parameters);
            List<business> list = new List<business>();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                business model = new business();
                model.UID = Convert.ToInt32(dr["UID"]);
                // Convert.ToString turns a DBNull NAME or PREFIX into an empty string, while a
                // DBNull ENABLED leaves the nullable ENABLED at null.
                model.NAME = Convert.ToString(dr["NAME"]);
                model.PREFIX = Convert.ToString(dr["PREFIX"]);
                if (dr["ENABLED"] != DBNull.Value)
                {
                    model.ENABLED = Convert.ToInt32(dr["ENABLED"]);
                }
                list.Add(model);
            }
            return list;
        }
    }

    /// <summary>
    /// 窗口业务员
    /// </summary>
    [Serializable]
    public class employee
    {
        public int UID { get; set; }
        public string ID { get; set; }
        public string NAME { get; set; }
        /// <summary>
        /// 头像地址
        /// </summary>
        public string IMAGE { get; set; }
        public string IMAGE_BASE64 { get; set; }
    }
}
