/*
 * Tests build each request Hashtable from a "key=value;…" string and validate it through Checked,
 * which asserts success 0 and hands back the same handler so the operation method runs on that
 * instance. They then assert on the response fields and on rows read back with DatabaseFixture.
 * The constructor seeds the center database before every test with three units, two roles and
 * three users, one of them already deleted. Ticket and business rows are added per test.
 */
using System;
using System.Collections;
using System.Data;
using QueuingSystemSDK;
using QueuingSystemSDK.Entity.Center;
using Xunit;

namespace QueuingSystem.Tests
{
    /// <summary>
    /// The *ForApi handlers as a caller runs them: CheckInParam, then the handler's own method, on the default
    /// and "center" databases.
    /// </summary>
    [Collection("database")]
    public class ApiHandlerTests
    {
        /// <summary>
        /// A request fragment that passes validation for unit U1. Tests append the ticket origin
        /// and the business code or booking times to it.
        /// </summary>
        private const string Person = "unit_code=U1;person_name=张三;person_id=110101199001011234;person_phoneNum=13800000001;person_taxCode=91110000X;person_comName=某公司";

        /// <summary>
        /// xUnit builds a new instance for each test, so these inserts run before every test. U3
        /// has no address or IPs, and user u2 starts out deleted. The test at 803 shows that user
        /// IDs follow insertion order: u1 is 1 and u3 is 3.
        /// </summary>
        public ApiHandlerTests()
        {
            DatabaseFixture.Updated();
            DatabaseFixture.Exec("center", "insert into [tax_unit] (id,name,govt_code,govt_name,address,database_ip,ip) values " +
                "('U1',N'第一办税厅','G1',N'一局',N'一路1号','10.0.0.1','127.0.0.1'),('U2',N'第二办税厅','G2',N'二局',N'二路2号','10.0.0.2',NULL),('U3',N'服务点','G3',N'三局',NULL,NULL,NULL)");
            DatabaseFixture.Exec("center", "insert into [roles] (role_id,role_name) values (1,N'管理员'),(2,N'操作员')");
            DatabaseFixture.Exec("center", "insert into [users] (username,unit_code,role_id,is_deleted) values ('u1','U1',1,0),('u2','U2',2,1),('u3','U2',1,0)");
        }

        /// <summary>
        /// "key=value;key=value" as the request Hashtable of strings.
        /// </summary>
        private static Hashtable Request(string pairs)
        {
            Hashtable request = new Hashtable();
            foreach (string pair in pairs.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Splits at the first '=', so "unit_code=" gives an empty string value and later
                // '=' signs stay in the value. A pair with no '=' makes Substring throw, and a
                // repeated key keeps its last value.
                request[pair.Substring(0, pair.IndexOf('='))] = pair.Substring(pair.IndexOf('=') + 1);
            }
            return request;
        }

        /// <summary>
        /// Any validation failure stops the test here, before the operation method is reached.
        /// </summary>
        private static T Checked<T>(T api, string pairs) where T : ApiBase
        {
            Assert.Equal(0, api.CheckInParam(Request(pairs)).success);
            return api;
        }

        /// <summary>
        /// Maps a business code of unit U1 to things_uid 11 and the given business. The booking
        /// test expects 11 to reach ticket_book.
        /// </summary>
        private static void MapBusiness(string bizCode, int businessUid)
        {
            DatabaseFixture.Exec("center", "insert into [biz_things] (unit_code,biz_code,things_uid,business_uid) values ('U1',@p0,11,@p1)", bizCode, businessUid);
        }

        /// <summary>
        /// Each row holds one bad or missing value. Examples are a vip of 2, a booking ending after
        /// midnight of its start day, a missing ticket_uid, an empty unit_code and a non-numeric
        /// page number. The third column names the parameter the error message must mention.
        /// </summary>
        [Theory]
        [InlineData(typeof(OfferTicketForApi), Person + ";tktOrigin_identify=1;biz_code=B01;vip=2", "vip")]
        [InlineData(typeof(OfferTicketBookForApi), Person + ";tktOrigin_identify=3;biz_code=B01;book_time_start=2030-01-01 23:00:00;book_time_end=2030-01-02 00:30:00", "book_time_end")]
        [InlineData(typeof(QueuingStateForApi), "unit_code=U1", "ticket_uid")]
        [InlineData(typeof(UnitDeleteForApi), "unit_code=", "unit_code")]
        [InlineData(typeof(UnitEditForApi), "unit_code=U1;govt_name=", "govt_name")]
        [InlineData(typeof(UnitListGetForApi), "page_index=first", "page_index")]
        [InlineData(typeof(UserDeleteForApi), "user_name=u1", "user_uid")]
        [InlineData(typeof(UserListGetForApi), "page_index=1;page_num=ten", "page_num")]
        public void CheckInParamNamesTheWrongParameter(Type handler, string pairs, string parameter)
        {
            // The handlers are built with their parameterless constructors and called through
            // ApiBase only.
            ApiResponse response = ((ApiBase)Activator.CreateInstance(handler)).CheckInParam(Request(pairs));

            Assert.Equal(1, response.success);
            Assert.Equal(ApiResponse.GetParamErr(parameter).message, response.message);
        }

        /// <summary>
        /// GetBusiness must succeed before OfferTicket is called; the cast narrows the base
        /// response to read ticket_num and waiting_num.
        /// </summary>
        private static OfferTicketForApi.Response Offer(string origin, string bizCode)
        {
            OfferTicketForApi api = Checked(new OfferTicketForApi(), Person + ";tktOrigin_identify=" + origin + ";biz_code=" + bizCode);
            Assert.Equal(0, api.GetBusiness().success);
            return (OfferTicketForApi.Response)api.OfferTicket();
        }

        [Fact]
        public void OfferTicketIssuesTicketsForTheMappedOrGivenBusiness()
        {
            business a = DatabaseFixture.AddBusiness("A", "综合业务");
            MapBusiness("B01", a.UID);

            // Origin 1 resolves biz_code through the biz_things mapping, while origin 2 passes the
            // business UID itself. Both land on business A.
            OfferTicketForApi.Response first = Offer("1", "B01");
            OfferTicketForApi.Response second = Offer("2", a.UID.ToString());

            // Numbers run per business prefix, and waiting_num counts the new ticket itself: 1
            // after the first ticket, then 2.
            Assert.Equal("A001 1 A002 2", string.Join(" ", first.ticket_num, first.waiting_num, second.ticket_num, second.waiting_num));
            Assert.Equal(2, ticket.GetList("BIZ_UID = " + a.UID + " AND STATUS = 0", 0, true).Count);
        }

        /// <summary>
        /// An unmapped code under origin 1 fails GetBusiness with 2. An unknown UID under origin 2
        /// passes GetBusiness with 0 yet still makes OfferTicket report biz_code. Neither case
        /// creates a ticket.
        /// </summary>
        [Theory]
        [InlineData("1", "B99", 2)]
        [InlineData("2", "99", 0)]
        public void OfferTicketRefusesAnUnknownBusiness(string origin, string bizCode, int getBusiness)
        {
            OfferTicketForApi api = Checked(new OfferTicketForApi(), Person + ";tktOrigin_identify=" + origin + ";biz_code=" + bizCode);

            Assert.Equal(getBusiness, api.GetBusiness().success);
            Assert.Equal(ApiResponse.GetParamErr("biz_code").message, api.OfferTicket().message);
            Assert.Empty(ticket.GetList("", 0, false));
        }

        /// <summary>
        /// A 30-minute slot starting at 09:00, the given number of days from today; a negative
        /// count puts it in the past.
        /// </summary>
        private static string Booking(int days, string bizCode)
        {
            DateTime start = DateTime.Today.AddDays(days).AddHours(9);
            return Person + ";tktOrigin_identify=3;biz_code=" + bizCode + ";book_time_start=" + start.ToString("yyyy-MM-dd HH:mm:ss") + ";book_time_end=" + start.AddMinutes(30).ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// The six-digit change code is stored as verify_code. The row's date is the slot's day,
        /// and expire_time is the slot's end: 09:30 tomorrow.
        /// </summary>
        [Fact]
        public void OfferTicketBookStoresTheBookingUnderItsChangeCode()
        {
            MapBusiness("B01", 2);

            OfferTicketBookForApi.Response response = (OfferTicketBookForApi.Response)Checked(new OfferTicketBookForApi(), Booking(1, "B01")).InsertBookData();

            Assert.Equal(0, response.success);
            Assert.Matches("^[0-9]{6}$", response.change_code);
            DataRow row = DatabaseFixture.Rows("center", "select * from [ticket_book] where verify_code = @p0", response.change_code).Rows[0];
            DateTime start = DateTime.Today.AddDays(1).AddHours(9);
            Assert.Equal("U1 11 2 3 张三", string.Join(" ", row["id"], row["things_uid"], row["business_uid"], row["origin_identify_uid"], row["name"]));
            Assert.Equal(start.Date, Convert.ToDateTime(row["date"]));
            Assert.Equal(start.AddMinutes(30), Convert.ToDateTime(row["expire_time"]));
        }

        /// <summary>
        /// A slot from yesterday is refused with 3 and an unmapped code with 2; in both cases no
        /// booking row is written.
        /// </summary>
        [Theory]
        [InlineData(-1, "B01", 3)]
        [InlineData(1, "B99", 2)]
        public void OfferTicketBookRefusesPastSlotsAndUnofferedBusiness(int days, string bizCode, int expected)
        {
            MapBusiness("B01", 2);

            Assert.Equal(expected, Checked(new OfferTicketBookForApi(), Booking(days, bizCode)).InsertBookData().success);
            Assert.Equal(0, DatabaseFixture.Rows("center", "select * from [ticket_book]").Rows.Count);
        }

        /// <summary>
        /// The status and window are written straight into the first ticket. A calling ticket
        /// reports 1 with window "5号窗口", while an abandoned one reports 0 with no window.
        /// last_ticket is A002 and waiting_num is 1 because the second ticket is still waiting.
        /// </summary>
        [Theory]
        [InlineData(ticket_status.calling, 1, "正在呼叫", "5号窗口")]
        [InlineData(ticket_status.abandoned, 0, "弃号", null)]
        public void QueuingStateReportsTheTicketsStatusAndQueue(ticket_status status, int reported, string name, string window)
        {
            business a = DatabaseFixture.AddBusiness("A", "综合业务");
            new window { UID = 5, NAME = "5号窗口", ENABLED = 1 }.Add();
            ticket first = TicketControl.CreateNewTicket(a, false, false);
            TicketControl.CreateNewTicket(a, false, false);
            DatabaseFixture.Exec("", "update [ticket] set STATUS = @p0, WIN_ID = 5 where UID = @p1", (int)status, first.UID);

            QueuingStateForApi.Response response = (QueuingStateForApi.Response)Checked(new QueuingStateForApi(), "unit_code=U1;ticket_uid=" + first.UID).QueuingState();

            Assert.Equal(0, response.success);
            Assert.Equal(reported, response.ticket_status);
            Assert.Equal(name, response.ticket_status_name);
            Assert.Equal(window, response.window_num);
            Assert.Equal("A002", response.last_ticket);
            Assert.Equal(1, response.waiting_num);
        }

        [Fact]
        public void QueuingStateRefusesATicketOfAnotherDay()
        {
            // A waiting ticket dated one day back, which QueuingState refuses with code 10.
            ticket old = DatabaseFixture.AddTicket("A001", -1, "08:30:00", 1, ticket_status.waiting);

            Assert.Equal(10, Checked(new QueuingStateForApi(), "unit_code=U1;ticket_uid=" + old.UID).QueuingState().success);
        }

        /// <summary>
        /// Deleting U1 succeeds and leaves 2 of the 3 seeded units. The unknown U9 gives 1 and
        /// leaves all 3.
        /// </summary>
        [Theory]
        [InlineData("U1", 0, 2)]
        [InlineData("U9", 1, 3)]
        public void UnitDeleteRemovesOnlyAnExistingUnit(string code, int expected, int left)
        {
            Assert.Equal(expected, Checked(new UnitDeleteForApi(), "unit_code=" + code).UnitDelete().success);

            Assert.False(new CenterTaxUnit().Exists(code));
            Assert.Equal(left, DatabaseFixture.Rows("center", "select * from [tax_unit]").Rows.Count);
        }

        /// <summary>
        /// Only unit_name and unit_address are sent, so govt_code, govt_name and database_ip keep
        /// their seeded values. Editing the unknown U9 gives 1.
        /// </summary>
        [Fact]
        public void UnitEditOverwritesOnlyTheFieldsSent()
        {
            Assert.Equal(0, Checked(new UnitEditForApi(), "unit_code=U1;unit_name=新大厅;unit_address=新路8号").UnitEdit().success);
            Assert.Equal(1, Checked(new UnitEditForApi(), "unit_code=U9;unit_name=新大厅").UnitEdit().success);

            CenterTaxUnit unit = new CenterTaxUnit("U1");
            Assert.Equal("新大厅 G1 一局 新路8号 10.0.0.1", string.Join(" ", unit.name, unit.govt_code, unit.govt_name, unit.address, unit.database_ip));
        }

        [Fact]
        public void UnitListGetPagesTheUnitsMatchingTheName()
        {
            // The name filter matches U1 and U2 but not U3. With one unit per page, page 2 holds
            // only U2, so pages count from 1.
            UnitListGetForApi.Response response = (UnitListGetForApi.Response)Checked(new UnitListGetForApi(), "page_index=2;page_num=1;unit_name=办税厅").UnitListGet();

            UnitListGetForApi.Unit unit = Assert.Single(response.result);
            Assert.Equal("U2 第二办税厅 G2 二局 二路2号 10.0.0.2", string.Join(" ", unit.unit_code, unit.unit_name, unit.govt_code, unit.govt_name, unit.unit_address, unit.database_ip));
            // U2 was seeded with a NULL ip.
            Assert.Null(unit.ip);
        }

        [Fact]
        public void UserDeleteMarksTheUserDeletedOnce()
        {
            // The first call marks u1 deleted; the second finds it already deleted and returns 1.
            Assert.Equal(0, Checked(new UserDeleteForApi(), "user_uid=1").DeleteLogic().success);
            Assert.Equal(1, Checked(new UserDeleteForApi(), "user_uid=1").DeleteLogic().success);

            // The 2 rows are u1 and u2, which was seeded as deleted.
            Assert.Equal(2, DatabaseFixture.Rows("center", "select * from [users] where is_deleted = 1").Rows.Count);
        }

        [Fact]
        public void UserListGetSkipsDeletedUsersAndNamesUnitAndRole()
        {
            // "第二" matches only unit U2, whose users are the deleted u2 and u3. Only u3 comes
            // back, with role 1's name.
            UserListGetForApi.Response response = (UserListGetForApi.Response)Checked(new UserListGetForApi(), "unit_name=第二").UserListGet();

            UserListGetForApi.User user = Assert.Single(response.result);
            Assert.Equal("3 u3 U2 第二办税厅 1 管理员", string.Join(" ", user.user_uid, user.username, user.unit_code, user.unit_name, user.role_id, user.role_name));
        }
    }
}
