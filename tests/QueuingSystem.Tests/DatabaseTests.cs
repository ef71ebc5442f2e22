/*
 * Tests of the SDK's database layer, run on the tenant databases that DatabaseFixture keeps in a
 * temporary folder. Each test's constructor restores a copy of the schema as
 * DBUpdateManager.CheckUpdate leaves it, so every test starts from the same updated state. The
 * first fact rebuilds the unupdated schema itself to check CheckUpdate's work. The other tests
 * cover settings in the [system] table, window status and service mapping, ticket numbering and
 * listing, bookings, verification, and moving earlier days' tickets into ticket_log.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using QueuingSystemSDK;
using Xunit;

namespace QueuingSystem.Tests
{
    /// <summary>
    /// Joins xunit's "database" collection, which shares one DatabaseFixture (the folder and
    /// |DataDirectory|). Classes in one collection are not run in parallel, so the shared database
    /// files are never written by two tests at once.
    /// </summary>
    [Collection("database")]
    public class DatabaseTests
    {
        /// <summary>
        /// Tables missing after DatabaseFixture.Fresh() that CheckUpdate must create. Snapshot also
        /// dumps them after the base tables.
        /// </summary>
        private static readonly string[] createdTables = { "ticket_book", "ticket_exchange", "ticket_verify", "autocode", "v_ticket", "things",
            "tv_client", "system_log", "window_status", "SRV_ADDRESS", "SRV_MAPPING", "resources", "special_taxers" };

        /// <summary>
        /// Each entry is "table:col,col,..", naming columns CheckUpdate adds to an existing table.
        /// AddedColumns splits the entries into pairs.
        /// </summary>
        private static readonly string[] addedColumns = {
            "ticket:SEC_START_TIME,IS_LINK,IS_AUTO,IS_ENTERPRISE,ENTERPRISE_ID,NSFW_ID,RANK_USER_NAME,RANK_USER_PHONE,IS_TRANSFER,TRANSFER_FROM",
            "ticket_log:SYNC_STATUS,SYNC_DATE,SEC_START_TIME,IS_LINK,IS_AUTO,IS_ENTERPRISE,ENTERPRISE_ID,NSFW_ID,RANK_USER_NAME,RANK_USER_PHONE,IS_TRANSFER,TRANSFER_FROM",
            "window:SID,RANK_MODE,RANK_ADDRESS", "employee:NSFW_ID", "business:IS_SPECIAL", "window_status:CLIENT_IP",
            "system_log:WIN_UID,EMPLOYEE_UID,TKT_ID", "ticket_verify:PHONE", "special_taxers:taxer_sfz" };

        /// <summary>
        /// xunit builds a new instance for every test and every theory row. Each test therefore
        /// gets its own copy of the template, and rows inserted by one test never reach another.
        /// </summary>
        public DatabaseTests()
        {
            DatabaseFixture.Updated();
        }

        /// <summary>
        /// Flattens the entries. For example, "window:SID,RANK_MODE,RANK_ADDRESS" gives
        /// ["window","SID"], ["window","RANK_MODE"] and ["window","RANK_ADDRESS"].
        /// </summary>
        private static IEnumerable<string[]> AddedColumns()
        {
            return addedColumns.SelectMany(t => t.Split(':')[1].Split(',').Select(c => new[] { t.Split(':')[0], c }));
        }

        /// <summary>
        /// Columns and row count of every table, then the whole [system] table.
        /// </summary>
        private static string Snapshot()
        {
            // Only column names and row counts are kept for each table, plus every key and value
            // of [system]. A rerun that adds a column or a row, or changes a setting, alters the
            // text, but an in-place edit of another table's row would not.
            StringBuilder text = new StringBuilder();
            foreach (string table in new[] { "system", "ticket", "ticket_log", "business", "window", "window_business", "employee" }.Concat(createdTables))
            {
                DataTable rows = DatabaseFixture.Rows("", "select * from [" + table + "]");
                text.AppendLine(table + ":" + string.Join(",", rows.Columns.Cast<DataColumn>().Select(c => c.ColumnName)) + ":" + rows.Rows.Count);
            }
            foreach (system item in system.GetList("1=1 order by [KEY]"))
            {
                text.AppendLine(item.KEY + "=" + item.VALUE);
            }
            return text.ToString();
        }

        [Fact]
        public void CheckUpdateBuildsAFreshDatabaseAndRerunsChangeNothing()
        {
            // Replaces the constructor's updated copy with the database the sql scripts build.
            // Fresh writes only the .db files, so the .template the other tests copy from is
            // untouched.
            DatabaseFixture.Fresh();
            // Proves the tables and columns are absent beforehand, so the checks after CheckUpdate
            // measure its own work.
            Assert.DoesNotContain(createdTables, DbHelperSQL.ExistsTable);
            Assert.DoesNotContain(AddedColumns(), c => DbHelperSQL.ExistsTableColumn(c[0], c[1]));

            DBUpdateManager.CheckUpdate();
            Assert.All(createdTables, t => Assert.True(DbHelperSQL.ExistsTable(t), t));
            Assert.All(AddedColumns(), c => Assert.True(DbHelperSQL.ExistsTableColumn(c[0], c[1]), c[0] + "." + c[1]));
            Assert.Equal(80 + 1, system.GetList("").Count); // every key CheckUpdate declares, and DB_VERSION
            Assert.Equal("20240823", SystemControl.Get("DB_VERSION"));
            // On a fresh database CheckUpdate leaves exactly one business flagged IS_SPECIAL, and
            // its prefix is SP.
            Assert.Equal("SP", Assert.Single(business.GetList("IS_SPECIAL = 1", true)).PREFIX);

            string once = Snapshot();
            // Second and third runs must leave the snapshot unchanged, both with the version check
            // and with SkipCheckVersion set.
            DBUpdateManager.CheckUpdate();
            Assert.Equal(once, Snapshot());
            DBUpdateManager.SkipCheckVersion = true;
            try
            {
                DBUpdateManager.CheckUpdate();
            }
            finally
            {
                // SkipCheckVersion is static, so it is reset in finally to keep it from reaching
                // later tests even if CheckUpdate throws.
                DBUpdateManager.SkipCheckVersion = false;
            }
            Assert.Equal(once, Snapshot());
        }

        [Fact]
        public void CheckUpdateRunsOnlyTheStepsAfterTheRecordedVersion()
        {
            // Both keys are removed and DB_VERSION is set back to 20240307. The assertions then
            // expect only the step that declares TV_CLIENT_COLORS to run again, not the one that
            // declares BS_SHOW_GUIDE.
            new system().Delete("BS_SHOW_GUIDE");
            new system().Delete("TV_CLIENT_COLORS");
            SystemControl.Update("DB_VERSION", "20240307");

            DBUpdateManager.CheckUpdate();

            Assert.Null(SystemControl.Get("BS_SHOW_GUIDE"));
            Assert.NotNull(SystemControl.Get("TV_CLIENT_COLORS"));
            Assert.Equal("20240823", SystemControl.Get("DB_VERSION"));
        }

        [Fact]
        public void SystemControlUpdateAddsOrOverwritesAndGetFallsBackToTheDefault()
        {
            // Update inserts the key, and later calls overwrite it. Get with an int default parses
            // "7" and returns 5 for the unparsable "x". A blank value gives the string default.
            // GetFromDB returns the default for a key that does not exist. The final Single shows
            // that overwriting never adds a second row.
            SystemControl.Update("TEST_KEY", "7");
            Assert.Equal(7, SystemControl.Get("TEST_KEY", 0));
            SystemControl.Update("TEST_KEY", "x");
            Assert.Equal("x", new system("TEST_KEY").VALUE);
            Assert.Equal(5, SystemControl.Get("TEST_KEY", 5));
            SystemControl.Update("TEST_KEY", " ");
            Assert.Equal("d", SystemControl.Get("TEST_KEY", "d"));
            Assert.Equal("d", SystemControl.GetFromDB("NO_SUCH_KEY", "d"));
            Assert.Single(system.GetList("[KEY] = 'TEST_KEY'"));
        }

        [Fact]
        public void ReportWindowStatusKeepsOneRowPerWindow()
        {
            // The second report for window 3 must replace the first. One row remains, with the
            // later status and today's UPDATE_TIME.
            SystemControl.ReportWindowStatus(3, 9, (int)WindowStatus.OnLine);
            SystemControl.ReportWindowStatus(3, 9, (int)WindowStatus.OffLine);

            DataRow row = Assert.Single(DatabaseFixture.Rows("", "select * from [window_status] where WIN_UID = 3").Rows.Cast<DataRow>());
            Assert.Equal((int)WindowStatus.OffLine, Convert.ToInt32(row["STATUS"]));
            Assert.Equal(DateTime.Today, Convert.ToDateTime(row["UPDATE_TIME"]).Date);
        }

        [Theory]
        [InlineData("13800000001", null, "1", "优先")]
        [InlineData(null, "110101199001011234", "1", "特殊")] // no text of its own: SHOW_SPECIAL_TAG_TXT
        [InlineData("13900000000", "110101199001019999", "1", "")]
        [InlineData("13800000001", null, "0", "")]
        public void TryFindSpecialTextMatchesPhoneOrIdNumber(string phone, string idNumber, string showTag, string expected)
        {
            // Row 甲 matches on phone and has its own text. Row 乙 matches only on the ID number and
            // has a NULL special_text. A phone and ID that match neither row give "".
            // SHOW_SPECIAL_TAG "0" gives "" even when the phone matches.
            DatabaseFixture.Exec("", "insert into [special_taxers] (taxer_name,taxer_phone,special_text,taxer_sfz) values (N'甲','13800000001',N'优先',NULL),(N'乙',NULL,NULL,'110101199001011234')");
            SystemControl.Update("SHOW_SPECIAL_TAG", showTag);

            Assert.Equal(expected, SystemControl.TryFindSpecialText(phone, idNumber == null ? null : new IDCard { Code = idNumber }));
        }

        [Fact]
        public void WindowListsReadNullEnabledAndPriority()
        {
            // ENABLED and PRIORITY are left unset. Reading them back as null shows that a database
            // NULL reaches the model as null, not as 0.
            new window { UID = 1, NAME = "1号窗口" }.Add();
            new window_business { BIZ_UID = 2, WIN_UID = 1 }.Add();

            window win = Assert.Single(window.GetList("UID = 1"));
            Assert.Equal("1号窗口", win.NAME);
            Assert.Null(win.ENABLED);
            Assert.Null(Assert.Single(window_business.GetList("WIN_UID = 1")).PRIORITY);
        }

        [Fact]
        public void ServiceMappingGivesTheWindowsEnabledAddressesAndLedClients()
        {
            // S3's address is disabled. The mapping rows cover a disabled address, an empty
            // PARAMS, a disabled mapping and SRV_TYPE 3. Of all of them, the test expects only S1
            // and S2 with serials 3 and 4.
            DatabaseFixture.Exec("", "insert into [SRV_ADDRESS] (SRV_ID,ADDRESS,DISABLED) values ('S1','http://127.0.0.1:9001',0),('S2','http://127.0.0.1:9002',0),('S3','http://127.0.0.1:9003',1)");
            DatabaseFixture.Exec("", "insert into [SRV_MAPPING] (WIN_UID,SRV_ID,SRV_TYPE,PARAMS,DISABLED) values (1,'S1',2,'{\"serial\":3}',0),(1,'S2',2,'{\"serial\":4}',0)," +
                "(1,'S2',2,'',0),(1,'S3',2,'{\"serial\":5}',0),(1,'S1',2,'{\"serial\":6}',1),(1,'S1',3,'{\"serial\":7}',0)");
            SystemControl.Update("URL_LED_SERVICE", "http://127.0.0.1:9000");

            // Results are sorted before comparing because their order is not asserted. Window 2
            // has no mapping, so it expects URL_LED_SERVICE.
            Assert.Equal("http://127.0.0.1:9001,http://127.0.0.1:9002", string.Join(",", window.GetServiceAddress(1, ServiceType.LedWin).Split(',').OrderBy(a => a)));
            Assert.Equal(new[] { 3, 4 }, window.GetMappingParamsAsLedClient(1, ServiceType.LedWin).Select(c => c.serial).OrderBy(s => s));
            Assert.Equal("http://127.0.0.1:9000", window.GetServiceAddress(2, ServiceType.LedWin));
        }

        [Fact]
        public void TicketGetListKeepsTheWhereOrderAndLimit()
        {
            DatabaseFixture.AddTicket("A001", 0, "08:30:00", 1, ticket_status.waiting);
            DatabaseFixture.AddTicket("A002", 0, "08:10:00", 1, ticket_status.changed);
            DatabaseFixture.AddTicket("A003", 0, "08:20:00", 1, ticket_status.calling);
            DatabaseFixture.AddTicket("A004", 0, "09:00:00", 1, ticket_status.waiting);
            // A005 is yesterday's, has the earliest time and a matching status. Its absence from
            // the result shows this call leaves out earlier days. A003 is excluded by its status,
            // and A004 by the limit of 2.
            DatabaseFixture.AddTicket("A005", -1, "07:00:00", 1, ticket_status.waiting);

            List<ticket> list = ticket.GetList(" 1=1 AND STATUS IN(0,2) ORDER BY TKT_TIME ASC", 2, true);

            Assert.Equal(new[] { "A002 08:10:00", "A001 08:30:00" }, list.Select(t => t.TKT_ID + " " + t.TKT_TIME));
        }

        [Fact]
        public void TicketBookIsFoundByTodaysVerifyCodeOnly()
        {
            DateTime start = DateTime.Today.AddHours(9);
            ticket_book book = new ticket_book { UUID = "B1", DATE = DateTime.Today, BIZ_UID = 1, TIME_START = start, TIME_END = start.AddMinutes(30), VERIFY_CODE = "123456", STATUS = 0 };
            int uid = book.Add();
            // Add returns the new UID. Only today's booking is found by its verify code.
            // Yesterday's code yields a model whose UID stays 0.
            new ticket_book { UUID = "B0", DATE = DateTime.Today.AddDays(-1), VERIFY_CODE = "654321" }.Add();

            Assert.True(book.ExistsByUUID("B1"));
            Assert.False(book.ExistsByUUID("B9"));
            ticket_book found = new ticket_book("123456");
            Assert.Equal(uid, found.UID);
            Assert.Equal(start, found.TIME_START);
            Assert.Equal(0, new ticket_book("654321").UID);
        }

        [Fact]
        public void TheVerifiedPhoneIsReadThroughTheTicketItWasIssuedFor()
        {
            ticket t = TicketControl.CreateNewTicket(DatabaseFixture.AddBusiness("V", "实名业务"), false, false);
            ticket_verify verify = new ticket_verify { CODE = "330102198502022345", NAME = "李四", COMPARECODE = "BD1", PHONE = "13800000002", DATE = DateTime.Now };
            verify.UID = verify.Add();
            // Before SetTicket the verification row is linked to no ticket, so the ticket's phone
            // is the empty string.
            Assert.Equal("", t.getVerifyPhone());

            verify.SetTicket(t.UID);
            Assert.Equal("13800000002", t.getVerifyPhone());
        }

        [Fact]
        public void ThingsTransUpdateReplacesTheWholeTable()
        {
            things.TransUpdate(new List<things> { new things { id = 0, sssx_mc = "旧" }, new things { id = 1, sssx_mc = "旧" } });
            // The second list holds only id 0. Reading back a single row shows TransUpdate drops
            // rows that are not in the list rather than merging.
            things.TransUpdate(new List<things> { new things { id = 0, sssx_dm = "A1", sssx_mc = "发票代开" } });

            DataTable rows = DatabaseFixture.Rows("", "select * from [things]");
            Assert.Equal("发票代开", Assert.Single(rows.Rows.Cast<DataRow>())["sssx_mc"]);
        }

        [Fact]
        public void CreateNewTicketNumbersPerBusinessAndRestartsEachDay()
        {
            business a = DatabaseFixture.AddBusiness("A", "综合业务");
            business b = DatabaseFixture.AddBusiness("B", "发票业务");

            Assert.Equal("A001", TicketControl.CreateNewTicket(a, false, false).TKT_ID);
            Assert.Equal("A002", TicketControl.CreateNewTicket(a, false, false).TKT_ID);
            Assert.Equal("B001", TicketControl.CreateNewTicket(b, false, false).TKT_ID);
            // Moving A's LAST_UPDATE to yesterday makes the next A ticket restart at 001, while
            // today's A001 and A002 still exist. CountByStatus then counts all three A tickets,
            // duplicate number included.
            DatabaseFixture.Exec("", "update [autocode] set LAST_UPDATE = @p0 where PREFIX = 'A'", DateTime.Today.AddDays(-1));
            ticket vip = TicketControl.CreateNewTicket(a, true, false);

            Assert.Equal("A001", vip.TKT_ID);
            Assert.Equal("00:00:00", vip.TKT_TIME);
            Assert.Equal(1, vip.CountByStatus(b.UID));
            Assert.Equal(3, vip.CountByStatus(a.UID));
        }

        [Theory]
        [InlineData("0", "Y001")]
        [InlineData("1", "YA001")]
        public void CreateBookTicketNumbersByTheBookingPrefix(string withBusinessPrefix, string expected)
        {
            // With "0" the number is the booking prefix Y plus a counter (Y001). With "1" the
            // business prefix follows it (YA001).
            SystemControl.Update("TICKET_BOOK_CON_PRE", withBusinessPrefix);

            ticket t = TicketControl.CreateBookTicket(DatabaseFixture.AddBusiness("A", "综合业务"), "Y");

            ticket stored = Assert.Single(ticket.GetList("", 0, true));
            Assert.Equal(expected, stored.TKT_ID);
            Assert.Equal((int)ticket_status.unchange, stored.STATUS);
            Assert.Equal(1, stored.IS_LINK);
            Assert.Equal(t.UID, stored.UID);
        }

        [Fact]
        public void BackupTicketsMovesEarlierDaysIntoTheLog()
        {
            business a = DatabaseFixture.AddBusiness("A", "综合业务");
            DatabaseFixture.Exec("", "insert into [employee] (ID,NAME) values ('E01',N'张三')");
            DateTime start = DateTime.Today.AddDays(-1).AddHours(9);
            ticket old = DatabaseFixture.AddTicket("A001", -1, "08:30:00", a.UID, ticket_status.complete);
            // AddTicket sets none of these fields. A raw update gives yesterday's ticket a window,
            // an employee, three times and an NSFW_ID for the backup to carry over.
            DatabaseFixture.Exec("", "update [ticket] set WIN_ID = 2, EMP_UID = (select UID from [employee] where ID = 'E01'), START_TIME = @p0, SEC_START_TIME = @p1, END_TIME = @p2, NSFW_ID = 'N07' where UID = @p3",
                start, start.AddMinutes(2), start.AddMinutes(5), old.UID);
            ticket today = TicketControl.CreateNewTicket(a, false, false);

            TicketControl.BackupTickets();

            // After BackupTickets only today's ticket is left in [ticket]. The log row keeps the
            // old ticket's UID, with the business prefix and name and the employee ID and name
            // filled in.
            Assert.Equal(today.UID, Assert.Single(ticket.GetList("", 0, false)).UID);
            ticket_log log = new ticket_log();
            log.GetModel(old.UID);
            Assert.Equal("A001 08:30:00 2 A 综合业务 E01 张三", string.Join(" ", log.TKT_ID, log.TKT_TIME, log.WIN_ID, log.BIZ_PREFIX, log.BIZ_NAME, log.EMP_ID, log.EMP_NAME));
            Assert.Equal(start, log.START_TIME);
            Assert.Equal(start.AddMinutes(5), log.END_TIME);
            Assert.Equal(DateTime.Today.AddDays(-1), log.TKT_DATE);
            Assert.Equal("N07", DatabaseFixture.Rows("", "select NSFW_ID from [ticket_log] where UID = @p0", old.UID).Rows[0][0]);

            // A log entry loaded by its UID and saved again keeps its times.
            ticket_log loaded = new ticket_log(old.UID);
            loaded.STATUS = (int)ticket_status.waiting;
            Assert.True(loaded.Update());
            // The model is reloaded into the other instance so the times compared are the stored
            // ones, not the values held in memory.
            log.GetModel(old.UID);
            Assert.Equal(start.AddMinutes(2), log.SEC_START_TIME);
            Assert.Equal(start.AddMinutes(5), log.END_TIME);
        }
    }
}
