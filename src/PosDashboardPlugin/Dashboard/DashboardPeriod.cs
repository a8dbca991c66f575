/*
 * Time ranges for dashboard totals; Shift requires an open till shift.
 */
namespace Resto.Front.Api.VELRERIA.PosDashboardPlugin.Dashboard
{
    public enum DashboardPeriod
    {
        Shift,
        Day,
        Week,
        Month
    }
}
