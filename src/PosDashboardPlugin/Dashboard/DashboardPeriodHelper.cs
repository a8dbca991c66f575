/*
 * Parses the period setting case-insensitively, falling back to Shift when the text does not
 * parse.
 */
using System;

namespace Resto.Front.Api.VELRERIA.PosDashboardPlugin.Dashboard
{
    public static class DashboardPeriodHelper
    {
        public static DashboardPeriod FromConfigString(string value)
        {
            if (Enum.TryParse<DashboardPeriod>(value, ignoreCase: true, out var result))
                return result;
            return DashboardPeriod.Shift;
        }
    }
}
