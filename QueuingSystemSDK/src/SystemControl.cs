/*
 * Reads and writes settings in the system table through the system entity, with string and int
 * overloads that fall back to a default. ReportWindowStatus records each window's state in
 * window_status by update, then insert. TryFindSpecialText checks a phone number and an ID number
 * against the special taxpayer list when SHOW_SPECIAL_TAG is on.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace QueuingSystemSDK
{
    /// <summary>
    /// 系统配置（[system] 表）与窗口状态
    /// </summary>
    public static class SystemControl
    {
        public static string Get(string key)
        {
            return GetFromDB(key, null);
        }

        public static string Get(string key, string defaultValue)
        {
            return GetFromDB(key, defaultValue);
        }

        public static int Get(string key, int defaultValue)
        {
            int value;
            // For example, a stored "15" gives 15, while a missing or non-numeric value such as
            // "abc" gives defaultValue.
            return int.TryParse(GetFromDB(key, null), out value) ? value : defaultValue;
        }

        /// <summary>
        /// 从数据库读取配置，未配置（或为空）时返回默认值
        /// </summary>
        public static string GetFromDB(string key, string defaultValue = null)
        {
            return new system(key, defaultValue).VALUE;
        }

        public static void Update(string key, string value)
        {
            system config = new system(key);
            config.VALUE = value;
            // When Update reports no change, the key is treated as missing and added, without a
            // memo.
            if (!config.Update())
            {
                config.KEY = key;
                config.Add();
            }
        }

        /// <summary>
        /// 上报窗口状态（WindowStatus）到 window_status
        /// </summary>
        public static void ReportWindowStatus(int winUid, int empUid, int status)
        {
            // The same array serves both the update and the insert, which works because every
            // command clears its parameters when it finishes.
            SqlParameter[] parameters = {
                    new SqlParameter("@WIN_UID", SqlDbType.Int,4),
                    new SqlParameter("@EMP_UID", SqlDbType.Int,4),
                    new SqlParameter("@PC_NAME", SqlDbType.NVarChar,100),
                    new SqlParameter("@STATUS", SqlDbType.Int,4)};
            parameters[0].Value = winUid;
            parameters[1].Value = empUid;
            parameters[2].Value = Environment.MachineName;
            parameters[3].Value = status;
            string set = "EMP_UID=@EMP_UID,PC_NAME=@PC_NAME,STATUS=@STATUS,UPDATE_TIME=getdate()";
            // Updates first; zero affected rows means this window has no row yet, so one is
            // inserted. PC_NAME records this machine's name.
            if (DbHelperSQL.ExecuteSql("update [window_status] set " + set + " where WIN_UID=@WIN_UID", parameters) == 0)
            {
                DbHelperSQL.ExecuteSql("insert into [window_status] (WIN_UID,EMP_UID,PC_NAME,STATUS,UPDATE_TIME) values (@WIN_UID,@EMP_UID,@PC_NAME,@STATUS,getdate())", parameters);
            }
        }

        /// <summary>
        /// 绿色通道：手机号或身份证号登记在 special_taxers 中时，返回票面上的特殊文字
        /// </summary>
        public static string TryFindSpecialText(string phone, IDCard card)
        {
            // The feature is off unless the setting is exactly "1".
            if (Get("SHOW_SPECIAL_TAG", "0") != "1")
            {
                return "";
            }
            system config = new system();
            // The phone is checked before the ID number and the first match wins; a null card
            // skips the ID check.
            foreach (var item in new[] { Tuple.Create("taxer_phone", phone), Tuple.Create("taxer_sfz", card == null ? null : card.Code) })
            {
                if (!string.IsNullOrEmpty(item.Item2) && config.IsSpecialTaxer(item.Item1, item.Item2))
                {
                    // A person's own text is preferred; a null value falls back to the general
                    // SHOW_SPECIAL_TAG_TXT setting.
                    return config.SpecialTaxerWords(item.Item1, item.Item2) ?? Get("SHOW_SPECIAL_TAG_TXT", "");
                }
            }
            return "";
        }
    }
}
