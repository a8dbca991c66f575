/*
 * Runs the dashboard window on its own STA background thread with a private dispatcher loop. The
 * first call, or any call after that thread has ended, creates the window with the given data and
 * starts the loop. Every other call forwards the data to the existing window's UpdateData.
 */
using System.Threading;
using System.Windows.Threading;

namespace Resto.Front.Api.VELRERIA.PosDashboardPlugin.Dashboard
{
    public class DashboardWindowManager
    {
        private Thread _windowThread;
        private DashboardWindow _window;

        public void ShowOrUpdate(DashboardData dashboardData)
        {
            if (_windowThread == null || !_windowThread.IsAlive)
            {
                _windowThread = new Thread(() =>
                {
                    _window = new DashboardWindow();
                    // Closing the window shuts this dispatcher down, so the thread ends and the next
                    // update creates a new window.
                    _window.Closed += (sender, e) => Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                    _window.UpdateData(dashboardData.ColorLevel, dashboardData.Line1, dashboardData.Line2, dashboardData.Line3);
                    _window.Show();
                    Dispatcher.Run();
                });
                // WPF windows need an STA thread, and a background thread does not keep the
                // process alive.
                _windowThread.SetApartmentState(ApartmentState.STA);
                _windowThread.IsBackground = true;
                _windowThread.Start();
            }
            else
            {
                // If the new thread has not yet assigned _window, this update is skipped.
                _window?.UpdateData(dashboardData.ColorLevel, dashboardData.Line1, dashboardData.Line2, dashboardData.Line3);
            }
        }
    }
}
