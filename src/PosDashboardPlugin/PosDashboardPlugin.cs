/*
 * Plugin entry point for the POS front. The constructor reads EnablePlugin and, only when it is
 * set, creates the dashboard manager and keeps it for later disposal; otherwise it logs a warning
 * and holds nothing. Dispose releases everything that was kept and then logs that the plugin
 * stopped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.VELRERIA.PosDashboardPlugin.Dashboard;
using Resto.Front.Api.VELRERIA.PosDashboardPlugin.Properties;

namespace Resto.Front.Api.VELRERIA.PosDashboardPlugin
{
    [PluginLicenseModuleId(21114301)]
    public sealed class PosDashboardPlugin : IFrontPlugin
    {
        /// <summary>
        /// A stack, so disposables are released in the reverse order they were added.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions = new Stack<IDisposable>();
        private readonly string pluginName = Assembly.GetExecutingAssembly().GetName().Name;

        public PosDashboardPlugin()
        {
            PluginContext.Log.Info($"Initializing {pluginName}");
            if (Settings.Default.EnablePlugin)
            {
                subscriptions.Push(new DashboardManager());
                PluginContext.Log.Info($"{pluginName} started");
            }
            else
            {
                PluginContext.Log.Warn($"{pluginName} DISABLED IN CONFIG FILE");
            }
        }

        public void Dispose()
        {
            // Each item is popped before it is disposed, so the stack empties even though a
            // RemotingException from one item is swallowed; any other exception leaves the loop
            // and skips the remaining items.
            while (subscriptions.Any())
            {
                var subscription = subscriptions.Pop();
                try
                {
                    subscription.Dispose();
                }
                catch (System.Runtime.Remoting.RemotingException)
                {
                }
            }

            PluginContext.Log.Info($"{pluginName} stopped");
        }
    }
}
