/*
 * Maps rows of the ticket_book table to and from one mutable object, using SQL run through
 * DbHelperSQL and mostly bound with SqlParameter values. Two constructors and GetModel select a
 * row, either by verification code limited to the current day or by UID, and copy its first row
 * column by column into the properties. Add and Update go the other way, reading those properties
 * back into parameters. Add returns the new identity but does not store it, so a caller must
 * assign it to UID before Update can reach that row. The Exists checks, Delete, DeleteByUUID and
 * GetList act on the table through their arguments and neither read nor change the object's state.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;

namespace QueuingSystemSDK
{
	/// <summary>
	/// Business entity: contains the data properties for `ticket_book`
	/// </summary>
	[Serializable]
	public class ticket_book
	{
		#region Private Properties

		/// <summary>
		/// Only UID is a non-nullable int, so an object that was never loaded, or whose lookup
		/// found no row, reports UID 0 while every other field stays null.
		/// </summary>
		private int _uid;
		private string _uuid;
		/// <summary>
		/// DATE is bound as SqlDbType.Date in Add and Update, unlike TIME_START, TIME_END and
		/// EXPIRE_TIME, which are bound as DateTime; the verify-code constructor matches DATE by
		/// calendar day.
		/// </summary>
		private DateTime? _date;
		private int? _biz_uid;
		private DateTime ? _time_start;
		private DateTime? _time_end;
		private int? _type;
		private string _name;
		private string _id_code;
		private string _phone;
		private string _tax_code;
		private string _verify_code;
		private DateTime? _expire_time;
		private string _nj;
		private int? _tkt_uid;
		private int? _status;

		#endregion

		#region Constructors

		/// <summary>
		/// empty constructor
		/// </summary>
		public ticket_book()
		{ }

		/// <summary>
		/// Properties
		/// </summary>
		public int UID
		{
			get { return this._uid; }
			set { this._uid = value; }
		}
 
		public string UUID
		{
			get { return this._uuid; }
			set { this._uuid = value; }
		}
 
		public DateTime ? DATE
		{
			get { return this._date; }
			set { this._date = value; }
		}
 
		public int ? BIZ_UID
		{
			get { return this._biz_uid; }
			set { this._biz_uid = value; }
		}
 
		public DateTime ? TIME_START
		{
			get { return this._time_start; }
			set { this._time_start = value; }
		}
 
		public DateTime ? TIME_END
		{
			get { return this._time_end; }
			set { this._time_end = value; }
		}
 
		public int ? TYPE
		{
			get { return this._type; }
			set { this._type = value; }
		}
 
		public string NAME
		{
			get { return this._name; }
			set { this._name = value; }
		}
 
		public string ID_CODE
		{
			get { return this._id_code; }
			set { this._id_code = value; }
		}
 
		public string PHONE
		{
			get { return this._phone; }
			set { this._phone = value; }
		}
 
		public string TAX_CODE
		{
			get { return this._tax_code; }
			set { this._tax_code = value; }
		}
 
		public string VERIFY_CODE
		{
			get { return this._verify_code; }
			set { this._verify_code = value; }
		}
 
		public DateTime ? EXPIRE_TIME
		{
			get { return this._expire_time; }
			set { this._expire_time = value; }
		}
 
		public string NJ
		{
			get { return this._nj; }
			set { this._nj = value; }
		}
 
		public int ? TKT_UID
		{
			get { return this._tkt_uid; }
			set { this._tkt_uid = value; }
		}
 
		public int ? STATUS
		{
			get { return this._status; }
			set { this._status = value; }
		}
 

		#endregion
		
		//根据验证码，初始化数据
        public ticket_book(string verifycode)
        {
             
            // Loads the booking whose VERIFY_CODE equals verifycode and whose DATE falls on the
            // database server's current day. datediff counts day boundaries crossed, so a DATE of
            // yesterday 23:59 gives 1 and is skipped even one minute later, while today 00:01
            // gives 0 and matches.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select UID,UUID,DATE,BIZ_UID,TIME_START,TIME_END,TYPE,NAME,ID_CODE,PHONE,TAX_CODE,VERIFY_CODE,EXPIRE_TIME,NJ,TKT_UID,STATUS ");
            strSql.Append(" FROM [ticket_book] ");
            strSql.Append(" where VERIFY_CODE=@VERIFY_CODE  AND datediff(day,[DATE], getdate()) = 0");
            SqlParameter[] parameters = {
					new SqlParameter("@VERIFY_CODE", SqlDbType.NVarChar,20)			};
            // verifycode is bound as a parameter rather than concatenated, so its text never
            // becomes part of the SQL statement itself.
            parameters[0].Value = verifycode;


            DataSet ds = DbHelperSQL.Query(strSql.ToString(), parameters);
            // When no row matches, nothing is assigned and the object keeps the defaults of a
            // fresh instance (UID 0, all else null); callers can only tell a miss by checking
            // those values. Only the first row is read, and since the query has no ORDER BY, the
            // server decides which row that is when several match.
            if (ds.Tables[0].Rows.Count > 0)
            {
                // For a SQL NULL the DataRow indexer returns DBNull.Value, not null, and
                // DBNull.ToString() gives an empty string, so it is the empty-string test that
                // skips NULL columns; the null test alone never does.
                if (ds.Tables[0].Rows[0]["UID"] != null && ds.Tables[0].Rows[0]["UID"].ToString() != "")
                {
                    this.UID = int.Parse(ds.Tables[0].Rows[0]["UID"].ToString());
                }
                // String columns are guarded only by the null test, so a NULL UUID becomes an
                // empty string rather than staying null; the same holds below for NAME, ID_CODE,
                // PHONE, TAX_CODE, VERIFY_CODE and NJ.
                if (ds.Tables[0].Rows[0]["UUID"] != null)
                {
                    this.UUID = ds.Tables[0].Rows[0]["UUID"].ToString();
                }
                if (ds.Tables[0].Rows[0]["DATE"] != null && ds.Tables[0].Rows[0]["DATE"].ToString() != "")
                {
                    // The value makes a round trip through ToString and DateTime.Parse, both using
                    // the current culture, so this relies on the two agreeing on the date format.
                    this.DATE = DateTime.Parse(ds.Tables[0].Rows[0]["DATE"].ToString());
                }
                if (ds.Tables[0].Rows[0]["BIZ_UID"] != null && ds.Tables[0].Rows[0]["BIZ_UID"].ToString() != "")
                {
                    this.BIZ_UID = int.Parse(ds.Tables[0].Rows[0]["BIZ_UID"].ToString());
                }
                if (ds.Tables[0].Rows[0]["TIME_START"] != null && ds.Tables[0].Rows[0]["TIME_START"].ToString() != "")
                {
                    this.TIME_START = DateTime.Parse(ds.Tables[0].Rows[0]["TIME_START"].ToString());
                }
                if (ds.Tables[0].Rows[0]["TIME_END"] != null && ds.Tables[0].Rows[0]["TIME_END"].ToString() != "")
                {
                    this.TIME_END = DateTime.Parse(ds.Tables[0].Rows[0]["TIME_END"].ToString());
                }
                if (ds.Tables[0].Rows[0]["TYPE"] != null && ds.Tables[0].Rows[0]["TYPE"].ToString() != "")
                {
                    this.TYPE = int.Parse(ds.Tables[0].Rows[0]["TYPE"].ToString());
                }
                if (ds.Tables[0].Rows[0]["NAME"] != null)
                {
                    this.NAME = ds.Tables[0].Rows[0]["NAME"].ToString();
                }
                if (ds.Tables[0].Rows[0]["ID_CODE"] != null)
                {
                    this.ID_CODE = ds.Tables[0].Rows[0]["ID_CODE"].ToString();
                }
                if (ds.Tables[0].Rows[0]["PHONE"] != null)
                {
                    this.PHONE = ds.Tables[0].Rows[0]["PHONE"].ToString();
                }
                if (ds.Tables[0].Rows[0]["TAX_CODE"] != null)
                {
                    this.TAX_CODE = ds.Tables[0].Rows[0]["TAX_CODE"].ToString();
                }
                if (ds.Tables[0].Rows[0]["VERIFY_CODE"] != null)
                {
                    this.VERIFY_CODE = ds.Tables[0].Rows[0]["VERIFY_CODE"].ToString();
                }
                if (ds.Tables[0].Rows[0]["EXPIRE_TIME"] != null && ds.Tables[0].Rows[0]["EXPIRE_TIME"].ToString() != "")
                {
                    this.EXPIRE_TIME = DateTime.Parse(ds.Tables[0].Rows[0]["EXPIRE_TIME"].ToString());
                }
                if (ds.Tables[0].Rows[0]["NJ"] != null)
                {
                    this.NJ = ds.Tables[0].Rows[0]["NJ"].ToString();
                }
                if (ds.Tables[0].Rows[0]["TKT_UID"] != null && ds.Tables[0].Rows[0]["TKT_UID"].ToString() != "")
                {
                    this.TKT_UID = int.Parse(ds.Tables[0].Rows[0]["TKT_UID"].ToString());
                }
                if (ds.Tables[0].Rows[0]["STATUS"] != null && ds.Tables[0].Rows[0]["STATUS"].ToString() != "")
                {
                    this.STATUS = int.Parse(ds.Tables[0].Rows[0]["STATUS"].ToString());
                }
            }
        }

        /// <summary>
        /// Uses the same column mapping as the verify-code constructor, but selects by UID with no
        /// date filter, so a booking from any day can be loaded.
        /// </summary>
        public ticket_book(int UID)
        {

            StringBuilder strSql = new StringBuilder();
            strSql.Append("select UID,UUID,DATE,BIZ_UID,TIME_START,TIME_END,TYPE,NAME,ID_CODE,PHONE,TAX_CODE,VERIFY_CODE,EXPIRE_TIME,NJ,TKT_UID,STATUS ");
            strSql.Append(" FROM [ticket_book] ");
            strSql.Append(" where UID=@UID ");
            SqlParameter[] parameters = {
					new SqlParameter("@UID", SqlDbType.Int,4)			};
            // The constructor's UID parameter hides the UID property here, so this binds the
            // argument; the property itself is set only later, from the returned row.
            parameters[0].Value = UID;


            // The row copying below repeats the verify-code constructor field for field, and
            // GetModel repeats it again; a change to the column mapping has to be made in all
            // three places.
            DataSet ds = DbHelperSQL.Query(strSql.ToString(), parameters);
            if (ds.Tables[0].Rows.Count > 0)
            {
                if (ds.Tables[0].Rows[0]["UID"] != null && ds.Tables[0].Rows[0]["UID"].ToString() != "")
                {
                    this.UID = int.Parse(ds.Tables[0].Rows[0]["UID"].ToString());
                }
                if (ds.Tables[0].Rows[0]["UUID"] != null)
                {
                    this.UUID = ds.Tables[0].Rows[0]["UUID"].ToString();
                }
                if (ds.Tables[0].Rows[0]["DATE"] != null && ds.Tables[0].Rows[0]["DATE"].ToString() != "")
                {
                    this.DATE = DateTime.Parse(ds.Tables[0].Rows[0]["DATE"].ToString());
                }
                if (ds.Tables[0].Rows[0]["BIZ_UID"] != null && ds.Tables[0].Rows[0]["BIZ_UID"].ToString() != "")
                {
                    this.BIZ_UID = int.Parse(ds.Tables[0].Rows[0]["BIZ_UID"].ToString());
                }
                if (ds.Tables[0].Rows[0]["TIME_START"] != null && ds.Tables[0].Rows[0]["TIME_START"].ToString() != "")
                {
                    this.TIME_START = DateTime.Parse(ds.Tables[0].Rows[0]["TIME_START"].ToString());
                }
                if (ds.Tables[0].Rows[0]["TIME_END"] != null && ds.Tables[0].Rows[0]["TIME_END"].ToString() != "")
                {
                    this.TIME_END = DateTime.Parse(ds.Tables[0].Rows[0]["TIME_END"].ToString());
                }
                if (ds.Tables[0].Rows[0]["TYPE"] != null && ds.Tables[0].Rows[0]["TYPE"].ToString() != "")
                {
                    this.TYPE = int.Parse(ds.Tables[0].Rows[0]["TYPE"].ToString());
                }
                if (ds.Tables[0].Rows[0]["NAME"] != null)
                {
                    this.NAME = ds.Tables[0].Rows[0]["NAME"].ToString();
                }
                if (ds.Tables[0].Rows[0]["ID_CODE"] != null)
                {
                    this.ID_CODE = ds.Tables[0].Rows[0]["ID_CODE"].ToString();
                }
                if (ds.Tables[0].Rows[0]["PHONE"] != null)
                {
                    this.PHONE = ds.Tables[0].Rows[0]["PHONE"].ToString();
                }
                if (ds.Tables[0].Rows[0]["TAX_CODE"] != null)
                {
                    this.TAX_CODE = ds.Tables[0].Rows[0]["TAX_CODE"].ToString();
                }
                if (ds.Tables[0].Rows[0]["VERIFY_CODE"] != null)
                {
                    this.VERIFY_CODE = ds.Tables[0].Rows[0]["VERIFY_CODE"].ToString();
                }
                if (ds.Tables[0].Rows[0]["EXPIRE_TIME"] != null && ds.Tables[0].Rows[0]["EXPIRE_TIME"].ToString() != "")
                {
                    this.EXPIRE_TIME = DateTime.Parse(ds.Tables[0].Rows[0]["EXPIRE_TIME"].ToString());
                }
                if (ds.Tables[0].Rows[0]["NJ"] != null)
                {
                    this.NJ = ds.Tables[0].Rows[0]["NJ"].ToString();
                }
                if (ds.Tables[0].Rows[0]["TKT_UID"] != null && ds.Tables[0].Rows[0]["TKT_UID"].ToString() != "")
                {
                    this.TKT_UID = int.Parse(ds.Tables[0].Rows[0]["TKT_UID"].ToString());
                }
                if (ds.Tables[0].Rows[0]["STATUS"] != null && ds.Tables[0].Rows[0]["STATUS"].ToString() != "")
                {
                    this.STATUS = int.Parse(ds.Tables[0].Rows[0]["STATUS"].ToString());
                }
            }
        }

 


     

        #region  ExtensionMethod
        //得到最大ID
        public int GetMaxId()
        {
            // The result comes entirely from DbHelperSQL.GetMaxID, given the column UID, the table
            // ticket_book and a null third argument; nothing in this object's state is used.
            return DbHelperSQL.GetMaxID("UID", "ticket_book", null);
        }
        //是否存在该记录
        public bool Exists(int UID)
        {

            // Counts rows with the given UID and lets DbHelperSQL.Exists turn that count into a
            // bool; the argument is checked, not this object's UID property.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from [ticket_book]");
            strSql.Append(" where UID=@UID ");
            SqlParameter[] parameters = {
					new SqlParameter("@UID", SqlDbType.Int,4)			};
            parameters[0].Value = UID;

            return DbHelperSQL.Exists(strSql.ToString(), parameters);
        }
         
        /// <summary>
        /// 是否存在该UUID
        /// </summary>
        /// <param name="UUID"></param>
        /// <returns></returns>
        public bool ExistsByUUID(string UUID)
        {

            // Same count check keyed on UUID, bound as NVarChar of size 20, the same size Add and
            // Update use when writing UUID.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from [ticket_book]");
            strSql.Append(" where UUID=@UUID ");
            SqlParameter[] parameters = {
					new SqlParameter("@UUID", SqlDbType.NVarChar,20)			};
            parameters[0].Value = UUID;

            return DbHelperSQL.Exists(strSql.ToString(), parameters);
        }
        /// <summary>
        /// 是否存在该TKT_UID的预约
        /// </summary>
        /// <param name="TKT_UID"></param>
        /// <returns></returns>
        public bool ExistsByTKTUID(int TKT_UID)
        {

            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from [ticket_book]");
            // The SQL placeholder is @TKT_ID while the C# argument is TKT_UID; the SqlParameter
            // name must match the placeholder text, so renaming one means renaming the other.
            strSql.Append(" where TKT_UID=@TKT_ID ");
            SqlParameter[] parameters = {
					new SqlParameter("@TKT_ID", SqlDbType.Int)			};
            parameters[0].Value = TKT_UID;

            return DbHelperSQL.Exists(strSql.ToString(), parameters);
        }

        #endregion  ExtensionMethod


		#region  MethodEx

		/// <summary>
		/// 增加一条数据,并返回ID
		/// </summary>
		public int Add()
		{
			// Inserts every property except UID, which the insert leaves for the table to supply,
			// and appends select @@IDENTITY so that the same batch returns the new key.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("insert into [ticket_book] (");
			strSql.Append("UUID,DATE,BIZ_UID,TIME_START,TIME_END,TYPE,NAME,ID_CODE,PHONE,TAX_CODE,VERIFY_CODE,EXPIRE_TIME,NJ,TKT_UID,STATUS)");
			strSql.Append(" values (");
			strSql.Append("@UUID,@DATE,@BIZ_UID,@TIME_START,@TIME_END,@TYPE,@NAME,@ID_CODE,@PHONE,@TAX_CODE,@VERIFY_CODE,@EXPIRE_TIME,@NJ,@TKT_UID,@STATUS)");
			strSql.Append(";select @@IDENTITY");
			// Values are assigned to this array by index below, so this order must line up with
			// those assignments; adding a column means updating the column list, the VALUES list,
			// this array and the index assignments together.
			SqlParameter[] parameters = {
					new SqlParameter("@UUID", SqlDbType.NVarChar,20),
					new SqlParameter("@DATE", SqlDbType.Date,3),
					new SqlParameter("@BIZ_UID", SqlDbType.Int,4),
					new SqlParameter("@TIME_START", SqlDbType.DateTime),
					new SqlParameter("@TIME_END", SqlDbType.DateTime),
					new SqlParameter("@TYPE", SqlDbType.Int,4),
					new SqlParameter("@NAME", SqlDbType.NVarChar,50),
					new SqlParameter("@ID_CODE", SqlDbType.NVarChar,30),
					new SqlParameter("@PHONE", SqlDbType.NVarChar,20),
					new SqlParameter("@TAX_CODE", SqlDbType.NVarChar,30),
					new SqlParameter("@VERIFY_CODE", SqlDbType.NVarChar,10),
					new SqlParameter("@EXPIRE_TIME", SqlDbType.DateTime),
					new SqlParameter("@NJ", SqlDbType.NVarChar,10),
					new SqlParameter("@TKT_UID", SqlDbType.Int,4),
					new SqlParameter("@STATUS", SqlDbType.Int,4)};
			parameters[0].Value = UUID;
			parameters[1].Value = DATE;
			parameters[2].Value = BIZ_UID;
			parameters[3].Value = TIME_START;
			parameters[4].Value = TIME_END;
			parameters[5].Value = TYPE;
			parameters[6].Value = NAME;
			parameters[7].Value = ID_CODE;
			parameters[8].Value = PHONE;
			parameters[9].Value = TAX_CODE;
			parameters[10].Value = VERIFY_CODE;
			parameters[11].Value = EXPIRE_TIME;
			parameters[12].Value = NJ;
			parameters[13].Value = TKT_UID;
			parameters[14].Value = STATUS;

			// @@IDENTITY comes back as a numeric value that Convert.ToInt32 narrows to int, and a
			// null result maps to 0, so 0 means no key came back. The key is not written into UID,
			// so a caller who wants to Update the new row must assign it first.
			object obj = DbHelperSQL.GetSingle(strSql.ToString(),parameters);
			if (obj == null)
			{
				return 0;
			}
			else
			{
				return Convert.ToInt32(obj);
			}
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public bool Update()
		{
			// Writes all fifteen non-key columns of the row whose UID equals this object's UID
			// from the current properties, so a property left unset is sent as well rather than
			// skipped.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("update [ticket_book] set ");
			strSql.Append("UUID=@UUID,");
			strSql.Append("DATE=@DATE,");
			strSql.Append("BIZ_UID=@BIZ_UID,");
			strSql.Append("TIME_START=@TIME_START,");
			strSql.Append("TIME_END=@TIME_END,");
			strSql.Append("TYPE=@TYPE,");
			strSql.Append("NAME=@NAME,");
			strSql.Append("ID_CODE=@ID_CODE,");
			strSql.Append("PHONE=@PHONE,");
			strSql.Append("TAX_CODE=@TAX_CODE,");
			strSql.Append("VERIFY_CODE=@VERIFY_CODE,");
			strSql.Append("EXPIRE_TIME=@EXPIRE_TIME,");
			strSql.Append("NJ=@NJ,");
			strSql.Append("TKT_UID=@TKT_UID,");
			strSql.Append("STATUS=@STATUS");
			strSql.Append(" where UID=@UID ");
			SqlParameter[] parameters = {
					new SqlParameter("@UUID", SqlDbType.NVarChar,20),
					new SqlParameter("@DATE", SqlDbType.Date,3),
					new SqlParameter("@BIZ_UID", SqlDbType.Int,4),
					new SqlParameter("@TIME_START", SqlDbType.DateTime),
					new SqlParameter("@TIME_END", SqlDbType.DateTime),
					new SqlParameter("@TYPE", SqlDbType.Int,4),
					new SqlParameter("@NAME", SqlDbType.NVarChar,50),
					new SqlParameter("@ID_CODE", SqlDbType.NVarChar,30),
					new SqlParameter("@PHONE", SqlDbType.NVarChar,20),
					new SqlParameter("@TAX_CODE", SqlDbType.NVarChar,30),
					new SqlParameter("@VERIFY_CODE", SqlDbType.NVarChar,10),
					new SqlParameter("@EXPIRE_TIME", SqlDbType.DateTime),
					new SqlParameter("@NJ", SqlDbType.NVarChar,10),
					new SqlParameter("@TKT_UID", SqlDbType.Int,4),
					new SqlParameter("@STATUS", SqlDbType.Int,4),
					new SqlParameter("@UID", SqlDbType.Int,4)};
			parameters[0].Value = UUID;
			parameters[1].Value = DATE;
			parameters[2].Value = BIZ_UID;
			parameters[3].Value = TIME_START;
			parameters[4].Value = TIME_END;
			parameters[5].Value = TYPE;
			parameters[6].Value = NAME;
			parameters[7].Value = ID_CODE;
			parameters[8].Value = PHONE;
			parameters[9].Value = TAX_CODE;
			parameters[10].Value = VERIFY_CODE;
			parameters[11].Value = EXPIRE_TIME;
			parameters[12].Value = NJ;
			parameters[13].Value = TKT_UID;
			parameters[14].Value = STATUS;
			// UID comes last in the array because it feeds only the WHERE clause; for an object
			// never loaded, UID is 0 and the statement matches only a row whose UID is 0.
			parameters[15].Value = UID;

			// Any affected-row count above zero gives true; zero, meaning no row had that UID,
			// gives false.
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
		/// <summary>
		/// 删除一条数据
		/// </summary>
		public bool Delete(int UID)
		{
			
			// Deletes by the UID argument rather than this object's UID property, and the
			// in-memory properties are left as they were, so the object can still hold a deleted
			// row's data.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete from [ticket_book] ");
			strSql.Append(" where UID=@UID ");
			SqlParameter[] parameters = {
					new SqlParameter("@UID", SqlDbType.Int,4)			};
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
		/// <summary>
		/// 根据UUID删除一条记录
		/// </summary>
		/// <param name="UUID"></param>
		/// <returns></returns>
		public bool DeleteByUUID(string UUID)
		{
            
            // Every row whose UUID equals the argument is removed, so if UUID values repeat, one
            // call deletes all of them and still just returns true.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from [ticket_book] ");
            strSql.Append(" where UUID=@UUID ");
            SqlParameter[] parameters = {
					new SqlParameter("@UUID", SqlDbType.NVarChar,20)			};
            parameters[0].Value = UUID;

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
		public void GetModel(int UID)
		{
			
			// Loads into this existing instance with the same mapping as the UID constructor. When
			// an object is reused, a nullable field whose column is NULL keeps its old value,
			// while string columns are overwritten with an empty string; when no row matches,
			// nothing changes at all.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select UID,UUID,DATE,BIZ_UID,TIME_START,TIME_END,TYPE,NAME,ID_CODE,PHONE,TAX_CODE,VERIFY_CODE,EXPIRE_TIME,NJ,TKT_UID,STATUS ");
			strSql.Append(" FROM [ticket_book] ");
			strSql.Append(" where UID=@UID ");
			SqlParameter[] parameters = {
					new SqlParameter("@UID", SqlDbType.Int,4)			};
			parameters[0].Value = UID;


			DataSet ds= DbHelperSQL.Query(strSql.ToString(),parameters);
			if(ds.Tables[0].Rows.Count>0)
			{
                if (ds.Tables[0].Rows[0]["UID"] != null && ds.Tables[0].Rows[0]["UID"].ToString() != "")
                {
                    this.UID = int.Parse(ds.Tables[0].Rows[0]["UID"].ToString());
                }
				if(ds.Tables[0].Rows[0]["UUID"]!=null)
				{
					this.UUID=ds.Tables[0].Rows[0]["UUID"].ToString();
				}
				if(ds.Tables[0].Rows[0]["DATE"]!=null && ds.Tables[0].Rows[0]["DATE"].ToString()!="")
				{
					this.DATE=DateTime.Parse(ds.Tables[0].Rows[0]["DATE"].ToString());
				}
                if (ds.Tables[0].Rows[0]["BIZ_UID"] != null && ds.Tables[0].Rows[0]["BIZ_UID"].ToString() != "")
				{
					this.BIZ_UID=int.Parse(ds.Tables[0].Rows[0]["BIZ_UID"].ToString());
				}
				if(ds.Tables[0].Rows[0]["TIME_START"]!=null && ds.Tables[0].Rows[0]["TIME_START"].ToString()!="")
				{
					this.TIME_START=DateTime.Parse(ds.Tables[0].Rows[0]["TIME_START"].ToString());
				}
				if(ds.Tables[0].Rows[0]["TIME_END"]!=null && ds.Tables[0].Rows[0]["TIME_END"].ToString()!="")
				{
					this.TIME_END=DateTime.Parse(ds.Tables[0].Rows[0]["TIME_END"].ToString());
				}
				if(ds.Tables[0].Rows[0]["TYPE"]!=null && ds.Tables[0].Rows[0]["TYPE"].ToString()!="")
				{
					this.TYPE=int.Parse(ds.Tables[0].Rows[0]["TYPE"].ToString());
				}
				if(ds.Tables[0].Rows[0]["NAME"]!=null)
				{
					this.NAME=ds.Tables[0].Rows[0]["NAME"].ToString();
				}
				if(ds.Tables[0].Rows[0]["ID_CODE"]!=null)
				{
					this.ID_CODE=ds.Tables[0].Rows[0]["ID_CODE"].ToString();
				}
				if(ds.Tables[0].Rows[0]["PHONE"]!=null)
				{
					this.PHONE=ds.Tables[0].Rows[0]["PHONE"].ToString();
				}
				if(ds.Tables[0].Rows[0]["TAX_CODE"]!=null)
				{
					this.TAX_CODE=ds.Tables[0].Rows[0]["TAX_CODE"].ToString();
				}
				if(ds.Tables[0].Rows[0]["VERIFY_CODE"]!=null)
				{
					this.VERIFY_CODE=ds.Tables[0].Rows[0]["VERIFY_CODE"].ToString();
				}
				if(ds.Tables[0].Rows[0]["EXPIRE_TIME"]!=null && ds.Tables[0].Rows[0]["EXPIRE_TIME"].ToString()!="")
				{
					this.EXPIRE_TIME=DateTime.Parse(ds.Tables[0].Rows[0]["EXPIRE_TIME"].ToString());
				}
				if(ds.Tables[0].Rows[0]["NJ"]!=null)
				{
					this.NJ=ds.Tables[0].Rows[0]["NJ"].ToString();
				}
				if(ds.Tables[0].Rows[0]["TKT_UID"]!=null && ds.Tables[0].Rows[0]["TKT_UID"].ToString()!="")
				{
					this.TKT_UID=int.Parse(ds.Tables[0].Rows[0]["TKT_UID"].ToString());
				}
				if(ds.Tables[0].Rows[0]["STATUS"]!=null && ds.Tables[0].Rows[0]["STATUS"].ToString()!="")
				{
					this.STATUS=int.Parse(ds.Tables[0].Rows[0]["STATUS"].ToString());
				}
			}
		}

		/// <summary>
		/// 获得数据列表
		/// </summary>
		public DataSet GetList(string strWhere)
		{
			// strWhere is appended verbatim after where and no parameters are passed, so it must
			// be a complete SQL condition with its values already written in. An empty or
			// whitespace-only string returns every row, and a null strWhere throws
			// NullReferenceException at Trim.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select * ");
			strSql.Append(" FROM [ticket_book] ");
			if(strWhere.Trim()!="")
			{
				strSql.Append(" where "+strWhere);
			}
			// select * returns whatever columns the table has, so, unlike the loaders above, the
			// columns of this DataSet are not fixed by this code.
			return DbHelperSQL.Query(strSql.ToString());
		}

		#endregion  MethodEx
	}
}
