/*
 * Maps rows of the ticket_log table to an in-memory object and back, sending every query through
 * DbHelperSQL. An instance is filled by the UID constructor or by GetModel, written with Add or
 * Update, and then marked by Synced or SyncedError, which change only SYNC_STATUS and SYNC_DATE.
 * GetList and Delete are static and need no instance. Every single-row statement finds its row by
 * UID. The readers convert each column by hand and leave nullable value-type properties unset when
 * the column is NULL.
 */
using System;
using System.Data;
using System.Text;
using System.Data.SqlClient;

namespace QueuingSystemSDK
{
    /// <summary>
    /// ticket_log:实体类(属性说明自动提取数据库字段的描述信息)
    /// </summary>
    [Serializable]
    public class ticket_log
    {
        /// <summary>
        /// Leaves every property at its default: UID 0 and the nullable fields null. GetList uses
        /// it to create each instance before copying one DataRow into it.
        /// </summary>
        public ticket_log()
        { }
        #region Model
        /// <summary>
        /// Backing fields for the column properties. Value types other than UID are nullable so a
        /// NULL column can stay unset on read and go back as a null parameter value on write.
        /// </summary>
        private long _uid;
        private string _tkt_id;
        private DateTime? _tkt_date;
        private string _tkt_time;
        private string _win_id;
        private int? _biz_uid;
        private string _biz_prefix;
        private string _biz_name;
        private int? _emp_uid;
        private string _emp_id;
        private string _emp_name;
        private DateTime? _start_time;
        private DateTime? _sec_start_time;
        private DateTime? _end_time;
        private int? _rank;
        private int? _status;
        private int? _sync_status;
        private int? _islink;
        private int? _isauto;
        private int? _isenterprise;
        /// <summary>
        /// 编号
        /// </summary>
        public long UID
        {
            set { _uid = value; }
            get { return _uid; }
        }
        /// <summary>
        /// 号码
        /// </summary>
        public string TKT_ID
        {
            set { _tkt_id = value; }
            get { return _tkt_id; }
        }
        /// <summary>
        /// 号码日期
        /// </summary>
        public DateTime? TKT_DATE
        {
            set { _tkt_date = value; }
            get { return _tkt_date; }
        }
        /// <summary>
        /// 号码时间
        /// </summary>
        public string TKT_TIME
        {
            set { _tkt_time = value; }
            get { return _tkt_time; }
        }
        /// <summary>
        /// 窗口
        /// </summary>
        public string WIN_ID
        {
            set { _win_id = value; }
            get { return _win_id; }
        }
        /// <summary>
        /// 业务编号
        /// </summary>
        public int? BIZ_UID
        {
            set { _biz_uid = value; }
            get { return _biz_uid; }
        }
        /// <summary>
        /// 业务首字母
        /// </summary>
        public string BIZ_PREFIX
        {
            set { _biz_prefix = value; }
            get { return _biz_prefix; }
        }
        /// <summary>
        /// 业务名称
        /// </summary>
        public string BIZ_NAME
        {
            set { _biz_name = value; }
            get { return _biz_name; }
        }
        /// <summary>
        /// 员工编号
        /// </summary>
        public int? EMP_UID
        {
            set { _emp_uid = value; }
            get { return _emp_uid; }
        }
        /// <summary>
        /// 员工ID
        /// </summary>
        public string EMP_ID
        {
            set { _emp_id = value; }
            get { return _emp_id; }
        }
        /// <summary>
        /// 员工名称
        /// </summary>
        public string EMP_NAME
        {
            set { _emp_name = value; }
            get { return _emp_name; }
        }
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime? START_TIME
        {
            set { _start_time = value; }
            get { return _start_time; }
        }
        /// <summary>
        /// 次开始时间
        /// </summary>
        public DateTime? SEC_START_TIME
        {
            set { _sec_start_time = value; }
            get { return _sec_start_time; }
        }
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime? END_TIME
        {
            set { _end_time = value; }
            get { return _end_time; }
        }
        /// <summary>
        /// 评价等级
        /// </summary>
        public int? RANK
        {
            set { _rank = value; }
            get { return _rank; }
        }
        /// <summary>
        /// 状态(0-登记，1-过号，2-呼叫，3-办理，4-跳过，5-转办，6-暂停，7-完成，8-评价完成
        /// </summary>
        public int? STATUS
        {
            set { _status = value; }
            get { return _status; }
        }
        /// <summary>
        /// 0:待同步，1：已同步，2：已经取消
        /// </summary>
        public int? SYNC_STATUS
        {
            set { _sync_status = value; }
            get { return _sync_status; }
        }
        /// <summary>
        /// 排队方式：0-网络，1-本地
        /// </summary>
        public int? IS_LINK
        {
            set { _islink = value; }
            get { return _islink; }
        }
        /// <summary>
        /// 取号方式：0-手动，1-自动
        /// </summary>
        public int? IS_AUTO
        {
            set { _isauto = value; }
            get { return _isauto; }
        }
        /// <summary>
        /// 取号类型：0-个人，1-企业
        /// </summary>
        public int? IS_ENTERPRISE
        {
            set { _isenterprise = value; }
            get { return _isenterprise; }
        }
        public string NSFW_ID { get; set; }

        public string RANK_USER_NAME { get; set; }
        public string RANK_USER_PHONE { get; set; }
        #endregion Model

        #region  BasicMethod

        /// <summary>
        /// 根据UID得到一个对象实体
        /// </summary>
        public ticket_log(long UID)
        {
            // Loads one row by UID into a new instance. It selects 17 columns, including
            // SYNC_STATUS but not IS_LINK, IS_AUTO or IS_ENTERPRISE, so those three stay null
            // after loading.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select UID,TKT_ID,TKT_DATE,TKT_TIME,WIN_ID,BIZ_UID,BIZ_PREFIX,BIZ_NAME,EMP_UID,EMP_ID,EMP_NAME,START_TIME,SEC_START_TIME,END_TIME,RANK,STATUS,SYNC_STATUS ");
            strSql.Append(" FROM [ticket_log] ");
            strSql.Append(" where UID=@UID ");
            SqlParameter[] parameters = {
					new SqlParameter("@UID", SqlDbType.BigInt)};
            // UID is passed as a typed BigInt parameter and never concatenated into the SQL text.
            parameters[0].Value = UID;

            DataSet ds = DbHelperSQL.Query(strSql.ToString(), parameters);
            // Only row 0 is read. If no row has this UID, nothing is assigned and the object keeps
            // the defaults of the parameterless constructor, with UID still 0.
            if (ds.Tables[0].Rows.Count > 0)
            {
                // A DataRow returns DBNull.Value rather than null for a NULL column, so this check
                // passes for any fetched row. Convert.ToInt64 then does the conversion.
                if (ds.Tables[0].Rows[0]["UID"] != null)
                {
                    this.UID = Convert.ToInt64(ds.Tables[0].Rows[0]["UID"]);
                }
                // String columns are copied through ToString. Because DBNull.ToString() is empty,
                // a NULL TKT_ID, WIN_ID, BIZ_PREFIX, BIZ_NAME, EMP_ID or EMP_NAME becomes ""
                // instead of null.
                if (ds.Tables[0].Rows[0]["TKT_ID"] != null)
                {
                    this.TKT_ID = ds.Tables[0].Rows[0]["TKT_ID"].ToString();
                }
                // The empty-text test is what skips a NULL date. A present value is turned into
                // text and reparsed with DateTime.Parse, so the conversion goes through the
                // current culture's date format.
                if (ds.Tables[0].Rows[0]["TKT_DATE"] != null && ds.Tables[0].Rows[0]["TKT_DATE"].ToString() != "")
                {
                    this.TKT_DATE = DateTime.Parse(ds.Tables[0].Rows[0]["TKT_DATE"].ToString());
                }
                // The time column is kept as text. A TimeSpan of nine thirty, for example, arrives
                // as "09:30:00".
                if (ds.Tables[0].Rows[0]["TKT_TIME"] != null && ds.Tables[0].Rows[0]["TKT_TIME"].ToString() != "")
                {
                    this.TKT_TIME = ds.Tables[0].Rows[0]["TKT_TIME"].ToString();
                }
                if (ds.Tables[0].Rows[0]["WIN_ID"] != null)
                {
                    this.WIN_ID = ds.Tables[0].Rows[0]["WIN_ID"].ToString();
                }
                // Integer columns follow one pattern: NULL gives empty text and the property stays
                // null; otherwise int.Parse reads the text, so "7" becomes 7.
                if (ds.Tables[0].Rows[0]["BIZ_UID"] != null && ds.Tables[0].Rows[0]["BIZ_UID"].ToString() != "")
                {
                    this.BIZ_UID = int.Parse(ds.Tables[0].Rows[0]["BIZ_UID"].ToString());
                }
                if (ds.Tables[0].Rows[0]["BIZ_PREFIX"] != null)
                {
                    this.BIZ_PREFIX = ds.Tables[0].Rows[0]["BIZ_PREFIX"].ToString();
                }
                if (ds.Tables[0].Rows[0]["BIZ_NAME"] != null)
                {
                    this.BIZ_NAME = ds.Tables[0].Rows[0]["BIZ_NAME"].ToString();
                }
                if (ds.Tables[0].Rows[0]["EMP_UID"] != null && ds.Tables[0].Rows[0]["EMP_UID"].ToString() != "")
                {
                    this.EMP_UID = int.Parse(ds.Tables[0].Rows[0]["EMP_UID"].ToString());
                }
                if (ds.Tables[0].Rows[0]["EMP_ID"] != null)
                {
                    this.EMP_ID = ds.Tables[0].Rows[0]["EMP_ID"].ToString();
                }
                if (ds.Tables[0].Rows[0]["EMP_NAME"] != null)
                {
                    this.EMP_NAME = ds.Tables[0].Rows[0]["EMP_NAME"].ToString();
                }
                // The three DateTime columns are compared directly with DBNull.Value.
                // Convert.ToDateTime takes the value without a text round trip.
                if (ds.Tables[0].Rows[0]["START_TIME"] != DBNull.Value)
                {
                    this.START_TIME = Convert.ToDateTime(ds.Tables[0].Rows[0]["START_TIME"]);
                }
                if (ds.Tables[0].Rows[0]["SEC_START_TIME"] != DBNull.Value)
                {
                    this.SEC_START_TIME = Convert.ToDateTime(ds.Tables[0].Rows[0]["SEC_START_TIME"]);
                }
                if (ds.Tables[0].Rows[0]["END_TIME"] != DBNull.Value)
                {
                    this.END_TIME = Convert.ToDateTime(ds.Tables[0].Rows[0]["END_TIME"]);
                }
                if (ds.Tables[0].Rows[0]["RANK"] != null && ds.Tables[0].Rows[0]["RANK"].ToString() != "")
                {
                    this.RANK = int.Parse(ds.Tables[0].Rows[0]["RANK"].ToString());
                }
                if (ds.Tables[0].Rows[0]["STATUS"] != null && ds.Tables[0].Rows[0]["STATUS"].ToString() != "")
                {
                    this.STATUS = int.Parse(ds.Tables[0].Rows[0]["STATUS"].ToString());
                }
                // SYNC_STATUS is loaded here and in GetList, but GetModel does not select it.
                if (ds.Tables[0].Rows[0]["SYNC_STATUS"] != null && ds.Tables[0].Rows[0]["SYNC_STATUS"].ToString() != "")
                {
                    this.SYNC_STATUS = int.Parse(ds.Tables[0].Rows[0]["SYNC_STATUS"].ToString());
                }
            }
        }

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(long UID)
        {
            // Counts rows with the given UID. The count query goes to DbHelperSQL.Exists, which
            // turns it into the boolean result.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from [ticket_log]");
            strSql.Append(" where UID=@UID ");
            SqlParameter[] parameters = {
					new SqlParameter("@UID", SqlDbType.BigInt)};
            parameters[0].Value = UID;

            return DbHelperSQL.Exists(strSql.ToString(), parameters);
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public void Add()
        {
            // Inserts this instance as a new row with the UID the caller set; nothing here
            // generates one. This is the only writer of IS_LINK, IS_AUTO and IS_ENTERPRISE.
            // SYNC_STATUS is not in the column list, so its value on a new row is decided by the
            // database.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into [ticket_log] (");
            strSql.Append("UID,TKT_ID,TKT_DATE,TKT_TIME,WIN_ID,BIZ_UID,BIZ_PREFIX,BIZ_NAME,EMP_UID,EMP_ID,EMP_NAME,START_TIME,SEC_START_TIME,END_TIME,RANK,STATUS,IS_LINK,IS_AUTO,IS_ENTERPRISE)");
            strSql.Append(" values (");
            strSql.Append("@UID,@TKT_ID,@TKT_DATE,@TKT_TIME,@WIN_ID,@BIZ_UID,@BIZ_PREFIX,@BIZ_NAME,@EMP_UID,@EMP_ID,@EMP_NAME,@START_TIME,@SEC_START_TIME,@END_TIME,@RANK,@STATUS,@IS_LINK,@IS_AUTO,@IS_ENTERPRISE)");
            // Each parameter's position in this array is the index used in the assignments below.
            // Sizes follow the column types, for example NVarChar 20 for the text fields and
            // BigInt 8 for UID.
            SqlParameter[] parameters = {
					new SqlParameter("@UID", SqlDbType.BigInt,8),
					new SqlParameter("@TKT_ID", SqlDbType.NVarChar,20),
					new SqlParameter("@TKT_DATE", SqlDbType.Date,3),
					new SqlParameter("@TKT_TIME", SqlDbType.Time,5),
					new SqlParameter("@WIN_ID", SqlDbType.NVarChar,20),
					new SqlParameter("@BIZ_UID", SqlDbType.Int,4),
					new SqlParameter("@BIZ_PREFIX", SqlDbType.NVarChar,20),
					new SqlParameter("@BIZ_NAME", SqlDbType.NVarChar,20),
					new SqlParameter("@EMP_UID", SqlDbType.Int,4),
					new SqlParameter("@EMP_ID", SqlDbType.NVarChar,20),
					new SqlParameter("@EMP_NAME", SqlDbType.NVarChar,20),
					new SqlParameter("@START_TIME", SqlDbType.DateTime),
                    new SqlParameter("@SEC_START_TIME", SqlDbType.DateTime),
					new SqlParameter("@END_TIME", SqlDbType.DateTime),
					new SqlParameter("@RANK", SqlDbType.Int,4),
					new SqlParameter("@STATUS", SqlDbType.Int,4),
                    new SqlParameter("@IS_LINK", SqlDbType.Int,4),
                    new SqlParameter("@IS_AUTO", SqlDbType.Int,4),
                    new SqlParameter("@IS_ENTERPRISE", SqlDbType.Int,4)};
            // The indexes must match the array above one for one. Adding a column means adding it
            // to the column list, the values list, the array and this block together.
            parameters[0].Value = UID;
            parameters[1].Value = TKT_ID;
            parameters[2].Value = TKT_DATE;
            parameters[3].Value = TKT_TIME;
            parameters[4].Value = WIN_ID;
            parameters[5].Value = BIZ_UID;
            parameters[6].Value = BIZ_PREFIX;
            parameters[7].Value = BIZ_NAME;
            parameters[8].Value = EMP_UID;
            parameters[9].Value = EMP_ID;
            parameters[10].Value = EMP_NAME;
            parameters[11].Value = START_TIME;
            parameters[12].Value = SEC_START_TIME;
            parameters[13].Value = END_TIME;
            parameters[14].Value = RANK;
            parameters[15].Value = STATUS;
            parameters[16].Value = IS_LINK;
            parameters[17].Value = IS_AUTO;
            parameters[18].Value = IS_ENTERPRISE;

            // The affected-row count returned by ExecuteSql is discarded, so Add gives the caller
            // no success flag.
            DbHelperSQL.ExecuteSql(strSql.ToString(), parameters);
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update()
        {
            // Rewrites 15 columns of the row whose UID matches this instance. UID itself,
            // SYNC_STATUS, IS_LINK, IS_AUTO and IS_ENTERPRISE are left unchanged.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update [ticket_log] set ");
            strSql.Append("TKT_ID=@TKT_ID,");
            strSql.Append("TKT_DATE=@TKT_DATE,");
            strSql.Append("TKT_TIME=@TKT_TIME,");
            strSql.Append("WIN_ID=@WIN_ID,");
            strSql.Append("BIZ_UID=@BIZ_UID,");
            strSql.Append("BIZ_PREFIX=@BIZ_PREFIX,");
            strSql.Append("BIZ_NAME=@BIZ_NAME,");
            strSql.Append("EMP_UID=@EMP_UID,");
            strSql.Append("EMP_ID=@EMP_ID,");
            strSql.Append("EMP_NAME=@EMP_NAME,");
            strSql.Append("START_TIME=@START_TIME,");
            strSql.Append("SEC_START_TIME=@SEC_START_TIME,");
            strSql.Append("END_TIME=@END_TIME,");
            strSql.Append("RANK=@RANK,");
            strSql.Append("STATUS=@STATUS");
            strSql.Append(" where UID=@UID ");
            SqlParameter[] parameters = {
					new SqlParameter("@TKT_ID", SqlDbType.NVarChar,20),
					new SqlParameter("@TKT_DATE", SqlDbType.Date,3),
					new SqlParameter("@TKT_TIME", SqlDbType.Time,5),
					new SqlParameter("@WIN_ID", SqlDbType.NVarChar,20),
					new SqlParameter("@BIZ_UID", SqlDbType.Int,4),
					new SqlParameter("@BIZ_PREFIX", SqlDbType.NVarChar,20),
					new SqlParameter("@BIZ_NAME", SqlDbType.NVarChar,20),
					new SqlParameter("@EMP_UID", SqlDbType.Int,4),
					new SqlParameter("@EMP_ID", SqlDbType.NVarChar,20),
					new SqlParameter("@EMP_NAME", SqlDbType.NVarChar,20),
					new SqlParameter("@START_TIME", SqlDbType.DateTime),
                    new SqlParameter("@SEC_START_TIME", SqlDbType.DateTime),
					new SqlParameter("@END_TIME", SqlDbType.DateTime),
					new SqlParameter("@RANK", SqlDbType.Int,4),
					new SqlParameter("@STATUS", SqlDbType.Int,4),
					new SqlParameter("@UID", SqlDbType.BigInt,8)};
            // These indexes are shifted from Add because UID comes last in this array, at index
            // 15, matching its use only in the where clause.
            parameters[0].Value = TKT_ID;
            parameters[1].Value = TKT_DATE;
            parameters[2].Value = TKT_TIME;
            parameters[3].Value = WIN_ID;
            parameters[4].Value = BIZ_UID;
            parameters[5].Value = BIZ_PREFIX;
            parameters[6].Value = BIZ_NAME;
            parameters[7].Value = EMP_UID;
            parameters[8].Value = EMP_ID;
            parameters[9].Value = EMP_NAME;
            parameters[10].Value = START_TIME;
            parameters[11].Value = SEC_START_TIME;
            parameters[12].Value = END_TIME;
            parameters[13].Value = RANK;
            parameters[14].Value = STATUS;
            parameters[15].Value = UID;

            // Returns true when at least one row changed, and false when no row has this UID.
            int rows = DbHelperSQL.ExecuteSql(strSql.ToString(), parameters);
            if (rows > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Static, so a row can be removed by key without loading it. Returns true when at least
        /// one row was deleted.
        /// </summary>
        public static bool Delete(long UID)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from [ticket_log] ");
            strSql.Append(" where UID=@UID ");
            SqlParameter[] parameters = {
					new SqlParameter("@UID", SqlDbType.BigInt)};
            parameters[0].Value = UID;

            int rows = DbHelperSQL.ExecuteSql(strSql.ToString(), parameters);
            if (rows > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public void GetModel(long UID)
        {
            // Reloads the row into an existing instance. Fields whose nullable value columns are
            // NULL are skipped, so they keep the values the instance already had; string fields
            // are always overwritten, with "" for NULL. SYNC_STATUS is not selected and keeps its
            // current value.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select UID,TKT_ID,TKT_DATE,TKT_TIME,WIN_ID,BIZ_UID,BIZ_PREFIX,BIZ_NAME,EMP_UID,EMP_ID,EMP_NAME,START_TIME,SEC_START_TIME,END_TIME,RANK,STATUS ");
            strSql.Append(" FROM [ticket_log] ");
            strSql.Append(" where UID=@UID ");
            SqlParameter[] parameters = {
					new SqlParameter("@UID", SqlDbType.BigInt)
			};
            parameters[0].Value = UID;

            DataSet ds = DbHelperSQL.Query(strSql.ToString(), parameters);
            // With no matching row, nothing is assigned and the instance is left exactly as before
            // the call.
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Here UID goes through its text and long.Parse behind an empty-text guard, unlike
                // the constructor's direct Convert.ToInt64.
                if (ds.Tables[0].Rows[0]["UID"] != null && ds.Tables[0].Rows[0]["UID"].ToString() != "")
                {
                    this.UID = long.Parse(ds.Tables[0].Rows[0]["UID"].ToString());
                }
                if (ds.Tables[0].Rows[0]["TKT_ID"] != null)
                {
                    this.TKT_ID = ds.Tables[0].Rows[0]["TKT_ID"].ToString();
                }
                if (ds.Tables[0].Rows[0]["TKT_DATE"] != null && ds.Tables[0].Rows[0]["TKT_DATE"].ToString() != "")
                {
                    this.TKT_DATE = DateTime.Parse(ds.Tables[0].Rows[0]["TKT_DATE"].ToString());
                }
                if (ds.Tables[0].Rows[0]["TKT_TIME"] != null && ds.Tables[0].Rows[0]["TKT_TIME"].ToString() != "")
                {
                    this.TKT_TIME = ds.Tables[0].Rows[0]["TKT_TIME"].ToString();
                }
                if (ds.Tables[0].Rows[0]["WIN_ID"] != null)
                {
                    this.WIN_ID = ds.Tables[0].Rows[0]["WIN_ID"].ToString();
                }
                if (ds.Tables[0].Rows[0]["BIZ_UID"] != null && ds.Tables[0].Rows[0]["BIZ_UID"].ToString() != "")
                {
                    this.BIZ_UID = int.Parse(ds.Tables[0].Rows[0]["BIZ_UID"].ToString());
                }
                if (ds.Tables[0].Rows[0]["BIZ_PREFIX"] != null)
                {
                    this.BIZ_PREFIX = ds.Tables[0].Rows[0]["BIZ_PREFIX"].ToString();
                }
                if (ds.Tables[0].Rows[0]["BIZ_NAME"] != null)
                {
                    this.BIZ_NAME = ds.Tables[0].Rows[0]["BIZ_NAME"].ToString();
                }
                if (ds.Tables[0].Rows[0]["EMP_UID"] != null && ds.Tables[0].Rows[0]["EMP_UID"].ToString() != "")
                {
                    this.EMP_UID = int.Parse(ds.Tables[0].Rows[0]["EMP_UID"].ToString());
                }
                if (ds.Tables[0].Rows[0]["EMP_ID"] != null)
                {
                    this.EMP_ID = ds.Tables[0].Rows[0]["EMP_ID"].ToString();
                }
                if (ds.Tables[0].Rows[0]["EMP_NAME"] != null)
                {
                    this.EMP_NAME = ds.Tables[0].Rows[0]["EMP_NAME"].ToString();
                }
                if (ds.Tables[0].Rows[0]["START_TIME"] != DBNull.Value)
                {
                    this.START_TIME = Convert.ToDateTime(ds.Tables[0].Rows[0]["START_TIME"]);
                }
                if (ds.Tables[0].Rows[0]["SEC_START_TIME"] != DBNull.Value)
                {
                    this.SEC_START_TIME = Convert.ToDateTime(ds.Tables[0].Rows[0]["SEC_START_TIME"]);
                }
                if (ds.Tables[0].Rows[0]["END_TIME"] != DBNull.Value)
                {
                    this.END_TIME = Convert.ToDateTime(ds.Tables[0].Rows[0]["END_TIME"]);
                }
                if (ds.Tables[0].Rows[0]["RANK"] != null && ds.Tables[0].Rows[0]["RANK"].ToString() != "")
                {
                    this.RANK = int.Parse(ds.Tables[0].Rows[0]["RANK"].ToString());
                }
                if (ds.Tables[0].Rows[0]["STATUS"] != null && ds.Tables[0].Rows[0]["STATUS"].ToString() != "")
                {
                    this.STATUS = int.Parse(ds.Tables[0].Rows[0]["STATUS"].ToString());
                }
            }
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public static System.Collections.Generic.List<ticket_log> GetList(string strWhere, int topnum = 0)
        {
            // Builds a query from strWhere, a raw SQL condition appended as it is, and topnum,
            // where 0 means no row limit. For example, topnum 10 with strWhere "STATUS=7" produces
            // "select top 10 * FROM [ticket_log] where STATUS=7".
            System.Collections.Generic.List<ticket_log> tkl = new System.Collections.Generic.List<ticket_log>();
            StringBuilder strSql = new StringBuilder();
            if (topnum == 0)
            {
                strSql.Append("select * ");
            }
            else
            {
                strSql.Append("select top " + topnum.ToString() + " * ");
            }
            strSql.Append(" FROM [ticket_log] ");
            // strWhere must not be null, because Trim would throw; pass "" or blank text to get
            // the whole table without a where clause.
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }

            // No parameters are passed; the built text is the complete statement.
            DataSet ds = DbHelperSQL.Query(strSql.ToString());
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                ticket_log model = new ticket_log();
                // UID is converted without a NULL check, unlike the other columns.
                model.UID = System.Convert.ToInt64(dr["UID"]);
                if (dr["TKT_ID"] != null)
                {
                    model.TKT_ID = dr["TKT_ID"].ToString();
                }
                if (dr["TKT_DATE"] != null && dr["TKT_DATE"].ToString() != "")
                {
                    model.TKT_DATE = DateTime.Parse(dr["TKT_DATE"].ToString());
                }
                if (dr["TKT_TIME"] != null && dr["TKT_TIME"].ToString() != "")
                {
                    model.TKT_TIME = dr["TKT_TIME"].ToString();
                }
                if (dr["WIN_ID"] != null)
                {
                    model.WIN_ID = dr["WIN_ID"].ToString();
                }
                if (dr["BIZ_UID"] != null && dr["BIZ_UID"].ToString() != "")
                {
                    model.BIZ_UID = int.Parse(dr["BIZ_UID"].ToString());
                }
                if (dr["BIZ_PREFIX"] != null)
                {
                    model.BIZ_PREFIX = dr["BIZ_PREFIX"].ToString();
                }
                if (dr["BIZ_NAME"] != null)
                {
                    model.BIZ_NAME = dr["BIZ_NAME"].ToString();
                }
                if (dr["EMP_UID"] != null && dr["EMP_UID"].ToString() != "")
                {
                    model.EMP_UID = int.Parse(dr["EMP_UID"].ToString());
                }
                if (dr["EMP_ID"] != null)
                {
                    model.EMP_ID = dr["EMP_ID"].ToString();
                }
                if (dr["EMP_NAME"] != null)
                {
                    model.EMP_NAME = dr["EMP_NAME"].ToString();
                }
                if (dr["START_TIME"] != DBNull.Value)
                {
                    model.START_TIME = Convert.ToDateTime(dr["START_TIME"]);
                }
                if (dr["SEC_START_TIME"] != DBNull.Value)
                {
                    model.SEC_START_TIME = Convert.ToDateTime(dr["SEC_START_TIME"]);
                }
                if (dr["END_TIME"] != DBNull.Value)
                {
                    model.END_TIME = Convert.ToDateTime(dr["END_TIME"]);
                }
                if (dr["RANK"] != null && dr["RANK"].ToString() != "")
                {
                    model.RANK = int.Parse(dr["RANK"].ToString());
                }
                if (dr["STATUS"] != null && dr["STATUS"].ToString() != "")
                {
                    model.STATUS = int.Parse(dr["STATUS"].ToString());
                }
                // Unlike GetModel, the list reader also fills SYNC_STATUS. IS_LINK, IS_AUTO and
                // IS_ENTERPRISE stay null here as well.
                if (dr["SYNC_STATUS"] != null && dr["SYNC_STATUS"].ToString() != "")
                {
                    model.SYNC_STATUS = int.Parse(dr["SYNC_STATUS"].ToString());
                }
                // Instances are added in the order the query returns them. The statement has no
                // ORDER BY, so this code does not fix that order. An empty result gives an empty
                // list, not null.
                tkl.Add(model);
            }
            return tkl;
        }

        /// <summary>
        /// 同步成功
        /// </summary>
        public bool Synced()
        {
            // Sets the in-memory value to 1 before the database write, so it reads 1 even if the
            // update finds no row. SYNC_DATE is set from the server clock by GETDATE() and has no
            // property in this class.
            SYNC_STATUS = 1;
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update [ticket_log] set ");
            strSql.Append("SYNC_DATE = GETDATE() ,");
            strSql.Append("SYNC_STATUS = 1");
            strSql.Append(" where UID=@UID ");
            SqlParameter[] parameters = {
					new SqlParameter("@UID", SqlDbType.BigInt,8)};
            parameters[0].Value = UID;
            // Returns true when the row with this UID was updated, and false when none matched.
            int rows = DbHelperSQL.ExecuteSql(strSql.ToString(), parameters);
            if (rows > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 同步错误
        /// </summary>
        public bool SyncedError(int status = 2)
        {
            // Records status on both the instance and the row, 2 by default. Because status is an
            // int, its text is only digits. For example, status 0 produces "SYNC_STATUS = 0", the
            // first value listed in the SYNC_STATUS property documentation.
            SYNC_STATUS = status;
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update [ticket_log] set ");
            strSql.Append("SYNC_DATE = GETDATE() ,");
            strSql.Append("SYNC_STATUS = " + status.ToString());
            strSql.Append(" where UID=@UID ");
            SqlParameter[] parameters = {
					new SqlParameter("@UID", SqlDbType.BigInt,8)};
            parameters[0].Value = UID;
            // As in Synced, SYNC_DATE is stamped by the server. The result is true only when a row
            // with this UID existed to update.
            int rows = DbHelperSQL.ExecuteSql(strSql.ToString(), parameters);
            if (rows > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        #endregion  BasicMethod
    }
}
