/*
 * Issues queue tickets and archives tickets from earlier days. CreateNewTicket and
 * CreateBookTicket both go through Create. Create, under one lock, bumps the daily counter for a
 * prefix in the autocode table, reads it back, builds the ticket number and inserts the row
 * through ticket.Add, which fills in UID. BackupTickets copies every ticket dated before today
 * into ticket_log, with business and employee names, then deletes those rows from ticket.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace QueuingSystemSDK
{
    /// <summary>
    /// 发号与票据归档
    /// </summary>
    public static class TicketControl
    {
        /// <summary>
        /// Serializes Create within this process, so the counter update and the read-back for the
        /// same prefix happen as a pair.
        /// </summary>
        private static readonly object locker = new object();

        /// <summary>
        /// 发一张新票：票号为前缀加当天该前缀的流水号（autocode 表，隔日从 1 开始）。
        /// VIP 票的取号时间记为当天零点，排在等候队列的最前面；isLink 标记网上（预约）票。
        /// </summary>
        public static ticket CreateNewTicket(business biz, bool isVip, bool isLink)
        {
            return Create(biz.UID, biz.PREFIX, isVip, isLink, ticket_status.waiting);
        }

        /// <summary>
        /// 预约票：以 prefix 编号（TICKET_BOOK_CON_PRE 为 1 时再加业务前缀），状态为未换领
        /// </summary>
        public static ticket CreateBookTicket(business biz, string prefix)
        {
            // Example: with the setting at "1", prefix "Y" and business prefix "A" give "YA", so
            // these tickets count under their own "YA" counter.
            if (SystemControl.Get("TICKET_BOOK_CON_PRE", "0") == "1")
            {
                prefix += biz.PREFIX;
            }
            return Create(biz.UID, prefix, false, true, ticket_status.unchange);
        }

        private static ticket Create(int bizUid, string prefix, bool isVip, bool isLink, ticket_status status)
        {
            lock (locker)
            {
                DateTime now = DbHelperSQL.GetServerTime();
                SqlParameter[] parameters = {
                        new SqlParameter("@PREFIX", SqlDbType.VarChar,5)};
                parameters[0].Value = prefix;
                string today = " datediff(day,LAST_UPDATE,getdate())=0 ";
                // The CASE restarts the count when LAST_UPDATE is not today: yesterday's 57
                // becomes 1, while today's 57 becomes 58. Zero rows updated means the prefix is
                // new, so a row starting at 1 is inserted.
                if (DbHelperSQL.ExecuteSql("update [autocode] set [INDEX]=(case when" + today + "then [INDEX] else 0 end)+1,LAST_UPDATE=getdate() where PREFIX=@PREFIX", parameters) == 0)
                {
                    DbHelperSQL.ExecuteSql("insert into [autocode] (PREFIX,[INDEX],LAST_UPDATE) values (@PREFIX,1,getdate())", parameters);
                }
                int index = Convert.ToInt32(DbHelperSQL.GetSingle("select [INDEX] from [autocode] where PREFIX=@PREFIX", parameters));

                ticket t = new ticket();
                // Pads to at least three digits: prefix "A" with 7 gives "A007", while 1234 gives
                // "A1234".
                t.TKT_ID = prefix + index.ToString("000");
                t.TKT_DATE = now.Date;
                t.TKT_TIME = isVip ? "00:00:00" : now.ToString("HH:mm:ss");
                t.BIZ_UID = bizUid;
                t.STATUS = (int)status;
                t.IS_LINK = isLink ? 1 : 0;
                t.Add();
                return t;
            }
        }

        /// <summary>
        /// 把往日的票据转入 ticket_log（附业务前缀、名称与业务员工号、姓名），再从 ticket 中删除
        /// </summary>
        public static void BackupTickets()
        {
            // Matches tickets dated before the database's current day. The insert runs first, so
            // rows are copied before the delete removes them. The left joins keep tickets whose
            // business or employee row is missing, with null names.
            string before = " datediff(day,T.TKT_DATE,getdate())>0 ";
            DbHelperSQL.ExecuteSql("insert into [ticket_log] (UID,TKT_ID,TKT_DATE,TKT_TIME,WIN_ID,BIZ_UID,BIZ_PREFIX,BIZ_NAME,EMP_UID,EMP_ID,EMP_NAME,START_TIME,SEC_START_TIME,END_TIME,RANK,STATUS,IS_LINK,IS_AUTO,IS_ENTERPRISE,ENTERPRISE_ID,NSFW_ID,RANK_USER_NAME,RANK_USER_PHONE,IS_TRANSFER,TRANSFER_FROM)" +
                " select T.UID,T.TKT_ID,T.TKT_DATE,T.TKT_TIME,T.WIN_ID,T.BIZ_UID,B.PREFIX,B.NAME,T.EMP_UID,E.ID,E.NAME,T.START_TIME,T.SEC_START_TIME,T.END_TIME,T.RANK,T.STATUS,T.IS_LINK,T.IS_AUTO,T.IS_ENTERPRISE,T.ENTERPRISE_ID,T.NSFW_ID,T.RANK_USER_NAME,T.RANK_USER_PHONE,T.IS_TRANSFER,T.TRANSFER_FROM" +
                " from [ticket] T left join [business] B on B.UID=T.BIZ_UID left join [employee] E on E.UID=T.EMP_UID where" + before);
            // Same condition with the T. alias removed, because the delete statement has no alias.
            DbHelperSQL.ExecuteSql("delete from [ticket] where" + before.Replace("T.", ""));
        }
    }
}
