/*
 * Replaces the whole things table with the given items: one delete, then one parameterized insert
 * per item, each a separate statement.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace QueuingSystemSDK
{
    /// <summary>
    /// 百税接口的办税事项（表 things）
    /// </summary>
    [Serializable]
    public class things
    {
        public int id { get; set; }
        public string gdslb { get; set; }
        public string sssx_dl_dm { get; set; }
        public string sssx_dl_mc { get; set; }
        public string sssx_dm { get; set; }
        public string sssx_mc { get; set; }

        /// <summary>
        /// 以 list 整体替换表中的事项
        /// </summary>
        public static void TransUpdate(List<things> list)
        {
            // An empty list leaves the table empty. Nothing groups the statements, so an exception
            // partway leaves only the items inserted before it.
            DbHelperSQL.ExecuteSql("delete from [things]");
            foreach (things t in list)
            {
                // A fresh parameter array is built for each item. Strings longer than the declared
                // sizes (10, 30 or 200 characters) are sent cut to that length.
                SqlParameter[] parameters = {
                        new SqlParameter("@id", SqlDbType.Int,4),
                        new SqlParameter("@gdslb", SqlDbType.VarChar,10),
                        new SqlParameter("@sssx_dl_dm", SqlDbType.VarChar,30),
                        new SqlParameter("@sssx_dl_mc", SqlDbType.VarChar,200),
                        new SqlParameter("@sssx_dm", SqlDbType.VarChar,30),
                        new SqlParameter("@sssx_mc", SqlDbType.VarChar,200)};
                parameters[0].Value = t.id;
                parameters[1].Value = t.gdslb;
                parameters[2].Value = t.sssx_dl_dm;
                parameters[3].Value = t.sssx_dl_mc;
                parameters[4].Value = t.sssx_dm;
                parameters[5].Value = t.sssx_mc;
                DbHelperSQL.ExecuteSql("insert into [things] (id,gdslb,sssx_dl_dm,sssx_dl_mc,sssx_dm,sssx_mc) values (@id,@gdslb,@sssx_dl_dm,@sssx_dl_mc,@sssx_dm,@sssx_mc)", parameters);
            }
        }
    }
}
