/*
 * Records the result of a real-name comparison in ticket_verify and later links that record to the
 * ticket issued after it. Add inserts the record and returns its identity. SetTicket writes a
 * ticket UID into the row found by UID.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace QueuingSystemSDK
{
    /// <summary>
    /// 实名比对记录（表 ticket_verify）；IsVip 为比对结果带回的标记，不入库
    /// </summary>
    [Serializable]
    public class ticket_verify
    {
        public int UID { get; set; }
        public string NAME { get; set; }
        public string CODE { get; set; }
        public string COMPARECODE { get; set; }
        public string COMPAREVALUE { get; set; }
        public int? TKT_UID { get; set; }
        public DateTime DATE { get; set; }
        public string PHONE { get; set; }
        public string IsVip { get; set; }

        /// <summary>
        /// 增加一条数据，并返回UID
        /// </summary>
        public int Add()
        {
            SqlParameter[] parameters = {
                    new SqlParameter("@NAME", SqlDbType.NVarChar,50),
                    new SqlParameter("@CODE", SqlDbType.NVarChar,50),
                    new SqlParameter("@COMPARECODE", SqlDbType.NVarChar,50),
                    new SqlParameter("@COMPAREVALUE", SqlDbType.NVarChar,20),
                    new SqlParameter("@TKT_UID", SqlDbType.Int,4),
                    new SqlParameter("@DATE", SqlDbType.DateTime),
                    new SqlParameter("@PHONE", SqlDbType.VarChar,50)};
            parameters[0].Value = NAME;
            parameters[1].Value = CODE;
            parameters[2].Value = COMPARECODE;
            parameters[3].Value = COMPAREVALUE;
            parameters[4].Value = TKT_UID;
            parameters[5].Value = DATE;
            parameters[6].Value = PHONE;
            // IsVip and UID are not inserted. The new id is returned but not stored in UID, and
            // SetTicket matches the row by UID, so UID must be set from this value before
            // SetTicket is called. Returns 0 when GetSingle gives null.
            object obj = DbHelperSQL.GetSingle("insert into [ticket_verify] (NAME,CODE,COMPARECODE,COMPAREVALUE,TKT_UID,DATE,PHONE) values (@NAME,@CODE,@COMPARECODE,@COMPAREVALUE,@TKT_UID,@DATE,@PHONE);select @@IDENTITY", parameters);
            return obj == null ? 0 : Convert.ToInt32(obj);
        }

        /// <summary>
        /// 记下比对后取得的票（ticket.getVerifyPhone 按 TKT_UID 查找）
        /// </summary>
        public void SetTicket(int tktUid)
        {
            // The property is set before the update, so it holds tktUid even when no row matches
            // UID.
            TKT_UID = tktUid;
            SqlParameter[] parameters = {
                    new SqlParameter("@TKT_UID", SqlDbType.Int,4),
                    new SqlParameter("@UID", SqlDbType.Int,4)};
            parameters[0].Value = tktUid;
            parameters[1].Value = UID;
            DbHelperSQL.ExecuteSql("update [ticket_verify] set TKT_UID=@TKT_UID where UID=@UID", parameters);
        }
    }
}
