/*
 * Fetches the net sales total and order count the dashboard shows, for a chosen grouping and
 * period. GetInitialData gets a token, builds a SALES OLAP request whose filters follow the
 * grouping and period, sums the returned rows and then logs the token out. Every server call is
 * awaited by blocking on Result, so the caller's thread waits for each request in turn. Any
 * failure shows a seven-second error message and writes a log entry, and the method returns zero
 * sales and zero orders.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.VELRERIA.PosDashboardPlugin.Dashboard;
using Resto.Front.Api.VELRERIA.PosDashboardPlugin.TalrodexServer.OlapRequest;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.VELRERIA.PosDashboardPlugin.TalrodexServer
{
    internal class TalrodexServerManager
    {
        /// <summary>
        /// Created with the manager, so constructing a manager reads the server address from the
        /// POS config.
        /// </summary>
        private readonly TalrodexServerApi talrodexServerApi = new TalrodexServerApi();
        
        private readonly string modalError = "Couldn't sync dashboard sales data from the server.";
        private readonly string modalMessageSender = "PosDashboard";
        private readonly TimeSpan modalMessageTimeSpan = TimeSpan.FromSeconds(7);

        /// <summary>
        /// Returns (netSales, ordersCount); both stay zero when the token or OLAP request fails.
        /// </summary>
        public (decimal, int) GetInitialData(DashboardGroupBy groupBy, DashboardPeriod period, IUser user, int cashRegisterNumber, string tillShiftId)
        {
            // Fetch a server data
            var dataFromServer = (decimal.Zero, 0);
            // Blocks until the token request completes or times out.
            var tokenRequest = talrodexServerApi.GetTokenApiRequest().Result;
            if (tokenRequest.IsSuccess)
            {
                var olapRequest = GetNetSalesDataFromServer(tokenRequest.Value, groupBy, period, user, cashRegisterNumber, tillShiftId);
                if (olapRequest.IsSuccess)
                {
                    dataFromServer = olapRequest.Value;
                }
                else
                {
                    PluginContext.Operations.AddErrorMessage(modalError, modalMessageSender, modalMessageTimeSpan);
                    PluginContext.Log.Error(modalError + "\nServer API Olap request error - " + olapRequest.Error);
                }

                // Logout runs after every successful token request, whether or not the OLAP
                // request succeeded; its result is discarded.
                _ = talrodexServerApi.TokenLogoutApiRequest(tokenRequest.Value).Result;
            }
            else
            {
                PluginContext.Operations.AddErrorMessage(modalError, modalMessageSender, modalMessageTimeSpan);
                PluginContext.Log.Error(modalError + "\nServer API Token request error - " + tokenRequest.Error);
            }
            
            return dataFromServer;
        }

        private Result<(decimal, int)> GetNetSalesDataFromServer(string token, DashboardGroupBy groupBy, 
            DashboardPeriod period, IUser user, int cashRegisterNumber, string tillShiftId)
        {
            decimal netSales = 0;
            var ordersCount = 0;

            var filters = PrepareFiltersForNetSalesRequest(groupBy, period, user, cashRegisterNumber, tillShiftId);

            // Rows are grouped by CloseTime and carry a single aggregate, the discounted dish sum
            // without VAT; the loop below counts each positive row as one order.
            var body = new OlapReportRequest()
            {
                ReportType = "SALES",
                BuildSummary = "false",
                GroupByRowFields = new List<string> { "CloseTime" },
                GroupByColFields = new List<string> { },
                AggregateFields = new List<string> {"DishDiscountSumInt.withoutVAT" },
                Filters = filters
            };

            var olapDataRequest = talrodexServerApi.GetOlapDataApiRequest(token, body).Result;
            if (!olapDataRequest.IsSuccess)
                return Result<(decimal, int)>.Failure(olapDataRequest.Error);

            // Each row comes back as a field-to-token map, so the aggregate is read by its field
            // name.
            var olapResponse = JsonConvert.DeserializeObject<DynamicOlapResponse>(olapDataRequest.Value);
            foreach (var row in olapResponse.Data)
            {
                // Rows with zero or negative sums are skipped and so are neither added nor
                // counted; rows of 30, 0, -5 and 12 give netSales 42 and ordersCount 2.
                var netSale = row["DishDiscountSumInt.withoutVAT"].Value<decimal>();
                if (netSale <= 0)
                    continue;
                
                netSales += netSale;
                ordersCount++;
            }
            PluginContext.Log.Info($"Got data from OLAP. Orders - {ordersCount}, NetSales - {netSales}");

            return Result<(decimal, int)>.Success((netSales, ordersCount));
        }

        private Dictionary<string, object> PrepareFiltersForNetSalesRequest(DashboardGroupBy groupBy, 
            DashboardPeriod period, IUser user, int cashRegisterNumber, string tillShiftId)
        {
            // These two filters exclude deleted records and are present for every grouping and
            // period.
            var filters = new Dictionary<string, object>
            {
                { "DeletedWithWriteoff", new IncludeValuesFilter()
                    {
                        FilterType = "IncludeValues",
                        Values = new List<object> { "NOT_DELETED" }
                    }
                },
                { "OrderDeleted", new IncludeValuesFilter()
                    {
                        FilterType = "IncludeValues",
                        Values = new List<object> { "NOT_DELETED" }
                    }
                }
            };
            
            var periodFilter = PreparePeriodFilter(period);
            // The period filter is always added, under the typed open-date field.
            filters.Add("OpenDate.Typed", periodFilter);
            
            // Only the CashierPos grouping narrows results to this cash register number.
            if (groupBy == DashboardGroupBy.CashierPos)
            {
                var cashRegisterNumberFilter = new IncludeValuesFilter()
                {
                    FilterType = "IncludeValues",
                    Values = new List<object> { cashRegisterNumber }
                };
                filters.Add("CashRegisterName.Number", cashRegisterNumberFilter);
            }
            
            // Both cashier groupings narrow results to the current user when one is given; Store
            // adds no cashier filter and so covers the whole store.
            if ((groupBy == DashboardGroupBy.CashierPos || groupBy == DashboardGroupBy.CashierStore) && user != null)
            {
                var cashierFilter = new IncludeValuesFilter()
                {
                    FilterType = "IncludeValues",
                    Values = new List<object> { user.Id.ToString() }
                };
                filters.Add("Cashier.Id", cashierFilter);
            }

            // For the Shift period with a known shift id, results are limited to that session as
            // well as to the date range.
            if (period == DashboardPeriod.Shift && !string.IsNullOrEmpty(tillShiftId))
            {
                var tillShiftFilter = new IncludeValuesFilter()
                {
                    FilterType = "IncludeValues",
                    Values = new List<object> { tillShiftId }
                };
                filters.Add("SessionID", tillShiftFilter);
            }
            
            return filters;
        }
        
        private DateRangeFilter PreparePeriodFilter(DashboardPeriod period)
        {
            // Default relative TODAY filter, kept for any period the switch below does not handle.
            DateRangeFilter periodFilter = new DateRangeFilter()
            {
                FilterType = "DateRange",
                PeriodType = "TODAY",
                From = "2026-02-04T00:00:00.000"
            };
            switch (period)
            {
                // Shift uses a custom range from yesterday's midnight to today's midnight, with
                // both ends inclusive.
                case DashboardPeriod.Shift:
                    var (fromShift, toShift) = GetShiftDateStrings();
                    periodFilter = new DateRangeFilter()
                    {
                        FilterType = "DateRange",
                        PeriodType = "CUSTOM",
                        From = fromShift,
                        To = toShift,
                        IncludeLow = true,
                        IncludeHigh = true
                    };
                    break;
                // Week and Month use the server's relative current-week and current-month periods
                // rather than explicit bounds.
                case DashboardPeriod.Week:
                    periodFilter = new DateRangeFilter()
                    {
                        FilterType = "DateRange",
                        PeriodType = "CURRENT_WEEK",
                        From = "2026-02-04T00:00:00.000"
                    };
                    break;
                case DashboardPeriod.Month:
                    periodFilter = new DateRangeFilter()
                    {
                        FilterType = "DateRange",
                        PeriodType = "CURRENT_MONTH",
                        From = "2026-02-04T00:00:00.000"
                    };
                    break;
            }
            return periodFilter;
        }

        /// <summary>
        /// Get date string for the shift (yesterday - today)
        /// </summary>
        private (string, string) GetShiftDateStrings()
        {
            // DateTime.Today is local midnight, so both strings end in T00:00:00.000 and the range
            // spans exactly one day.
            var today = DateTime.Today;
            var fromDateTime = today.AddDays(-1);
            var toDateTime = today;
            var from = $"{fromDateTime:yyyy-MM-dd'T'HH:mm:ss.fff}";
            var to = $"{toDateTime:yyyy-MM-dd'T'HH:mm:ss.fff}";
            return (from, to);
        }        
    }
}
