/*
 * Runs TvStatusPoller.Refresh, the TV screen's refresh, against a QueuingSystemService process
 * that TvServiceProcess runs on ports 47341 and 47342. The "database" collection keeps these tests
 * from running alongside other database tests. The first test seeds businesses, windows, tickets
 * in five states and display settings, then checks what the view model shows. The second drops the
 * ticket table and checks that the failure leaves the view model untouched.
 */
using System;
using System.Linq;
using QueuingSystemSDK;
using TvClient.WPF;
using Xunit;

namespace QueuingSystem.Tests
{
    /// <summary>
    /// QueuingSystemService.exe on ports of its own for the TV screen's tests.
    /// </summary>
    public sealed class TvServiceProcess : ServiceProcess
    {
        /// <summary>
        /// The port here must match the first port passed to the base constructor.
        /// </summary>
        public const string Address = "http://127.0.0.1:47341/QueuingSystemService";

        public TvServiceProcess() : base(47341, 47342)
        {
        }
    }

    /// <summary>
    /// The screen's refresh (TvStatusPoller, as MainForm's timer calls it) against the running service.
    /// </summary>
    [Collection("database")]
    public class TvClientTests : IClassFixture<TvServiceProcess>
    {
        public TvClientTests(TvServiceProcess service)
        {
            // xUnit builds a new instance for each test, so this runs before every test.
            DatabaseFixture.Updated();
        }

        [Fact]
        public void TheScreenShowsTheQueueFromTheService()
        {
            business a = DatabaseFixture.AddBusiness("A", "综合业务");
            business b = DatabaseFixture.AddBusiness("B", "发票业务");
            // Windows 1 and 2 are the names the assigned tickets show; tickets without a window
            // show an empty name.
            DatabaseFixture.Exec("", "insert into [window] (UID,NAME,ENABLED) values (1,@p0,1),(2,@p1,1)", "1号窗口", "2号窗口");
            DatabaseFixture.AddTicket("A001", 0, "09:00:00", a.UID, ticket_status.waiting);
            DatabaseFixture.AddTicket("B001", 0, "09:01:00", b.UID, ticket_status.changed);
            DatabaseFixture.AddTicket("A002", 0, "09:02:00", a.UID, ticket_status.calling);
            DatabaseFixture.AddTicket("B002", 0, "09:03:00", b.UID, ticket_status.dealing);
            DatabaseFixture.AddTicket("A003", 0, "09:04:00", a.UID, ticket_status.abandoned);
            // A002 started two minutes ago and B002 one minute ago. The expected order puts B002
            // first, then A002, then the tickets without a window in the order they were taken.
            DatabaseFixture.Exec("", "update [ticket] set WIN_ID=1, START_TIME=@p0 where TKT_ID='A002'", DateTime.Now.AddMinutes(-2));
            DatabaseFixture.Exec("", "update [ticket] set WIN_ID=2, START_TIME=@p0 where TKT_ID='B002'", DateTime.Now.AddMinutes(-1));
            SystemControl.Update("TV_CLIENT_TITLE", "办税服务厅");
            SystemControl.Update("TV_CLIENT_LOGO", "/tmp/logo.png");
            SystemControl.Update("TV_CLIENT_LOGO_SHOW", "1");
            SystemControl.Update("TV_CLIENT_DATE_SHOW", "1");

            MainFormVM vm = new MainFormVM();
            new TvStatusPoller(TvServiceProcess.Address).Refresh(vm);

            Assert.Equal("办税服务厅", vm.Title);
            Assert.Equal(10, vm.TV_CLIENT_NUMS);
            // An unassigned ticket has an empty WIN_NAME, which leaves two spaces between its ID
            // and business name.
            Assert.Equal(new[]
            {
                "B002 2号窗口 发票业务 dealing",
                "A002 1号窗口 综合业务 calling",
                "A001  综合业务 waiting",
                "B001  发票业务 changed",
                "A003  综合业务 abandoned"
            }, vm.WaitingTickets.Select(t => t.TKT_ID + " " + t.WIN_NAME + " " + t.BIZ_NAME + " " + t.STATUS));
            Assert.True(vm.IsShowLogo && vm.IsShowDate);
            Assert.False(vm.HasHeadADImage || vm.HasFootADImage);
            Assert.StartsWith(DateTime.Today.ToString("yyyy-MM-dd"), vm.DateLabelContent);
            Assert.Equal(100, vm.TV_CLIENT_VOLUME);
        }

        [Fact]
        public void AFailingStatusLeavesTheScreenAsItWas()
        {
            // With the ticket table gone, the service's status query fails.
            DatabaseFixture.Exec("", "drop table [ticket]");
            MainFormVM vm = new MainFormVM();

            // The failure reaches the caller as a plain Exception, and its message names the
            // missing table.
            Exception ex = Assert.Throws<Exception>(() => new TvStatusPoller(TvServiceProcess.Address).Refresh(vm));
            Assert.Contains("ticket", ex.Message);
            // Title and WaitingTickets are still null, so Refresh assigned nothing before the
            // failure.
            Assert.Null(vm.Title);
            Assert.Null(vm.WaitingTickets);
        }
    }
}
