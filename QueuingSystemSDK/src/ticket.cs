/*
 * Maps rows of the ticket table and runs the queries on it. Add inserts a ticket and stores its
 * new identity in UID. GetModel, GetList and GetLastTicket read rows through Query, which turns
 * DBNull into null. CountByStatus counts tickets, and UpdateStatus changes the status in both the
 * database and the object. VERIFY_NAME and getVerifyPhone look up the newest ticket_verify row for
 * this ticket. The single-ticket read, the counts and the last-ticket lookup are limited by
 * TodayWhere to the database's current day.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace QueuingSystemSDK
{
    /// <summary>
    /// 数据访问类:ticket（当天的票据，隔日由 TicketControl.BackupTickets 转入 ticket_log）
    /// </summary>
    [Serializable]
    public class ticket
    {
        public ticket()
        { }

        #region Model
        public int UID { get; set; }
        public string TKT_ID { get; set; }
        public DateTime? TKT_DATE { get; set; }
        public string TKT_TIME { get; set; }
        public int? WIN_ID { get; set; }
        public int? BIZ_UID { get; set; }
        public int? EMP_UID { get; set; }
        public DateTime? START_TIME { get; set; }
        public DateTime? END_TIME { get; set; }
        public int? RANK { get; set; }
        public int? STATUS { get; set; }
        public int? IS_LINK { get; set; }
        public window win { get; set; }
        public business biz { get; set; }
        #endregion Model

        /// <summary>
        /// Matches rows dated on the database's current day. The spaces on both sides let it follow
        /// "and" and precede "order by" without running the words together.
        /// </summary>
        private const string TodayWhere = " datediff(day,TKT_DATE,getdate())=0 ";

        /// <summary>
        /// 得到当天的一个对象实体，不存在时 TKT_ID 为空
        /// </summary>
        public void GetModel(string UID)
        {
            SqlParameter[] parameters = {
                    new SqlParameter("@UID", SqlDbType.Int,4)};
            parameters[0].Value = Convert.ToInt32(UID);

            List<ticket> list = Query("select * FROM [ticket] where UID=@UID and" + TodayWhere, parameters);
            if (list.Count > 0)
            {
                ticket t = list[0];
                this.UID = t.UID;
                this.TKT_ID = t.TKT_ID;
                this.TKT_DATE = t.TKT_DATE;
                this.TKT_TIME = t.TKT_TIME;
                this.WIN_ID = t.WIN_ID;
                this.BIZ_UID = t.BIZ_UID;
                this.EMP_UID = t.EMP_UID;
                this.START_TIME = t.START_TIME;
                this.END_TIME = t.END_TIME;
                this.RANK = t.RANK;
                this.STATUS = t.STATUS;
                this.IS_LINK = t.IS_LINK;
            }
        }

        /// <summary>
        /// 当天该业务正在等候的人数
        /// </summary>
        public int CountByStatus(int bizUid)
        {
            // The business is built with only UID set and no database read, since only UID goes
            // into the query.
            return CountByStatus(ticket_status.waiting, new business() { UID = bizUid });
        }

        /// <summary>
        /// 当天该业务处于 status 的票数
        /// </summary>
        public int CountByStatus(ticket_status status, business biz)
        {
            SqlParameter[] parameters = {
                    new SqlParameter("@BIZ_UID", SqlDbType.Int,4),
                    new SqlParameter("@STATUS", SqlDbType.Int,4)};
            parameters[0].Value = biz.UID;
            parameters[1].Value = (int)status;
            object obj = DbHelperSQL.GetSingle("select count(1) from [ticket] where BIZ_UID=@BIZ_UID and STATUS=@STATUS and" + TodayWhere, parameters);
            // count(1) returns a row even when nothing matches, giving 0; the null check covers
            // GetSingle returning null.
            return obj == null ? 0 : Convert.ToInt32(obj);
        }

        /// <summary>
        /// 当天该业务最新发出的票
        /// </summary>
        public ticket GetLastTicket(int bizUid)
        {
            SqlParameter[] parameters = {
                    new SqlParameter("@BIZ_UID", SqlDbType.Int,4)};
            parameters[0].Value = bizUid;
            List<ticket> list = Query("select top 1 * from [ticket] where BIZ_UID=@BIZ_UID and" + TodayWhere + "order by UID desc", parameters);
            return list.Count > 0 ? list[0] : null;
        }

        /// <summary>
        /// 实名核验时登记的姓名
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string VERIFY_NAME
        {
            get { return GetVerifyField("NAME"); }
        }

        /// <summary>
        /// 按属性名取值（打印模板的 {属性名} 占位）
        /// </summary>
        public object GetValue(string prop)
        {
            // The name must match a public property exactly, including case; "TKT_ID" gives, for
            // example, "A007". An unknown name makes GetProperty return null, and the call then
            // throws NullReferenceException.
            return GetType().GetProperty(prop).GetValue(this, null);
        }

        /// <summary>
        /// 网上（预约）票为 book，其余为 normal
        /// </summary>
        public ticket_type GetTicketCate()
        {
            // A null or 0 IS_LINK counts as normal.
            return IS_LINK == 1 ? ticket_type.book : ticket_type.normal;
        }

        /// <summary>
        /// 改变票据状态（换领：未换领 → 正在等候）
        /// </summary>
        public void UpdateStatus(ticket_status status)
        {
            SqlParameter[] parameters = {
                    new SqlParameter("@STATUS", SqlDbType.Int,4),
                    new SqlParameter("@UID", SqlDbType.Int,4)};
            parameters[0].Value = (int)status;
            parameters[1].Value = UID;
            // The in-memory STATUS changes even when no row has this UID, such as an unsaved
            // ticket with UID 0.
            DbHelperSQL.ExecuteSql("update [ticket] set STATUS=@STATUS where UID=@UID", parameters);
            STATUS = (int)status;
        }

        /// <summary>
        /// 实名核验时登记的手机号
        /// </summary>
        public string getVerifyPhone()
        {
            return GetVerifyField("PHONE");
        }

        private string GetVerifyField(string field)
        {
            SqlParameter[] parameters = {
                    new SqlParameter("@TKT_UID", SqlDbType.Int,4)};
            parameters[0].Value = UID;
            // field is spliced into the SQL text, and the callers here pass only NAME and PHONE.
            // When a ticket has several verify rows, the one with the highest UID wins. An empty
            // string is returned when GetSingle gives null.
            object obj = DbHelperSQL.GetSingle("select top 1 " + field + " from [ticket_verify] where TKT_UID=@TKT_UID order by UID desc", parameters);
            return obj == null ? "" : obj.ToString();
        }

        /// <summary>
        /// 增加一条数据，并返回UID
        /// </summary>
        public int Add()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into [ticket] (");
            // Only these six columns are written; every other column takes whatever the table
            // supplies on insert.
            strSql.Append("TKT_ID,TKT_DATE,TKT_TIME,BIZ_UID,STATUS,IS_LINK)");
            strSql.Append(" values (");
            strSql.Append("@TKT_ID,@TKT_DATE,@TKT_TIME,@BIZ_UID,@STATUS,@IS_LINK)");
            // @@IDENTITY in the same batch returns the identity just generated, which becomes UID.
            strSql.Append(";select @@IDENTITY");
            SqlParameter[] parameters = {
                    new SqlParameter("@TKT_ID", SqlDbType.NVarChar,20),
                    new SqlParameter("@TKT_DATE", SqlDbType.Date,3),
                    new SqlParameter("@TKT_TIME", SqlDbType.NVarChar,8),
                    new SqlParameter("@BIZ_UID", SqlDbType.Int,4),
                    new SqlParameter("@STATUS", SqlDbType.Int,4),
                    new SqlParameter("@IS_LINK", SqlDbType.Int,4)};
            parameters[0].Value = TKT_ID;
            parameters[1].Value = TKT_DATE;
            parameters[2].Value = TKT_TIME;
            parameters[3].Value = BIZ_UID;
            parameters[4].Value = STATUS;
            parameters[5].Value = IS_LINK;

            UID = Convert.ToInt32(DbHelperSQL.GetSingle(strSql.ToString(), parameters));
            return UID;
        }

        /// <summary>
        /// 获得数据列表，strWhere 可带 ORDER BY
        /// </summary>
        public static List<ticket> GetList(string strWhere, int top, bool todayOnly)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select ");
            // A top of 0 or less means no row limit.
            if (top > 0)
            {
                strSql.Append(" top " + top.ToString());
            }
            strSql.Append(" * FROM [ticket] ");
            // Example: top 5, todayOnly and strWhere "STATUS=0 order by UID" give "select  top 5 *
            // FROM [ticket]  where  datediff(day,TKT_DATE,getdate())=0  AND STATUS=0 order by
            // UID". With todayOnly false and an empty strWhere, no WHERE is added.
            if (todayOnly || strWhere.Trim() != "")
            {
                strSql.Append(" where ");
                strSql.Append(todayOnly ? TodayWhere : "");
                strSql.Append(todayOnly && strWhere.Trim() != "" ? " AND " : "");
                strSql.Append(strWhere);
            }
            return Query(strSql.ToString());
        }

        private static List<ticket> Query(string strSql, params SqlParameter[] parameters)
        {
            DataSet ds = DbHelperSQL.Query(strSql, parameters);
            List<ticket> list = new List<ticket>();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                ticket model = new ticket();
                model.UID = Convert.ToInt32(dr["UID"]);
                model.TKT_ID = Convert.ToString(dr["TKT_ID"]);
                model.TKT_DATE = GetField<DateTime>(dr, "TKT_DATE");
                // TKT_TIME may come back as a TimeSpan from a time column, which is formatted like
                // "09:05:03", or as text, which is kept unchanged.
                model.TKT_TIME = dr["TKT_TIME"] == DBNull.Value ? null : (dr["TKT_TIME"] is TimeSpan ? ((TimeSpan)dr["TKT_TIME"]).ToString(@"hh\:mm\:ss") : Convert.ToString(dr["TKT_TIME"]));
                model.WIN_ID = GetField<int>(dr, "WIN_ID");
                model.BIZ_UID = GetField<int>(dr, "BIZ_UID");
                model.EMP_UID = GetField<int>(dr, "EMP_UID");
                model.START_TIME = GetField<DateTime>(dr, "START_TIME");
                model.END_TIME = GetField<DateTime>(dr, "END_TIME");
                model.RANK = GetField<int>(dr, "RANK");
                model.STATUS = GetField<int>(dr, "STATUS");
                // IS_LINK is read only when the result has that column; otherwise it stays null.
                if (dr.Table.Columns.Contains("IS_LINK"))
                {
                    model.IS_LINK = GetField<int>(dr, "IS_LINK");
                }
                list.Add(model);
            }
            return list;
        }

        /// <summary>
        /// Returns null for DBNull; otherwise it converts the stored value, so a long 3 from the
        /// provider becomes int 3.
        /// </summary>
        private static T? GetField<T>(DataRow row, string fieldname) where T : struct
        {
            object value = row[fieldname];
            if (value == DBNull.Value)
            {
                return null;
            }
            return (T)Convert.ChangeType(value, typeof(T));
        }
    }
}
