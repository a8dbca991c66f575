// Stand-in for the POS front's own side of the plug-in API: plain in-memory classes that the
// console front (stubs/FrontHost) and the tests drive. Events go out through System.Reactive subjects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Resto.Front.Api.Data.Cheques;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.InMemory
{
    /// <summary>
    /// Plain settable property classes fill the API's data interfaces, and InMemoryFront holds one
    /// restaurant with one point of sale, the open till shifts, the printed orders and the cheque
    /// handlers in memory. ChangeUser, OpenShift and CloseShift push user and shift events through
    /// Subjects, and PrintCheque stores the order before calling the handlers, so a handler can
    /// look the order up by its id. Menu buttons and error messages are kept in public lists for
    /// the console and the tests to read, and the disposables handed out for a button or a handler
    /// remove that entry again. FrontLog keeps its lines under a lock and returns a copy of them.
    /// </summary>
    public sealed class Currency : ICurrency
    {
        public string IsoName { get; set; }
        public int FractionalPartLength { get; set; }
    }

    public sealed class Restaurant : IRestaurant
    {
        public ICurrency Currency { get; set; }
    }

    public sealed class CashRegister : ICashRegister
    {
        public int Number { get; set; }
    }

    public sealed class PointOfSale : IPointOfSale
    {
        public ICashRegister CashRegister { get; set; }
    }

    public sealed class CafeSession : ICafeSession
    {
        public Guid Id { get; set; }
        public ICashRegister CashRegister { get; set; }
    }

    public sealed class User : IUser
    {
        public Guid Id { get; set; }
    }

    public sealed class OrderModifierItem : IOrderModifierItem
    {
        public decimal ResultSum { get; set; }
        public decimal? TaxPercent { get; set; }
    }

    public sealed class OrderProductItem : IOrderProductItem
    {
        public decimal ResultSum { get; set; }
        public decimal? TaxPercent { get; set; }
        public IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; set; } = new List<IOrderModifierItem>();
    }

    public sealed class Order : IOrder
    {
        public Guid Id { get; } = Guid.NewGuid();
        public OrderStatus Status { get; set; }
        public IReadOnlyList<IOrderItem> Items { get; set; } = new List<IOrderItem>();

        /// <summary>What the guest pays: every product item with its modifiers.</summary>
        public decimal ResultSum => Items.OfType<IOrderProductItem>()
            .Sum(item => item.ResultSum + item.AssignedModifiers.Sum(modifier => modifier.ResultSum));
    }

    /// <summary>Keeps every line, as "LEVEL message", and prints it.</summary>
    public sealed class FrontLog : ILog
    {
        private readonly List<string> lines = new List<string>();

        public IReadOnlyList<string> Lines
        {
            get { lock (lines) return lines.ToList(); }
        }

        public void Info(string message) => Write("INFO", message);
        public void Warn(string message) => Write("WARN", message);
        public void Error(string message) => Write("ERROR", message);

        private void Write(string level, string message)
        {
            var line = level + " " + message;
            lock (lines) lines.Add(line);
            Console.WriteLine(line);
        }
    }

    /// <summary>
    /// One restaurant with one point of sale and its cash register; the front's operations and
    /// notifications, and the actions that raise them.
    /// </summary>
    public sealed class InMemoryFront : IOperationService, INotificationService, ICashChequePrinting
    {
        private readonly Restaurant restaurant;
        private readonly PointOfSale pointOfSale;
        private readonly List<CafeSession> cafeSessions = new List<CafeSession>();
        private readonly Dictionary<Guid, Order> orders = new Dictionary<Guid, Order>();
        private readonly List<Func<Guid, CashCheque>> chequePrintingHandlers = new List<Func<Guid, CashCheque>>();
        private readonly Subject<IUser> currentUserChanged = new Subject<IUser>();
        private readonly Subject<EntityChangedEventArgs<ICafeSession>> cafeSessionChanged = new Subject<EntityChangedEventArgs<ICafeSession>>();

        public InMemoryFront(string currencyIsoName, int currencyFractionalPartLength, int cashRegisterNumber)
        {
            restaurant = new Restaurant { Currency = new Currency { IsoName = currencyIsoName, FractionalPartLength = currencyFractionalPartLength } };
            pointOfSale = new PointOfSale { CashRegister = new CashRegister { Number = cashRegisterNumber } };
        }

        public List<(string Caption, Action<Tuple<IViewManager>> Callback)> PluginsMenu { get; } = new List<(string, Action<Tuple<IViewManager>>)>();
        public List<(string Message, string Sender, TimeSpan Timeout)> ErrorMessages { get; } = new List<(string, string, TimeSpan)>();

        public IRestaurant GetHostRestaurant() => restaurant;

        public IReadOnlyList<IPointOfSale> GetHostTerminalPointsOfSale() => new[] { pointOfSale };

        public ICafeSession TryGetCafeSessionByCashRegister(ICashRegister cashRegister) =>
            cafeSessions.FirstOrDefault(session => session.CashRegister == cashRegister);

        public IOrder TryGetOrderById(Guid orderId) => orders.TryGetValue(orderId, out var order) ? order : null;

        public IDisposable AddButtonToPluginsMenu(string caption, Action<Tuple<IViewManager>> callback)
        {
            var button = (caption, callback);
            PluginsMenu.Add(button);
            return Disposable.Create(() => PluginsMenu.Remove(button));
        }

        public void AddErrorMessage(string message, string sender, TimeSpan timeout)
        {
            ErrorMessages.Add((message, sender, timeout));
            Console.WriteLine($"[error message from {sender}, {timeout.TotalSeconds} s] {message}");
        }

        public IObservable<IUser> CurrentUserChanged => currentUserChanged;
        public IObservable<EntityChangedEventArgs<ICafeSession>> CafeSessionChanged => cafeSessionChanged;
        public ICashChequePrinting CashChequePrinting => this;

        public IDisposable Subscribe(Func<Guid, CashCheque> handler)
        {
            chequePrintingHandlers.Add(handler);
            return Disposable.Create(() => chequePrintingHandlers.Remove(handler));
        }

        /// <summary>A user logs in, or logs out with null.</summary>
        public void ChangeUser(IUser user) => currentUserChanged.OnNext(user);

        /// <summary>Opens the till shift of the cash register; false when one is open.</summary>
        public bool OpenShift(Guid sessionId)
        {
            if (TryGetCafeSessionByCashRegister(pointOfSale.CashRegister) != null)
                return false;
            var session = new CafeSession { Id = sessionId, CashRegister = pointOfSale.CashRegister };
            cafeSessions.Add(session);
            cafeSessionChanged.OnNext(new EntityChangedEventArgs<ICafeSession>(EntityEventType.Created, session));
            return true;
        }

        /// <summary>Closes the till shift of the cash register; false when none is open.</summary>
        public bool CloseShift()
        {
            var session = (CafeSession)TryGetCafeSessionByCashRegister(pointOfSale.CashRegister);
            if (session == null)
                return false;
            cafeSessions.Remove(session);
            cafeSessionChanged.OnNext(new EntityChangedEventArgs<ICafeSession>(EntityEventType.Removed, session));
            return true;
        }

        /// <summary>Keeps the order and prints its receipt, asking each handler for a changed cheque.</summary>
        public void PrintCheque(Order order)
        {
            orders[order.Id] = order;
            foreach (var handler in chequePrintingHandlers.ToList())
                handler(order.Id);
        }
    }
}
