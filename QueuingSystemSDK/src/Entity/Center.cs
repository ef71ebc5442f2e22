/*
 * Data access for the center database, all run through CenterDBEntity.CenterDBHelper with
 * parameterized SQL. CenterBizThings maps a unit code and item code to a local business uid.
 * CenterTicketBook picks a verification code unused that day and inserts bookings. CenterTaxUnit
 * loads, checks, updates, deletes and pages tax units. CenterUser soft-deletes and pages users.
 * Paging numbers rows with ROW_NUMBER and takes an inclusive range.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace QueuingSystemSDK.Entity.Center
{
    /// <summary>
    /// 中心库：税务机关受理事项与本地业务的对应（biz_things）
    /// </summary>
    public class CenterBizThings
    {
        public int THINGS_UID { get; set; }
        public int BUSINESS_UID { get; set; }

        /// <summary>
        /// 无对应时返回 null
        /// </summary>
        public CenterBizThings GetModel(string unit_code, string biz_code)
        {
            DataSet ds = CenterDBEntity.CenterDBHelper.Query("select things_uid,business_uid from [biz_things] where unit_code=@unit_code and biz_code=@biz_code",
                new SqlParameter("@unit_code", unit_code), new SqlParameter("@biz_code", biz_code));
            // When several rows match, only the first is used.
            if (ds.Tables[0].Rows.Count == 0)
            {
                return null;
            }
            // Convert.ToInt32 throws on DBNull, so both columns must hold values.
            return new CenterBizThings()
            {
                THINGS_UID = Convert.ToInt32(ds.Tables[0].Rows[0]["things_uid"]),
                BUSINESS_UID = Convert.ToInt32(ds.Tables[0].Rows[0]["business_uid"])
            };
        }
    }

    /// <summary>
    /// 中心库：预约（ticket_book），id 为税务机关标识码
    /// </summary>
    public class CenterTicketBook
    {
        /// <summary>
        /// A single Random shared by all instances. System.Random is not thread-safe, so it is used
        /// only inside the lock.
        /// </summary>
        private static readonly Random random = new Random();

        public string id;
        public int things_uid;
        public int business_uid;
        public DateTime date;
        public DateTime time_start;
        public DateTime time_end;
        public DateTime expire_time;
        public int origin_identify_uid;
        public string name;
        public string id_code;
        public string phone;
        public string tax_code;
        public string company_name;
        public string verify_code;

        /// <summary>
        /// 当天该税务机关未用过的 6 位换领码；取不到时返回 null
        /// </summary>
        public string GetVerifyCode(DateTime date)
        {
            // Makes up to 100 random tries, each checked against ticket_book for this instance's
            // id on the same day, so id must be set first. Returns null when every try collides.
            for (int i = 0; i < 100; i++)
            {
                string code;
                lock (random)
                {
                    // The value lies in 0..999999, and the "000000" format pads it; for example,
                    // 4217 becomes "004217".
                    code = random.Next(0, 1000000).ToString("000000");
                }
                // The date parameter is typed Date and receives date.Date, so any time of day is
                // ignored in the match.
                if (!CenterDBEntity.CenterDBHelper.Exists("select count(1) from [ticket_book] where id=@id and date=@date and verify_code=@code",
                    new SqlParameter("@id", id), new SqlParameter("@date", SqlDbType.Date) { Value = date.Date }, new SqlParameter("@code", code)))
                {
                    return code;
                }
            }
            return null;
        }

        public int Add(CenterTicketBook model)
        {
            // Inserts the fields of model, not of this instance, and returns the affected row
            // count.
            return CenterDBEntity.CenterDBHelper.ExecuteSql("insert into [ticket_book] (id,things_uid,business_uid,date,time_start,time_end,expire_time,origin_identify_uid,name,id_code,phone,tax_code,company_name,verify_code)" +
                " values (@id,@things_uid,@business_uid,@date,@time_start,@time_end,@expire_time,@origin_identify_uid,@name,@id_code,@phone,@tax_code,@company_name,@verify_code)",
                new SqlParameter("@id", model.id), new SqlParameter("@things_uid", model.things_uid), new SqlParameter("@business_uid", model.business_uid),
                new SqlParameter("@date", SqlDbType.Date) { Value = model.date }, new SqlParameter("@time_start", model.time_start), new SqlParameter("@time_end", model.time_end),
                new SqlParameter("@expire_time", model.expire_time), new SqlParameter("@origin_identify_uid", model.origin_identify_uid), new SqlParameter("@name", model.name),
                new SqlParameter("@id_code", model.id_code), new SqlParameter("@phone", model.phone), new SqlParameter("@tax_code", model.tax_code),
                new SqlParameter("@company_name", model.company_name), new SqlParameter("@verify_code", model.verify_code));
        }
    }

    /// <summary>
    /// 中心库：办税大厅（tax_unit），id 为税务机关标识码
    /// </summary>
    public class CenterTaxUnit
    {
        public string id;
        public string name;
        public string govt_code;
        public string govt_name;
        public string address;
        public string database_ip;

        /// <summary>
        /// Used to build a model by hand, for example before passing it to Update.
        /// </summary>
        public CenterTaxUnit()
        { }

        /// <summary>
        /// 按标识码载入，不存在时 id 为空
        /// </summary>
        public CenterTaxUnit(string code)
        {
            // If no row matches, every field stays null, which callers detect through id. A NULL
            // column is read as "", because Convert.ToString turns DBNull into an empty string.
            DataSet ds = CenterDBEntity.CenterDBHelper.Query("select * from [tax_unit] where id=@id", new SqlParameter("@id", code));
            if (ds.Tables[0].Rows.Count > 0)
            {
                DataRow dr = ds.Tables[0].Rows[0];
                id = Convert.ToString(dr["id"]);
                name = Convert.ToString(dr["name"]);
                govt_code = Convert.ToString(dr["govt_code"]);
                govt_name = Convert.ToString(dr["govt_name"]);
                address = Convert.ToString(dr["address"]);
                database_ip = Convert.ToString(dr["database_ip"]);
            }
        }

        public bool Exists(string code)
        {
            // count(1) always returns one row, so the result is true exactly when the id is
            // present.
            return CenterDBEntity.CenterDBHelper.Exists("select count(1) from [tax_unit] where id=@id", new SqlParameter("@id", code));
        }

        /// <summary>
        /// 返回删除的行数
        /// </summary>
        public int Delete(string code)
        {
            return CenterDBEntity.CenterDBHelper.ExecuteSql("delete from [tax_unit] where id=@id", new SqlParameter("@id", code));
        }

        /// <summary>
        /// 0 成功，1 未更新
        /// </summary>
        public int Update(CenterTaxUnit model)
        {
            int rows = CenterDBEntity.CenterDBHelper.ExecuteSql("update [tax_unit] set name=@name,govt_code=@govt_code,govt_name=@govt_name,address=@address,database_ip=@database_ip where id=@id",
                new SqlParameter("@name", model.name), new SqlParameter("@govt_code", model.govt_code), new SqlParameter("@govt_name", model.govt_name),
                new SqlParameter("@address", model.address), new SqlParameter("@database_ip", model.database_ip), new SqlParameter("@id", model.id));
            // Exactly one updated row maps to 0. Zero rows (unknown id) or more than one row both
            // map to 1.
            return rows == 1 ? 0 : 1;
        }

        /// <summary>
        /// 分页（行号从 1 起，含首尾），unit_name 为空时不过滤
        /// </summary>
        public static DataSet GetListByPage(string unit_name, int startRow, int endRow)
        {
            // For example, startRow 11 and endRow 20 give the second page of ten, ordered by id. A
            // null unit_name turns the filter off, and an empty one matches every name through
            // '%%'. Columns are renamed (unit_code, unit_name, server and others) for callers.
            return CenterDBEntity.CenterDBHelper.Query("select * from (select ROW_NUMBER() OVER (order by T.id) as Row, T.id as unit_code, T.name as unit_name, T.govt_code, T.govt_name," +
                " T.address as unit_address, T.database_ip as server, T.ip from [tax_unit] T where (@unit_name is null or T.name like '%' + @unit_name + '%')) TT where TT.Row between @start and @end",
                new SqlParameter("@unit_name", unit_name), new SqlParameter("@start", startRow), new SqlParameter("@end", endRow));
        }
    }

    /// <summary>
    /// 中心库：用户（users，逻辑删除 is_deleted）
    /// </summary>
    public class CenterUser
    {
        public bool DeleteLogic(int user_uid)
        {
            // Only users that are still active are changed, so a second delete of the same user
            // returns false.
            return CenterDBEntity.CenterDBHelper.ExecuteSql("update [users] set is_deleted=1 where user_uid=@user_uid and is_deleted=0", new SqlParameter("@user_uid", user_uid)) > 0;
        }

        public static DataSet GetListByPage(string unit_name, string user_name, int startRow, int endRow)
        {
            // The left joins keep users whose unit or role is missing, with null names. A
            // unit_name filter drops those users, because like never matches NULL. Row numbers
            // count only users that are not deleted.
            return CenterDBEntity.CenterDBHelper.Query("select * from (select ROW_NUMBER() OVER (order by U.user_uid) as Row, U.user_uid, U.username, U.unit_code, T.name as unit_name, U.role_id, R.role_name" +
                " from [users] U left join [tax_unit] T on T.id=U.unit_code left join [roles] R on R.role_id=U.role_id where U.is_deleted=0" +
                " and (@unit_name is null or T.name like '%' + @unit_name + '%') and (@user_name is null or U.username like '%' + @user_name + '%')) TT where TT.Row between @start and @end",
                new SqlParameter("@unit_name", unit_name), new SqlParameter("@user_name", user_name), new SqlParameter("@start", startRow), new SqlParameter("@end", endRow));
        }
    }
}
