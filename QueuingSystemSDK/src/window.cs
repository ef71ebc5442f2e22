/*
 * Maps rows of the window table to objects and reads the service addresses tied to a window.
 * Instances load themselves through the key constructor or GetModel and are written back with Add
 * and Update, while GetList, GetBusinessList and the mapping helpers are static queries through
 * DbHelperSQL. GetServiceAddress starts from addresses in the system settings and replaces them
 * with the distinct addresses from SRV_MAPPING when that table exists and holds enabled rows for
 * the window and type. GetMappingParamsAsLedClient builds one LedClient per mapping row with
 * non-blank parameters, and both mapping readers swallow database errors and fall back to their
 * defaults.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Collections.Generic;
namespace QueuingSystemSDK
{
	/// <summary>
	/// 数据访问类:window
	/// </summary>
	[Serializable]
	public class window
	{
		public window()
		{}
		#region Model
		private int _uid;
		private string _name;
		private string _led_address;
		private string _led_text;
		private string _sid;
        /// <summary>
        /// ENABLED and RANK_MODE are nullable so a NULL column or an unreadable value can stay
        /// unset instead of reading as 0.
        /// </summary>
        private int? _enabled;
        private int? _rank_mode;
        private string _rank_address;
        public int UID
		{
			set{ _uid=value;}
			get{return _uid;}
		}
		public string NAME
		{
			set{ _name=value;}
			get{return _name;}
		}
        public string SID
        {
            set { _sid = value; }
            get { return _sid; }
        }
        public string LED_ADDRESS
		{
			set{ _led_address=value;}
			get{return _led_address;}
		}
		public string LED_TEXT
		{
			set{ _led_text=value;}
			get{return _led_text;}
		}
		public int? ENABLED
		{
			set{ _enabled=value;}
			get{return _enabled;}
		}
        public int? RANK_MODE
        {
            set { _rank_mode = value; }
            get { return _rank_mode; }
        }
        public string RANK_ADDRESS
        {
            set { _rank_address = value; }
            get { return _rank_address; }
        }
        #endregion Model

        #region  BasicMethod

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public window(int UID)
		{
		    // Selects every column so that SID, RANK_MODE and RANK_ADDRESS are loaded too, unlike
		    // GetModel.
		    StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            strSql.Append(" FROM [window] ");
            strSql.Append(" where UID=@UID ");
            SqlParameter[] parameters = {
					new SqlParameter("@UID", SqlDbType.Int,4)			};
            parameters[0].Value = UID;

            DataSet ds = DbHelperSQL.Query(strSql.ToString(), parameters);
            // When no row matches, every property keeps its default: UID 0 and the rest null.
            if (ds.Tables[0].Rows.Count > 0)
            {
                if (ds.Tables[0].Rows[0]["UID"] != null && ds.Tables[0].Rows[0]["UID"].ToString() != "")
                {
                    this.UID = int.Parse(ds.Tables[0].Rows[0]["UID"].ToString());
                }
                // A database NULL comes back as DBNull, not null, so this test passes and NAME
                // becomes an empty string; the same holds for LED_ADDRESS, LED_TEXT and SID.
                if (ds.Tables[0].Rows[0]["NAME"] != null)
                {
                    NAME = ds.Tables[0].Rows[0]["NAME"].ToString();
                }
                if (ds.Tables[0].Rows[0]["LED_ADDRESS"] != null)
                {
                    LED_ADDRESS = ds.Tables[0].Rows[0]["LED_ADDRESS"].ToString();
                }
                if (ds.Tables[0].Rows[0]["LED_TEXT"] != null)
                {
                    LED_TEXT = ds.Tables[0].Rows[0]["LED_TEXT"].ToString();
                }
                // Here the empty-string test catches DBNull, whose ToString is empty, so a NULL
                // ENABLED leaves the property null rather than failing in int.Parse.
                if (ds.Tables[0].Rows[0]["ENABLED"] != null && ds.Tables[0].Rows[0]["ENABLED"].ToString() != "")
                {
                    ENABLED = int.Parse(ds.Tables[0].Rows[0]["ENABLED"].ToString());
                }
                if (ds.Tables[0].Rows[0]["SID"] != null)
                {
                    SID = ds.Tables[0].Rows[0]["SID"].ToString();
                }
                // A missing RANK_MODE column or a NULL in it makes the indexer or Convert.ToInt32
                // throw; the exception is swallowed and RANK_MODE stays null.
                try
                {
                    if (ds.Tables[0].Rows[0]["RANK_MODE"] != null)
                    {
                        RANK_MODE = Convert.ToInt32(ds.Tables[0].Rows[0]["RANK_MODE"]);
                    }
                }
                catch (Exception)
                {
                }
                // A missing RANK_ADDRESS column leaves the property null, while a NULL value
                // becomes an empty string through Convert.ToString.
                try
                {
                    if (ds.Tables[0].Rows[0]["RANK_ADDRESS"] != null)
                    {
                        RANK_ADDRESS = Convert.ToString(ds.Tables[0].Rows[0]["RANK_ADDRESS"]);
                    }
                }
                catch (Exception)
                {
                }
            }
		}
		/// <summary>
		/// 获得最大ID
		/// </summary>
		public int GetMaxId()
		{
			// Passes the key column and table name with null as the third argument and returns
			// DbHelperSQL's answer unchanged.
			return DbHelperSQL.GetMaxID("UID", "window",null);
		}
		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int UID)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select count(1) from [window]");
			strSql.Append(" where UID=@UID ");
			SqlParameter[] parameters = {
					new SqlParameter("@UID", SqlDbType.Int,4)			};
			parameters[0].Value = UID;

            // The count query is handed to DbHelperSQL.Exists, whose result is returned as is.
            return DbHelperSQL.Exists(strSql.ToString(),parameters);
		}

		/// <summary>
		/// 增加一条数据
		/// </summary>
		public void Add()
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("insert into [window] (");
			// Only these five columns are written, so SID, RANK_MODE and RANK_ADDRESS of this
			// instance are not stored, and UID is supplied by the caller rather than generated
			// here.
			strSql.Append("UID,NAME,LED_ADDRESS,LED_TEXT,ENABLED)");
			strSql.Append(" values (");
			strSql.Append("@UID,@NAME,@LED_ADDRESS,@LED_TEXT,@ENABLED)");
			// SqlParameter sends at most the declared size for strings, so a NAME beyond 20
			// characters or LED fields beyond 50 are cut off.
			SqlParameter[] parameters = {
					new SqlParameter("@UID", SqlDbType.Int,4),
					new SqlParameter("@NAME", SqlDbType.NVarChar,20),
					new SqlParameter("@LED_ADDRESS", SqlDbType.NVarChar,50),
					new SqlParameter("@LED_TEXT", SqlDbType.NVarChar,50),
					new SqlParameter("@ENABLED", SqlDbType.TinyInt,1)};
			parameters[0].Value = UID;
			parameters[1].Value = NAME;
			parameters[2].Value = LED_ADDRESS;
			parameters[3].Value = LED_TEXT;
			parameters[4].Value = ENABLED;

            DbHelperSQL.ExecuteSql(strSql.ToString(),parameters);
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public bool Update()
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("update [window] set ");
			strSql.Append("NAME=@NAME,");
			strSql.Append("LED_ADDRESS=@LED_ADDRESS,");
			strSql.Append("LED_TEXT=@LED_TEXT,");
			strSql.Append("ENABLED=@ENABLED");
			// The row is matched by this instance's UID, so an instance left at UID 0 by a failed
			// load updates nothing unless a row with UID 0 exists.
			strSql.Append(" where UID=@UID ");
			SqlParameter[] parameters = {
					new SqlParameter("@NAME", SqlDbType.NVarChar,20),
					new SqlParameter("@LED_ADDRESS", SqlDbType.NVarChar,50),
					new SqlParameter("@LED_TEXT", SqlDbType.NVarChar,50),
					new SqlParameter("@ENABLED", SqlDbType.TinyInt,1),
					new SqlParameter("@UID", SqlDbType.Int,4)};
			parameters[0].Value = NAME;
			parameters[1].Value = LED_ADDRESS;
			parameters[2].Value = LED_TEXT;
			parameters[3].Value = ENABLED;
			parameters[4].Value = UID;

			int rows=DbHelperSQL.ExecuteSql(strSql.ToString(),parameters);
			// Reports whether at least one row changed; a missing UID gives false rather than an
			// exception.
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
		/// 删除一条数据
		/// </summary>
		public bool Delete(int UID)
		{
			
			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete from [window] ");
			strSql.Append(" where UID=@UID ");
			SqlParameter[] parameters = {
					new SqlParameter("@UID", SqlDbType.Int,4)			};
			// Uses the UID argument, which hides the property of the same name, so the instance's
			// own UID plays no part.
			parameters[0].Value = UID;

			int rows=DbHelperSQL.ExecuteSql(strSql.ToString(),parameters);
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
		#region  ExtensionMethod
        /// <summary>
        /// 得到一个实体
        /// </summary>
        public void GetModel(int UID)
        {
            StringBuilder strSql = new StringBuilder();
            // Reads only five columns, so SID, RANK_MODE and RANK_ADDRESS keep whatever values the
            // instance already had.
            strSql.Append("select UID,NAME,LED_ADDRESS,LED_TEXT,ENABLED ");
            strSql.Append(" FROM [window] ");
            strSql.Append(" where UID=@UID ");
            SqlParameter[] parameters = {
					new SqlParameter("@UID", SqlDbType.Int,4)			};
            parameters[0].Value = UID;

            DataSet ds = DbHelperSQL.Query(strSql.ToString(), parameters);
            // When no row matches, the instance is left unchanged.
            if (ds.Tables[0].Rows.Count > 0)
            {
                if (ds.Tables[0].Rows[0]["UID"] != null && ds.Tables[0].Rows[0]["UID"].ToString() != "")
                {
                    this.UID = int.Parse(ds.Tables[0].Rows[0]["UID"].ToString());
                }
                if (ds.Tables[0].Rows[0]["NAME"] != null)
                {
                    NAME = ds.Tables[0].Rows[0]["NAME"].ToString();
                }
                if (ds.Tables[0].Rows[0]["LED_ADDRESS"] != null)
                {
                    LED_ADDRESS = ds.Tables[0].Rows[0]["LED_ADDRESS"].ToString();
                }
                if (ds.Tables[0].Rows[0]["LED_TEXT"] != null)
                {
                    LED_TEXT = ds.Tables[0].Rows[0]["LED_TEXT"].ToString();
                }
                if (ds.Tables[0].Rows[0]["ENABLED"] != null && ds.Tables[0].Rows[0]["ENABLED"].ToString() != "")
                {
                    ENABLED = int.Parse(ds.Tables[0].Rows[0]["ENABLED"].ToString());
                }
            }
        }
        /// <summary>
        /// 获得数据列表
        /// </summary>
        public static List<window> GetList(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            strSql.Append(" FROM [window] ");
            // strWhere is inserted verbatim after WHERE, so it must be a valid SQL condition; an
            // empty or whitespace string returns every row, and a null one throws on Trim.
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            DataSet ds = DbHelperSQL.Query(strSql.ToString());
            List<window> list = new List<window>();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                window model = new window();
                // UID is not guarded, so a NULL UID makes Convert.ToInt32 throw and the whole call
                // fails; the string columns turn NULL into an empty string.
                model.UID = Convert.ToInt32(dr["UID"]);
                model.NAME = Convert.ToString(dr["NAME"]);
                model.LED_ADDRESS = Convert.ToString(dr["LED_ADDRESS"]);
                model.LED_TEXT = Convert.ToString(dr["LED_TEXT"]);
                if (dr["ENABLED"] != DBNull.Value)
                {
                    model.ENABLED = Convert.ToInt32(dr["ENABLED"]);
                }
                model.SID = Convert.ToString(dr["SID"]);
                // The rank fields are read inside try blocks so a table without these columns
                // still lists; RANK_MODE stays null on a missing column or a NULL value.
                try
                {
                    model.RANK_MODE = Convert.ToInt32(dr["RANK_MODE"]);
                }
                catch (Exception)
                {
                }
                try
                {
                    model.RANK_ADDRESS = Convert.ToString(dr["RANK_ADDRESS"]);
                }
                catch (Exception)
                {
                }
                list.Add(model);
            }
            return list;
        }

        /// <summary>
        /// 获得窗口业务项目列表
        /// </summary>
        public static List<business> GetBusinessList(int win_uid)
        {
            StringBuilder strSql = new StringBuilder();
            // Only businesses with a link row for this window pass the WHERE on WB.WIN_UID,
            // ordered by that link's PRIORITY ascending; the window id is an int, so concatenating
            // it adds only a number to the SQL.
            strSql.Append(" select B.* from");
            strSql.Append(" [business] B");
            strSql.Append(" left join[window_business]  WB ON WB.BIZ_UID = B.UID");
            strSql.Append(" where WB.WIN_UID = " + win_uid.ToString());
            strSql.Append(" ORDER BY WB.PRIORITY ASC");
            return business.Query(strSql.ToString());
        }

        /// <summary>
        /// 获取窗口相关的LED服务映射地址连接参数
        /// </summary>
        /// <param name="WinUID">窗口UID</param>
        /// <param name="type">服务类型</param>
        /// <returns>返回该窗口对应的服务地址列表</returns>
        public static List<LedClient> GetMappingParamsAsLedClient(int WinUID, ServiceType type)
        {
            List<LedClient> list = new List<LedClient>();

            try
            {
                // Probes for a user table named SRV_MAPPING so that databases without it skip the
                // mapping query instead of failing.
                if (DbHelperSQL.Exists("select OBJECT_ID(N'SRV_MAPPING',N'U')"))
                {
                    List<ServiceMapping> list_Mapping = GetServiceMapping(WinUID, (int)type);
                    if (list_Mapping != null && list_Mapping.Count > 0)
                    {
                        foreach (var item in list_Mapping)
                        {
                            // Each row is handled in its own try block, so a LedClient constructor
                            // that throws drops only that row; rows with blank PARAMS are skipped
                            // before any construction.
                            try
                            {
                                //构造client
                                if (string.IsNullOrWhiteSpace(item.Params))
                                {
                                    continue;
                                }
                                LedClient client = new LedClient(item.Params, "");

                                //添加到list
                                list.Add(client);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch
            {


            }

            // Never null: any failure in the probe or the query yields the clients collected so
            // far, possibly none.
            return list;
        }
        /// <summary>
        /// 获取窗口相关的服务地址
        /// </summary>
        /// <param name="WinUID">窗口ID</param>
        /// <param name="type">服务类型</param>
        /// <returns>获取指定窗口和服务相关的映射服务地址，若无映射则返回系统是设置中配置的服务地址</returns>
        public static string GetServiceAddress(int WinUID, ServiceType type)
        {
            // Starts empty, so a type not named in the switches returns an empty string unless a
            // mapping exists for it.
            string serviceAddress = string.Empty;
            //返回系统配置中对应类型的地址
            switch (type)
            {
                case ServiceType.Audio:
                    //默认播放器地址从配置读取
                    serviceAddress = SystemControl.Get("URL_VIDEO_SERVICE");
                    break;
                case ServiceType.LedWin:
                case ServiceType.LedZH:
                case ServiceType.LedSync:
                    //默认LED地址从配置读取
                    serviceAddress = SystemControl.Get("URL_LED_SERVICE");
                    break;
                case ServiceType.MQ:
                    //默认消息地址从配置读取
                    serviceAddress = SystemControl.Get("URL_MQ_SERVICE");
                    break;
            }

            // Second pass for the three LED types: each looks up its own setting key and passes
            // the general URL_LED_SERVICE value as the second argument, for example LedZH asks for
            // URL_LED_SERVICE_Z with the general LED value beside it.
            switch (type)
            {
                case ServiceType.LedZH:
                    //默认LED地址从配置读取
                    serviceAddress = SystemControl.Get("URL_LED_SERVICE_Z", serviceAddress);
                    break;
                case ServiceType.LedWin:
                    //默认LED地址从配置读取
                    serviceAddress = SystemControl.Get("URL_LED_SERVICE_W", serviceAddress);
                    break;
                case ServiceType.LedSync:
                    //默认LED地址从配置读取
                    serviceAddress = SystemControl.Get("URL_LED_SERVICE_S", serviceAddress);
                    break;
            }

            //如果设置有基于窗口的LED映射则使用数据库中的服务路径
            try
            {
                if (DbHelperSQL.Exists("select OBJECT_ID(N'SRV_MAPPING',N'U')"))
                {
                    List<ServiceMapping> list_Mapping = GetServiceMapping(WinUID, (int)type);
                    if (list_Mapping != null && list_Mapping.Count > 0)
                    {
                        //通过','将多个地址分开
                        serviceAddress = string.Join(",", list_Mapping.Select(o => o.Address).Distinct().ToArray());
                    }
                }
            }
            catch
            {
            }

            // Any failure in the mapping lookup leaves the value taken from the system settings.
            return serviceAddress;
        }
        /// <summary>
        /// 获取对应类型的服务地址
        /// </summary>
        /// <param name="windowUID">窗口ID</param>
        /// <param name="type">服务类型</param>
        /// <returns>返回该类型映射到该窗口地址列表</returns>
        private static List<ServiceMapping> GetServiceMapping(int windowUID, int type)
        {
            // Returned even when the query fails, so callers get an empty or partial list, never
            // null.
            List<ServiceMapping> list = new List<ServiceMapping>();
            try
            {
                StringBuilder sql = new StringBuilder();
                // DISTINCT removes duplicate mapping rows, and the WHERE test on A.DISABLED drops
                // mappings without a matching enabled address row.
                sql.Append(" select DISTINCT M.WIN_UID,A.[ADDRESS],M.SRV_TYPE,M.[PARAMS] from [SRV_MAPPING] M ");
                sql.Append(" Left join[SRV_ADDRESS] A ON M.SRV_ID = A.SRV_ID ");
                sql.Append(" where M.DISABLED = 0 AND A.DISABLED = 0 ");
                // Both ids are ints, so concatenation adds only numbers to the SQL.
                sql.Append(" AND M.WIN_UID = " + windowUID);
                sql.Append(" AND M.SRV_TYPE = " + type);

                var ds = DbHelperSQL.Query(sql.ToString());
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // A row that fails to convert, for example one with a NULL WIN_UID, is skipped
                    // and the remaining rows are still read.
                    try
                    {
                        ServiceMapping mapping = new ServiceMapping();
                        mapping.Address = Convert.ToString(dr["ADDRESS"]);
                        mapping.WindowUID = Convert.ToInt32(dr["WIN_UID"]);
                        // The cast does not check that the stored number is a defined ServiceType
                        // value.
                        mapping.ServiceType = (ServiceType)Convert.ToInt32(dr["SRV_TYPE"]);
                        mapping.Params = System.Convert.ToString(dr["PARAMS"]);
                        list.Add(mapping);
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            return list;
        }


        #endregion  ExtensionMethod
    }
}
