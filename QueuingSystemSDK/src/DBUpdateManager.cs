/*
 * Brings the SQL Server schema and configuration rows up to date through a fixed series of dated
 * steps. Each step runs only when DbHelperSQL.CheckDBVersion returns true for that step's number.
 * CheckUpdate is the one entry point and walks the steps in ascending numeric order. Several later
 * steps alter tables that an earlier step creates, so the steps cannot be reordered. Inside a
 * step, tables and columns are created only after ExistsTable or ExistsTableColumn reports them
 * missing, and configuration keys go to CheckConfigKey with a default and a description. Each
 * schema change is logged through the class's log4net logger.
 */
namespace QueuingSystemSDK
{
    /// <summary>
    /// Every member is static, so callers use DBUpdateManager.CheckUpdate() directly; the class
    /// keeps no per-instance state.
    /// </summary>
    public class DBUpdateManager
    {
        /// <summary>
        /// Starts null and is assigned by the static constructor, which the runtime runs before
        /// CheckUpdate first executes, so the InfoFormat calls below always see the resolved
        /// logger.
        /// </summary>
        private static log4net.ILog logger = null;

        /// <summary>
        /// Type initializer: runs once per application domain, resolving a logger named after this
        /// type and starting SkipCheckVersion at false.
        /// </summary>
        static DBUpdateManager()
        {
            logger = log4net.LogManager.GetLogger(typeof(DBUpdateManager));
            SkipCheckVersion = false;
        }

        /// <summary>
        /// Static, so one value is shared by every caller in the process; it begins as false from
        /// the static constructor.
        /// </summary>
        public static bool SkipCheckVersion { get; set; }

        /// <summary>
        /// Runs every step in source order on each call. Nothing here catches exceptions, so if a
        /// DbHelperSQL call throws, CheckUpdate stops at that call: earlier steps stay applied and
        /// later ones are not attempted. The table and column steps test for existence first, so a
        /// second call leaves them alone. CheckConfigKey calls, RemoveConfigKey calls and the
        /// LED_ADDRESS type change are not wrapped in such a test and are repeated.
        /// </summary>
        public static void CheckUpdate()
        {
            #region 2017.04.27 百税客户端相关

            // This step creates three ticket tables when they are missing and passes five BS_ keys
            // to CheckConfigKey. Each table is tested on its own, so if one table already exists,
            // only the missing ones are created.
            if (DbHelperSQL.CheckDBVersion(20170427))
            {
                if (!DbHelperSQL.ExistsTable("ticket_book"))
                {
                    // UID is IDENTITY(1,1), so numbering starts at 1 and rises by 1. It is NOT
                    // NULL so the following ALTER can make it the primary key. The other fifteen
                    // columns all allow NULL.
                    DbHelperSQL.ExecuteSql("CREATE TABLE [dbo].[ticket_book] (" +
                        "	[UID] [int] IDENTITY(1,1) NOT NULL," +
                        "	[UUID] [nvarchar](20) NULL," +
                        "	[DATE] [date] NULL," +
                        "	[BIZ_UID] [int] NULL," +
                        "	[TIME_START] [datetime] NULL," +
                        "	[TIME_END] [datetime] NULL," +
                        "	[TYPE] [int] NULL," +
                        "	[NAME] [nvarchar](50) NULL," +
                        "	[ID_CODE] [nvarchar](30) NULL," +
                        "	[PHONE] [nvarchar](20) NULL," +
                        "	[TAX_CODE] [nvarchar](30) NULL," +
                        "	[VERIFY_CODE] [nvarchar](10) NULL," +
                        "	[EXPIRE_TIME] [datetime] NULL," +
                        "	[NJ] [nvarchar](10) NULL," +
                        "	[TKT_UID] [int] NULL," +
                        "	[STATUS] [int] NULL" +
                        ")");
                    // The key is added by a second statement once the table exists; no constraint
                    // name is given, so SQL Server generates one.
                    DbHelperSQL.ExecuteSql("ALTER TABLE [dbo].[ticket_book] ADD PRIMARY KEY ([UID])");
                    // This line runs only inside the branch that created the table, so an
                    // up-to-date database writes no log line here.
                    logger.InfoFormat("数据库结构维护：新增数据表{0}", "ticket_book");
                }

                if (!DbHelperSQL.ExistsTable("ticket_exchange"))
                {
                    // Same pattern as ticket_book: an identity UID, then the key by a separate
                    // ALTER. Its columns are a subset of ticket_book's, without UUID, NAME, PHONE,
                    // TIME_START, TIME_END or STATUS.
                    DbHelperSQL.ExecuteSql("CREATE TABLE [dbo].[ticket_exchange] (" +
                        "	[UID] [int] IDENTITY(1,1) NOT NULL," +
                        "	[DATE] [date] NULL," +
                        "	[BIZ_UID] [int] NULL," +
                        "	[TYPE] [int] NULL," +
                        "	[TAX_CODE] [nvarchar](30) NULL," +
                        "	[ID_CODE] [nvarchar](30) NULL," +
                        "	[VERIFY_CODE] [nvarchar](10) NULL," +
                        "	[EXPIRE_TIME] [datetime] NULL," +
                        "	[NJ] [nvarchar](10) NULL," +
                        "	[TKT_UID] [int] NULL" +
                        ")");
                    DbHelperSQL.ExecuteSql("ALTER TABLE [dbo].[ticket_exchange] ADD PRIMARY KEY ([UID])");
                    logger.InfoFormat("数据库结构维护：新增数据表{0}", "ticket_exchange");
                }

                if (!DbHelperSQL.ExistsTable("ticket_verify"))
                {
                    // DATE here is datetime, not the date-only DATE of the two tables above. The
                    // PHONE column is added to this table by the 20201027 step, which depends on
                    // this creation coming first.
                    DbHelperSQL.ExecuteSql("CREATE TABLE [dbo].[ticket_verify] (" +
                        "	[UID] [int] IDENTITY(1,1) NOT NULL," +
                        "	[NAME] [nvarchar](50) NULL," +
                        "	[CODE] [nvarchar](50) NULL," +
                        "	[COMPARECODE] [nvarchar](50) NULL," +
                        "	[COMPAREVALUE] [nvarchar](20) NULL," +
                        "	[TKT_UID] [int] NULL," +
                        "	[DATE] [datetime] NULL" +
                        ")");
                    DbHelperSQL.ExecuteSql("ALTER TABLE [dbo].[ticket_verify] ADD PRIMARY KEY ([UID])");
                    logger.InfoFormat("数据库结构维护：新增数据表{0}", "ticket_verify");
                }

                // Each call passes a key, a default value and a description. These calls sit
                // outside any existence test here, so they are made on every call where this
                // step's version check passes.
                DbHelperSQL.CheckConfigKey("BS_LAST_BOOKSYNC", "", "百税接口-最后一次预约更新的时间");
                DbHelperSQL.CheckConfigKey("BS_SHOW_GUIDE", "0", "百税接口-是否显示办税指南");
                DbHelperSQL.CheckConfigKey("BS_SHOW_INFO", "0", "百税接口-是否启用办税员信息弹窗（1启用，0不启用）");
                DbHelperSQL.CheckConfigKey("BS_TAX_AUTHORITY_NUM", "", "百税接口-税务机关代码（取示办税指南URL地址用）");
                DbHelperSQL.CheckConfigKey("BS_TAX_REGNUM", "", "百税接口-办税大厅登记序号（取预约数据用）");
            }

            #endregion

            #region 2017.05.02 取号端底部文字

            // Pairs the TICKET_UI_FOOT_TEXT key with the autocode table.
            if (DbHelperSQL.CheckDBVersion(20170502))
            {
                DbHelperSQL.CheckConfigKey("TICKET_UI_FOOT_TEXT", "国税局办税排队系统", "取号端的底部文字");

                if (!DbHelperSQL.ExistsTable("autocode"))
                {
                    // PREFIX is at most five characters and NOT NULL, so it can become the key.
                    // [INDEX] defaults to 0, so a row inserted with only PREFIX starts at 0.
                    DbHelperSQL.ExecuteSql("CREATE TABLE [dbo].[autocode] (" +
                        "	[PREFIX] varchar(5) NOT NULL ," +
                        "	[INDEX] int NULL DEFAULT ((0)) ," +
                        "	[LAST_UPDATE] datetime NULL " +
                        ")");
                    // autocode is keyed on its PREFIX text rather than on an identity column, so
                    // each prefix can have only one row.
                    DbHelperSQL.ExecuteSql("ALTER TABLE [dbo].[autocode] ADD PRIMARY KEY ([PREFIX])");
                    logger.InfoFormat("数据库结构维护：新增数据表{0}", "autocode");
                }
            }

            #endregion

            #region 2017.05.09 v_ticket视图

            // The view is guarded by ExistsTable, the helper used for tables. The &&
            // short-circuits, so the existence query is skipped when the version check is false.
            if (DbHelperSQL.CheckDBVersion(20170509) && !DbHelperSQL.ExistsTable("v_ticket"))
            {
                // TKT_TIME is rebuilt from separate date and time columns. For a date value, style
                // 120 gives yyyy-mm-dd and style 24 gives hh:mi:ss, so 2017-05-09 and 08:30:00
                // join into '2017-05-09 08:30:00', which the outer CONVERT turns into one
                // DATETIME. ISNULL maps a missing RANK to 0, so readers of the view never get NULL
                // there.
                DbHelperSQL.ExecuteSql("CREATE VIEW [v_ticket] AS SELECT [UID]," +
                        " [TKT_ID], CONVERT(DATETIME, CONVERT(varchar, [TKT_DATE], 120) + ' ' + CONVERT(varchar, [TKT_TIME], 24)) AS" +
                        "[TKT_TIME],[WIN_ID],[BIZ_UID],[EMP_UID],[START_TIME],[END_TIME],ISNULL([RANK], 0) as [RANK], [STATUS] FROM [ticket]");
                logger.InfoFormat("数据库结构维护：新增视图{0}", "v_ticket");
            }
            #endregion

            #region 2017.05.17 客户端可用时间设置

            if (DbHelperSQL.CheckDBVersion(20170517))
            {
                // The default follows the format its description gives: periods separated by '|',
                // each written start-end. It therefore means two periods, 08:30:00 to 12:00:00 and
                // 13:30:00 to 18:00:00.
                DbHelperSQL.CheckConfigKey("TICKET_ENABLED_TIME", "08:30:00-12:00:00|13:30:00-18:00:00",
                    "设置取号端可用时间（不配置则一直不可用，白名单模式，半角竖线分隔时间段，每个时间段使用半角短横标记时间起止）");
                DbHelperSQL.CheckConfigKey("TICKET_ENABLED_MSG", "未到取号时间或已过取号时间", "设置取号端不可用时的提示消息");
                DbHelperSQL.CheckConfigKey("TV_CLIENT_SHUTDOWN", "", "设置TV端自动关机时间");
                DbHelperSQL.CheckConfigKey("PRINT_TICKET_FOOT", "", "取票机打印时，票面自定义的备注信息");
            }
            #endregion

            #region 2017.05.23 回置任务相关

            // The two column checks are independent, so if one of SYNC_STATUS or SYNC_DATE already
            // exists, only the other is added.
            if (DbHelperSQL.CheckDBVersion(20170523))
            {
                if (!DbHelperSQL.ExistsTableColumn("ticket_log", "SYNC_STATUS"))
                {
                    // Added without a default, so existing ticket_log rows hold NULL in the new
                    // column.
                    DbHelperSQL.ExecuteSql("ALTER TABLE [ticket_log] ADD SYNC_STATUS int");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "ticket_log", "SYNC_STATUS");
                }
                if (!DbHelperSQL.ExistsTableColumn("ticket_log", "SYNC_DATE"))
                {
                    DbHelperSQL.ExecuteSql("ALTER TABLE [ticket_log] ADD SYNC_DATE datetime");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "ticket_log", "SYNC_DATE");
                }
            }
            #endregion

            #region 2017.06.13 噪音强度值设置

            // Column-only step; the && skips the column query when the version check fails.
            if (DbHelperSQL.CheckDBVersion(20170613) && !DbHelperSQL.ExistsTableColumn("window", "SID"))
            {
                DbHelperSQL.ExecuteSql("ALTER TABLE [window] ADD SID nvarchar(50)");
                logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "window", "SID");
            }
            #endregion

            #region 2017.07.22 实名制校验模式下是否再允许进行普通取号

            if (DbHelperSQL.CheckDBVersion(20170722))
            {
                // The default of 0 keeps the extra normal-ticket button hidden, per the 0/1
                // meanings in the description.
                DbHelperSQL.CheckConfigKey("REALNAME_NORMAL_BTN", "0", "在实名制校验模式下，是否再显示一个额外的普通取号按钮。0-不显示；1-显示");
            }
            #endregion

            #region 2017.09.03 百税接口获取事项数据同步

            if (DbHelperSQL.CheckDBVersion(20170903))
            {
                if (!DbHelperSQL.ExistsTable("things"))
                {
                    // id has no IDENTITY, so every insert must supply it. Once the ALTER makes it
                    // the primary key, duplicate ids are rejected.
                    DbHelperSQL.ExecuteSql("CREATE TABLE [dbo].[things] (" +
                        "[gdslb] varchar(10) NULL," +
                        "[sssx_dl_dm] varchar(30) NULL," +
                        "[sssx_dl_mc] varchar(200) NULL," +
                        "[sssx_dm] varchar(30) NULL," +
                        "[sssx_mc] varchar(200) NULL," +
                        "[id] int NOT NULL" +
                        ")");
                    DbHelperSQL.ExecuteSql("ALTER TABLE [dbo].[things] ADD PRIMARY KEY ([id])");
                    logger.InfoFormat("数据库结构维护：新增数据表{0}", "things");
                }
                // Like BS_LAST_BOOKSYNC in the first step, this sync-time key starts as an empty
                // string.
                DbHelperSQL.CheckConfigKey("BS_LAST_THINGSSYNC", "", "百税接口-最后一次事项更新的时间");
            }
            #endregion

            #region 2017.11.21 在TV综合大屏添加关闭视频功能

            if (DbHelperSQL.CheckDBVersion(20171121))
            {
                // Per its description, only 1 hides the video; 0 and any other value show it.
                DbHelperSQL.CheckConfigKey("TV_CLIENT_VIDEO_HIDE", "0", "TV端综合屏是否关闭视频显示（1：关闭 0和其他：显示）");
            }
            #endregion

            #region 2018.01.05  LED_ADDRESS 字段统一修改为text类型

            if (DbHelperSQL.CheckDBVersion(20180105))
            {
                // No existence or type test guards this ALTER COLUMN. It is sent, and the log line
                // written, every time the check for 20180105 passes.
                DbHelperSQL.ExecuteSql("Alter table window Alter column LED_ADDRESS Text");
                logger.InfoFormat("数据库结构维护：更新表字段类型{0}.{1}", "window", "LED_ADDRESS");
            }

            #endregion

            #region 2018.02.07 取票机二维码后配置等

            if (DbHelperSQL.CheckDBVersion(20180207))
            {
                DbHelperSQL.CheckConfigKey("PRINT_TICKET_QR_ON", "0", "取票机打印时，二维码是否显示");
                // The template mixes a configuration-key placeholder ({BS_TAX_REGNUM}) with
                // ticket-field placeholders ({BIZ_UID}, {TKT_DATE}, {TKT_ID}), as its description
                // states.
                DbHelperSQL.CheckConfigKey("PRINT_TICKET_QR_URL", "http://qr.taxhall.example/hzIndex!transit.htm?p={BS_TAX_REGNUM},{BIZ_UID},{TKT_DATE},{TKT_ID}",
                    "取票机打印时，二维码的文本模板（支持配置表的KEY和Ticket表的字段）");
                // The four PRINT_TICKET_EXTRA keys pass null as their default, where most keys
                // here pass an empty string.
                DbHelperSQL.CheckConfigKey("PRINT_TICKET_EXTRA", null, "取票机打印时，票面自定义的额外的备注信息");
                DbHelperSQL.CheckConfigKey("PRINT_TICKET_EXTRA1", null, "取票机打印时，票面自定义的额外的备注信息1");
                DbHelperSQL.CheckConfigKey("PRINT_TICKET_EXTRA2", null, "取票机打印时，票面自定义的额外的备注信息2");
                DbHelperSQL.CheckConfigKey("PRINT_TICKET_EXTRA3", null, "取票机打印时，票面自定义的额外的备注信息3");
                DbHelperSQL.CheckConfigKey("REALNAME_CHECK_EXCHG", "0", "是否开启换领和预约的实名验证校验（0关闭 1开启）");
                DbHelperSQL.CheckConfigKey("TICKET_UI_BTN_DEF", "立即取号", "取号端的默认模式按钮文本，默认【立即取号】");
                DbHelperSQL.CheckConfigKey("TICKET_UI_BTN_EXG", "在线取号换领", "取号端的换领模式按钮文本，默认【在线取号换领】");
                DbHelperSQL.CheckConfigKey("TICKET_UI_BTN_NOR", "普通取号", "取号端的普通模式按钮文本，默认【普通取号】");
                DbHelperSQL.CheckConfigKey("TICKET_UI_FOOT_AD", "", "取号端的底部配图");
                DbHelperSQL.CheckConfigKey("SPECIAL_PASSWD", "", "取号端特殊取号（普通取号，跳过实名验证模式）口令");
                // The default allows 5 errors per comparison round during real-name checking.
                DbHelperSQL.CheckConfigKey("REALNAME_CHECK_ERRS", "5", "实名验证时，每轮比对的最大出错次数");
                DbHelperSQL.CheckConfigKey("REALNAME_EXCHG_BTN", "1", "是否显示换领按钮");
            }
            #endregion

            #region 2018.04.24 TV端的IP配置

            if (DbHelperSQL.CheckDBVersion(20180424) && !DbHelperSQL.ExistsTable("tv_client"))
            {
                // MACHINE_CODE and SVR_NAME are the only NOT NULL columns, so every tv_client row
                // must carry both.
                DbHelperSQL.ExecuteSql("CREATE TABLE [dbo].[tv_client] (" +
                        "	[IP] [nvarchar](50) NULL," +
                        "	[MACHINE_CODE] [nvarchar](50) NOT NULL," +
                        "	[SVR_NAME] [nvarchar](50) NOT NULL," +
                        "	[SHOW_BIZ] [nvarchar](255) NULL," +
                        "	[SHOW_STATUS] [nvarchar](255) NULL," +
                        "	[SHOW_VIDEO] [nvarchar](255) NULL" +
                        ")");
                logger.InfoFormat("数据库结构维护：新增数据表{0}", "tv_client");
            }
            #endregion

            #region 2018.05.10 系统日志，窗口办理状态等
            // Both tables in this step declare their primary key inside CREATE TABLE, unlike the
            // earlier tables that add it with a separate ALTER.
            if (DbHelperSQL.CheckDBVersion(20180510))
            {
                if (!DbHelperSQL.ExistsTable("system_log"))
                {
                    // UID is bigint here, giving the log an identity range far beyond the int
                    // identities of the ticket tables.
                    DbHelperSQL.ExecuteSql("CREATE TABLE [system_log] (" +
                        "[UID] bigint NOT NULL IDENTITY(1,1) ," +
                        "[LOG_TIME] datetime NULL ," +
                        "[LOG_TYPE] int NULL ," +
                        "[LOG_CONTENT] ntext NULL ," +
                        "PRIMARY KEY ([UID])" +
                        ")");
                    logger.InfoFormat("数据库结构维护：新增数据表{0}", "system_log");
                }
                if (!DbHelperSQL.ExistsTable("window_status"))
                {
                    // window_status is keyed on WIN_UID with no identity, so a given WIN_UID value
                    // can appear in only one row.
                    DbHelperSQL.ExecuteSql("CREATE TABLE [window_status] (" +
                        "[WIN_UID] int NOT NULL ," +
                        "[EMP_UID] int NULL ," +
                        "[PC_NAME] nvarchar(100)  NULL ," +
                        "[CLIENT_VER] nvarchar(20)  NULL ," +
                        "[CLIENT_IP] nvarchar(64)  NULL ," +
                        "[STATUS] int NULL ," +
                        "[UPDATE_TIME] datetime NULL ," +
                        "PRIMARY KEY ([WIN_UID])" +
                        ")");
                    logger.InfoFormat("数据库结构维护：新增数据表{0}", "window_status");
                }
                // If window_status was just created above, it already has CLIENT_IP and this check
                // does nothing. The ALTER runs only for an existing window_status table that lacks
                // the column.
                if (!DbHelperSQL.ExistsTableColumn("window_status", "CLIENT_IP"))
                {
                    DbHelperSQL.ExecuteSql("ALTER TABLE [window_status] ADD CLIENT_IP nvarchar(64)  NULL");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "window_status", "CLIENT_IP");
                }

            }
            #endregion

            #region 

            if (DbHelperSQL.CheckDBVersion(20180811))
            {
                DbHelperSQL.CheckConfigKey("INPUT_REMLAST_ERRID", "0", "在手工输入身份证号的过程中，是否记住最近一次的错误输入的身份证号。当验证通过后清空。（1：记住 0和其他：不记住）");
                // Per its description, the trailing 0 in the key name is a ticket status value,
                // following the TICKET_EXG_ERROR_[status] pattern.
                DbHelperSQL.CheckConfigKey("TICKET_EXG_ERROR_0", "该票据正常等候中，无需换领", "当进行换领时，票据状态不为【未换领】时的错误提示。格式：TICKET_EXG_ERROR_[票据状态枚举]");
            }
            #endregion

            #region  2018-09-26 和减法相关
            if (DbHelperSQL.CheckDBVersion(20180826))
            {
                // SEC_START_TIME is added to ticket and ticket_log under separate checks, so
                // either table can gain it alone.
                if (!DbHelperSQL.ExistsTableColumn("ticket", "SEC_START_TIME"))
                {
                    DbHelperSQL.ExecuteSql("ALTER TABLE [ticket] ADD SEC_START_TIME datetime  NULL");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "ticket", "SEC_START_TIME");
                }
                if (!DbHelperSQL.ExistsTableColumn("ticket_log", "SEC_START_TIME"))
                {
                    DbHelperSQL.ExecuteSql("ALTER TABLE [ticket_log] ADD SEC_START_TIME datetime  NULL");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "ticket_log", "SEC_START_TIME");
                }
                // The four BS_T_ keys take Y/N values with a default of N, rather than the 1/0
                // used by most other keys.
                DbHelperSQL.CheckConfigKey("BS_T_PHONE_INPUT", "N", "取号时是否需要录入办税员手机号码，Y 是，需要录入，N否，不需要录入。默认N");
                DbHelperSQL.CheckConfigKey("BS_T_SELECT_TAXPAYER", "N", "取号时，若为办理企业业务，是否必须选择纳税人”，Y 是，必须选择，N 否，不选择。默认N')");
                DbHelperSQL.CheckConfigKey("BS_T_GRADE_A_FIRST", "N", "是否启用信用等级A级纳税人优先叫号”，Y 是，启用，N 否，不启用。默认N");
                DbHelperSQL.CheckConfigKey("BS_T_PRT_PROMPT_MSG", "N", "是否启用获取办税员即时提示信息并打印功能”，Y 是，启用，N 否，不启用。默认N（即为小票上自定义提示信息功能，可根据不同的人，显示不同的提示信息）");
            }
            #endregion

            #region 2019-04-16 评价器外接终端独立设置
            if (DbHelperSQL.CheckDBVersion(20190416))
            {
                if (!DbHelperSQL.ExistsTableColumn("window", "RANK_MODE"))
                {
                    // The collation is set explicitly instead of inheriting the database default.
                    // The CI_AS suffix makes comparisons case-insensitive and accent-sensitive.
                    DbHelperSQL.ExecuteSql("ALTER TABLE [window] ADD RANK_MODE nvarchar(10) COLLATE Chinese_PRC_CI_AS NULL");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "window", "RANK_MODE");
                }
            }
            #endregion

            #region 2019-08-30 取号机/终端机快捷按钮配置
            if (DbHelperSQL.CheckDBVersion(20190830))
            {
                if (!DbHelperSQL.ExistsTable("SRV_ADDRESS"))
                {
                    // The embedded \r\n sequences only lay out the SQL text. SRV_ADDRESS is
                    // clustered and keyed on SRV_ID, and DISABLED is NOT NULL with default 0, so
                    // inserts that omit it store 0.
                    DbHelperSQL.ExecuteSql("CREATE TABLE [SRV_ADDRESS] (\r\n    [SRV_ID] NVARCHAR (50)  NOT NULL,\r\n    [ADDRESS]  NVARCHAR (MAX) NULL,\r\n    [DISABLED] SMALLINT NOT NULL DEFAULT 0, \r\n    PRIMARY KEY CLUSTERED ([SRV_ID] ASC)\r\n)");
                    logger.InfoFormat("数据库结构维护：新增数据表{0}", "SRV_ADDRESS");
                }
                if (!DbHelperSQL.ExistsTable("SRV_MAPPING"))
                {
                    // SRV_TYPE defaults to 1 and DISABLED to 0 for inserts that omit them; WIN_UID
                    // is required.
                    DbHelperSQL.ExecuteSql("CREATE TABLE [SRV_MAPPING]\r\n(\r\n    [WIN_UID] INT NOT NULL , \r\n    [SRV_ID] NVARCHAR(50) NULL, \r\n    [SRV_TYPE] INT NOT NULL DEFAULT 1,\r\n    [PARAMS] NVARCHAR (MAX) NULL,\r\n    [DISABLED] SMALLINT NOT NULL DEFAULT 0\r\n)");
                    logger.InfoFormat("数据库结构维护：新增数据表{0}", "SRV_MAPPING");
                }
            }
            #endregion

            #region 2019-10-24 移动端数据对接
            if (DbHelperSQL.CheckDBVersion(20191024))
            {
                // Only ticket.IS_LINK is tested, yet the branch adds eight columns, four each to
                // ticket and ticket_log. When ticket.IS_LINK already exists, none of the eight are
                // attempted.
                if (!DbHelperSQL.ExistsTableColumn("ticket", "IS_LINK"))
                {
                    // WITH VALUES writes the default 0 into every existing row of this nullable
                    // column, so older tickets read 0 instead of NULL. The ENTERPRISE_ID columns
                    // below default to NULL, so they need no WITH VALUES.
                    DbHelperSQL.ExecuteSql("ALTER TABLE ticket ADD IS_LINK INT DEFAULT 0 WITH VALUES ");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "ticket", "IS_LINK");
                    DbHelperSQL.ExecuteSql("ALTER TABLE ticket_log ADD IS_LINK INT DEFAULT 0 WITH VALUES");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "ticket_log", "IS_LINK");
                    DbHelperSQL.ExecuteSql("ALTER TABLE ticket ADD IS_AUTO INT DEFAULT 0 WITH VALUES");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "ticket", "IS_AUTO");
                    DbHelperSQL.ExecuteSql("ALTER TABLE ticket_log ADD IS_AUTO INT DEFAULT 0 WITH VALUES");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "ticket_log", "IS_AUTO");
                    DbHelperSQL.ExecuteSql("ALTER TABLE ticket ADD IS_ENTERPRISE INT DEFAULT 0 WITH VALUES");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "ticket", "IS_ENTERPRISE");
                    DbHelperSQL.ExecuteSql("ALTER TABLE ticket_log ADD IS_ENTERPRISE INT DEFAULT 0 WITH VALUES");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "ticket_log", "IS_ENTERPRISE");
                    DbHelperSQL.ExecuteSql("ALTER TABLE ticket ADD ENTERPRISE_ID VARCHAR(50) DEFAULT NULL");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "ticket", "ENTERPRISE_ID");
                    DbHelperSQL.ExecuteSql("ALTER TABLE ticket_log ADD ENTERPRISE_ID VARCHAR(50) DEFAULT NULL");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "ticket_log", "ENTERPRISE_ID");
                }

                // Both URL defaults carry the placeholders {djxh}, {sfzhm}, {swjgDm} and {qhhm} in
                // braces.
                DbHelperSQL.CheckConfigKey("BS_NSR_URL", "http://203.0.113.10/zhglpt/nsrcx/init.do?djxh={djxh}&sfzhm={sfzhm}&swjgDm={swjgDm}&qhhm={qhhm}", "百税接口-纳税人信息URL");
                DbHelperSQL.CheckConfigKey("BS_YHSCX_URL", "http://203.0.113.10/zhglpt/nsrcx/init.do?djxh={djxh}&sfzhm={sfzhm}&swjgDm={swjgDm}&qhhm={qhhm}", "百税接口-一户式查询URL");
                // Each AUTO_ feature has two keys: a switch (_SW, 0 off, 1 on) and a wait in
                // seconds (_WT, default 10), per their descriptions.
                DbHelperSQL.CheckConfigKey("AUTO_CALL_WT", "10", "在客户端处于待机状态时，若该客户端在N秒内没有进行呼号操作则自动进行下一个号的呼叫操作");
                DbHelperSQL.CheckConfigKey("AUTO_CALL_SW", "0", "是否开启自动呼叫(1启用，0关闭)");
                DbHelperSQL.CheckConfigKey("AUTO_START_WT", "10", "在客户端处于呼号中时，若该客户端在N秒内没有进行开始操作则自动开始");
                DbHelperSQL.CheckConfigKey("AUTO_START_SW", "0", "是否开启自动开始(1启用，0关闭)");
                DbHelperSQL.CheckConfigKey("TICKET_UI_AD_VIS", "0", "是否显示广告区域(1显示，0关闭)");
                // The default holds four pause reasons separated by '|'.
                DbHelperSQL.CheckConfigKey("WIN_PAUSE_REASON", "午休|休息一下|整理资料|其他", "窗口暂停理由，竖线分隔");
                DbHelperSQL.CheckConfigKey("BS_ALLOW_ENT_NOBIND", "1", "允许未绑定企业的用户取号。(1:允许 其他:不允许)");
                DbHelperSQL.CheckConfigKey("BS_END_CHECK", "0", "窗口办结时是否启用纳税人实时检查(1:启用 其他:不启用)");
                // These columns extend system_log, which the 20180510 step earlier in this method
                // creates.
                if (!DbHelperSQL.ExistsTableColumn("system_log", "WIN_UID"))
                {
                    DbHelperSQL.ExecuteSql("ALTER TABLE system_log ADD WIN_UID INT ");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "system_log", "WIN_UID");
                }
                if (!DbHelperSQL.ExistsTableColumn("system_log", "EMPLOYEE_UID"))
                {
                    DbHelperSQL.ExecuteSql("ALTER TABLE system_log ADD EMPLOYEE_UID INT ");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "system_log", "EMPLOYEE_UID");
                }
                if (!DbHelperSQL.ExistsTableColumn("system_log", "TKT_ID"))
                {
                    DbHelperSQL.ExecuteSql("ALTER TABLE system_log ADD TKT_ID VARCHAR(50) DEFAULT NULL");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "system_log", "TKT_ID");
                }
            }
            #endregion

            #region 2020-03-23 客户端自动更新
            if (DbHelperSQL.CheckDBVersion(20200323))
            {
                // The default address contains the {PRODUCT_KEY} and {BS_TAX_REGNUM} placeholders;
                // BS_TAX_REGNUM is also the name of a configuration key set up in the first step.
                DbHelperSQL.CheckConfigKey("CLIENT_UPDATE", "http://203.0.113.29/version/{PRODUCT_KEY}/{BS_TAX_REGNUM}", "客户端自动更新服务地址");
            }
            #endregion

            #region 2020-03-26 办税员信息页面版本与实名比对人脸相机可配置
            if (DbHelperSQL.CheckDBVersion(20200326))
            {
                DbHelperSQL.CheckConfigKey("BS_SHOW_INFO_VER", "0", "办税员信息页面版本(0:旧版 1:新版)");
                DbHelperSQL.CheckConfigKey("REALNAMECHECK_SKIP", "0", "跳过实名比对的人脸获取(0:禁用 1:启用)");
                DbHelperSQL.RemoveConfigKey("RANK_DEAFULT_VALUE");
            }
            #endregion

            #region 2020-09-20 呼号端融合登录
            if (DbHelperSQL.CheckDBVersion(20200920))
            {
                // The login address key is added in the same step that gives employee its NSFW_ID
                // column.
                DbHelperSQL.CheckConfigKey("BS_LOGIN_API", "http://203.0.113.26:8900/apiService/public/api", "综合管理系统用户登录地址");
                if (!DbHelperSQL.ExistsTableColumn("employee", "NSFW_ID"))
                {
                    DbHelperSQL.ExecuteSql("ALTER TABLE employee ADD NSFW_ID VARCHAR(50) DEFAULT NULL");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "employee", "NSFW_ID");
                }
            }
            #endregion

            #region 2020-09-29 开放平台接口融合
            if (DbHelperSQL.CheckDBVersion(20200929))
            {
                DbHelperSQL.CheckConfigKey("BS_LOGIN_TYPE", "2", "呼号端登录方式（1-自建账号 2-综合管理系统 3-自己选）");
                // Each of the three branches in this step is gated by the ticket column only and
                // then adds the same column to ticket_log, so this step can add six columns in
                // three pairs.
                if (!DbHelperSQL.ExistsTableColumn("ticket", "NSFW_ID"))
                {
                    DbHelperSQL.ExecuteSql("ALTER TABLE ticket ADD NSFW_ID VARCHAR(50) DEFAULT NULL");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "ticket", "NSFW_ID");
                    DbHelperSQL.ExecuteSql("ALTER TABLE ticket_log ADD NSFW_ID VARCHAR(50) DEFAULT NULL");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "ticket_log", "NSFW_ID");
                }
                if (!DbHelperSQL.ExistsTableColumn("ticket", "RANK_USER_NAME"))
                {
                    DbHelperSQL.ExecuteSql("ALTER TABLE ticket ADD RANK_USER_NAME VARCHAR(50) DEFAULT NULL");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "ticket", "RANK_USER_NAME");
                    DbHelperSQL.ExecuteSql("ALTER TABLE ticket_log ADD RANK_USER_NAME VARCHAR(50) DEFAULT NULL");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "ticket_log", "RANK_USER_NAME");
                }
                if (!DbHelperSQL.ExistsTableColumn("ticket", "RANK_USER_PHONE"))
                {
                    DbHelperSQL.ExecuteSql("ALTER TABLE ticket ADD RANK_USER_PHONE VARCHAR(50) DEFAULT NULL");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "ticket", "RANK_USER_PHONE");
                    DbHelperSQL.ExecuteSql("ALTER TABLE ticket_log ADD RANK_USER_PHONE VARCHAR(50) DEFAULT NULL");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "ticket_log", "RANK_USER_PHONE");
                }
            }
            #endregion

            #region 2020-10-27 额外叫号通知机制和记录短信验证码
            if (DbHelperSQL.CheckDBVersion(20201027))
            {
                // Per its description, CALL_NOTIFY_MODE takes 1 to 4. For CALL_NOTIFY_FORWARD, 0
                // disables the early reminder and N reminds the ticket N places ahead; for
                // example, 1 reminds the next ticket.
                DbHelperSQL.CheckConfigKey("CALL_NOTIFY_MODE", "1", "叫号通知-模式（1 单声音 -默认 2短信 3都叫 4 关闭）");
                DbHelperSQL.CheckConfigKey("CALL_NOTIFY_SMS", "", "叫号通知-短信接口URL");
                DbHelperSQL.CheckConfigKey("CALL_NOTIFY_FORWARD", "0", "无声叫号提前多少位进行提醒 int 如果设置为0则不启用提醒 设置为1则提醒下一位以此类推");
                // ticket_verify comes from the 20170427 step, earlier in this method.
                if (!DbHelperSQL.ExistsTableColumn("ticket_verify", "PHONE"))
                {
                    DbHelperSQL.ExecuteSql("ALTER TABLE ticket_verify ADD PHONE VARCHAR(50) DEFAULT NULL");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "ticket_verify", "PHONE");
                }
            }
            #endregion

            #region 2021-04-06 日志对接
            if (DbHelperSQL.CheckDBVersion(20210406))
            {
                DbHelperSQL.CheckConfigKey("ES_SERVER", "203.0.113.20", "日志服务器地址");
            }
            #endregion

            #region 2021-04-07 评价器链上融合
            // The ALTER runs only when the version check passes and RANK_ADDRESS is absent; the &&
            // skips the column query otherwise.
            if (DbHelperSQL.CheckDBVersion(20210407) && !DbHelperSQL.ExistsTableColumn("window", "RANK_ADDRESS"))
            {
                DbHelperSQL.ExecuteSql("Alter table window ADD RANK_ADDRESS VARCHAR(50) DEFAULT NULL");
                logger.InfoFormat("数据库结构维护：更新表字段类型{0}.{1}", "window", "RANK_ADDRESS");
            }
            #endregion

            #region 2021-05-09 业务办理情况调查
            if (DbHelperSQL.CheckDBVersion(20210509))
            {
                DbHelperSQL.CheckConfigKey("BS_INVEST_SWITCH", "0", "业务办理情况调查开关");
                DbHelperSQL.CheckConfigKey("BS_INVEST_URL", "", "业务办理情况调查接口地址（如与百税SMZ接口地址不同，默认可留空）");
            }
            #endregion

            #region 2021-11-24 预约取号票中插入业务信息
            if (DbHelperSQL.CheckDBVersion(20211124))
            {
                DbHelperSQL.CheckConfigKey("TICKET_BOOK_CON_PRE", "0", "预约取号生成的票，是否包含业务前缀（0：不含 1：含）");
            }
            #endregion

            #region 2021-12-09 配置LED和语音呼叫的字符格式
            if (DbHelperSQL.CheckDBVersion(20211209))
            {
                DbHelperSQL.CheckConfigKey("LEDAUDIOSERVICE_TYPE", "SOAP", "LED和语音服务的通信格式（SOAP,JSON）");
            }
            #endregion

            #region 2021-12-25 取号机工作模式改成皮肤方式，此处删除原先的取号机工作模式配置以及增加闸机模式的专属配置
            if (DbHelperSQL.CheckDBVersion(20211225))
            {
                DbHelperSQL.RemoveConfigKey("TICKET_CLIENT_MODE");
                DbHelperSQL.CheckConfigKey("ZHAJI_IP", "", "工作为闸机模式的取号机IP，竖线分隔");
                DbHelperSQL.CheckConfigKey("ZHAJI_WENDU", "37.6", "工作为闸机模式时判定为体温异常的数值");
                DbHelperSQL.CheckConfigKey("ZHAJI_MENU_MODE", "1", "工作为闸机模式时在主界面显示操作列表还是显示独立的操作列表");
                DbHelperSQL.CheckConfigKey("ZHAJI_BTN_MENU", "NORMAL|DEFAULT|EXCHANGE|PASS", "工作为闸机模式时在主界面的按钮列表(NORMAL|DEFAULT|EXCHANGE|PASS)");
            }
            #endregion

            #region 2022-01-04 取号机人脸识别
            if (DbHelperSQL.CheckDBVersion(20220104))
            {
                DbHelperSQL.CheckConfigKey("FACE_REC_MODE", "1", "取号机人脸的识别方式1-6（默认1）");
            }

            #endregion

            #region 2022-01-20 百税回置请求同步/异步处理配置处理
            if (DbHelperSQL.CheckDBVersion(20220120))
            {
                // Per its description, 1 means synchronous and 2 asynchronous; in asynchronous
                // mode the printed ticket cannot include the remark returned by the write-back.
                DbHelperSQL.CheckConfigKey("BS_WRITEBACK_MODE", "1", "百税回置请求同步/异步处理(1 同步， 2 异步)。注意：异步场景下取号小票无法打印回置返回的备注信息");

            }
            #endregion

            #region 2022-03-20 历史票池允许呼叫未呼叫过的票号 
            if (DbHelperSQL.CheckDBVersion(20220320))
            {
                // The two history-pool keys have different defaults: calling uncalled tickets here
                // starts disallowed (0), while showing waiting tickets in the next step starts on
                // (1).
                DbHelperSQL.CheckConfigKey("CALL_IN_HISTORY", "0", "允许在历史票池呼叫未呼叫过的票号（0：不允许 1：允许）");

            }
            #endregion

            #region 2022-04-20 历史票池显示等待中的票号 
            if (DbHelperSQL.CheckDBVersion(20220420))
            {
                DbHelperSQL.CheckConfigKey("SHOW_WAITING_IN_HIS", "1", "在历史票池显示等待的票号（0：不显示 1：显示）");

            }
            #endregion

            #region 2022-05-08 评价器资源配置
            //resources
            if (DbHelperSQL.CheckDBVersion(20220508))
            {
                if (!DbHelperSQL.ExistsTable("resources"))
                {
                    // ID is an inline identity primary key; TYPE defaults to 0, INDEX to 1 and
                    // ENABLED to 1 for inserts that omit them.
                    DbHelperSQL.ExecuteSql("CREATE TABLE [dbo].[resources] (\r\n[ID] int NOT NULL PRIMARY KEY identity,\r\n[KEY] varchar(20) NULL,\r\n[TYPE] int default 0,\r\n[URL] varchar(255) NULL,\r\n[INDEX] int default 1,\r\n[ENABLED] int default 1\r\n)");
                    logger.InfoFormat("数据库结构维护：新增数据表{0}", "resources");
                }
                // Per the descriptions, RANK_MEDIA_TYPE uses 0 for image and 1 for video, while
                // RANK_NOTICE_TYPE uses 0 for image and 1 for text.
                DbHelperSQL.CheckConfigKey("RANK_MEDIA_TYPE", "0", "评价器V3欢迎界面使用的资源类型(0:图片 1:视频)");
                DbHelperSQL.CheckConfigKey("RANK_NOTICE_TYPE", "1", "评价器V3底部使用的资源类型(0:图片 1:文字)");
                DbHelperSQL.CheckConfigKey("RANK_NOTICE_CONTENT", "", "评价器V3底部使用的资源文字或图片地址");

            }
            #endregion

            #region 2022-05-18 MQ服务地址（仅3.0评价器支持）
            if (DbHelperSQL.CheckDBVersion(20220518))
            {
                DbHelperSQL.CheckConfigKey("URL_MQ_SERVICE", "", "3.0评价器服务地址");

            }
            #endregion

            #region 2023-06-12 广告大屏增加英文呼号
            if (DbHelperSQL.CheckDBVersion(20230612))
            {
                // The English LED texts use the {ticket} and {window} placeholders, matching the
                // defaults quoted in their descriptions.
                DbHelperSQL.CheckConfigKey("LED_WIN_TXT_CALL_EN", "{ticket},Please go to {window}", "LED窗口屏 呼号时显示的文字（英文）。默认：{ticket},Please go to {window}");
                DbHelperSQL.CheckConfigKey("LED_WIN_TXT_PAUSE_EN", "Pause", "LED窗口屏 业务暂停时显示的文字（英文）");
                DbHelperSQL.CheckConfigKey("LED_WIN_TXT_START_EN", "Processing {ticket}", "LED窗口屏 业务开始时显示的文字（英文）。默认：Processing {ticket}");
            }
            #endregion

            #region 2023-10-09 绿色通道
            if (DbHelperSQL.CheckDBVersion(20231009))
            {
                if (!DbHelperSQL.ExistsTable("special_taxers"))
                {
                    // special_taxers gets an identity uid. Its taxer_sfz column is added by the
                    // 20231011 step right after, which depends on this table existing.
                    DbHelperSQL.ExecuteSql("CREATE TABLE [dbo].[special_taxers](\r\n\t[uid] [int] IDENTITY(1,1) NOT NULL,\r\n\t[taxer_name] [nvarchar](50) NULL,\r\n\t[taxer_phone] [varchar](50) NULL,\r\n\t[special_text] [nvarchar](50) NULL\r\n)");
                    logger.InfoFormat("数据库结构维护：新增数据表{0}", "special_taxers");
                }
                DbHelperSQL.CheckConfigKey("SHOW_SPECIAL_TAG", "0", "配置是否在取号的小票上显示特殊文字（0：不显示 1：显示）");
                DbHelperSQL.CheckConfigKey("SHOW_SPECIAL_TAG_TXT", "特殊", "在取号的小票上显示特殊的默认文字");
            }

            // Sits after the 20231009 step because it alters the special_taxers table that step
            // creates.
            if (DbHelperSQL.CheckDBVersion(20231011) && !DbHelperSQL.ExistsTableColumn("special_taxers", "taxer_sfz"))
            {
                DbHelperSQL.ExecuteSql("ALTER TABLE special_taxers ADD taxer_sfz VARCHAR(50) DEFAULT NULL");
                logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "special_taxers", "taxer_sfz");
            }

            // Adding IS_SPECIAL and inserting the SP row share one branch. The row is inserted
            // only on the call that adds the column, so later calls do not insert it again.
            if (DbHelperSQL.CheckDBVersion(20231023) && !DbHelperSQL.ExistsTableColumn("business", "IS_SPECIAL"))
            {
                // Without WITH VALUES, existing business rows get NULL for IS_SPECIAL; only later
                // inserts that omit the column get 0. The insert below sets it to 1 explicitly.
                DbHelperSQL.ExecuteSql("ALTER TABLE [business] ADD [IS_SPECIAL] int DEFAULT 0 NULL");

                logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "business", "IS_SPECIAL");

                // The N prefix marks the literals as Unicode, so the Chinese name is stored as
                // written. The row is written with ENABLED 1, TYPE 0 and IS_SPECIAL 1.
                DbHelperSQL.ExecuteSql("INSERT INTO [business]([PREFIX], [NAME], [ENABLED], [TYPE], [IS_SPECIAL]) VALUES (N'SP', N'绿色通道', 1, 0, 1);");

                logger.InfoFormat("数据库结构维护：新增表记录{0} => {1}", "business", "绿色通道");

            }
            #endregion

            #region 2024-03-07 业务转移
            if (DbHelperSQL.CheckDBVersion(20240307))
            {

                DbHelperSQL.CheckConfigKey("CALL_TRANSFER", "0", "配置是否支持业务转移（0：不启用 1：启用）");


                // Four separate checks add IS_TRANSFER and TRANSFER_FROM to ticket and ticket_log
                // independently. All four are nullable int columns with no default, so existing
                // rows read NULL.
                if (!DbHelperSQL.ExistsTableColumn("ticket", "IS_TRANSFER"))
                {
                    DbHelperSQL.ExecuteSql("ALTER TABLE [ticket] ADD [IS_TRANSFER] int");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "ticket", "IS_TRANSFER");
                }

                if (!DbHelperSQL.ExistsTableColumn("ticket", "TRANSFER_FROM"))
                {
                    DbHelperSQL.ExecuteSql("ALTER TABLE [ticket] ADD [TRANSFER_FROM] int");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "ticket", "TRANSFER_FROM");
                }

                if (!DbHelperSQL.ExistsTableColumn("ticket_log", "IS_TRANSFER"))
                {
                    DbHelperSQL.ExecuteSql("ALTER TABLE [ticket_log] ADD [IS_TRANSFER] int");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "ticket_log", "IS_TRANSFER");
                }

                if (!DbHelperSQL.ExistsTableColumn("ticket_log", "TRANSFER_FROM"))
                {
                    DbHelperSQL.ExecuteSql("ALTER TABLE [ticket_log] ADD [TRANSFER_FROM] int");
                    logger.InfoFormat("数据库结构维护：新增表字段{0}.{1}", "ticket_log", "TRANSFER_FROM");
                }
            }
            #endregion

            #region 2024-08-23 TV端样式配置
            if (DbHelperSQL.CheckDBVersion(20240823))
            {
                // Holds ten comma-separated colors in the order the description fixes, from the
                // overall background through the other-ticket-number text. For example, the first
                // value, #ff0000, is the overall background, and the third, #fff, uses three-digit
                // shorthand.
                DbHelperSQL.CheckConfigKey("TV_CLIENT_COLORS", "#ff0000,#d5f6ff,#fff,#d5f6ff,#ff0000,#0000ff,#990099,#990099,#ff0000,#006600", "注意顺序：整体背景，头部背景，叫号信息背景，底部背景，头部文字，底部时间文字，呼叫信息票号文字，呼叫信息窗口文字，呼叫信息呼叫票号，呼叫信息其他票号");
                // The _SHOW keys in this step all default to 0, so the date, head image and logo
                // stay hidden until set to 1.
                DbHelperSQL.CheckConfigKey("TV_CLIENT_DATE_SHOW", "0", "TV端综合屏底部时间是否显示：0不显示 1显示");
                DbHelperSQL.CheckConfigKey("TV_CLIENT_HEAD_AD", "", "TV端综合屏头部自定义图片");
                DbHelperSQL.CheckConfigKey("TV_CLIENT_HEAD_SHOW", "0", "TV端综合屏头部图片是否显示：0不显示 1显示");
                DbHelperSQL.CheckConfigKey("TV_CLIENT_LOGO", "", "TV端综合屏头部logo图片");
                DbHelperSQL.CheckConfigKey("TV_CLIENT_LOGO_SHOW", "0", "TV端综合屏头部LOGO是否显示：0不显示 1显示");
            }
            #endregion
        }
    }
}
