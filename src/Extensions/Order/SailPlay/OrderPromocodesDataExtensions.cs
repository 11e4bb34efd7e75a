/*
 * Keeps the promo code applied to an order as external data under one key; readers get an empty
 * string, never null.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using static Plugin.SailPlay.App.Extensions.Order.OrderExternalDataExtensions;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    /// <summary>
    /// The promo code applied to an order.
    /// </summary>
    public static class OrderPromocodesDataExtensions
    {
        private const string PromocodeDataKey = "SailPlayPromocodeData";

        public static string GetPromocodeData(this IOrder order)
        {
            // Null from a missing key or a cleared code becomes an empty string, so
            // ToPurchaseRequest never sends a null promo code.
            return GetExternalData<string>(order, PromocodeDataKey) ?? string.Empty;
        }

        public static IOrder SetPromocodeData(this IOrder order, string promocode, IOperationService operationService = null)
        {
            return TrySetExternalData(order, PromocodeDataKey, promocode, operationService);
        }

        public static IOrder ClearPromocodeData(this IOrder order, IOperationService operationService = null)
        {
            // Stores null, which GetPromocodeData then reads back as an empty string.
            return TrySetExternalData<string>(order, PromocodeDataKey, null, operationService);
        }
    }
}
