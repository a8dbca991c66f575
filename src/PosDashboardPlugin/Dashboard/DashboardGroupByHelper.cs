/*
 * Maps the group-by enum to and from text: configuration strings are parsed into the enum, and
 * enum values are turned into the labels shown on the dashboard.
 */
using System;

namespace Resto.Front.Api.VELRERIA.PosDashboardPlugin.Dashboard
{
    public static class DashboardGroupByHelper
    {
        public static DashboardGroupBy FromConfigString(string value)
        {
            // Parsing ignores case, and any text that does not parse, including null, falls back
            // to CashierPos.
            if (Enum.TryParse<DashboardGroupBy>(value, ignoreCase: true, out var result))
                return result;
            return DashboardGroupBy.CashierPos;
        }

        public static string ToPrettyString(DashboardGroupBy groupBy)
        {
            // A value not handled by the switch below yields an empty label.
            var pretty = string.Empty;
            switch (groupBy)
            {
                case DashboardGroupBy.CashierPos:
                    pretty = "Cashier (POS)";
                    break;
                case DashboardGroupBy.CashierStore:
                    pretty = "Cashier (Store)";
                    break;
                case DashboardGroupBy.Store:
                    pretty = "Store";
                    break;
            }
            return pretty;
        }
    }
}
