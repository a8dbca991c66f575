/*
 * Grouping modes for dashboard totals; the two cashier modes follow the signed-in user.
 */
namespace Resto.Front.Api.VELRERIA.PosDashboardPlugin.Dashboard
{
    public enum DashboardGroupBy
    {
        Store,
        CashierStore,
        CashierPos
    }
}
