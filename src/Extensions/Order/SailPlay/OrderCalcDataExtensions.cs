using System.Linq;
using Clients.SailPlay.Enums;
using Clients.SailPlay.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Serilog;
using static Plugin.SailPlay.App.Extensions.Order.OrderExternalDataExtensions;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    /// <summary>
    /// The loyalty service's calculation of an order's cart: its discount and the points the guest
    /// may write off.
    /// </summary>
    public static class OrderCalcDataExtensions
    {
        private const string MarketingActionCalcDataKey = "SailPlayMarketingActionCalcData";

        /// <summary>
        /// Asks the loyalty service to calculate the order's cart for the checked-in guest, the
        /// promo code and the points, keeps the result on the order (nothing when the service
        /// refuses) and returns the order.
        /// </summary>
        public static IOrder MarketingActionCalc(this IOrder order, IOperationService operationService = null)
        {
            var response = PluginContext.PurchaseClient.MarketingActionsCalc(ToPurchaseRequest(order));

            var calcData = response?.Data?.Status == ResponceStatus.Ok ? response.Data : null;

            if (calcData == null)
            {
                Log.Warning("The loyalty service did not calculate order {OrderNum}: {Message}", order.Number, response?.Data?.Message ?? response?.ErrorMessage);
            }

            return TrySetExternalData(order, MarketingActionCalcDataKey, calcData, operationService);
        }

        public static MarketingActionCalcData GetMarketingActionCalcData(this IOrder order)
        {
            return GetExternalData<MarketingActionCalcData>(order, MarketingActionCalcDataKey);
        }

        /// <summary>
        /// The order's cart as the loyalty service takes it: the guest, the promo code, the points to
        /// write off and a position for each item.
        /// </summary>
        public static PurchaseRequest ToPurchaseRequest(this IOrder order)
        {
            return new PurchaseRequest()
            {
                OrderNum = order.Id.ToString(),
                Phone = order.GetCheckinData()?.UserPhone,
                Promocode = order.GetPromocodeData(),
                Points = order.GetPointsData(),
                Positions = order.Items.Select(item => new CartPosition()
                {
                    Sku = item.Product.Id.ToString(),
                    Quantity = item.Amount,
                    Price = item.Price
                }).ToList()
            };
        }
    }
}
