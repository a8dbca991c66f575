/*
 * Keeps an on-screen net-sales and order-count summary for this terminal's cash register up to
 * date. The constructor reads the currency and the register, records any open till shift, starts
 * an hourly timer and subscribes to the settings menu button, user changes, cafe session changes
 * and cash cheque printing. Totals are replaced by a server query in GetServerData, reset in
 * RestoreZeroValues, or adjusted in place when a cheque prints. Each of these paths writes the
 * shared netSales and ordersCount fields, builds a DashboardData and passes it to
 * DashboardWindowManager. The timer callback runs on a thread-pool thread, separate from the
 * notification handlers.
 */
using Resto.Front.Api.Data.Cheques;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.VELRERIA.PosDashboardPlugin.Properties;
using Resto.Front.Api.VELRERIA.PosDashboardPlugin.TalrodexServer;
using Resto.Front.Api.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;

namespace Resto.Front.Api.VELRERIA.PosDashboardPlugin.Dashboard
{
    internal sealed class DashboardManager : IDisposable
    {
        /// <summary>
        /// One-shot timer that EveryHourTimerCallback reschedules to the next whole clock hour on
        /// every run.
        /// </summary>
        private readonly Timer timer;
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();
        private readonly DashboardWindowManager dashboardWindowManager = new DashboardWindowManager();
        private readonly TalrodexServerManager talrodexServerManager = new TalrodexServerManager();
        /// <summary>
        /// Both settings start from the saved configuration and change only through the settings
        /// popups.
        /// </summary>
        private DashboardGroupBy groupBy = DashboardGroupByHelper.FromConfigString(Settings.Default.GroupBy);
        private DashboardPeriod period = DashboardPeriodHelper.FromConfigString(Settings.Default.Period);
        private readonly string currencyName;
        private readonly int currencyFractionalLength;
        private readonly int cashRegisterNumber;
        private IUser currentUser;
        /// <summary>
        /// Running totals, replaced by the server query, zeroed on logout or shift close, or
        /// adjusted per printed cheque.
        /// </summary>
        private decimal netSales;
        private int ordersCount;
        /// <summary>
        /// Null while no cafe session is known; with the Shift period GetServerData then shows
        /// zeros instead of querying.
        /// </summary>
        private string tillShiftId;

        public DashboardManager()
        {
            var hostRestaurant = PluginContext.Operations.GetHostRestaurant();
            currencyName = hostRestaurant.Currency.IsoName;
            currencyFractionalLength = hostRestaurant.Currency.FractionalPartLength;

            var hostTerminalPointsOfSale = PluginContext.Operations.GetHostTerminalPointsOfSale();
            if (hostTerminalPointsOfSale.Any() == false)
            {
                PluginContext.Shutdown("Current POS doesn't have a cash register. The plugin works only with POS with a cash register.");
            }

            // The first point of sale's register number identifies this terminal in every server
            // query.
            var cashRegister = hostTerminalPointsOfSale.First().CashRegister;
            cashRegisterNumber = cashRegister.Number;

            // A shift already open at start-up supplies the id; otherwise it arrives with the next
            // Created session event.
            var cafeSession = PluginContext.Operations.TryGetCafeSessionByCashRegister(cashRegister);
            if (cafeSession != null)
            {
                tillShiftId = cafeSession.Id.ToString();
            }

            // Created with no due time, so it fires only after the direct call below loads data
            // and schedules the next hour; timer must be assigned first because the callback calls
            // timer.Change.
            timer = new Timer(EveryHourTimerCallback);
            EveryHourTimerCallback(null);

            // After the popup closes, the totals are reloaded so they match the newly chosen
            // grouping and period.
            subscriptions.Add(PluginContext.Operations.AddButtonToPluginsMenu("Dashboard settings", x =>
            {
                OpenDashboardSettings(x.Item1);
                GetServerData();
            }));

            subscriptions.Add(PluginContext.Notifications.CurrentUserChanged.Subscribe(user =>
            {
                // Stored before the update because GetServerData sends currentUser to the server.
                currentUser = user;
                UpdateDashboardOnUserChange(user);
            }));

            subscriptions.Add(PluginContext.Notifications.CafeSessionChanged.Subscribe(this.OnCafeSessionChanged));
            subscriptions.Add(PluginContext.Notifications.CashChequePrinting.Subscribe(guid =>
            {
                UpdateDashboardOnCashChequePrinting(guid);
                return null;
            }));
        }

        /// <summary>
        /// Reopens itself after every Group by or Period choice; any other result, such as the
        /// Apply button, matches no case and ends the recursion.
        /// </summary>
        private void OpenDashboardSettings(IViewManager vm)
        {
            var commands = new List<string> { "Group by", "Period" };
            switch (vm.ShowChooserPopup("Dashboard Settings", commands, -1, backText: "Apply"))
            {
                case 0:
                    GroupBySettings(vm);
                    OpenDashboardSettings(vm);
                    break;
                case 1:
                    PeriodSettings(vm);
                    OpenDashboardSettings(vm);
                    break;
            }
        }

        /// <summary>
        /// List positions follow enum declaration order, so the chosen index maps straight back to
        /// a value; -1 keeps the current grouping unchanged and unsaved.
        /// </summary>
        private void GroupBySettings(IViewManager vm)
        {
            var values = Enum.GetValues(typeof(DashboardGroupBy)).Cast<DashboardGroupBy>().ToList();
            var displayTexts = values.Select(x => DashboardGroupByHelper.ToPrettyString(x)).ToList();

            int currentIndex = values.IndexOf(groupBy);
            int index = vm.ShowChooserPopup("Group by", displayTexts, currentIndex, backText: "Back");
            if (index != -1)
            {
                var value = values[index];
                Settings.Default.GroupBy = value.ToString();
                Settings.Default.Save();
                groupBy = value;
            }
        }

        /// <summary>
        /// Values are matched by enum name, and the same name is saved and parsed back through
        /// FromConfigString.
        /// </summary>
        private void PeriodSettings(IViewManager vm)
        {
            string currentValue = period.ToString();
            var displayTexts = Enum.GetValues(typeof(DashboardPeriod)).Cast<DashboardPeriod>().Select(x => x.ToString()).ToList();

            int currentIndex = displayTexts.IndexOf(currentValue);
            int index = vm.ShowChooserPopup("Period", displayTexts, currentIndex, backText: "Back");
            if (index != -1)
            {
                string value = displayTexts[index];
                Settings.Default.Period = value;
                Settings.Default.Save();
                period = DashboardPeriodHelper.FromConfigString(value);
            }
        }

        private void UpdateDashboardOnUserChange(IUser user)
        {
            // In Store mode the totals do not depend on who is signed in, so user changes are
            // ignored.
            if (groupBy != DashboardGroupBy.CashierPos && groupBy != DashboardGroupBy.CashierStore)
            {
                return;
            }

            // A null user clears the totals; a new user triggers a fresh server query for that
            // cashier.
            if (user == null)
            {
                RestoreZeroValues();
            }
            else
            {
                GetServerData();
            }
        }

        private void OnCafeSessionChanged(Data.Common.EntityChangedEventArgs<ICafeSession> x)
        {
            // Event types other than Created and Removed leave the shift id and totals as they
            // are.
            switch (x.EventType)
            {
                case Data.Common.EntityEventType.Created:
                    tillShiftId = x.Entity.Id.ToString();
                    GetServerData();
                    break;
                case Data.Common.EntityEventType.Removed:
                    tillShiftId = null;
                    RestoreZeroValues();
                    break;
            }
        }

        private void UpdateDashboardOnCashChequePrinting(Guid guid)
        {
            // Store totals are refreshed only by the hourly timer, not per cheque.
            if (groupBy == DashboardGroupBy.Store)
            {
                return;
            }

            var order = PluginContext.Operations.TryGetOrderById(guid);
            // Unknown orders and orders with a zero result sum change nothing and do not redraw.
            if (order == null || order.ResultSum == decimal.Zero)
            {
                return;
            }

            const decimal oneHundred = 100;
            // Tax is removed as sum / (100 + tax) * 100; for example a ResultSum of 110 with
            // TaxPercent 10 gives 100, and a missing percent counts as 0. Modifiers are converted
            // the same way and added; non-product items count as 0.
            var orderTotal = order.Items.Sum(item =>
            {
                if (!(item is Data.Orders.IOrderProductItem productItem))
                {
                    return decimal.Zero;
                }

                decimal taxPercent = productItem.TaxPercent ?? 0;
                decimal productItemNetSalesSum = productItem.ResultSum / (oneHundred + taxPercent) * oneHundred;
                decimal modifiersNetSalesSum = productItem.AssignedModifiers.Sum(mod => mod.ResultSum / (oneHundred + (mod.TaxPercent ?? 0)) * oneHundred);

                return productItemNetSalesSum + modifiersNetSalesSum;
            });
            // Bill adds the order's net sum and one order, Closed subtracts them; any other status
            // leaves the totals alone but still redraws.
            switch (order.Status)
            {
                case Data.Orders.OrderStatus.Bill:
                    {
                        netSales += orderTotal;
                        ordersCount += 1;
                        break;
                    }
                case Data.Orders.OrderStatus.Closed:
                    {
                        netSales -= orderTotal;
                        ordersCount -= 1;
                        break;
                    }
            }

            var dashboardData = new DashboardData(
                groupBy,
                period,
                netSales,
                ordersCount,
                currencyName,
                currencyFractionalLength);
            dashboardWindowManager.ShowOrUpdate(dashboardData);
        }

        private void GetServerData()
        {
            // With no open shift there is nothing to query for the Shift period, so zeros are
            // shown.
            if (period == DashboardPeriod.Shift && string.IsNullOrEmpty(tillShiftId))
            {
                RestoreZeroValues();
                return;
            }

            (netSales, ordersCount) = talrodexServerManager.GetInitialData(groupBy, period, currentUser, cashRegisterNumber, tillShiftId);
            var dashboardData = new DashboardData(groupBy, period, netSales, ordersCount,
                currencyName, currencyFractionalLength);
            dashboardWindowManager.ShowOrUpdate(dashboardData);
        }

        private void RestoreZeroValues()
        {
            ordersCount = 0;
            netSales = decimal.Zero;
            var dashboardData = new DashboardData(groupBy, period, netSales, ordersCount, currencyName,
                currencyFractionalLength);
            dashboardWindowManager.ShowOrUpdate(dashboardData);
        }

        private void EveryHourTimerCallback(object state)
        {
            // Only Store mode refreshes hourly; cashier modes update through user, shift and
            // cheque events.
            if (groupBy == DashboardGroupBy.Store)
            {
                GetServerData();
            }

            // For example at 14:37:20 the hour is truncated to 14:00, the next run is 15:00 and
            // the due time is 22 minutes 40 seconds.
            var now = DateTime.Now;
            var truncated = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0);
            var nextRun = truncated.AddHours(1);
            // One-shot period; each callback reschedules itself, so the interval tracks the clock
            // hour. A Dispose during the server query has already released the timer.
            try
            {
                timer.Change(nextRun - now, Timeout.InfiniteTimeSpan);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public void Dispose()
        {
            // Stopping the timer first keeps a pending hourly query from being rescheduled.
            timer.Dispose();
            subscriptions.Dispose();
        }
    }
}
