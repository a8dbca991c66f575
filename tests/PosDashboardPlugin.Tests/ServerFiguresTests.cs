/*
 * Runs TalrodexServerManager.GetInitialData against SalesServer in this process, seeded with a
 * fixed set of sales rows, and checks which rows each grouping and period counts. Each test gets
 * its own config folder through XDG_CONFIG_HOME. Figures writes config.xml pointing at a free port
 * and writes the rows as JSON, and the server lives only for that one call, always asked about
 * cashier Cashier, cash register 1 and till shift Shift. Failures are checked through the front's
 * error messages, the log lines and PluginShutdownException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using Resto.Front.Api.InMemory;
using Resto.Front.Api.VELRERIA.PosDashboardPlugin.Dashboard;
using Resto.Front.Api.VELRERIA.PosDashboardPlugin.TalrodexServer;
using Xunit;

namespace Resto.Front.Api.VELRERIA.PosDashboardPlugin.Tests
{
    /// <summary>
    /// TalrodexServerManager against the back-office server stand-in on a free localhost port, with
    /// config.xml in a temporary ApplicationData ($XDG_CONFIG_HOME under Mono).
    /// </summary>
    public class ServerFiguresTests : IDisposable
    {
        /// <summary>
        /// Fresh ids on each run; Other serves both as another cashier's id and as another shift's
        /// id.
        /// </summary>
        private static readonly User Cashier = new User { Id = Guid.NewGuid() };
        private static readonly string Shift = Guid.NewGuid().ToString();
        private static readonly string Other = Guid.NewGuid().ToString();
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own random folder.
        /// </summary>
        private readonly string applicationData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// Kept so that Dispose can restore the variable for whatever runs next.
        /// </summary>
        private readonly string previousApplicationData = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly InMemoryFront front = new InMemoryFront("USD", 2, 1);
        private readonly FrontLog log = new FrontLog();

        // Days ago, cashier, till, till shift, net sum, and the field that marks the row deleted.
        private readonly List<(int DaysAgo, string Cashier, int Till, string Session, decimal Sum, string Deleted)> rows =
            new List<(int, string, int, string, decimal, string)>
            {
                (0, Cashier.Id.ToString(), 1, Shift, 10, null),
                (0, Cashier.Id.ToString(), 2, Other, 20, null),
                (0, Other, 1, Shift, 40, null),
                (1, Cashier.Id.ToString(), 1, Shift, 80, null),
                (0, Cashier.Id.ToString(), 1, Shift, 0, null),
                (0, Cashier.Id.ToString(), 1, Shift, -5, null),
                (0, Cashier.Id.ToString(), 1, Shift, 1000, "OrderDeleted"),
                (0, Cashier.Id.ToString(), 1, Shift, 2000, "DeletedWithWriteoff"),
                (3, Other, 2, Other, 160, null),
                (10, Other, 2, Other, 320, null),
                (40, Other, 2, Other, 640, null)
            };

        public ServerFiguresTests()
        {
            // Set before any manager is created, since the manager looks for config.xml when it is
            // constructed, as the last test shows.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", applicationData);
            // PluginContext is static, so each test points it at its own front and log, and the
            // message and log assertions see only this test's entries.
            PluginContext.Initialize(front, front, log);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previousApplicationData);
            if (Directory.Exists(applicationData))
                Directory.Delete(applicationData, true);
        }

        private (decimal, int) Figures(DashboardGroupBy groupBy, DashboardPeriod period, string passwordHash = "YOUR_PASSWORD_HASH")
        {
            // Binding to port 0 lets the system pick a free port, which is released at once for
            // the server to take.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var config = Directory.CreateDirectory(Path.Combine(applicationData, "Talrodex", "CashServer")).FullName;
            File.WriteAllText(Path.Combine(config, "config.xml"), $"<config><serverUrl>http://localhost:{port}</serverUrl></config>");
            var rowsFile = Path.Combine(applicationData, "sales.json");
            // Each deleted row is marked in one of the two deletion fields and NOT_DELETED in the
            // other.
            File.WriteAllText(rowsFile, new JArray(rows.Select((row, i) => new JObject
            {
                ["OpenDate.Typed"] = DateTime.Today.AddDays(-row.DaysAgo).ToString("yyyy-MM-dd"),
                ["CloseTime"] = DateTime.Today.AddDays(-row.DaysAgo).AddMinutes(i).ToString("s"),
                ["DishDiscountSumInt.withoutVAT"] = row.Sum,
                ["CashRegisterName.Number"] = row.Till,
                ["Cashier.Id"] = row.Cashier,
                ["SessionID"] = row.Session,
                ["OrderDeleted"] = row.Deleted == "OrderDeleted" ? "DELETED" : "NOT_DELETED",
                ["DeletedWithWriteoff"] = row.Deleted == "DeletedWithWriteoff" ? "DELETED_WITH_WRITEOFF" : "NOT_DELETED"
            })).ToString());

            // The using block stops the server once GetInitialData returns; with the default hash
            // the manager's login succeeds.
            using (new global::TalrodexServer.SalesServer($"http://localhost:{port}/", "Talrodex", passwordHash, rowsFile))
                return new TalrodexServerManager().GetInitialData(groupBy, period, Cashier, 1, Shift);
        }

        [Theory]
        [InlineData(DashboardGroupBy.CashierPos, DashboardPeriod.Shift, 90, 2)]
        [InlineData(DashboardGroupBy.CashierPos, DashboardPeriod.Day, 10, 1)]
        [InlineData(DashboardGroupBy.CashierStore, DashboardPeriod.Day, 30, 2)]
        [InlineData(DashboardGroupBy.Store, DashboardPeriod.Day, 70, 3)]
        [InlineData(DashboardGroupBy.Store, DashboardPeriod.Shift, 130, 3)]
        public void EachGroupingAndPeriodCountsItsOwnRowsAboveZero(DashboardGroupBy groupBy, DashboardPeriod period, int netSales, int orders)
        {
            // Only rows with a positive sum that are not deleted count. CashierPos with Shift
            // takes the 10 and the 80 on till 1 for 90 over 2, and Day drops yesterday's 80 for 10
            // over 1. CashierStore with Day adds the 20 from till 2 for 30 over 2, and Store with
            // Day adds the other cashier's 40 for 70 over 3. Store with Shift takes every
            // cashier's rows in Shift: 10 + 40 + 80 = 130 over 3.
            Assert.Equal((netSales, orders), Figures(groupBy, period));
        }

        [Theory]
        [InlineData(DashboardPeriod.Week)]
        [InlineData(DashboardPeriod.Month)]
        public void WeekAndMonthTakeTheirOwnDates(DashboardPeriod period)
        {
            var today = DateTime.Today;
            var start = period == DashboardPeriod.Week
                ? today.AddDays(-(((int)today.DayOfWeek + 6) % 7))
                : new DateTime(today.Year, today.Month, 1);
            // The expectation uses the same Monday week start as the server, so the 3, 10 and
            // 40-day-old rows count only when they fall on or after that start.
            var counted = rows.Where(row => today.AddDays(-row.DaysAgo) >= start && row.Sum > 0 && row.Deleted == null).ToList();

            Assert.Equal((counted.Sum(row => row.Sum), counted.Count), Figures(DashboardGroupBy.Store, period));
        }

        [Fact]
        public void AWrongPasswordGivesZerosAndTheErrorMessage()
        {
            // The server answers 401, and the manager yields a zero sum and zero orders rather
            // than an exception.
            Assert.Equal((0m, 0), Figures(DashboardGroupBy.Store, DashboardPeriod.Day, "ANOTHER_HASH"));
            Assert.Equal(("Couldn't sync dashboard sales data from the server.", "PosDashboard", TimeSpan.FromSeconds(7)),
                Assert.Single(front.ErrorMessages));
            // The logged error carries the server's reply text on a new line after the manager's
            // message.
            Assert.Contains("ERROR Couldn't sync dashboard sales data from the server.\nServer API Token request error - Wrong login or password",
                log.Lines);
        }

        [Fact]
        public void WithoutConfigXmlThePluginShutsDown()
        {
            // No config.xml exists because Figures was never called, so construction itself ends
            // in PluginShutdownException.
            var shutdown = Assert.Throws<PluginShutdownException>(() => new TalrodexServerManager());
            Assert.Equal("Cannot parse server address from POS config.xml", shutdown.Message);
        }
    }
}
