/*
 * Turns a net sales total and an order count into three display lines and a color level. The
 * average check is computed once and formatted to the currency's decimal places. It is then
 * passed, with the group label, period name, order count and currency name, as arguments {0} to
 * {4} to each of the three configured format strings. The color level is chosen last, from the
 * same average.
 */
using Resto.Front.Api.VELRERIA.PosDashboardPlugin.Properties;

namespace Resto.Front.Api.VELRERIA.PosDashboardPlugin.Dashboard
{
    public class DashboardData
    {
        public int ColorLevel { get; }
        public string Line1 { get; }
        public string Line2 { get; }
        public string Line3 { get; }
        
        public DashboardData(DashboardGroupBy groupBy, DashboardPeriod period, 
            decimal netSales, int ordersCount, string currencyName, int currencyFractionalLength)
        {
            var entityName = DashboardGroupByHelper.ToPrettyString(groupBy);
            var entityPeriod = period.ToString();
            // If either input is zero the average is 0 instead of a division, so a period with no
            // orders never divides by zero.
            var avgCheck = netSales != 0 && ordersCount != 0 
                ? netSales / ordersCount 
                : 0;
            
            // With two fractional digits an average of 21.5 prints as "21.50"; a zero average
            // shows a dash instead of a number.
            var avgCheckStr = avgCheck != 0 ? avgCheck.ToString($"F{currencyFractionalLength}") : "—";
            Line1 = string.Format(Settings.Default.Line1Format, entityName, entityPeriod, avgCheckStr, ordersCount, currencyName);
            Line2 = string.Format(Settings.Default.Line2Format, entityName, entityPeriod, avgCheckStr, ordersCount, currencyName);
            Line3 = string.Format(Settings.Default.Line3Format, entityName, entityPeriod, avgCheckStr, ordersCount, currencyName);

            // ColorLevel1 is checked before ColorLevel2 and each match returns at once; with the
            // default levels 20 and 18, an average of 21.5 gives 1, 19 gives 2, 10 gives 3 and 0
            // gives 0.
            if (avgCheck >= Settings.Default.ColorLevel1)
            {
                ColorLevel = 1;
                return;
            }
            if (avgCheck >= Settings.Default.ColorLevel2)
            {
                ColorLevel = 2;
                return;
            }
            if (avgCheck != 0)
            {
                ColorLevel = 3;
                return;
            }

            ColorLevel = 0;
        }
    }
}
