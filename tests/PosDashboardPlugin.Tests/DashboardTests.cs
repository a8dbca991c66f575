/*
 * Checks how DashboardData turns a net sum and an order count into its three text lines and a
 * colour level, how the two config-string helpers map text onto the enums, and that a plug-in
 * disabled in its settings starts nothing. The disabled-plug-in test writes to the static
 * PluginContext and to Settings.Default, which every test in the assembly shares, so the
 * assembly-level attribute turns off parallel runs.
 */
using System.Linq;
using Resto.Front.Api.InMemory;
using Resto.Front.Api.VELRERIA.PosDashboardPlugin.Dashboard;
using Resto.Front.Api.VELRERIA.PosDashboardPlugin.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Resto.Front.Api.VELRERIA.PosDashboardPlugin.Tests
{
    public class DashboardTests
    {
        [Fact]
        public void LinesFollowTheDefaultFormatsWithTheCurrencyDigits()
        {
            // 76.37 over 3 orders is 25.4566…, and the last argument of 3 digits rounds it to
            // 25.457.
            var data = new DashboardData(DashboardGroupBy.CashierPos, DashboardPeriod.Shift, 76.37m, 3, "USD", 3);

            Assert.Equal("Avg by Cashier (POS)", data.Line1);
            Assert.Equal("25.457 USD", data.Line2);
            Assert.Equal("Orders: 3 | Shift", data.Line3);
        }

        [Fact]
        public void NoSalesShowADash()
        {
            // With zero orders the second line shows a dash before the currency name in place of a
            // figure.
            var data = new DashboardData(DashboardGroupBy.Store, DashboardPeriod.Day, 0, 0, "EUR", 2);

            Assert.Equal("— EUR", data.Line2);
            Assert.Equal("Orders: 0 | Day", data.Line3);
        }

        [Theory]
        [InlineData(20, 1)]
        [InlineData(18, 2)]
        [InlineData(17.99, 3)]
        [InlineData(0, 0)]
        public void ColourLevelFollowsTheThresholds(decimal average, int level)
        {
            // With one order the sum passed in is the average itself: 20 gives level 1, 18 gives
            // 2, 17.99 gives 3 and 0 gives 0.
            Assert.Equal(level, new DashboardData(DashboardGroupBy.Store, DashboardPeriod.Day, average, 1, "USD", 2).ColorLevel);
        }

        [Theory]
        [InlineData("store", DashboardGroupBy.Store)]
        [InlineData("Till", DashboardGroupBy.CashierPos)]
        [InlineData(null, DashboardGroupBy.CashierPos)]
        public void GroupByFromConfigString(string value, DashboardGroupBy expected)
        {
            // Matching ignores case, as "store" shows; the unknown "Till" and null both fall back
            // to CashierPos.
            Assert.Equal(expected, DashboardGroupByHelper.FromConfigString(value));
        }

        [Theory]
        [InlineData("week", DashboardPeriod.Week)]
        [InlineData("Year", DashboardPeriod.Shift)]
        [InlineData(null, DashboardPeriod.Shift)]
        public void PeriodFromConfigString(string value, DashboardPeriod expected)
        {
            // Lower-case "week" matches, while "Year" and null both fall back to Shift.
            Assert.Equal(expected, DashboardPeriodHelper.FromConfigString(value));
        }

        [Fact]
        public void DisabledPluginCreatesNothingAndLogsItsStop()
        {
            var front = new InMemoryFront("USD", 2, 1);
            var log = new FrontLog();
            PluginContext.Initialize(front, front, log);
            // Reload in the finally block drops this unsaved change, so later tests read the
            // stored setting again.
            Settings.Default["EnablePlugin"] = false;
            try
            {
                new PosDashboardPlugin().Dispose();
            }
            finally
            {
                Settings.Default.Reload();
            }

            // The plug-in must log exactly these three lines in this order and add no plugins-menu
            // button.
            Assert.Equal(new[]
            {
                "INFO Initializing Resto.Front.Api.VELRERIA.PosDashboard",
                "WARN Resto.Front.Api.VELRERIA.PosDashboard DISABLED IN CONFIG FILE",
                "INFO Resto.Front.Api.VELRERIA.PosDashboard stopped"
            }, log.Lines);
            Assert.Empty(front.PluginsMenu);
        }
    }
}
