/*
 * Payment system for the main key, built the same way as the discount processor except for the key
 * and name constants it reports. Register hands a new instance to the front's operation service
 * and returns the subscription, or null after logging if registration throws. The object is a
 * MarshalByRefObject whose remoting lease is disabled. CollectData is the only callback with a
 * check: it refuses a payment whose context has no custom data. Every other callback is empty or
 * returns a fixed answer.
 */
using System;

using Plugin.SailPlay;
using Plugin.SailPlay.App.Helpers;

using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;

using Serilog;
using PluginContext = Plugin.SailPlay.PluginContext;

namespace Processors.SailPlay
{
    public sealed class SailPlayPaymentProcessor : MarshalByRefObject, IPaymentProcessor
    {
        /// <summary>
        /// Ключ процессора платежной системы
        /// </summary>
        public string PaymentSystemKey { get { return Consts.SailPlaySystemKey; } }
        /// <summary>
        /// Имя процессора платежной системы
        /// </summary>
        public string PaymentSystemName { get { return Consts.SailPlaySystemName; } }

        /// <summary>
        /// A null lease means the remoting infrastructure never times this object out while the
        /// front holds it.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public static IDisposable Register()
        {
            IDisposable subscription = null;

            try
            {
                // Each call constructs and registers a new instance under the same key.
                subscription = PluginContext.Operations.RegisterPaymentSystem(new SailPlayPaymentProcessor(), false);

                Log.Information("{ProcessorName} was registered.", nameof(SailPlayPaymentProcessor));
            }
            catch (LicenseRestrictionException ex)
            {
                // Licence-restricted installations end up here. The error is logged and null is
                // returned.
                Log.Error(ex, "{ProcessorName} was not registered.", nameof(SailPlayPaymentProcessor));
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }

            // Null when either catch ran.
            return subscription;
        }

        /// <summary>
        /// Throws PaymentActionFailedException with a localized message when the context has no
        /// usable custom data; otherwise returns silently.
        /// </summary>
        public void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            try
            {
                var customData = context.GetCustomData();

                if (string.IsNullOrWhiteSpace(customData))
                    throw new PaymentActionFailedException(CultureHelper.GetCultureString("string_payment_type_is_not_available_for_manual_input"));
            }
            catch (PaymentActionFailedException)
            {
                // Kept separate so this exception escapes to the caller instead of falling into
                // the logging catch below.
                throw;
            }
            catch (Exception ex)
            {
                // Unexpected errors are logged and swallowed, so collection succeeds even when
                // reading the custom data failed.
                Log.Error(ex, ex.Message);
            }
        }

        public void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context) { }

        /// <summary>
        /// Always returns false for the preliminary-editing callback.
        /// </summary>
        public bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            return false;
        }

        public void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context) { }

        public void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context) { }

        public void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context) { }

        /// <summary>
        /// Returns true regardless of sum, order or context.
        /// </summary>
        public bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context)
        {
            return true;
        }

        public void Pay(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context) { }

        public void ReturnPaymentWithoutOrder(decimal sum, Guid? orderId, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager) { }

        public void PaySilently(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context) { }
    }
}
