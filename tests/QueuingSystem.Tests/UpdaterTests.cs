/*
 * Tests the updater tools against an UpdateServer.Server that UpdateServerFixture starts on a free
 * loopback port. The server serves a fresh temporary folder, and the fixture deletes that folder
 * on dispose. The service test publishes a zip for each of two versions and runs ServiceUpdater
 * with base64 arguments. It then checks that files are replaced while the local config stays, and
 * that a locked app file fails the update with an IOException. The client test reads a version
 * answer with JavaScriptSerializer as CheckUpdate does. The last test runs UpdateHelper.RunCheck
 * in a separate AppDomain and decodes the updater's argument as Program.Main does.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Web.Script.Serialization;
using QueuingSystemSDK;
using Updater;
using Xunit;

namespace QueuingSystem.Tests
{
    /// <summary>The update server stand-in on a free 127.0.0.1 port, serving a temporary package folder.</summary>
    public class UpdateServerFixture : IDisposable
    {
        public readonly string Url;
        /// <summary>
        /// The GUID in the name keeps separate runs from sharing or deleting each other's folder.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "qs-updates-" + Guid.NewGuid().ToString("N"));
        private readonly UpdateServer.Server server;

        public UpdateServerFixture()
        {
            // Binding to port 0 lets the OS pick a free port, which is released before the server
            // binds it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new UpdateServer.Server(port, Folder);
            server.Start();
            Url = "http://127.0.0.1:" + port + "/";
        }

        /// <summary>Places a package file at <product>/<version>/<fileName> and returns the folder holding it.</summary>
        public string Publish(string product, string version, string fileName)
        {
            // Only the folder is created; the caller writes or zips the file to the returned path.
            string dir = Path.Combine(Folder, product, version);
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, fileName);
        }

        public void Dispose()
        {
            server.Dispose();
            // The folder is deleted recursively, after the server that serves from it is disposed.
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>The updater and the SDK's UpdateHelper against the update server stand-in.</summary>
    public class UpdaterTests : IClassFixture<UpdateServerFixture>
    {
        private readonly UpdateServerFixture server;

        public UpdaterTests(UpdateServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// Every ServiceUpdater argument is passed as base64 of the UTF-8 text.
        /// </summary>
        private static string B64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        // The service mode's arguments as Program.Main hands them over; each version in its own update folder.
        [Fact]
        public void ServiceUpdateUnzipsEachServedVersionOverTheAppFolder()
        {
            string root = Path.Combine(server.Folder, "service");
            string app = Path.Combine(root, "app");
            Directory.CreateDirectory(app);
            // The config is written only in the app folder and is never in a zip. The final check
            // shows the update left it alone.
            File.WriteAllText(Path.Combine(app, "QueuingSystemService.exe.config"), "local");
            foreach (string version in new[] { "1.0.0.0", "1.1.0.0" })
            {
                string content = Path.Combine(root, "content");
                Directory.CreateDirectory(Path.Combine(content, "sql"));
                File.WriteAllText(Path.Combine(content, "QueuingSystemService.exe"), version);
                File.WriteAllText(Path.Combine(content, "sql", "default.sql"), version);
                // The zip goes under product/version, which is what the
                // files/QueuingSystemService/<version>/update.zip URL points to.
                ZipFile.CreateFromDirectory(content, server.Publish("QueuingSystemService", version, "update.zip"));
                // Deleting the content folder makes the next version's zip start from nothing.
                Directory.Delete(content, true);
                string updateDir = Path.Combine(root, "update", version);
                Directory.CreateDirectory(updateDir);

                new ServiceUpdater(B64("QueuingSystemService"), B64(updateDir), B64(app), B64("QueuingSystemService"), B64(version),
                    B64(server.Url + "files/QueuingSystemService/" + version + "/update.zip"), B64("false"), B64("null")).UpdateProcess();

                Assert.Equal(version, File.ReadAllText(Path.Combine(app, "QueuingSystemService.exe")));
                Assert.Equal(version, File.ReadAllText(Path.Combine(app, "sql", "default.sql")));
                Assert.Equal(new[] { updateDir }, Directory.GetDirectories(Path.Combine(root, "update")));
            }
            Assert.Equal("local", File.ReadAllText(Path.Combine(app, "QueuingSystemService.exe.config")));

            // A file of the app that cannot be replaced fails the update instead of leaving it half copied.
            string last = Path.Combine(root, "update", "1.1.0.0");
            // FileShare.None holds the exe open, so the updater cannot overwrite it while this
            // stream lives.
            using (new FileStream(Path.Combine(app, "QueuingSystemService.exe"), FileMode.Open, FileAccess.Read, FileShare.None))
            {
                Assert.ThrowsAny<IOException>(() => new ServiceUpdater(B64("QueuingSystemService"), B64(last), B64(app), B64("QueuingSystemService"), B64("1.1.0.0"),
                    B64(server.Url + "files/QueuingSystemService/1.1.0.0/update.zip"), B64("false"), B64("null")).UpdateProcess());
            }
        }

        // The client mode's query: CheckUpdate reads the answer into ApiResponse<VersionsPackage> with JavaScriptSerializer and, when
        // code is 0 and data.version is newer (NewerVersion), downloads data.path; else it shows message. Under Mono
        // VersionUpdateManager does not load (its WindowControl field is a WPF window), so NewerVersion is not called here.
        [Theory]
        [InlineData("TicketClient", 0, "1.10.0.0")]
        [InlineData("TvClient", 1, null)]
        public void ClientVersionQueryAgainstTheUpdateServer(string product, int code, string version)
        {
            File.WriteAllText(server.Publish("TicketClient", "1.2.0.0", "TicketClient.msi"), "1.2.0.0");
            File.WriteAllText(server.Publish("TicketClient", "1.10.0.0", "TicketClient.msi"), "1.10.0.0");
            // The placeholders are filled in the same way the client fills them, with the product
            // and "common".
            string url = (server.Url + "version/{PRODUCT_KEY}/{BS_TAX_REGNUM}").Replace("{PRODUCT_KEY}", product).Replace("{BS_TAX_REGNUM}", "common");
            using (WebClient wc = new WebClient())
            {
                var model = new JavaScriptSerializer().Deserialize<ApiResponse<VersionsPackage>>(wc.DownloadString(url));

                Assert.Equal(code, model.code);
                Assert.NotEmpty(model.message);
                // TvClient has nothing published, so its answer carries code 1 and no data.
                Assert.Equal(version, model.data?.version);
                if (version != null)
                {
                    // data.path downloads the published package, whose content is its version
                    // text.
                    Assert.Equal(version, wc.DownloadString(model.data.path));
                }
            }
        }

        // In a domain whose entry assembly is an exe beside QueuingSystemUpdater.exe (the kiosk in production;
        // here UpdateServer.exe, whose Main stops at once without arguments), RunCheck starts the updater.
        [Fact]
        public void RunCheckStartsTheUpdaterWithTheUpdateInfoMainDecodes()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // This is a relative path from the test output to the kiosk's build output. The
            // asserts check that the updater sits there and that TicketClient.exe is version
            // 1.0.0.0.
            string kioskOutput = Path.Combine(dir, "../../../../../TicketClient/bin/Debug/net48");
            Assert.True(File.Exists(Path.Combine(kioskOutput, "QueuingSystemUpdater.exe")));
            Assert.Equal(new Version(1, 0, 0, 0), AssemblyName.GetAssemblyName(Path.Combine(kioskOutput, "TicketClient.exe")).Version);
            // The new domain shares the test's base directory and config file.
            AppDomain kiosk = AppDomain.CreateDomain("kiosk", null, new AppDomainSetup
            {
                ApplicationBase = dir,
                ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile
            });
            try
            {
                // ExecuteAssembly makes UpdateServer.exe the domain's entry assembly. Its Main
                // ends in an exception without arguments, which is expected here.
                Assert.ThrowsAny<Exception>(() => kiosk.ExecuteAssembly(Path.Combine(dir, "UpdateServer.exe")));
                // RunCheck runs inside the kiosk domain. Its results come back as strings through
                // SetData and GetData.
                kiosk.DoCallBack(RunCheck);
                Assert.Equal(Path.Combine(dir, "QueuingSystemUpdater.exe"), kiosk.GetData("file"));

                // as Program.Main decodes args[0]
                var paramStr = Encoding.UTF8.GetString(Convert.FromBase64String((string)kiosk.GetData("arguments")));
                var info = new JavaScriptSerializer().Deserialize<UpdateInfo>(paramStr);

                Assert.Equal("UpdateServer", info.AppName);
                Assert.Equal(Path.Combine(dir, "UpdateServer.exe"), info.AppStartupPath);
                // This is the current version passed to RunCheck.
                Assert.Equal("1.2.0.0", info.AppCurrentVersion);
                Assert.Equal("http://127.0.0.1:1/version/TicketClient/中山", info.UpdateUrl);
                Assert.False(info.IsService);
                Assert.Equal(Path.Combine(dir, "QueuingSystemUpdater.exe"), info.UpdaterStartupPath);
            }
            finally
            {
                // Unloading in finally removes the domain even when an assert fails.
                AppDomain.Unload(kiosk);
            }
        }

        private static void RunCheck()
        {
            // The using block disposes the Process handle. The updater's file name and arguments
            // are read from StartInfo before it is stopped.
            using (Process updater = UpdateHelper.RunCheck("http://127.0.0.1:1/version/TicketClient/中山", "1.2.0.0", false))
            {
                AppDomain.CurrentDomain.SetData("file", updater.StartInfo.FileName);
                AppDomain.CurrentDomain.SetData("arguments", updater.StartInfo.Arguments);
                try
                {
                    // Kill stops the updater that was started. InvalidOperationException, thrown
                    // if it has already exited, is ignored.
                    updater.Kill();
                }
                catch (InvalidOperationException)
                {
                }
            }
        }
    }
}
