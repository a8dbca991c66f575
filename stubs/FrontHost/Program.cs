// Stand-in for the POS front program: a console that sets PluginContext up with the in-memory front,
// creates the plug-in as the front does and raises the front's events from typed commands.
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.InMemory;
using Resto.Front.Api.UI;
using Resto.Front.Api.VELRERIA.PosDashboardPlugin;

namespace FrontHost
{
    /// <summary>
    /// Main builds the front from up to three optional arguments (USD, 2 digits and register 1 when
    /// absent) and registers it with PluginContext as both operations and notifications before
    /// creating the plug-in, so the plug-in can subscribe as it starts. Each console line then goes
    /// to Run, which turns it into a front action: a login or logout, a shift opening or closing, a
    /// printed receipt built through ParseItem and ParseSum, or a plugins-menu button pressed with
    /// a console chooser. A false from Run reprints the usage, and a PluginShutdownException raised
    /// anywhere in the loop ends the program with exit code 1.
    /// </summary>
    internal static class Program
    {
        private const string Usage =
            "Commands: login <user id> | logout | shift open [session id] | shift close\n" +
            "  | order bill|closed <item>... (item: sum[:tax%][+modifier sum[:tax%]]..., e.g. 120:20+12:20)\n" +
            "  | menu | menu <button number> | quit";

        // Arguments: currency ISO name, its fractional digits, cash register number.
        private static int Main(string[] args)
        {
            var front = new InMemoryFront(args.Length > 0 ? args[0] : "USD",
                args.Length > 1 ? int.Parse(args[1]) : 2, args.Length > 2 ? int.Parse(args[2]) : 1);
            PluginContext.Initialize(front, front, new FrontLog());
            try
            {
                var plugin = new PosDashboardPlugin();
                Console.WriteLine(Usage);
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length > 0 && !Run(front, words))
                        Console.WriteLine("Unknown or wrong command: " + line.Trim() + "\n" + Usage);
                }
                plugin.Dispose();
                return 0;
            }
            catch (PluginShutdownException e)
            {
                Console.WriteLine("The plug-in shut down: " + e.Message);
                return 1;
            }
        }

        private static bool Run(InMemoryFront front, string[] words)
        {
            switch (words[0])
            {
                case "login" when words.Length == 2 && Guid.TryParse(words[1], out var userId):
                    front.ChangeUser(new User { Id = userId });
                    Console.WriteLine("User " + userId + " logged in");
                    return true;
                case "logout" when words.Length == 1:
                    front.ChangeUser(null);
                    Console.WriteLine("Logged out");
                    return true;
                case "shift" when words.Length == 2 && words[1] == "close":
                    Console.WriteLine(front.CloseShift() ? "Shift closed" : "No shift is open");
                    return true;
                case "shift" when words.Length <= 3 && words[1] == "open":
                    var sessionId = Guid.NewGuid();
                    if (words.Length == 3 && !Guid.TryParse(words[2], out sessionId))
                        return false;
                    Console.WriteLine(front.OpenShift(sessionId) ? "Shift " + sessionId + " opened" : "A shift is already open");
                    return true;
                case "order" when words.Length > 2 && Enum.GetNames(typeof(OrderStatus)).Contains(words[1], StringComparer.OrdinalIgnoreCase):
                    var status = (OrderStatus)Enum.Parse(typeof(OrderStatus), words[1], true);
                    var items = words.Skip(2).Select(ParseItem).ToList();
                    if (items.Contains(null))
                        return false;
                    var order = new Order { Status = status, Items = items };
                    front.PrintCheque(order);
                    Console.WriteLine($"Printed the receipt of order {order.Id} ({status}, {order.ResultSum})");
                    return true;
                case "menu" when words.Length == 1:
                    if (front.PluginsMenu.Count == 0)
                        Console.WriteLine("The plugins menu is empty");
                    for (var i = 0; i < front.PluginsMenu.Count; i++)
                        Console.WriteLine($"{i + 1}. {front.PluginsMenu[i].Caption}");
                    return true;
                case "menu" when words.Length == 2 && int.TryParse(words[1], out var button) && button >= 1 && button <= front.PluginsMenu.Count:
                    front.PluginsMenu[button - 1].Callback(Tuple.Create<IViewManager>(new ConsoleViewManager()));
                    return true;
                default:
                    return false;
            }
        }

        // "120:20+12:20" is a product of 120 at 20% tax with a modifier of 12 at 20%; null when malformed.
        private static OrderProductItem ParseItem(string text)
        {
            var parts = text.Split('+').Select(ParseSum).ToList();
            if (parts.Any(part => part == null))
                return null;
            return new OrderProductItem
            {
                ResultSum = parts[0].Value.Sum,
                TaxPercent = parts[0].Value.Tax,
                AssignedModifiers = parts.Skip(1).Select(part => (IOrderModifierItem)new OrderModifierItem
                {
                    ResultSum = part.Value.Sum,
                    TaxPercent = part.Value.Tax
                }).ToList()
            };
        }

        private static (decimal Sum, decimal? Tax)? ParseSum(string text)
        {
            var fields = text.Split(':');
            if (fields.Length > 2 || !decimal.TryParse(fields[0], out var sum))
                return null;
            if (fields.Length == 1)
                return (sum, null);
            return decimal.TryParse(fields[1], out var tax) ? (sum, tax) : ((decimal, decimal?)?)null;
        }

        private sealed class ConsoleViewManager : IViewManager
        {
            public int ShowChooserPopup(string title, IList<string> items, int selectedIndex, string backText)
            {
                Console.WriteLine(title);
                for (var i = 0; i < items.Count; i++)
                    Console.WriteLine($"{(i == selectedIndex ? "*" : " ")} {i + 1}. {items[i]}");
                Console.WriteLine($"  (empty line) {backText}");
                while (true)
                {
                    var answer = Console.ReadLine();
                    if (string.IsNullOrWhiteSpace(answer))
                        return -1;
                    if (int.TryParse(answer, out var number) && number >= 1 && number <= items.Count)
                        return number - 1;
                    Console.WriteLine($"Type 1 to {items.Count}, or an empty line for {backText}");
                }
            }
        }
    }
}
