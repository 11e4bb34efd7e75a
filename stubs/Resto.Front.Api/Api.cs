// Stand-in for the host program's API (Resto.Front.Api): the types the plug-in calls, no more.
// The host program itself is not here; FrontHost.cs beside this file is a plain stand-in for it.
using System;
using System.Collections.Generic;
using System.Globalization;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Cheques;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    /// <summary>The class of a plug-in that the host creates, and disposes when it unloads the plug-in.</summary>
    public interface IFrontPlugin : IDisposable { }

    public interface ILog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
    }

    public interface ILicensingService { }

    public interface IReceiptPrinter { }

    public interface IOperationService
    {
        ICredentials AuthenticateByPin(string pin);
        HostTerminalSettings GetHostTerminalSettings();
        IDisposable RegisterPaymentSystem(IPaymentProcessor paymentProcessor, bool canProcessPaymentsFromAnotherTerminal);
        IDisposable RegisterChequeTaskProcessor(IChequeTaskProcessor chequeTaskProcessor);
        IOrder GetOrderById(Guid orderId);
        IProduct TryGetProductById(Guid productId);
        bool IsProductSellingRestricted(IProduct product);
        void AddErrorMessage(string message);
        void AddNotificationMessage(string message);
        string TryGetOrderExternalDataByKey(IOrder order, string key);
        void AddOrderExternalData(string key, string value, IOrder order, ICredentials credentials);
        IOrderProductItem AddOrderProductItem(decimal amount, IProduct product, IOrder order, ICredentials credentials);
        IReadOnlyList<IPaymentType> GetPaymentTypes();
        IPaymentItem AddPaymentItem(decimal sum, string customData, IPaymentType paymentType, IOrder order, ICredentials credentials);
        void DeletePaymentItem(IPaymentItem paymentItem, IOrder order, ICredentials credentials);
    }

    public interface INotificationService
    {
        IDisposable SubscribeOnNavigatingToPaymentScreen(Action<IOrder, IOperationService, IViewManager> handler);
        IDisposable SubscribeOnBarcodeScanned(Func<string, IOrder, IOperationService, IViewManager, bool> handler);
        IDisposable SubscribeOnOrderClosed(Action<IOrder> handler);
        IDisposable SubscribeOnCafeSessionOpened(Action handler);
    }

    public interface IPluginIntegrationService
    {
        string GetConfigsDirectoryPath();
        IDisposable AddButtonOnOrderEditScreen(string caption, Action<IOrder, IOperationService, IViewManager> callback);
        IDisposable AddButtonOnPluginsMenu(string caption, Action<IViewManager> callback);
    }

    /// <summary>The host's services, set by the host before it creates the plug-in.</summary>
    public static class PluginContext
    {
        public static ILog Log { get; internal set; }
        public static IOperationService Operations { get; internal set; }
        public static INotificationService Notifications { get; internal set; }
        public static IPluginIntegrationService Integration { get; internal set; }
        public static IServiceProvider Services { get; internal set; }
    }
}

namespace Resto.Front.Api.Data.Common
{
    public class HostTerminalSettings
    {
        public CultureInfo UICulture { get; set; }
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface IUser
    {
        string Name { get; }
    }

    public interface ICredentials { }
}

namespace Resto.Front.Api.Data.Assortment
{
    public interface IProductSize
    {
        string Name { get; }
    }

    public interface IProductScale
    {
        IProductSize DefaultSize { get; }
    }

    public interface IProduct
    {
        Guid Id { get; }
        string Name { get; }
        decimal Price { get; }
        bool IsActive { get; }
        IProductScale Scale { get; }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public interface IOrderProductItem
    {
        IProduct Product { get; }
        decimal Amount { get; }
        decimal Price { get; }
    }

    public interface IOrder
    {
        Guid Id { get; }
        int Number { get; }
        decimal ResultSum { get; }
        IReadOnlyList<IOrderProductItem> Items { get; }
        IReadOnlyList<IPaymentItem> Payments { get; }
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface IPointOfSale { }
}

namespace Resto.Front.Api.Data.Payments
{
    public interface IPaymentType
    {
        string Name { get; }
        string PaymentSystemKey { get; }
    }

    public interface IPaymentItem
    {
        Guid Id { get; }
        decimal Sum { get; }
        IPaymentType Type { get; }
        string CustomData { get; }
    }

    public interface IPaymentDataContext
    {
        string GetCustomData();
    }

    public interface IPaymentProcessor
    {
        string PaymentSystemKey { get; }
        string PaymentSystemName { get; }
        void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context);
        void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context);
        void Pay(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void ReturnPaymentWithoutOrder(decimal sum, Guid? orderId, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager);
        void PaySilently(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context);
    }
}

namespace Resto.Front.Api.Data.Cheques
{
    public interface IChequeSale
    {
        Guid ProductId { get; }
        decimal Amount { get; }
        decimal Price { get; }
    }

    /// <summary>A cheque the host prints for an order: a sale, or its storno (IsRefund).</summary>
    public interface IChequeTask
    {
        Guid OrderId { get; }
        int OrderNumber { get; }
        bool IsRefund { get; }
        IReadOnlyList<IChequeSale> Sales { get; }
    }

    public interface IChequeTaskProcessor
    {
        void AfterDoCheckAction(IChequeTask chequeTask, IOperationService operationService);
    }
}

namespace Resto.Front.Api.Exceptions
{
    public class PaymentActionFailedException : Exception
    {
        public PaymentActionFailedException(string message) : base(message) { }
    }

    public class LicenseRestrictionException : Exception
    {
        public LicenseRestrictionException(string message) : base(message) { }
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        string ShowKeyboard(string title, string initialText, bool isMultiline, int maxLength, bool capitalize, bool isPassword);
        void ShowClosePopup(string title, string message);
        IUser ShowCheckPermissionPopup(string permissionCode, bool ignoreCurrentUser);
    }
}
