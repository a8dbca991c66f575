// Stand-in for the POS front's plug-in API: only the types and members that the plug-in calls,
// written from its callers. The front's licence check for PluginLicenseModuleId is not modelled.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Cheques;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    /// <summary>The front creates the plug-in class and disposes it when the plug-in stops.</summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    public interface ILog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
    }

    public interface IOperationService
    {
        IRestaurant GetHostRestaurant();
        IReadOnlyList<IPointOfSale> GetHostTerminalPointsOfSale();
        ICafeSession TryGetCafeSessionByCashRegister(ICashRegister cashRegister);
        IOrder TryGetOrderById(Guid orderId);
        IDisposable AddButtonToPluginsMenu(string caption, Action<Tuple<IViewManager>> callback);
        void AddErrorMessage(string message, string sender, TimeSpan timeout);
    }

    public interface INotificationService
    {
        IObservable<IUser> CurrentUserChanged { get; }
        IObservable<EntityChangedEventArgs<ICafeSession>> CafeSessionChanged { get; }
        ICashChequePrinting CashChequePrinting { get; }
    }

    /// <summary>Handlers get the order's id; a returned cheque changes the receipt, null leaves it.</summary>
    public interface ICashChequePrinting
    {
        IDisposable Subscribe(Func<Guid, CashCheque> handler);
    }

    /// <summary>Thrown by <see cref="PluginContext.Shutdown"/>: the plug-in ends there.</summary>
    public sealed class PluginShutdownException : Exception
    {
        public PluginShutdownException(string reason) : base(reason)
        {
        }
    }

    public static class PluginContext
    {
        public static IOperationService Operations { get; private set; }
        public static INotificationService Notifications { get; private set; }
        public static ILog Log { get; private set; }

        /// <summary>Called by the front before it creates the plug-in.</summary>
        public static void Initialize(IOperationService operations, INotificationService notifications, ILog log)
        {
            Operations = operations;
            Notifications = notifications;
            Log = log;
        }

        /// <summary>Logs the reason and ends the plug-in: the call does not return.</summary>
        public static void Shutdown(string reason)
        {
            Log.Error("Plugin shutdown: " + reason);
            throw new PluginShutdownException(reason);
        }
    }
}

namespace Resto.Front.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
        }
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        /// <summary>Returns the chosen item's index, or -1 for the back button.</summary>
        int ShowChooserPopup(string title, IList<string> items, int selectedIndex, string backText);
    }
}

namespace Resto.Front.Api.Data.Common
{
    public enum EntityEventType
    {
        Created,
        Removed
    }

    public class EntityChangedEventArgs<T>
    {
        public EntityChangedEventArgs(EntityEventType eventType, T entity)
        {
            EventType = eventType;
            Entity = entity;
        }

        public EntityEventType EventType { get; }
        public T Entity { get; }
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface IUser
    {
        Guid Id { get; }
    }
}

namespace Resto.Front.Api.Data.Device
{
    public interface ICashRegister
    {
        int Number { get; }
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface ICurrency
    {
        string IsoName { get; }
        int FractionalPartLength { get; }
    }

    public interface IRestaurant
    {
        ICurrency Currency { get; }
    }

    public interface IPointOfSale
    {
        ICashRegister CashRegister { get; }
    }

    /// <summary>A till shift of one cash register.</summary>
    public interface ICafeSession
    {
        Guid Id { get; }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public enum OrderStatus
    {
        Bill,
        Closed
    }

    public interface IOrder
    {
        decimal ResultSum { get; }
        OrderStatus Status { get; }
        IReadOnlyList<IOrderItem> Items { get; }
    }

    public interface IOrderItem
    {
    }

    public interface IOrderModifierItem
    {
        decimal ResultSum { get; }
        decimal? TaxPercent { get; }
    }

    public interface IOrderProductItem : IOrderItem
    {
        decimal ResultSum { get; }
        decimal? TaxPercent { get; }
        IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; }
    }
}

namespace Resto.Front.Api.Data.Cheques
{
    /// <summary>A changed receipt; the plug-in never returns one.</summary>
    public class CashCheque
    {
    }
}
