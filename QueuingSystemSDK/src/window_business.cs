/*
 * Maps rows of the window_business link table, which pairs a business with a window and an
 * optional priority, to objects. The pair BIZ_UID and WIN_UID acts as the key for loading,
 * existence checks, updates and deletes, all sent to DbHelperSQL as typed parameters. Add inserts
 * all three columns, Update changes only PRIORITY, and GetList reads the rows matching a
 * caller-supplied WHERE text.
 */
using System;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using System.Collections.Generic;
namespace QueuingSystemSDK
{
	/// <summary>
	/// 数据访问类:window_business
	/// </summary>
	[Serializable]
	public class window_business
	{
		public window_business()
		{}
		#region Model
		private int _biz_uid;
		private int _win_uid;
		/// <summary>
		/// Nullable so a link without a priority stays null instead of reading as 0.
		/// </summary>
		private int? _priority;
		public int BIZ_UID
		{
			set{ _biz_uid=value;}
			get{return _biz_uid;}
		}
		public int WIN_UID
		{
			set{ _win_uid=value;}
			get{return _win_uid;}
		}
		public int? PRIORITY
		{
			set{ _priority=value;}
			get{return _priority;}
		}
		#endregion Model

		#region  BasicMethod

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public window_business(int BIZ_UID,int WIN_UID)
		{
		    // Loads the row for the given pair; when none exists, both ids stay 0 and PRIORITY
		    // stays null.
		    StringBuilder strSql = new StringBuilder();
            strSql.Append("select BIZ_UID,WIN_UID,PRIORITY ");
            strSql.Append(" FROM [window_business] ");
            strSql.Append(" where BIZ_UID=@BIZ_UID and WIN_UID=@WIN_UID ");
            SqlParameter[] parameters = {
					new SqlParameter("@BIZ_UID", SqlDbType.Int,4),
					new SqlParameter("@WIN_UID", SqlDbType.Int,4)			};
            parameters[0].Value = BIZ_UID;
            parameters[1].Value = WIN_UID;

            DataSet ds = DbHelperSQL.Query(strSql.ToString(), parameters);
            if (ds.Tables[0].Rows.Count > 0)
            {
                if (ds.Tables[0].Rows[0]["BIZ_UID"] != null && ds.Tables[0].Rows[0]["BIZ_UID"].ToString() != "")
                {
                    this.BIZ_UID = int.Parse(ds.Tables[0].Rows[0]["BIZ_UID"].ToString());
                }
                if (ds.Tables[0].Rows[0]["WIN_UID"] != null && ds.Tables[0].Rows[0]["WIN_UID"].ToString() != "")
                {
                    this.WIN_UID = int.Parse(ds.Tables[0].Rows[0]["WIN_UID"].ToString());
                }
                // The empty-string test catches DBNull, whose ToString is empty, so a NULL
                // PRIORITY is skipped rather than failing in int.Parse.
                if (ds.Tables[0].Rows[0]["PRIORITY"] != null && ds.Tables[0].Rows[0]["PRIORITY"].ToString() != "")
                {
                    PRIORITY = int.Parse(ds.Tables[0].Rows[0]["PRIORITY"].ToString());
                }
            }
		}
		/// <summary>
		/// 获得最大ID
		/// </summary>
		public int GetMaxId()
		{
			// The maximum is taken over BIZ_UID alone across all windows, not per window.
			return DbHelperSQL.GetMaxID("BIZ_UID", "window_business",null);
		}
		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int BIZ_UID,int WIN_UID)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select count(1) from [window_business]");
			strSql.Append(" where BIZ_UID=@BIZ_UID and WIN_UID=@WIN_UID ");
			SqlParameter[] parameters = {
					new SqlParameter("@BIZ_UID", SqlDbType.Int,4),
					new SqlParameter("@WIN_UID", SqlDbType.Int,4)			};
			parameters[0].Value = BIZ_UID;
			parameters[1].Value = WIN_UID;

            // The count query for the pair is passed to DbHelperSQL.Exists and its answer is
            // returned unchanged.
            return DbHelperSQL.Exists(strSql.ToString(),parameters);
		}

		/// <summary>
		/// 增加一条数据
		/// </summary>
		public void Add()
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("insert into [window_business] (");
			// Both ids come from the instance, so set them before calling Add; whether the pair
			// already exists is not checked here.
			strSql.Append("BIZ_UID,WIN_UID,PRIORITY)");
			strSql.Append(" values (");
			strSql.Append("@BIZ_UID,@WIN_UID,@PRIORITY)");
			SqlParameter[] parameters = {
					new SqlParameter("@BIZ_UID", SqlDbType.Int,4),
					new SqlParameter("@WIN_UID", SqlDbType.Int,4),
					new SqlParameter("@PRIORITY", SqlDbType.Int,4)};
			parameters[0].Value = BIZ_UID;
			parameters[1].Value = WIN_UID;
			parameters[2].Value = PRIORITY;

            DbHelperSQL.ExecuteSql(strSql.ToString(),parameters);
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public bool Update()
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("update [window_business] set ");
			// Only PRIORITY can change; moving a link to another business or window takes Delete
			// followed by Add.
			strSql.Append("PRIORITY=@PRIORITY");
			strSql.Append(" where BIZ_UID=@BIZ_UID and WIN_UID=@WIN_UID ");
			SqlParameter[] parameters = {
					new SqlParameter("@PRIORITY", SqlDbType.Int,4),
					new SqlParameter("@BIZ_UID", SqlDbType.Int,4),
					new SqlParameter("@WIN_UID", SqlDbType.Int,4)};
			parameters[0].Value = PRIORITY;
			parameters[1].Value = BIZ_UID;
			parameters[2].Value = WIN_UID;

			int rows=DbHelperSQL.ExecuteSql(strSql.ToString(),parameters);
			// True when at least one row matched the pair; a missing pair gives false.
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
		public bool Delete(int BIZ_UID,int WIN_UID)
		{
			
			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete from [window_business] ");
			strSql.Append(" where BIZ_UID=@BIZ_UID and WIN_UID=@WIN_UID ");
			SqlParameter[] parameters = {
					new SqlParameter("@BIZ_UID", SqlDbType.Int,4),
					new SqlParameter("@WIN_UID", SqlDbType.Int,4)			};
			// The arguments, which hide the properties of the same names, choose the row, not the
			// instance's own ids.
			parameters[0].Value = BIZ_UID;
			parameters[1].Value = WIN_UID;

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
        public void GetModel(int BIZ_UID, int WIN_UID)
        {
            // Same query as the key constructor, but for an existing instance; when no row
            // matches, its properties are left as they were.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select BIZ_UID,WIN_UID,PRIORITY ");
            strSql.Append(" FROM [window_business] ");
            strSql.Append(" where BIZ_UID=@BIZ_UID and WIN_UID=@WIN_UID ");
            SqlParameter[] parameters = {
					new SqlParameter("@BIZ_UID", SqlDbType.Int,4),
					new SqlParameter("@WIN_UID", SqlDbType.Int,4)			};
            parameters[0].Value = BIZ_UID;
            parameters[1].Value = WIN_UID;

            DataSet ds = DbHelperSQL.Query(strSql.ToString(), parameters);
            if (ds.Tables[0].Rows.Count > 0)
            {
                if (ds.Tables[0].Rows[0]["BIZ_UID"] != null && ds.Tables[0].Rows[0]["BIZ_UID"].ToString() != "")
                {
                    this.BIZ_UID = int.Parse(ds.Tables[0].Rows[0]["BIZ_UID"].ToString());
                }
                if (ds.Tables[0].Rows[0]["WIN_UID"] != null && ds.Tables[0].Rows[0]["WIN_UID"].ToString() != "")
                {
                    this.WIN_UID = int.Parse(ds.Tables[0].Rows[0]["WIN_UID"].ToString());
                }
                if (ds.Tables[0].Rows[0]["PRIORITY"] != null && ds.Tables[0].Rows[0]["PRIORITY"].ToString() != "")
                {
                    PRIORITY = int.Parse(ds.Tables[0].Rows[0]["PRIORITY"].ToString());
                }
            }
        }
        /// <summary>
        /// 获得数据列表
        /// </summary>
        public static List<window_business> GetList(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            strSql.Append(" FROM [window_business] ");
            // strWhere goes into the SQL verbatim and must be a valid condition; an empty or
            // whitespace string lists every row and a null one throws on Trim.
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            DataSet ds = DbHelperSQL.Query(strSql.ToString());
            List<window_business> list = new List<window_business>();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                window_business model = new window_business();
                // The id columns are converted without a NULL check, so a NULL there makes the
                // whole call throw; only PRIORITY is guarded and stays null.
                model.BIZ_UID = Convert.ToInt32(dr["BIZ_UID"]);
                model.WIN_UID = Convert.ToInt32(dr["WIN_UID"]);
                if (dr["PRIORITY"] != DBNull.Value)
                {
                    model.PRIORITY = Convert.ToInt32(dr["PRIORITY"]);
                }
                list.Add(model);
            }
            // Rows come back in whatever order the database returns, since the query has no ORDER
            // BY.
            return list;
        }

		#endregion  ExtensionMethod
	}
}
