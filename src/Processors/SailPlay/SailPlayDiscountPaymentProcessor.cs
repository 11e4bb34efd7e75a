/*
 * Payment system for the discount key, registered with the front's operation service through
 * Register. It derives from MarshalByRefObject and disables its remoting lease so the proxy the
 * front holds does not expire. Registration failures are logged and yield a null subscription
 * instead of an exception. CollectData refuses payments whose context carries no custom data, so
 * only payments added with custom data pass. The other callbacks do nothing: CanPaySilently
 * accepts every request and OnPreliminaryPaymentEditing declines editing.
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
    public sealed class SailPlayDiscountPaymentProcessor : MarshalByRefObject, IPaymentProcessor
    {
        /// <summary>
        /// Ключ процессора платежной системы
        /// </summary>
        public string PaymentSystemKey { get { return Consts.SailPlayDiscountSystemKey; } }
        /// <summary>
        /// Имя процессора платежной системы
        /// </summary>
        public string PaymentSystemName { get { return Consts.SailPlayDiscountSystemName; } }

        /// <summary>
        /// Returning null gives the remoting object an infinite lifetime, so it stays reachable for
        /// as long as the registration lasts.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public static IDisposable Register()
        {
            // Stays null if RegisterPaymentSystem throws, and the caller then receives null.
            IDisposable subscription = null;

            try
            {
                subscription = PluginContext.Operations.RegisterPaymentSystem(new SailPlayDiscountPaymentProcessor(), false);

                Log.Information("{ProcessorName} was registered.", nameof(SailPlayDiscountPaymentProcessor));
            }
            catch (LicenseRestrictionException ex)
            {
                // A licence restriction is logged with the processor name, and the method still
                // returns normally.
                Log.Error(ex, "{ProcessorName} was not registered.", nameof(SailPlayDiscountPaymentProcessor));
            }
            catch (Exception ex)
            {
                // Any other failure is logged with its own message used as the template.
                Log.Error(ex, ex.Message);
            }

            return subscription;
        }

        public void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            try
            {
                var customData = context.GetCustomData();

                // Null, empty and whitespace-only custom data are all treated as missing.
                if (string.IsNullOrWhiteSpace(customData))
                    throw new PaymentActionFailedException(CultureHelper.GetCultureString("string_payment_type_is_not_available_for_manual_input"));
            }
            catch (PaymentActionFailedException)
            {
                // Rethrows with the original stack so the front sees the refusal. Without this
                // clause, the general catch below would swallow it.
                throw;
            }
            catch (Exception ex)
            {
                // Other errors, e.g. from GetCustomData, are only logged, so data collection then
                // completes without refusing the payment.
                Log.Error(ex, ex.Message);
            }
        }

        public void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context) { }

        public bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            return false;
        }

        /// <summary>
        /// The cancellation, return and payment callbacks in this class have empty bodies and make
        /// no external call.
        /// </summary>
        public void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context) { }

        public void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context) { }

        public void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context) { }

        public bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context)
        {
            return true;
        }

        public void Pay(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context) { }

        public void ReturnPaymentWithoutOrder(decimal sum, Guid? orderId, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager) { }

        public void PaySilently(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context) { }
    }
}
