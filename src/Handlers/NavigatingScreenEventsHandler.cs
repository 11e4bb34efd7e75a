using System;
using System.Linq;
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Wpf.ViewModels;
using Plugin.SailPlay.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.SailPlay.App.Handlers
{
    /// <summary>
    /// On the way to the payment screen: an order with no guest and no promo code is offered the
    /// action selector (unless a selector button was pressed for it in the last 30 seconds); any
    /// other order is calculated and gets its SailPlay payments set afresh.
    /// </summary>
    public sealed class NavigatingScreenEventsHandler : IDisposable
    {
        private readonly IDisposable _subscription;

        public NavigatingScreenEventsHandler()
        {
            _subscription = PluginContext.Notifications.SubscribeOnNavigatingToPaymentScreen(OnNavigatingToPaymentScreen);
        }

        private void OnNavigatingToPaymentScreen(IOrder order, IOperationService operationService, IViewManager viewManager)
        {
            try
            {
                var isLastPressedButtonKept = PluginContext.AppCache.Get<ActionSelectorViewModel.ActionSelectorButton?>(order.Id.ToString()).HasValue;

                if (order.GetCheckinData() == null && string.IsNullOrWhiteSpace(order.GetPromocodeData()) && !isLastPressedButtonKept)
                {
                    ShowActionSelector(order, operationService, viewManager);
                    return;
                }

                SetPayments(order.MarketingActionCalc(operationService), operationService);
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to prepare order {OrderNum} for payment: {ErrorMessage}", order.Number, e.Message);
            }
        }

        private static void ShowActionSelector(IOrder order, IOperationService operationService, IViewManager viewManager)
        {
            PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator(order.Id, viewManager, null, operationService));
        }

        /// <summary>
        /// Removes the order's payments of both SailPlay types, then adds the calculated discount and
        /// the points written off, each with the calculation's data.
        /// </summary>
        private static void SetPayments(IOrder order, IOperationService operationService)
        {
            var cart = order.GetMarketingActionCalcData()?.Cart;
            var customData = new
            {
                OrderId = order.Id,
                order.GetCheckinData()?.UserPhone,
                Promocode = order.GetPromocodeData(),
                cart?.TotalDiscount,
                cart?.DiscountPoints
            }.ToJson();

            operationService.TryEdit((os, credentials) =>
            {
                foreach (var paymentItem in order.Payments.Where(item => item.Type.PaymentSystemKey == Consts.SailPlayDiscountSystemKey || item.Type.PaymentSystemKey == Consts.SailPlaySystemKey))
                {
                    os.DeletePaymentItem(paymentItem, order, credentials);
                }

                var paymentTypes = os.GetPaymentTypes();

                if (cart?.TotalDiscount > 0)
                {
                    os.AddPaymentItem(cart.TotalDiscount, customData, paymentTypes.First(type => type.PaymentSystemKey == Consts.SailPlayDiscountSystemKey), order, credentials);
                }

                if (cart?.DiscountPoints > 0)
                {
                    os.AddPaymentItem(cart.DiscountPoints, customData, paymentTypes.First(type => type.PaymentSystemKey == Consts.SailPlaySystemKey), order, credentials);
                }
            });
        }

        public void Dispose() => _subscription?.Dispose();
    }
}
