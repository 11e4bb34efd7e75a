/*
 * Reports each cheque to the loyalty service after the host has done the cheque action. A refund
 * cheque becomes a return of the order's purchase, keyed by order id. Any other cheque is sent as
 * a new purchase, but only for orders that carry check-in data. Register subscribes one instance
 * with the host and returns the subscription, or null when registering fails. No exception leaves
 * AfterDoCheckAction. A refused purchase is logged and shown to the cashier as an error, while a
 * refused return is only logged.
 */
using System;
using System.Linq;
using Clients.SailPlay.Enums;
using Clients.SailPlay.Models;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Cheques;
using Resto.Front.Api.Exceptions;
using Serilog;

namespace Plugin.SailPlay.App.Processors
{
    /// <summary>
    /// Tells the loyalty service of the cheques printed: a sale of an order with a guest is sent as
    /// a purchase, with the points written off and the promo code; a storno returns it.
    /// </summary>
    public sealed class SailPlayChequeTaskProcessor : IChequeTaskProcessor
    {
        public static IDisposable Register()
        {
            // Stays null when either catch runs, so callers get null instead of an exception.
            IDisposable subscription = null;

            try
            {
                subscription = PluginContext.Operations.RegisterChequeTaskProcessor(new SailPlayChequeTaskProcessor());
                Log.Information("{ProcessorName} was registered.", nameof(SailPlayChequeTaskProcessor));
            }
            catch (LicenseRestrictionException ex)
            {
                // A licence restriction is logged with the processor's name, while other failures
                // log only their message.
                Log.Error(ex, "{ProcessorName} was not registered.", nameof(SailPlayChequeTaskProcessor));
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }

            return subscription;
        }

        public void AfterDoCheckAction(IChequeTask chequeTask, IOperationService operationService)
        {
            try
            {
                // Refunds are told apart by IsRefund alone. The return is built from the cheque
                // task without reading the order.
                if (chequeTask.IsRefund)
                {
                    ReturnPurchase(ToStornedOrder(chequeTask), operationService);
                }
                else
                {
                    SendPurchase(chequeTask, operationService);
                }
            }
            catch (Exception ex)
            {
                // Catching everything here keeps a loyalty-service or network failure from
                // propagating into the host's cheque action.
                Log.Error(ex, "Failed to send cheque of order {OrderNum} to the loyalty service: {ErrorMessage}", chequeTask.OrderNumber, ex.Message);
            }
        }

        private static void SendPurchase(IChequeTask chequeTask, IOperationService operationService)
        {
            // The order is read back from the host for its check-in data, promo code and payments.
            var order = operationService.GetOrderById(chequeTask.OrderId);
            var checkinData = order.GetCheckinData();

            // Orders without a guest are not the loyalty service's business.
            if (checkinData == null)
            {
                return;
            }

            // OrderNum is the order's Id, not its printed Number, and ReturnPurchase sends the
            // same Id string, which is how a return matches its purchase. Points is the sum of the
            // payments whose payment system key is the loyalty one, cut to int: payments of 150.75
            // and 49.50 give 200.25, sent as 200. Each cheque sale becomes one cart line with the
            // product id as SKU and the sale's amount and price.
            var request = new PurchaseRequest()
            {
                OrderNum = order.Id.ToString(),
                Phone = checkinData.UserPhone,
                Promocode = order.GetPromocodeData(),
                Points = (int)order.Payments.Where(item => item.Type.PaymentSystemKey == Consts.SailPlaySystemKey).Sum(item => item.Sum),
                Positions = chequeTask.Sales.Select(sale => new CartPosition()
                {
                    Sku = sale.ProductId.ToString(),
                    Quantity = sale.Amount,
                    Price = sale.Price
                }).ToList()
            };

            var responce = PluginContext.PurchaseClient.NewPurchase(request);

            // A null response, missing data or any status other than Ok all count as refused. The
            // logged message falls back from the service's message to the transport's error
            // message.
            if (responce?.Data?.Status != ResponceStatus.Ok)
            {
                Log.Error("The loyalty service refused the purchase of order {OrderNum}: {Message}", order.Number, responce?.Data?.Message ?? responce?.ErrorMessage);
                // The cashier sees this message only for a failed purchase. A failed return below
                // is just logged.
                operationService.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_failed_to_send_purchase"), order.Number));
                return;
            }

            Log.Information("Purchase of order {OrderNum} sent: {PointsWrittenOff} points written off, {PointsAccrued} accrued.", order.Number, responce.Data.PointsWrittenOff, responce.Data.PointsAccrued);
        }

        private static void ReturnPurchase(StornedOrder stornedOrder, IOperationService operationService)
        {
            var responce = PluginContext.PurchaseClient.ReturnPurchase(stornedOrder.Id.ToString());

            if (responce?.Data?.Status != ResponceStatus.Ok)
            {
                Log.Error("The loyalty service refused the return of order {OrderNum}: {Message}", stornedOrder.Number, responce?.Data?.Message ?? responce?.ErrorMessage);
                return;
            }

            // The item count is the number of sales on the refund cheque.
            Log.Information("Purchase of order {OrderNum} returned with {ItemsCount} items.", stornedOrder.Number, stornedOrder.Items.Count);
        }

        /// <summary>
        /// Takes the order id and number from the cheque task, and one item per sale holding only
        /// the product id.
        /// </summary>
        private static StornedOrder ToStornedOrder(IChequeTask chequeTask)
        {
            return new StornedOrder()
            {
                Id = chequeTask.OrderId,
                Number = chequeTask.OrderNumber,
                Items = chequeTask.Sales.Select(sale => new StornedOrderItem() { Id = sale.ProductId }).ToList().AsReadOnly()
            };
        }
    }
}
